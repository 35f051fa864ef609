/*
 * Stores Custa and Documento objects as rows in two SQL Server tables and reads a state id for a
 * process, all through Dapper on short-lived SqlConnections built from BDConn's connection string.
 * SalvarCustasTbInfoComplementarCustas inserts one Custa row and returns the value of
 * SCOPE_IDENTITY(). SalvarDocumentoTbInfoComplementarDocumento takes such an id as its second
 * argument and stores one Documento row that points to it. The two inserts use separate
 * connections and no shared transaction, so a caller that saves a Custa and then its documents
 * keeps the Custa row even if a later document insert throws. GetCodEstadoByProcesso only reads
 * and does not depend on the other two.
 */
namespace ralsaRa.Model
{
    using Dapper;
    using System.Data.SqlClient;
    using ralsaRa.Model.Cadastros;
    using System.Web;
    using Amazon;
    using Amazon.S3;
    using Amazon.S3.Model;

    public partial class DAO
    {
        /// <summary>
        /// Copies every listed property of obj into one new TbInfoComplementarCustas row and
        /// returns the id reported by SCOPE_IDENTITY(). The column list, the VALUES list and the
        /// param.Add calls below must stay in step: a column added to one list but not the others
        /// makes the statement fail at run time.
        /// </summary>
        public int SalvarCustasTbInfoComplementarCustas(Custa obj)
        {
            // The INSERT and the SELECT SCOPE_IDENTITY() run as one batch on the same connection.
            // Because they share a scope, the SELECT reports the identity generated by this insert
            // and not one created by a trigger or by another session.
            string sql = $@"INSERT INTO TbInfoComplementarCustas (
                                Id,
                                CobrancaDe,
                                Data,
                                Valor,
                                Reembolsavel,
                                Obs,
                                NumeroDocumento,
                                Tipo,
                                NumeroGuia,
                                Finalidade,
                                Especificacao,
                                FormaLiquidacao,
                                Cliente,
                                CnpjCliente,
                                NumeroCodBarras,
                                TipoDocumentoCusta,
                                RequerAprovacao,
                                NomeArquivo,
                                BucketName,
                                DescArquivo,
                                Comarca,
                                UFProcesso,
                                NumProcessoCNJ,
                                ParteContraria,
                                CnpjParteContraria,
                                AcaoAjuizada,
                                PoloCliente,
                                DtVencimento,
                                Carteira,
                                TipoContrato,
                                Contrato,
                                Nucleo,
                                PrestacaoContas,
                                AgenciaParteContraria,
                                ContaParteContraria,
                                NumeroDocumentoCP,
                                NumeroDocumentoCR,
                                DataPagamentoCR,
                                DataPagamentoCP,
                                LinkDocumento,
                                CodRegistroExternoCP,
                                CodRegistroExternoCR,
                                MotivoCancelamento,
                                MotivoReprovacao,
                                Pasta,
                                UserCadastro,
                                Status,
                                Urgente,
                                DtLibera,
                                UserLibera,
                                BloqueioCR,
                                MotivoBloqueio,
                                UserBloqueio,
                                DtBloqueio,
                                UserCancela,
                                DtCancela,
                                Origem,
                                DebitDeposito,
                                Banco,
                                Agencia,
                                Conta,
                                ContaPoupanca,
                                Favorecido,
                                FavorecidoDoc,
                                Competencia,
                                CnpjEnvolvido)						 
						 
                                 VALUES(
                                        @Id,
                                        @CobrancaDe,
                                        @Data,
                                        @Valor,
                                        @Reembolsavel,
                                        @Obs,
                                        @NumeroDocumento,
                                        @Tipo,
                                        @NumeroGuia,
                                        @Finalidade,
                                        @Especificacao,
                                        @FormaLiquidacao,
                                        @Cliente,
                                        @CnpjCliente,
                                        @NumeroCodBarras,
                                        @TipoDocumentoCusta,
                                        @RequerAprovacao,
                                        @NomeArquivo,
                                        @BucketName,
                                        @DescArquivo,
                                        @Comarca,
                                        @UFProcesso,
                                        @NumProcessoCNJ,
                                        @ParteContraria,
                                        @CnpjParteContraria,
                                        @AcaoAjuizada,
                                        @PoloCliente,
                                        @DtVencimento,
                                        @Carteira,
                                        @TipoContrato,
                                        @Contrato,
                                        @Nucleo,
                                        @PrestacaoContas,
                                        @AgenciaParteContraria,
                                        @ContaParteContraria,
                                        @NumeroDocumentoCP,
                                        @NumeroDocumentoCR,
                                        @DataPagamentoCR,
                                        @DataPagamentoCP,
                                        @LinkDocumento,
                                        @CodRegistroExternoCP,
                                        @CodRegistroExternoCR,
                                        @MotivoCancelamento,
                                        @MotivoReprovacao,
                                        @Pasta,
                                        @UserCadastro,
                                        @Status,
                                        @Urgente,
                                        @DtLibera,
                                        @UserLibera,
                                        @BloqueioCR,
                                        @MotivoBloqueio,
                                        @UserBloqueio,
                                        @DtBloqueio,
                                        @UserCancela,
                                        @DtCancela,
                                        @Origem,
                                        @DebitDeposito,
                                        @Banco,
                                        @Agencia,
                                        @Conta,
                                        @ContaPoupanca,
                                        @Favorecido,
                                        @FavorecidoDoc,
                                        @Competencia,
                                        @CnpjEnvolvido
                                        )							
							            SELECT SCOPE_IDENTITY()";

            // Declared outside the using block so the value can be returned after the connection
            // has been disposed.
            int IdInfoComplementarCusta;

            // Each call opens its own connection, and the using block closes it when the method
            // leaves, whether it returns or throws. Dapper opens the closed connection for the
            // single command it runs.
            using (SqlConnection conn = new SqlConnection(new BDConn().conn.ConnectionString))
            {
                // DynamicParameters sends each value as a real SQL parameter, so the text of obj's
                // fields is never spliced into the SQL string.
                var param = new DynamicParameters();

                // Every value, Id included, is passed as the string from ToString(), so SQL Server
                // has to convert each one to its column's type. For any date or numeric property
                // this means the text is in the current culture's format when it reaches the
                // server. Calling ToString() on a reference-type property that is null throws
                // NullReferenceException before any SQL is sent, so every such property of obj
                // must be set, even to an empty value.
                param.Add("@Id", obj.Id.ToString());
                param.Add("@CobrancaDe", obj.CobrancaDe.ToString());
                param.Add("@Data", obj.Data.ToString());
                param.Add("@Valor", obj.Valor.ToString());
                param.Add("@Reembolsavel", obj.Reembolsavel.ToString());
                // Free-text fields such as Obs follow the same rule: an unset string property ends
                // the method with an exception instead of inserting NULL.
                param.Add("@Obs", obj.Obs.ToString());
                param.Add("@NumeroDocumento", obj.NumeroDocumento.ToString());
                param.Add("@Tipo", obj.Tipo.ToString());
                param.Add("@NumeroGuia", obj.NumeroGuia.ToString());
                param.Add("@Finalidade", obj.Finalidade.ToString());
                param.Add("@Especificacao", obj.Especificacao.ToString());
                param.Add("@FormaLiquidacao", obj.FormaLiquidacao.ToString());
                param.Add("@Cliente", obj.Cliente.ToString());
                param.Add("@CnpjCliente", obj.CnpjCliente.ToString());
                param.Add("@NumeroCodBarras", obj.NumeroCodBarras.ToString());
                param.Add("@TipoDocumentoCusta", obj.TipoDocumentoCusta.ToString());
                param.Add("@RequerAprovacao", obj.RequerAprovacao.ToString());
                param.Add("@NomeArquivo", obj.NomeArquivo.ToString());
                param.Add("@BucketName", obj.BucketName.ToString());
                param.Add("@DescArquivo", obj.DescArquivo.ToString());
                param.Add("@Comarca", obj.Comarca.ToString());
                param.Add("@UFProcesso", obj.UFProcesso.ToString());
                param.Add("@NumProcessoCNJ", obj.NumProcessoCNJ.ToString());
                param.Add("@ParteContraria", obj.ParteContraria.ToString());
                param.Add("@CnpjParteContraria", obj.CnpjParteContraria.ToString());
                param.Add("@AcaoAjuizada", obj.AcaoAjuizada.ToString());
                param.Add("@PoloCliente", obj.PoloCliente.ToString());
                param.Add("@DtVencimento", obj.DtVencimento.ToString());
                param.Add("@Carteira", obj.Carteira.ToString());
                param.Add("@TipoContrato", obj.TipoContrato.ToString());
                param.Add("@Contrato", obj.Contrato.ToString());
                param.Add("@Nucleo", obj.Nucleo.ToString());
                param.Add("@PrestacaoContas", obj.PrestacaoContas.ToString());
                param.Add("@AgenciaParteContraria", obj.AgenciaParteContraria.ToString());
                param.Add("@ContaParteContraria", obj.ContaParteContraria.ToString());
                param.Add("@NumeroDocumentoCP", obj.NumeroDocumentoCP.ToString());
                param.Add("@NumeroDocumentoCR", obj.NumeroDocumentoCR.ToString());
                param.Add("@DataPagamentoCR", obj.DataPagamentoCR.ToString());
                param.Add("@DataPagamentoCP", obj.DataPagamentoCP.ToString());
                param.Add("@LinkDocumento", obj.LinkDocumento.ToString());
                param.Add("@CodRegistroExternoCP", obj.CodRegistroExternoCP.ToString());
                param.Add("@CodRegistroExternoCR", obj.CodRegistroExternoCR.ToString());
                param.Add("@MotivoCancelamento", obj.MotivoCancelamento.ToString());
                param.Add("@MotivoReprovacao", obj.MotivoReprovacao.ToString());
                param.Add("@Pasta", obj.Pasta.ToString());
                param.Add("@UserCadastro", obj.UserCadastro.ToString());
                param.Add("@Status", obj.Status.ToString());
                param.Add("@Urgente", obj.Urgente.ToString());
                param.Add("@DtLibera", obj.DtLibera.ToString());
                param.Add("@UserLibera", obj.UserLibera.ToString());
                param.Add("@BloqueioCR", obj.BloqueioCR.ToString());
                param.Add("@MotivoBloqueio", obj.MotivoBloqueio.ToString());
                param.Add("@UserBloqueio", obj.UserBloqueio.ToString());
                param.Add("@DtBloqueio", obj.DtBloqueio.ToString());
                param.Add("@UserCancela", obj.UserCancela.ToString());
                param.Add("@DtCancela", obj.DtCancela.ToString());
                param.Add("@Origem", obj.Origem.ToString());
                param.Add("@DebitDeposito", obj.DebitDeposito.ToString());
                param.Add("@Banco", obj.Banco.ToString());
                param.Add("@Agencia", obj.Agencia.ToString());
                param.Add("@Conta", obj.Conta.ToString());
                param.Add("@ContaPoupanca", obj.ContaPoupanca.ToString());
                param.Add("@Favorecido", obj.Favorecido.ToString());
                param.Add("@FavorecidoDoc", obj.FavorecidoDoc.ToString());
                param.Add("@Competencia", obj.Competencia.ToString());
                param.Add("@CnpjEnvolvido", obj.CnpjEnvolvido.ToString());

                // ExecuteScalar reads the first column of the first row of the batch, which is the
                // SCOPE_IDENTITY() value. SQL Server returns it as a numeric type, and Dapper
                // converts it to int.
                IdInfoComplementarCusta = conn.ExecuteScalar<int>(sql, param);



            }
            // The returned id is what SalvarDocumentoTbInfoComplementarDocumento expects as its
            // IdInfoComplementarCustas argument to link a document to this row.
            return IdInfoComplementarCusta;
        }

        /// <summary>
        /// Inserts one TbInfoComplementarDocumento row for obj, tied to the Custa row given by
        /// IdInfoComplementarCustas, and returns the new row's SCOPE_IDENTITY() value. Unlike the
        /// Custa insert, values pass with their own .NET types, so a null property is sent as a
        /// null parameter value and no exception is thrown here.
        /// </summary>
        public int SalvarDocumentoTbInfoComplementarDocumento(Documento obj, int IdInfoComplementarCustas)
        {
            // Besides file names and the user who saved the row, each document row stores storage
            // settings for an S3 bucket (AccessKeyID, SecretAccessKeyID, Region, BucketName) and
            // for an FTP target (HostFTP, UsuarioFTP, SenhaFTP, PastaFTP). These travel together
            // with the file reference.
            string sql = $@"INSERT INTO TbInfoComplementarDocumento (
                                 IdInfoComplementarCustas,
                                Pasta,
                                TipoDocumento,
                                NomeArquivo,
                                NomeArquivoWeb,
                                DtCadastro,
                                UserCadastro,
                                AccessKeyID,
                                SecretAccessKeyID,
                                Region,
                                BucketName,
                                HostFTP,
                                UsuarioFTP,
                                SenhaFTP,
                                PastaFTP)						 
						 
                                 VALUES(
                                    @IdInfoComplementarCustas,
                                   @Pasta,
                                    @TipoDocumento,
                                    @NomeArquivo,
                                    @NomeArquivoWeb,
                                    @DtCadastro,
                                    @UserCadastro,
                                    @AccessKeyID,
                                    @SecretAccessKeyID,
                                    @Region,
                                    @BucketName,
                                    @HostFTP,
                                    @UsuarioFTP,
                                    @SenhaFTP,
                                    @PastaFTP
                                        )							
							            SELECT SCOPE_IDENTITY()";

            int Id;
            // This is a separate connection from the one used for the Custa insert, so nothing
            // rolls back an earlier insert if this one fails.
            using (SqlConnection conn = new SqlConnection(new BDConn().conn.ConnectionString))
            {
                var param = new DynamicParameters();
                // This argument is the only link to the parent row. Passing an id that has no
                // TbInfoComplementarCustas row is either accepted or refused by the database,
                // depending on its constraints.
                param.Add("@IdInfoComplementarCustas", IdInfoComplementarCustas);
                param.Add("@Pasta", obj.Pasta);
                param.Add("@TipoDocumento", obj.TipoDocumento);
                param.Add("@NomeArquivo", obj.NomeArquivo);
                param.Add("@NomeArquivoWeb", obj.NomeArquivoWeb);
                // DtCadastro comes from obj as it is, so the caller chooses the date that is
                // stored.
                param.Add("@DtCadastro", obj.DtCadastro);
                param.Add("@UserCadastro", obj.UserCadastro);
                param.Add("@AccessKeyID", obj.AccessKeyID);
                param.Add("@SecretAccessKeyID", obj.SecretAccessKeyID);
                param.Add("@Region", obj.Region);
                param.Add("@BucketName", obj.BucketName);
                param.Add("@HostFTP", obj.HostFTP);
                param.Add("@UsuarioFTP", obj.UsuarioFTP);
                param.Add("@SenhaFTP", obj.SenhaFTP);
                param.Add("@PastaFTP", obj.PastaFTP);

                // Same batch pattern as the Custa insert: the SELECT in the batch supplies the new
                // id, and Dapper converts it to int.
                Id = conn.ExecuteScalar<int>(sql, param);
            }
            return Id;
        }

        /// <summary>
        /// Finds the IdEstado of the state a process belongs to by going from the process to its
        /// comarca and from the comarca's Uf to tbEstado. The result is null when no row matches.
        /// </summary>
        public int? GetCodEstadoByProcesso(int idProc)
        {
            BDConn conn = new BDConn();

            int? IdEstado;

            // The state is matched by its abbreviation, not by a key: a comarca whose Uf is "SP"
            // gives the IdEstado of the tbEstado row whose SiglaEstado is "SP". An idProc with no
            // process row, a process without a matching comarca, or a Uf with no tbEstado entry
            // each make the inner joins return no rows.
            string sql = @"select E.IdEstado from tbProcessos P
                        Inner join tbComarcas C ON P.IdComarca = C.idComarca
                        inner join tbEstado E ON E.SiglaEstado = C.Uf where p.IdProc = @IdProc
                        ";

            // The connection string is copied into dbConnection here, before the BDConn object is
            // disposed below.
            using (SqlConnection dbConnection = new SqlConnection(conn.conn.ConnectionString))
            {
                var param = new DynamicParameters();
                param.Add("@IdProc", idProc);
                // The BDConn object is disposed before the query runs. Only its connection string
                // is needed after this point, and dbConnection already holds that string.
                conn.Dispose();
                // QueryFirstOrDefault<int?> returns null when the query yields no row and the
                // first value when it yields several. Two tbEstado rows with the same SiglaEstado
                // would therefore give whichever row SQL Server returns first.
                IdEstado = dbConnection.QueryFirstOrDefault<int?>(sql, param);
            }

            // Callers must handle null, which stands for "no state found" and is not an error.
            return IdEstado;


        }

    }
}
