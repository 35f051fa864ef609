/*
 * Reads and writes contract requests, their progress records, legal-instrument fields and
 * requesting units in SQL Server, with a short-lived connection per method. Most methods build a
 * BDConn from CriarConexaoEntity and open it. If that first Open throws, they clear the pool,
 * close and open once more, then run a single command. Results come back through Dapper mapping, a
 * SqlDataReader loop or ExecuteScalar, and a missing row turns into 0 or null. Errors in the
 * command block are swallowed and reported as 0 or null, so in most methods a caller cannot tell a
 * failure from a missing row.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Dapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ralsaRa.Model
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of calls; each method's connection lives
    /// only for that call.
    /// </summary>
    public class Repository
    {
        /// <summary>
        /// Looks up one request with its status description. It filters by SAP contract number when
        /// NContratoSAP is positive and by request id otherwise. It returns null when the query
        /// throws or when no row comes back.
        /// </summary>
        public RecuperarStatusSolicitacaoContratoResponse RecuperarStatusSolicitacaoContrato(int IdSolicitacao, long NContratoSAP)
        {
            var retorno = new RecuperarStatusSolicitacaoContratoResponse();
            BDConn BD = null;
            try
            {
                // A temporary BDConn supplies the result of CriarConexaoEntity to the constructor
                // of the BDConn used below.
                BD = new BDConn(new BDConn().CriarConexaoEntity());
                // If the first Open throws, the pool is cleared and the connection is closed and
                // reopened once. A second failure falls into the outer catch, and the method
                // returns null.
                try
                {
                    BD.conn.Open();
                }
                catch
                {
                    SqlConnection.ClearPool(BD.conn);
                    BD.conn.Close();
                    BD.conn.Open();
                }

                // The filter is chosen while the text is built. NContratoSAP = 987 gives WHERE
                // s.NumContratoSAP = 987, while NContratoSAP = 0 with IdSolicitacao = 15 gives
                // WHERE s.ID_Solicitacao = 15, so a positive contract number takes precedence over
                // the id. The LEFT JOIN selects no attachment columns but repeats the request row
                // once per attachment. The INNER JOIN drops requests whose status id has no match
                // in TbStatusSolicitacao.
                string sql = @"
                        SELECT s.ID_Solicitacao AS IdSolicitacao, s.NumContratoSAP AS NContratoSAP, st.Descricao AS Status, s.FormularioProposta, s.ManifestacaoFavoravel
                        FROM TbSolicitacaoContrato s
                        LEFT JOIN TbAnexosSolicitaContratos a ON s.ID_Solicitacao = a.ID_Solicitacao
                        INNER JOIN TbStatusSolicitacao st ON s.ID_StatusSolicitacao = st.Id
                        WHERE " + (NContratoSAP > 0 ? " s.NumContratoSAP = " + NContratoSAP.ToString() : " s.ID_Solicitacao = " + IdSolicitacao.ToString());

                // Dapper maps columns to properties by their aliases and keeps only the first row.
                // With no row, QueryFirstOrDefault yields null, which replaces the empty object
                // created above.
                retorno = BD.conn.QueryFirstOrDefault<RecuperarStatusSolicitacaoContratoResponse>(sql);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // ClearPool before Close marks this physical connection for discard, so it is not
                // handed back to the pool for a later caller.
                if (BD != null && BD.conn != null)
                {
                    SqlConnection.ClearPool(BD.conn);
                    BD.conn.Close();
                }
            }
            return retorno;
        }

        /// <summary>
        /// Lists the bucket name and object key of every active (Status = 1) attachment of a
        /// request. An empty list means no active attachments, while null means the query threw.
        /// </summary>
        public IEnumerable<RecuperaArquivosAmazon> RecuperarListaArquivosSolicitacaoByID(int IdSolicitacao)
        {
            List<RecuperaArquivosAmazon> lista = new List<RecuperaArquivosAmazon>();
            BDConn BD = null;
            try
            {
                // This method uses the connection from BDConn's parameterless constructor rather
                // than one built from CriarConexaoEntity.
                BD = new BDConn();
                try
                {
                    BD.conn.Open();
                }
                catch
                {
                    SqlConnection.ClearPool(BD.conn);
                    BD.conn.Close();
                    BD.conn.Open();
                }
                // The request id is formatted into the text as an integer. Each reader row becomes
                // one item, with DBNull columns turned into null strings.
                using (SqlCommand cmd1 = new SqlCommand(string.Format("SELECT Bucket_Name AS BucketName, NomeArquivoBucketS3 FROM TbAnexosSolicitaContratos WHERE Status = 1 AND ID_Solicitacao = {0}", IdSolicitacao), BD.conn))
                {
                    using (SqlDataReader rdr = cmd1.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            lista.Add(new RecuperaArquivosAmazon()
                            {
                                BucketName = rdr["BucketName"] is DBNull ? null : (string)rdr["BucketName"],
                                NomeArquivoBucketS3 = rdr["NomeArquivoBucketS3"] is DBNull ? null : (string)rdr["NomeArquivoBucketS3"],
                            });
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (BD != null && BD.conn != null)
                {
                    SqlConnection.ClearPool(BD.conn);
                    BD.conn.Close();
                }
            }
            return lista;
        }

        /// <summary>
        /// Inserts a new contract request and returns its generated ID_Solicitacao through OUTPUT
        /// INSERTED, or 0 when the insert throws.
        /// </summary>
        public int CadastrarSolicitacaoContratos(SolicitacaoContrato contrato, int codEstruturaOrganizacional, int IdUnidadeDemandante, int IdTipoSolicitacao, int Prazo, double Valor, int UserCadastro, long NumContratoSAP)
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;

            // The open and its single retry sit outside the try below. If the reopen also fails,
            // the exception reaches the caller instead of becoming 0.
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                // ID_StatusSolicitacao and ID_OrigemSolicitacao are fixed literals, and
                // Dt_Cadastro takes the server clock via GETDATE(). @FormularioProposta fills both
                // FormularioProposta and FormResposta, so the two columns start out equal.
                using (SqlCommand cmd1 = new SqlCommand(
                    @"INSERT INTO TbSolicitacaoContrato
                                (
                                ID_StatusSolicitacao,
                                ID_OrigemSolicitacao,
                                ID_EstruturaOrgan,
                                ID_UnidDemandante, 
                                ID_TipoSolicitacao,
                                Descricao,
                                TipoPessoa,
                                CpfCnpjContratado,
                                Contratado,
                                TipoPrazo,
                                Prazo,
                                Valor,
                                FormularioProposta,
                                FormResposta,
                                NumContratoSAP,
                                Dt_Cadastro,
                                User_Cadastro,
                                LinkInstrumento
                                ) OUTPUT INSERTED.ID_Solicitacao VALUES 
                                (
                                  1,
                                  2,
                                  @EstruturaOrgan,
                                  @UnidDemandante,
                                  @TipoSolicitacao,
                                  @Descricao,
                                  @TipoPessoa,
                                  @CpfCnpjContratado,
                                  @Contratado,
                                  @TipoPrazo,
                                  @Prazo,
                                  @Valor,
                                  @FormularioProposta,
                                  @FormularioProposta,
                                  @NumContratoSAP,
                                  GETDATE(),
                                  @UserCadastro,
                                  @LinkInstrumento
                                )", BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    cmd1.Parameters.AddWithValue("@EstruturaOrgan", codEstruturaOrganizacional);
                    cmd1.Parameters.AddWithValue("@UnidDemandante", IdUnidadeDemandante);
                    cmd1.Parameters.AddWithValue("@TipoSolicitacao", IdTipoSolicitacao);
                    // Null strings on the contract are sent as DBNull so the column stores NULL; a
                    // C# null would leave the parameter without a value.
                    cmd1.Parameters.AddWithValue("@Descricao", (object)contrato.Descricao ?? DBNull.Value);
                    cmd1.Parameters.AddWithValue("@TipoPessoa", (object)contrato.TipoPessoa ?? DBNull.Value);
                    cmd1.Parameters.AddWithValue("@CpfCnpjContratado", (object)contrato.Documento ?? DBNull.Value);
                    cmd1.Parameters.AddWithValue("@Contratado", (object)contrato.Contratado ?? DBNull.Value);
                    cmd1.Parameters.AddWithValue("@TipoPrazo", (object)contrato.TipoPrazo ?? DBNull.Value);
                    cmd1.Parameters.AddWithValue("@Prazo", Prazo);
                    cmd1.Parameters.AddWithValue("@Valor", Valor);
                    cmd1.Parameters.AddWithValue("@FormularioProposta", (object)contrato.FormularioProposta ?? DBNull.Value);
                    cmd1.Parameters.AddWithValue("@NumContratoSAP", NumContratoSAP);
                    cmd1.Parameters.AddWithValue("@UserCadastro", UserCadastro);
                    cmd1.Parameters.AddWithValue("@LinkInstrumento", (object)contrato.LinkInstrumento ?? DBNull.Value);
                    // ExecuteScalar reads the single OUTPUT value, which becomes the returned
                    // request id.
                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Appends one progress record for a request, with optional previous and new owner and
        /// status, and returns the new identity from SCOPE_IDENTITY(). It returns 0 on any error,
        /// including a failed Open, since this method has no reopen retry.
        /// </summary>
        public int CadastrarAndamento(int idSolicitacao, int idUsuario, DateTime? data, int? responsavelAnterior, int? responsavelNovo, int? idStatusSolicitacaoAnterior, int? idStatusSolicitacaoNovo, string observacao)
        {
            int retorno = 0;
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            try
            {
                // Open is inside the try here, so a connection failure goes straight to the catch
                // and returns 0.
                BD.conn.Open();
                using (SqlCommand cmd1 = new SqlCommand(
                    @"INSERT INTO TbAndamentoContrato
                                                   (ID_Solicitacao,IdUsuario,Data,ResponsavelAnterior,ResponsavelNovo,ID_StatusSolicitacaoAnterior,ID_StatusSolicitacaoNovo,Observacao)
                                             VALUES
                                                   (@IdSolicitacao,@IdUsuario,@Data,@ResponsavelAnterior,@ResponsavelNovo,@IdStatusSolicitacaoAnterior,@IdStatusSolicitacaoNovo,@Observacao)
                                        SELECT SCOPE_IDENTITY() ", BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    cmd1.Parameters.AddWithValue("@IdSolicitacao", idSolicitacao);
                    cmd1.Parameters.AddWithValue("@IdUsuario", idUsuario);
                    // Each nullable argument without a value is sent as DBNull, so NULL is stored
                    // in its column.
                    cmd1.Parameters.AddWithValue("@Data", (object)data ?? DBNull.Value);
                    cmd1.Parameters.AddWithValue("@ResponsavelAnterior", (object)responsavelAnterior ?? DBNull.Value);
                    cmd1.Parameters.AddWithValue("@ResponsavelNovo", (object)responsavelNovo ?? DBNull.Value);
                    cmd1.Parameters.AddWithValue("@IdStatusSolicitacaoAnterior", (object)idStatusSolicitacaoAnterior ?? DBNull.Value);
                    cmd1.Parameters.AddWithValue("@IdStatusSolicitacaoNovo", (object)idStatusSolicitacaoNovo ?? DBNull.Value);
                    cmd1.Parameters.AddWithValue("@Observacao", (object)observacao ?? DBNull.Value);

                    // SCOPE_IDENTITY() returns a numeric value, which Convert.ToInt32 narrows to
                    // int.
                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
                // Returning inside the try still runs the finally, so the connection is closed on
                // both the success and the error path.
                return retorno;
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
        }

        /// <summary>
        /// Finds the code of an active (Status = 1) organizational structure by exact description,
        /// searching null as an empty string. No match makes ExecuteScalar return null, which
        /// Convert.ToInt32 turns into 0, so 0 means either not found or an error. With duplicate
        /// descriptions, the first row the server returns is used.
        /// </summary>
        public int GetEstruturaOrganizacionalByDesc(string EstruturaOrganizacional)
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                using (SqlCommand cmd1 = new SqlCommand("SELECT CodEstruturaOrganizacional FROM tbEstruturaOrganizacional WHERE Status = 1 AND Descricao = @Descricao ", BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    cmd1.Parameters.AddWithValue("@Descricao", EstruturaOrganizacional ?? string.Empty);

                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Resolves a requesting unit by its description or by its SAP code, returning null when
        /// nothing matches.
        /// </summary>
        public UnidadeDemandante GetUnidadeDemandanteByDescOrCodSAP(string UnidadeDemandante)
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            ralsaRa.Model.UnidadeDemandante retorno = null;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                // TRY_CAST turns non-numeric input into NULL, so a name can only match Descricao.
                // Input "123" can match either a description of "123" or SAP code 123. No
                // CommandTimeout is set here, so this command keeps the SqlCommand default.
                using (SqlCommand cmd1 = new SqlCommand(@"SELECT Id, Descricao, SiglaCompleta, EstruturaOrganizacional, IdUsuario, CodSapUnidadeDemandante FROM TbUnidadesDemandantes WHERE Descricao = @UnidadeDemandante or  CodSapUnidadeDemandante = TRY_CAST(@UnidadeDemandante as int) ", BD.conn))
                {
                    cmd1.Parameters.AddWithValue("@UnidadeDemandante", UnidadeDemandante ?? string.Empty);
                    using (SqlDataReader rdr = cmd1.ExecuteReader())
                    {
                        // Every row read overwrites retorno, so when several units match, the last
                        // row read is the one returned.
                        while (rdr.Read())
                        {
                            retorno = new ralsaRa.Model.UnidadeDemandante()
                            {
                                IdUnidadeDemandante = rdr["Id"] is DBNull ? 0 : Convert.ToInt32(rdr["Id"]),
                                IdUsuario = rdr["IdUsuario"] is DBNull ? 0 : Convert.ToInt32(rdr["IdUsuario"]),
                                IdUnidadeDemandanteSAP = rdr["CodSapUnidadeDemandante"] is DBNull ? 0 : Convert.ToInt32(rdr["CodSapUnidadeDemandante"]),
                                EstruturaOrganizacional = rdr["EstruturaOrganizacional"] is DBNull ? null : (string)rdr["EstruturaOrganizacional"],
                                Sigla = rdr["Descricao"] is DBNull ? null : (string)rdr["Descricao"],
                                SiglaCompleta = rdr["SiglaCompleta"] is DBNull ? null : (string)rdr["SiglaCompleta"],
                            };
                        }
                    }
                }
            }
            catch (Exception)
            {
                // On an error the method returns whatever retorno holds: null, or the unit built
                // from the last row read before the failure.
                return retorno;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Returns the internal Id of the unit with the given SAP code, or 0 when none matches or
        /// the query fails.
        /// </summary>
        public int GetUnidadeDemandanteByCodSAP(string codSapUnidadeDemandante)
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                using (SqlCommand cmd1 = new SqlCommand("SELECT Id FROM TbUnidadesDemandantes WHERE CodSapUnidadeDemandante = @CodSap ", BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    // Blank or null input is sent as DBNull. Under the default ANSI_NULLS setting
                    // an equality with NULL matches no row, so the result is 0.
                    cmd1.Parameters.AddWithValue("@CodSap", string.IsNullOrWhiteSpace(codSapUnidadeDemandante) ? (object)DBNull.Value : codSapUnidadeDemandante);

                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Same lookup shape as GetEstruturaOrganizacionalByDesc, for an active request type: exact
        /// description, null treated as empty, and 0 for no match or error.
        /// </summary>
        public int GetTipoSolicitacaoByDesc(string TipoSolicitacao)
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                using (SqlCommand cmd1 = new SqlCommand("SELECT Id FROM TbTipo_solicitacao WHERE Status = 1 AND Descricao = @Descricao ", BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    cmd1.Parameters.AddWithValue("@Descricao", TipoSolicitacao ?? string.Empty);

                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Returns the IdUsuario of the user whose LOGIN equals the literal in the query. It
        /// returns 0 when that user is absent, or when the value is DBNull, since Convert.ToInt32
        /// throws on DBNull and the catch returns 0.
        /// </summary>
        public int GetUserMigracao()
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                using (SqlCommand cmd1 = new SqlCommand("SELECT IdUsuario FROM TbUsuarios WHERE LOGIN = 'MIGRACAO.SAP' ", BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);

                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Returns the highest ID_Solicitacao in the table, or 0 when the table is empty or the
        /// query fails.
        /// </summary>
        public int GetUltimaSolicitacaoContratos()
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                using (SqlCommand cmd1 = new SqlCommand("SELECT top 1 Id_Solicitacao FROM TbSolicitacaoContrato ORDER BY Id_Solicitacao DESC ", BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);

                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Sets FormularioProposta and LinkInstrumento on the request whose id is
        /// instrumento.IdSolicitacao and returns that id, or 0 if no row has it.
        /// </summary>
        public int UpdateInstrumentoJuridicoByIdSolicitacao(InstrumentoJuridico instrumento)
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                // The id is appended to the text directly. OUTPUT INSERTED.ID_SOLICITACAO yields
                // one row per updated row, and ExecuteScalar reads the first.
                using (SqlCommand cmd1 = new SqlCommand(@"UPDATE TBSOLICITACAOCONTRATO
                                SET 
                                FORMULARIOPROPOSTA = @FormularioProposta,
                                LINKINSTRUMENTO = @LinkInstrumento
                                OUTPUT INSERTED.ID_SOLICITACAO 
                                WHERE 
                                	ID_SOLICITACAO = " + instrumento.IdSolicitacao, BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    // Null values are written as empty strings, not NULL, so an update with a null
                    // link replaces the stored link with ''.
                    cmd1.Parameters.AddWithValue("@FormularioProposta", (object)instrumento.FormularioProposta ?? string.Empty);
                    cmd1.Parameters.AddWithValue("@LinkInstrumento", (object)instrumento.LinkInstrumento ?? string.Empty);
                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Inserts a request row holding only the form, SAP contract number and link, and returns
        /// its new ID_Solicitacao, or 0 on error.
        /// </summary>
        public int InsertInstrumentoJuridico(InstrumentoJuridico instrumento)
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                using (SqlCommand cmd1 = new SqlCommand(@"insert into  TBSOLICITACAOCONTRATO(
                                    FORMULARIOPROPOSTA,
                                    NumContratoSAP,
                                    LINKINSTRUMENTO
                                ) OUTPUT INSERTED.ID_Solicitacao 
                                VALUES(
                                  @FormularioProposta,
                                  @NContratoSAP,
                                  @LinkInstrumento
                                    )", BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    cmd1.Parameters.AddWithValue("@FormularioProposta", (object)instrumento.FormularioProposta ?? string.Empty);
                    // Here a null NContratoSAP becomes an empty string, whereas
                    // InsertInstrumentoJuridicoByNContrato sends DBNull for the same case.
                    cmd1.Parameters.AddWithValue("@NContratoSAP", (object)instrumento.NContratoSAP ?? string.Empty);
                    cmd1.Parameters.AddWithValue("@LinkInstrumento", (object)instrumento.LinkInstrumento ?? string.Empty);
                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Updates form and link on every request with the given SAP contract number. When several
        /// rows share that number, all of them change but only the first OUTPUT id is returned; no
        /// match returns 0.
        /// </summary>
        public int UpdateInstrumentoJuridicoByNContrato(InstrumentoJuridico instrumento)
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                using (SqlCommand cmd1 = new SqlCommand(@"UPDATE TBSOLICITACAOCONTRATO
                                SET 
                                FORMULARIOPROPOSTA = @FormularioProposta,
                                LINKINSTRUMENTO = @LinkInstrumento
                                OUTPUT INSERTED.ID_SOLICITACAO 
                                WHERE 
                                	NumContratoSAP  = @NContratoSAP", BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    cmd1.Parameters.AddWithValue("@FormularioProposta", (object)instrumento.FormularioProposta ?? string.Empty);
                    cmd1.Parameters.AddWithValue("@LinkInstrumento", (object)instrumento.LinkInstrumento ?? string.Empty);
                    // A null contract number is sent as DBNull, which under the default ANSI_NULLS
                    // setting matches no row, so nothing is updated and the method returns 0.
                    cmd1.Parameters.AddWithValue("@NContratoSAP", (object)instrumento.NContratoSAP ?? DBNull.Value);

                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Same insert as InsertInstrumentoJuridico with the columns in another order, except that
        /// a null NContratoSAP is stored as NULL rather than as an empty string.
        /// </summary>
        public int InsertInstrumentoJuridicoByNContrato(InstrumentoJuridico instrumento)
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                using (SqlCommand cmd1 = new SqlCommand(@"insert into  TBSOLICITACAOCONTRATO(
                                    FORMULARIOPROPOSTA,
                                    LINKINSTRUMENTO,
                                	NumContratoSAP
                                ) OUTPUT INSERTED.ID_Solicitacao 
                                VALUES(
                                  @FormularioProposta,
                                  @LinkInstrumento,
                                	@NContratoSAP
                                    )", BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    cmd1.Parameters.AddWithValue("@FormularioProposta", (object)instrumento.FormularioProposta ?? string.Empty);
                    cmd1.Parameters.AddWithValue("@LinkInstrumento", (object)instrumento.LinkInstrumento ?? string.Empty);
                    cmd1.Parameters.AddWithValue("@NContratoSAP", (object)instrumento.NContratoSAP ?? DBNull.Value);
                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Returns the id of a request with the given SAP contract number, or 0 for no match or an
        /// error. Null is searched as an empty string, and with several matches the first row
        /// returned is used.
        /// </summary>
        public int GetIdSolicitacaoByNumContrato(string NumContrato)
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                using (SqlCommand cmd1 = new SqlCommand("SELECT  Id_Solicitacao FROM TbSolicitacaoContrato where NumContratoSAP = @NumContrato ", BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    cmd1.Parameters.AddWithValue("@NumContrato", NumContrato ?? string.Empty);

                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Checks whether a request exists: it returns IdSolicitacao itself when that request
        /// exists, and 0 when it does not or the query fails. For example, an existing 42 gives 42,
        /// and a missing one gives 0.
        /// </summary>
        public int GetIdSolicitacaoByIdSolicitacao(int IdSolicitacao)
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                using (SqlCommand cmd1 = new SqlCommand("SELECT  Id_Solicitacao FROM TbSolicitacaoContrato where Id_Solicitacao = " + IdSolicitacao + " ", BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);

                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Inserts an active unit (Status = 1) and returns its new Id, or 0 on error.
        /// </summary>
        public int CadastrarUnidadeDemandante(UnidadeDemandante unidade)
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                // IdDaEstruturaOrganizacional is formatted into the statement text with
                // string.Format, while Sigla and SiglaCompleta travel as parameters. Sigla is
                // stored in the Descricao column, and null acronyms become empty strings.
                using (SqlCommand cmd1 = new SqlCommand(string.Format(@"INSERT INTO tbUnidadesDemandantes
                                (
                                Descricao
                                ,SiglaCompleta
                                ,EstruturaOrganizacional
                                ,Status
                                ) OUTPUT INSERTED.ID VALUES 
                                (
                                  @Sigla,
                                  @SiglaCompleta,
                                  {0},
                                  1
                                )", unidade.IdDaEstruturaOrganizacional), BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    cmd1.Parameters.AddWithValue("@Sigla", (object)unidade.Sigla ?? string.Empty);
                    cmd1.Parameters.AddWithValue("@SiglaCompleta", (object)unidade.SiglaCompleta ?? string.Empty);
                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Checks whether a unit exists by Id, returning the same Id when it exists and 0 when it
        /// does not or on error.
        /// </summary>
        public int GetUnidadeDemandanteByIdUnidadeDemandante(int IdUnidadeDemandante)
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                using (SqlCommand cmd1 = new SqlCommand(string.Format("SELECT Id FROM TbUnidadesDemandantes WHERE Id = {0} ", (object)IdUnidadeDemandante), BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);

                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Overwrites the description, full acronym and structure of the unit with
        /// IdUnidadeDemandante. It returns that Id, or 0 when no row matched or the statement
        /// failed.
        /// </summary>
        public int UpdateUnidadeDemandante(UnidadeDemandante unidade, int IdUnidadeDemandante)
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;

            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                // {0} receives the structure id and {1} the unit id in the text. Null acronyms are
                // written as empty strings rather than NULL.
                using (SqlCommand cmd1 = new SqlCommand(string.Format(@"UPDATE
                                    tbUnidadesDemandantes
                                SET
                                    Descricao = @Sigla,
                                    SiglaCompleta = @SiglaCompleta,
                                    EstruturaOrganizacional = {0}
                                OUTPUT INSERTED.ID
                                WHERE
                                Id = {1}", unidade.IdDaEstruturaOrganizacional, IdUnidadeDemandante), BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    cmd1.Parameters.AddWithValue("@Sigla", (object)unidade.Sigla ?? string.Empty);
                    cmd1.Parameters.AddWithValue("@SiglaCompleta", (object)unidade.SiglaCompleta ?? string.Empty);
                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Returns the highest Id in tbUnidadesDemandantes, or 0 if the table is empty or the query
        /// fails.
        /// </summary>
        public int GetUltimaUnidadeDemandante()
        {
            BDConn BD = new BDConn(new BDConn().CriarConexaoEntity());
            int retorno = 0;
            try
            {
                BD.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            try
            {
                using (SqlCommand cmd1 = new SqlCommand("SELECT top 1 Id FROM tbUnidadesDemandantes ORDER BY Id DESC ", BD.conn))
                {
                    cmd1.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);

                    retorno = Convert.ToInt32(cmd1.ExecuteScalar());
                }
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                BD.conn.Close();
            }
            return retorno;
        }

        /// <summary>
        /// Fetches the id, the SAP contract number as text, the form and NumContratoJuridico (as
        /// NContratoMax) for one request. It chooses the filter the same way as
        /// RecuperarStatusSolicitacaoContrato: a positive NContratoSAP takes precedence, otherwise
        /// IdSolicitacao is used.
        /// </summary>
        public RegistrarContratoResponse RegistrarContrato(int IdSolicitacao, long NContratoSAP)
        {
            RegistrarContratoResponse retorno = new RegistrarContratoResponse();

            try
            {
                 // A separate SqlConnection is built from the connection string of a new BDConn
                 // and disposed by the using block. It is not opened here because Dapper opens a
                 // closed connection for the query and closes it again.
                 using (SqlConnection conn = new SqlConnection(new BDConn().conn.ConnectionString))
                 {

                     // ISNULL(CAST(... AS NVARCHAR(255)), '') hands the mapper a string in every
                     // row, '' when the contract number is NULL. For example, IdSolicitacao = 7
                     // and NContratoSAP = 0 give WHERE s.ID_Solicitacao = 7.
                     string sql = @"
                         SELECT s.ID_Solicitacao as IdSolicitacao, ISNULL(CAST(s.NumContratoSAP AS NVARCHAR(255)), '') as NContratoSAP,s.FormularioProposta, s.NumContratoJuridico as NContratoMax
                         FROM TbSolicitacaoContrato s
                         WHERE " + (NContratoSAP > 0 ? " s.NumContratoSAP = " + NContratoSAP.ToString() : " s.ID_Solicitacao = " + IdSolicitacao.ToString());

                     // No matching row yields null, the same value the catch returns for errors.
                     retorno = conn.QueryFirstOrDefault<RegistrarContratoResponse>(sql);

                 }  
               
            }
            catch (Exception)
            {
                return null;
            }
            return retorno;
        }
    }
}
