/*
 * Reads and writes diligences, the documents selected for them, process costs and CobMais
 * collection records for the partial DAO class. Every database method except
 * GetAllSelecionadasByIdDiligencia gets its connection string from a new BDConn and runs its SQL
 * through Dapper on a new SqlConnection. GetAllSelecionadasByIdDiligencia reads its rows by hand
 * with a SqlDataReader. The two Audiencia readers share one joined projection and differ mainly in
 * how they filter IdItemAC. The CobMais inserts work as parent and children: the identity of the
 * collection row is passed as IdCobrancaCobMais to the occurrence and address inserts. Some
 * methods turn any exception into an empty object, a partial list or 0, while GetCodPai,
 * GetIdAndamentoByIdProcAndCodPublicacao, GetDiariosNaoEnviaLia and GetIdProcByPasta let
 * exceptions reach the caller.
 */
using Dapper;
using System;
using System.Data;
using System.Data.SqlClient;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Linq;
using System.Security.Policy;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using System.Web.UI.WebControls.WebParts;

namespace ralsaRa.Model
{
    public partial class DAO
    {
        #region[dbADM]
        /// <summary>
        /// Loads one diligence into an Audiencia when it is not yet tied to an item: the WHERE
        /// keeps only rows whose IdItemAC is NULL or 0. Dapper maps each column alias onto the
        /// Audiencia property with the same name, so renaming an alias changes which property gets
        /// filled. The result is an empty Audiencia both when no row matches and when anything
        /// throws.
        /// </summary>
        public Audiencia GetNovaDiligenciaByID(int id, string Subtipo)
        {
            // bd is used only for its connection string, which is passed to the sqlConn
            // constructor before bd is disposed. Dapper opens the closed sqlConn for the query and
            // closes it again afterwards.
            var bd = new BDConn();
            using (SqlConnection sqlConn = new SqlConnection(bd.conn.ConnectionString))
            {
                try
                {

                    // An empty Subtipo is replaced here, but a null Subtipo fails this test and
                    // later reaches the query as "" through the ?? operator. So null gives "" and
                    // "" gives "Não informado".
                    if (Subtipo == "")
                    {
                        Subtipo = "Não informado";
                    }

                    // In the projection, NumeroProcesso turns an empty CNJ number into '0'.
                    // CNPJCliente uses the CNPJ when it is non-empty, otherwise the CPF, otherwise
                    // a fixed literal. SetorInterno is empty for correspondents with
                    // ClienteExterno = 1 and holds the correspondent's name otherwise. Subtipo is
                    // echoed back from the @Subtipo parameter rather than read from a table.
                    StringBuilder sql = new StringBuilder();
                    // The id is written into the SQL text with string.Format, while Subtipo is
                    // sent as a real parameter. Style 103 renders dates as dd/mm/yyyy and style
                    // 108 renders times as hh:mi:ss. HorarioPauta joins the first six characters
                    // of Hora with the seconds of HoraAutorizado: Hora 14:30:15 and HoraAutorizado
                    // 09:00:45 give "14:30:45". Under the default concatenation setting, a NULL
                    // HoraAutorizado makes the whole value NULL. Every INNER JOIN must find a
                    // match or no row comes back. Several non-client parties give several rows,
                    // and TOP 1 without ORDER BY picks one of them in no set order.
                    sql.Append(string.Format(@"SELECT top 1 
                                    Convert(Char(10), D.Data, 103) AS DataRegistro
                                    , Co.EnviaCorrespAC
                                    , Co.NomeCorrespondente
                                    , Co.CodCorrespondente
                                    , Convert(Char(10), D.Data, 103) AS DataPauta
                                    , Convert(Char(10), D.DataLimite, 103) AS DataLimite
                                    , ISNULL(U.NomeCompleto, '') AS Responsavel
                                    , D.ObsCorresp AS Observacao
                                    , CAST(P.Pasta AS VARCHAR) AS ID
                                    , CASE WHEN P.NumProcessoCNJ = '' THEN '0' ELSE ISNULL(P.NumProcessoCNJ, 0) END AS NumeroProcesso
                                    , Pa.NomeParte AS ParteContraria
                                    , convert(char(6), D.Hora, 108) + substring(convert(char(8), D.HoraAutorizado, 108), 7,2) AS HorarioPauta
                                    , '' AS NomePreposto
                                    , ISNULL(ISNULL(CAST(P.Vara AS varchar), '0') + ' ' + DescJurisdicao, 0) AS VaraTribunal
                                    , C.NomeComarca AS ComarcaAudiencia
                                    , C.UF AS EstadoAudencia
                                    , C.NomeComarca AS ComarcaProcesso
                                    , C.UF AS EstadoProcesso
                                    , 'ESCRITORIO EXEMPLO' AS Escritorio
                                    , '11.222.333/0001-44' AS CNPJEscritorio
                                    , Cli.Nome AS Cliente
                                    , CASE WHEN Cli.CNPJ IS NOT NULL AND Cli.CNPJ <> '' THEN Cli.CNPJ ELSE ISNULL(Cli.CPF COLLATE SQL_Latin1_General_CP850_CI_AI, '00.000.000/0000-00') END AS CNPJCliente
                                    , CAST(ISNULL(P.VlrCausa,0) AS VARCHAR) AS Contingencia
                                    , ISNULL(A.NomeAdvogado,0) AS AdvogadoProcesso
                                    , CASE WHEN Co.CPF = '' THEN '0' ELSE ISNULL(Co.CPF, '00.000.000/0000-00') END AS CNPJEscritorioCorrespondente
                                    , PP.Status AS TipoParteContraria
                                    , CASE WHEN Co.ClienteExterno = 1 THEN '' ELSE Co.NomeCorrespondente END AS SetorInterno
                                    , D.UserCadastro
                                    , ISNULL(D.UserAlteraAnd, '') AS UserAtualizacao
                                    , 'TotalWeb' AS OrigemAtualizacao
                                    , 'TotalWeb' AS OrigemCadastro
                                    , @Subtipo as Subtipo
                                    , ISNULL(CAST(D.IdItemAc as VARCHAR(50)), '0') AS CodItem
                                    , ISNULL(D.Obs, 'Não informado') AS DescDiligencia
                                    , N.DescNucleo                            
                                    , cli.NomeInterno as NomeFantasia
                                    , Convert(Char(10), D.DataNelpAutoriza, 103) as DtAutorizacao
                                    , TbDespesas.TipoDiligencia
                                    , CAST(ISNULL(D.VlrContratado, 0) AS VARCHAR) AS ValorContratado                                                                     
                                    ,  isnull(tbla.Descricao,'')  Tribunal 
                                    ,  isnull(tbla.Endereco,'')  TribunalEndereco 
									,  isnull(tbla.Numero,'')    TribunalEnderecoNumero 
                                    ,  isnull(tbla.Bairro,'')    TribunalBairro  
									,  isnull(tbla.Complemento,'')        TribunalComplemento   
									,  isnull(tbla.Cep,'')        TribunalCep  
                                    , A.OAB AS OAB
                                    , Co.OAB AS OABCorrespondente
                                    , J.CodJurify as CodJurifyCompentecia
                                    , TbDespesas.CodJurify as CodJurifyTipoDiligencia
                                    , Cli.CobrancaAC AS CobrancaAC
                                    , Cli.ObrigarAvaliacaoPrepostoAC
	                                , P.ProcEletronico
	                                , tp.TipoProcesso
                                    , P.IDProc
                                    ,Co.CPF as CPFResponsavel
                                FROM tbProcessos P 
                                    LEFT JOIN tbPartesProcessos PP ON PP.IdProc = P.IDProc AND (PP.Cliente = 0 OR PP.Cliente is null)
                                    LEFT JOIN tbPartes Pa ON Pa.IdParte = PP.IdParte                  
                                    INNER JOIN tbDiligencias D ON p.IDProc = D.IdProc
                                    INNER JOIN TbDespesas ON TbDespesas.IdDespesa = D.IdDespesa
                                    INNER JOIN tbJurisdicao J ON J.CodJurisdicao = P.CodJurisdicao
                                    INNER JOIN tbComarcas C ON C.IdComarca = P.IdComarca
                                    INNER JOIN tbClientes Cli ON Cli.IdCliente = P.IdCliente
                                    INNER JOIN tbAdvogados A ON A.CodAdvogado = P.CodAdvogado           
                                    INNER JOIN tbCorrespondentes Co ON Co.CodCorrespondente = D.IdCorrespondente
                                    LEFT JOIN tbUsuarios U ON U.Login = D.UserRespDiligencia
                                    LEFT JOIN tbTipoNucleo N ON P.IdNucleo = N.Id                                   
                                    LEFT join tbLocalAudiencia tbla  on tbla.id =   D.IdLocal
                                    LEFT join tbCidades tbc on tbla.IdCidade = tbc.IdCidade
                                    LEFT join tbEstado tbe on tbla.IdEstado = tbe.IdEstado
	                                LEFT JOIN tbTipoProcesso tp on p.IdTipoProcesso = tp.IdTipoProcesso   
                              WHERE (D.IdItemAC IS NULL or D.IdItemAC = 0) AND D.Id = {0} ", id));


                    bd.Dispose();
                    // QueryFirstOrDefault returns null when no row matches, and the ?? operator
                    // turns that into a new, empty Audiencia. The Subtipo ?? "" covers the null
                    // case that the earlier check lets through.
                    return sqlConn.QueryFirstOrDefault<Audiencia>(sql.ToString(), new { Subtipo = Subtipo ?? "" }) ?? new Audiencia();
                }
                catch (Exception ex)
                {
                    // Every failure ends here with an empty Audiencia, from opening the connection
                    // to a column value that will not convert into its property.
                    return new Audiencia();
                }

            }
        }
        /// <summary>
        /// Returns the same projection as GetNovaDiligenciaByID, but for diligences whose IdItemAC
        /// IS NOT NULL. An IdItemAC of 0 passes both this filter and the other method's filter, so
        /// such a diligence is returned by either method. Unlike the other method, this one leaves
        /// an empty Subtipo as "". It returns null, not an empty Audiencia, when no row matches.
        /// </summary>
        public Audiencia GetDiligenciaEditadaByID(int id, string Subtipo)
        {
            var bd = new BDConn();
            using (SqlConnection sqlConn = new SqlConnection(bd.conn.ConnectionString))
            {
                try
                {
                    // Only the connection string is needed from bd, and it was already handed to
                    // sqlConn, so bd can be disposed before the query runs.
                    bd.Dispose();
                    // The joins and columns match GetNovaDiligenciaByID apart from the WHERE
                    // clause and the order of a few aliases. The same HorarioPauta, fallback and
                    // TOP 1 rules therefore apply here. A column added to one query is not
                    // returned by the other.
                    return sqlConn.QueryFirstOrDefault<Audiencia>(string.Format(@"SELECT top 1 
                                    Convert(Char(10), D.Data, 103) AS DataRegistro
                                    , Co.EnviaCorrespAC
                                    , Co.NomeCorrespondente
                                    ,Co.CodCorrespondente
                                    , Convert(Char(10), D.Data, 103) AS DataPauta
                                    , Convert(Char(10), D.DataLimite, 103) AS DataLimite
                                    , ISNULL(U.NomeCompleto, '') AS Responsavel
                                    , D.ObsCorresp AS Observacao
                                    , CAST(P.Pasta AS VARCHAR) AS ID
                                    , CASE WHEN P.NumProcessoCNJ = '' THEN '0' ELSE ISNULL(P.NumProcessoCNJ, 0) END AS NumeroProcesso
                                    , Pa.NomeParte AS ParteContraria
                                    , convert(char(6), D.Hora, 108) + substring(convert(char(8), D.HoraAutorizado, 108), 7,2) AS HorarioPauta
                                    , '' AS NomePreposto
                                    , ISNULL(ISNULL(CAST(P.Vara AS varchar), '0') + ' ' + DescJurisdicao, 0) AS VaraTribunal
                                    , C.NomeComarca AS ComarcaAudiencia
                                    , C.UF AS EstadoAudencia
                                    , C.NomeComarca AS ComarcaProcesso
                                    , C.UF AS EstadoProcesso
                                    , 'ESCRITORIO EXEMPLO' AS Escritorio
                                    , '11.222.333/0001-44' AS CNPJEscritorio
                                    , Cli.Nome AS Cliente
                                    , CASE WHEN Cli.CNPJ IS NOT NULL AND Cli.CNPJ <> '' THEN Cli.CNPJ ELSE ISNULL(Cli.CPF COLLATE SQL_Latin1_General_CP850_CI_AI, '00.000.000/0000-00') END AS CNPJCliente
                                    , CAST(ISNULL(P.VlrCausa,0) AS VARCHAR) AS Contingencia
                                    , ISNULL(A.NomeAdvogado,0) AS AdvogadoProcesso
                                    , CASE WHEN Co.CPF = '' THEN '0' ELSE ISNULL(Co.CPF, '00.000.000/0000-00') END AS CNPJEscritorioCorrespondente
                                    , PP.Status AS TipoParteContraria
                                    , CASE WHEN Co.ClienteExterno = 1 THEN '' ELSE Co.NomeCorrespondente END AS SetorInterno
                                    , D.UserCadastro
                                    , @Subtipo as Subtipo
                                    , ISNULL(D.UserAlteraAnd, '') AS UserAtualizacao
                                    , 'TotalWeb' AS OrigemAtualizacao
                                    , 'TotalWeb' AS OrigemCadastro
                                    , ISNULL(CAST(D.IdItemAc as VARCHAR(50)), '0') AS CodItem
                                    , ISNULL(D.Obs, 'Não informado') AS DescDiligencia
                                    , N.DescNucleo
                                    , cli.NomeInterno as NomeFantasia
                                    , Convert(Char(10), D.DataNelpAutoriza, 103) as DtAutorizacao
                                    , TbDespesas.TipoDiligencia
                                    , CAST(ISNULL(D.VlrContratado, 0) AS VARCHAR) AS ValorContratado
                                    ,  isnull(tbla.Descricao,'')  Tribunal
                                    ,  isnull(tbla.Endereco,'')  TribunalEndereco 
									,  isnull(tbla.Numero,'')    TribunalEnderecoNumero 
                                    ,  isnull(tbla.Bairro,'')    TribunalBairro  
									,  isnull(tbla.Complemento,'')        TribunalComplemento   
									,  isnull(tbla.Cep,'')        TribunalCep  
                                    , A.OAB AS OAB
                                    , Co.OAB AS OABCorrespondente
                                    , J.CodJurify as CodJurifyCompentecia
                                    , TbDespesas.CodJurify as CodJurifyTipoDiligencia
                                    , Cli.CobrancaAC AS CobrancaAC
                                    , Cli.ObrigarAvaliacaoPrepostoAC
                                    ,Co.CPF as CPFResponsavel
	                                , P.ProcEletronico
	                                , tp.TipoProcesso
                                    , P.IDProc
                                FROM tbProcessos P 
                                    LEFT JOIN tbPartesProcessos PP ON PP.IdProc = P.IDProc AND (PP.Cliente = 0 OR PP.Cliente IS NULL)
                                    LEFT JOIN tbPartes Pa ON Pa.IdParte = PP.IdParte                  
                                    INNER JOIN tbDiligencias D ON p.IDProc = D.IdProc
                                    INNER JOIN TbDespesas ON TbDespesas.IdDespesa = D.IdDespesa
                                    INNER JOIN tbJurisdicao J ON J.CodJurisdicao = P.CodJurisdicao
                                    INNER JOIN tbComarcas C ON C.IdComarca = P.IdComarca
                                    INNER JOIN tbClientes Cli ON Cli.IdCliente = P.IdCliente
                                    INNER JOIN tbAdvogados A ON A.CodAdvogado = P.CodAdvogado           
                                    INNER JOIN tbCorrespondentes Co ON Co.CodCorrespondente = D.IdCorrespondente
                                    LEFT JOIN tbUsuarios U ON U.Login = D.UserRespDiligencia
                                    LEFT JOIN tbTipoNucleo N ON P.IdNucleo = N.Id
                                    LEFT join tbLocalAudiencia tbla  on tbla.id =   D.IdLocal
                                    LEFT join tbCidades tbc on tbla.IdCidade = tbc.IdCidade
                                    LEFT join tbEstado tbe on tbla.IdEstado = tbe.IdEstado
	                                LEFT JOIN tbTipoProcesso tp on p.IdTipoProcesso = tp.IdTipoProcesso                                      
                                WHERE D.IdItemAC IS NOT NULL AND D.Id = {0} ", id), new { Subtipo = Subtipo ?? "" });


                }
                catch (Exception ex)
                {
                    // An exception gives an empty Audiencia, while no matching row gives null, so
                    // callers can tell the two results apart.
                    return new Audiencia();
                }
            }
        }
        /// <summary>
        /// Returns the IdItemAC of the TbPrazos row that the diligence points to through IdPrazos.
        /// ISNULL turns a NULL IdItemAC into 0. When the diligence or its prazo row is missing,
        /// ExecuteScalar&lt;int&gt; has no value and also returns 0. So 0 covers all three cases,
        /// and exceptions are not caught.
        /// </summary>
        public int GetCodPai(int codDiligencia)
        {
            var bd = new BDConn();
            using (SqlConnection sqlConn = new SqlConnection(bd.conn.ConnectionString))
            {
                bd.Dispose();

                return sqlConn.ExecuteScalar<int>(string.Format(@"select ISNULL(P.IdItemAC, 0) AS CodPaiDiligencia From tbdiligencias D
                              INNER JOIN TbPrazos P ON P.ID = D.IdPrazos
                              where D.Id = {0}", codDiligencia));
            }
        }
        /// <summary>
        /// Lists the document types linked to a diligence, joining tbDoctoDiligencia to
        /// tbTipoDoctoDiligencia to get each description and its Reincidencia flag. This method
        /// never throws. After a failure it returns whatever rows were read before the error, which
        /// may be none.
        /// </summary>
        public List<DoctoDiligencias> GetAllSelecionadasByIdDiligencia(int idDiligencia)
        {
            var lstDoctos = new List<DoctoDiligencias>();
            try
            {
                // The BDConn is built inside the outer try. If building it fails, control reaches
                // the empty outer catch and the empty list is returned.
                BDConn bd = new BDConn(new BDConn().CriarConexaoEntity());
                try
                {
                    // The connection is opened by hand here. It is closed both on the success path
                    // and in the inner catch.
                    bd.conn.Open();
                    StringBuilder sql = new StringBuilder();
                    sql.Append(string.Format(@"select d.ID, d.IdDiligencia, d.IdTipoDoctoDiligencia, t.Descricao as DescTipoDocumento, t.Reincidencia as Reincidencia 
                            from tbDoctoDiligencia d inner join tbTipoDoctoDiligencia t on d.IdTipoDoctoDiligencia = t.ID where IdDiligencia = {0}", idDiligencia));

                    SqlCommand cmdDoctos = new SqlCommand(sql.ToString(), bd.conn);
                    SqlDataReader rdrDoctos = cmdDoctos.ExecuteReader();

                    if (rdrDoctos.HasRows)
                    {
                        // HasRows guards the loop, and Read advances one row at a time. Each row
                        // becomes one DoctoDiligencias in the order the server returns them.
                        while (rdrDoctos.Read())
                        {
                            DoctoDiligencias doc = new DoctoDiligencias();

                            // Each column is checked against DBNull before its cast, so a NULL
                            // leaves the property at its default: 0, null or false. The direct
                            // casts require int, string and bool columns. Any other type throws
                            // InvalidCastException, which jumps to the inner catch and keeps the
                            // rows already added.
                            if (DBNull.Value != rdrDoctos["ID"])
                            {
                                doc.ID = (int)rdrDoctos["ID"];
                            }

                            if (DBNull.Value != rdrDoctos["IdDiligencia"])
                            {
                                doc.IdDiligencia = (int)rdrDoctos["IdDiligencia"];
                            }

                            if (DBNull.Value != rdrDoctos["IdTipoDoctoDiligencia"])
                            {
                                doc.IdTipoDoctoDiligencia = (int)rdrDoctos["IdTipoDoctoDiligencia"];
                            }

                            if (DBNull.Value != rdrDoctos["DescTipoDocumento"])
                            {
                                doc.DescTipoDocumento = (string)rdrDoctos["DescTipoDocumento"];
                            }

                            if (DBNull.Value != rdrDoctos["Reincidencia"])
                            {
                                doc.Reincidencia = (bool)rdrDoctos["Reincidencia"];
                            }

                            lstDoctos.Add(doc);
                        }
                    }

                    rdrDoctos.Close();
                    cmdDoctos.Dispose();
                    bd.conn.Close();
                    return lstDoctos;
                }
                catch (Exception ex)
                {
                    // On failure only the connection is closed. Control then falls through to the
                    // final return with the rows collected before the error.
                    bd.conn.Close();
                }
            }
            catch (Exception ex)
            {
            };

            // This return is reached only after an exception, because the success path returns
            // from inside the inner try.
            return lstDoctos;
        }
        /// <summary>
        /// Returns the ID of an andamento with Status 'Válido' for the given process and
        /// publication, or 0 when there is none. With several matches, ExecuteScalar takes the
        /// first row the server returns. The NOLOCK hint reads without taking shared locks, so
        /// uncommitted rows can be seen.
        /// </summary>
        public int GetIdAndamentoByIdProcAndCodPublicacao(int IdProc, int IdPublicacao)
        {
            var bd = new BDConn();
            using (SqlConnection sqlConn = new SqlConnection(bd.conn.ConnectionString))
            {
                bd.Dispose();
                return sqlConn.ExecuteScalar<int>(string.Format(@"select ID from TbAndamProcessual (Nolock) where IDProc = {0} and CodPublicacao = {1} and Status = 'Válido'", IdProc, IdPublicacao));
            }
        }
        /// <summary>
        /// Returns the distinct Diario values of rows with Status = 1.
        /// </summary>
        public List<string> GetDiariosNaoEnviaLia()
        {
            var bd = new BDConn();
            using (SqlConnection sqlConn = new SqlConnection(bd.conn.ConnectionString))
            {
                bd.Dispose();
                string queryString = @"select distinct Diario from tbDiarioPublicacaoNaoEnviaLia where Status = 1 ";

                var lstRetorno = sqlConn.Query<string>(queryString).AsList();

                // The Where clause drops empty strings but keeps NULL entries, because null != ""
                // is true.
                return lstRetorno != null ? lstRetorno.Where(x => x != "").ToList() : null;
            }
        }
        /// <summary>
        /// Turns any value into text for a query parameter. string.Format writes a null argument as
        /// an empty string, so parameters built this way are never null. A non-string value is
        /// formatted by its own ToString under the current culture, which decides the text a date
        /// is stored as.
        /// </summary>
        private static string ParaTextoSql(object valor)
        {
            return string.Format("{0}", valor);
        }
        /// <summary>
        /// Inserts one TbCobrancasCobMais row and returns its new identity, or 0 after any
        /// exception. The occurrence and address inserts below each take a parent id as
        /// IdCobrancaCobMais, and this identity supplies it, so the parent must be inserted first.
        /// SaldoDevedor, PastaContrato, both codes and DiasAtraso keep their own types, and every
        /// other field goes through ParaTextoSql.
        /// </summary>
        public int InsereInfosCobrancaCobMais(CobrancasCobMais Obj)
        {
            try
            {

                var bd = new BDConn();
                using (SqlConnection sqlConn = new SqlConnection(bd.conn.ConnectionString))
                {
                    bd.Dispose();
                    var parms = new DynamicParameters();

                    parms.Add("@SaldoDevedor", Obj.SaldoDevedor);
                    parms.Add("@PastaContrato", Obj.PastaContrato);
                    parms.Add("@CodContratoInterno", Obj.CodContratoInterno);
                    parms.Add("@CodClienteInterno", Obj.CodClienteInterno);
                    parms.Add("@NomeCliente", ParaTextoSql(Obj.NomeCliente));
                    parms.Add("@DocumentoCliente", ParaTextoSql(Obj.DocumentoCliente));
                    parms.Add("@NomeDevedor", ParaTextoSql(Obj.NomeDevedor));
                    parms.Add("@Carteira", ParaTextoSql(Obj.Carteira));
                    parms.Add("@NumeroContrato", ParaTextoSql(Obj.NumeroContrato));
                    parms.Add("@StatusContrato", ParaTextoSql(Obj.StatusContrato));
                    parms.Add("@DtUltimaAlteracaoContrato", ParaTextoSql(Obj.DtUltimaAlteracaoContrato));
                    parms.Add("@DtProximaTarefa", ParaTextoSql(Obj.DtProximaTarefa));
                    parms.Add("@DataInclusao", ParaTextoSql(Obj.DataInclusao));
                    parms.Add("@DiasAtraso", Obj.DiasAtraso);
                    parms.Add("@Mercadoria", ParaTextoSql(Obj.Mercadoria));
                    parms.Add("@Segmentacao", ParaTextoSql(Obj.Segmentacao));
                    parms.Add("@Operador", ParaTextoSql(Obj.Operador));


                    // VALUES are matched to the column list by position, not by name. @NomeCliente
                    // fills CREDOR, @DocumentoCliente fills CGCPF_DEV, @StatusContrato fills
                    // SituacaoFicha, @DtUltimaAlteracaoContrato fills DataSituacao,
                    // @DtProximaTarefa fills Agendamento and @SaldoDevedor fills Saldo. Adding or
                    // moving a column means putting its parameter in the same position.
                    // SCOPE_IDENTITY returns the identity created in this batch as a decimal,
                    // which Convert.ToInt32 narrows to int.
                    return Convert.ToInt32(sqlConn.ExecuteScalar(@"INSERT INTO dbo.TbCobrancasCobMais(PastaContrato, IDCON_CON, IDEMP_CON, CREDOR, CGCPF_DEV, NOME_DEV, Carteira, Contrato, SituacaoFicha, DataSituacao, Agendamento
	                            ,DataInclusao, DiasAtraso, Saldo, Mercadoria, Segmentacao, Operador)
                           VALUES(@PastaContrato, @CodContratoInterno, @CodClienteInterno, @NomeCliente, @DocumentoCliente, @NomeDevedor, @Carteira, 
                                @NumeroContrato, @StatusContrato, @DtUltimaAlteracaoContrato, @DtProximaTarefa, @DataInclusao, @DiasAtraso, 
                                @SaldoDevedor, @Mercadoria, @Segmentacao, @Operador)
                           SELECT SCOPE_IDENTITY()"
                           , parms));
                }

            }
            catch (Exception ex)
            {
                // 0 marks failure, so check the result before using it as IdCobrancaCobMais for
                // the child inserts.
                return 0;
            }
        }
        /// <summary>
        /// Inserts one occurrence row under the given parent id and returns its identity, or 0 on
        /// failure. By position, TipoOcorrencia fills Descr_OCO, DescricaoOcorrencia fills
        /// COMPL_AND, DtOcorrencia fills DTAND_AND and DtProximaTarefa fills DTAGE_AND. Every text
        /// value goes through ParaTextoSql, so a null is stored as ''.
        /// </summary>
        public int InsereOcorrenciasCobrancasCobMais(OcorrenciasCobrancasCobMais Obj, int IdCobrancaCobMais)
        {
            try
            {
                var bd = new BDConn();
                using (SqlConnection sqlConn = new SqlConnection(bd.conn.ConnectionString))
                {
                    bd.Dispose();

                    return Convert.ToInt32(sqlConn.ExecuteScalar(@"INSERT INTO dbo.TbOcorrenciasCobrancasCobMais(Descr_OCO, OrigemOcorrencia, COMPL_AND, DTAND_AND, DTAGE_AND, IdCobrancaCobMais)
                            VALUES (@TipoOcorrencia, @OrigemOcorrencia, @DescricaoOcorrencia,  @DtOcorrencia, @DtProximaTarefa, @IdCobrancaCobMais)
                        SELECT SCOPE_IDENTITY()", new
                    {
                        TipoOcorrencia = ParaTextoSql(Obj.TipoOcorrencia),
                        OrigemOcorrencia = ParaTextoSql(Obj.OrigemOcorrencia),
                        DescricaoOcorrencia = ParaTextoSql(Obj.DescricaoOcorrencia),
                        DtOcorrencia = ParaTextoSql(Obj.DtOcorrencia),
                        DtProximaTarefa = ParaTextoSql(Obj.DtProximaTarefa),
                        IdCobrancaCobMais
                    }));


                }

            }
            catch (Exception ex)
            {
                return 0;
            }
        }
        /// <summary>
        /// Inserts one debtor address under the given parent id and returns its identity, or 0 on
        /// failure. The VALUES list follows the column order, so UF fills ESTD and DocumentoDevedor
        /// fills CGCPF_DEV. Every text field goes through ParaTextoSql, so a missing field is
        /// stored as '' instead of NULL.
        /// </summary>
        public int InsereEnderecosCobrancasCobMais(EnderecosCobrancasCobMais Obj, int IdCobrancaCobMais)
        {
            try
            {
                var bd = new BDConn();
                using (SqlConnection sqlConn = new SqlConnection(bd.conn.ConnectionString))
                {
                    bd.Dispose();

                    return Convert.ToInt32(sqlConn.ExecuteScalar(@"INSERT INTO dbo.TbEnderecosCobrancasCobMais(NOME_DEV, CGCPF_DEV, LOGRA_END, NUMER_END, BAIRR_END, COMPL_END, CIDAD_END, CEP_END, ESTD, IdCobrancaCobMais)
                            VALUES(@NomeDevedor, @DocumentoDevedor,  @Logradouro, @Numero, @Bairro, @Complemento, @Cidade, @CEP, @UF, @IdCobrancaCobMais)
                        SELECT SCOPE_IDENTITY()"
                           , new
                           {
                               NomeDevedor = ParaTextoSql(Obj.NomeDevedor),
                               DocumentoDevedor = ParaTextoSql(Obj.DocumentoDevedor),
                               Logradouro = ParaTextoSql(Obj.Logradouro),
                               Numero = ParaTextoSql(Obj.Numero),
                               Bairro = ParaTextoSql(Obj.Bairro),
                               Complemento = ParaTextoSql(Obj.Complemento),
                               Cidade = ParaTextoSql(Obj.Cidade),
                               CEP = ParaTextoSql(Obj.CEP),
                               UF = ParaTextoSql(Obj.UF),
                               IdCobrancaCobMais
                           }));

                }

            }
            catch (Exception ex)
            {
                return 0;
            }
        }
        /// <summary>
        /// Inserts a cost row for a process. Today's date fills both Data and Dt_Libera, and
        /// UsuarioCadastro fills both UserCadastro and UserLibera, so the release date and user
        /// match the creation date and user. Status is the literal 'A' in the SQL. Null text
        /// arguments become "" through ??. Valor is sent as text for the server to convert, and a
        /// value it cannot convert ends in the catch with 0.
        /// </summary>
        public int InsereCustaProcessualFaturamentoCobMais(int IdProc, string Descricao, int IdDespesa, string TipoCusta, string UsuarioCadastro, string Origem, string Valor, string Obs)
        {
            try
            {

                // The date is sent as yyyy-MM-dd text, so the time of day is not kept.
                string strData = DateTime.Now.ToString("yyyy-MM-dd");

                var bd = new BDConn();
                using (SqlConnection sqlConn = new SqlConnection(bd.conn.ConnectionString))
                {
                    bd.Dispose();
                    return Convert.ToInt32(sqlConn.ExecuteScalar(@"INSERT INTO [dbo].[TbCustasProcessuais](IDProc, Data, Descricao, IdDespesa, Dt_Libera, UserLibera, Obs,  UserCadastro, Status, Tipo, Valor,  Origem)

                            VALUES(@IdProc, @Data, @Descricao, @IdDespesa, @Data, @UsuarioCadastro, 
                                    @Obs, @UsuarioCadastro, 'A', @TipoCusta, @Valor, 'COBMAIS')
                        SELECT SCOPE_IDENTITY()",
                                                                                        new
                                                                                        {
                                                                                            IdProc,
                                                                                            Data = strData,
                                                                                            Descricao = Descricao ?? "",
                                                                                            IdDespesa,
                                                                                            UsuarioCadastro = UsuarioCadastro ?? "",
                                                                                            Obs = Obs ?? "",
                                                                                            TipoCusta = TipoCusta ?? "",
                                                                                            Valor = Valor ?? ""
                                                                                        }));
                }


            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Inserts a full cost row from a Custa object and returns its identity, or 0 on failure.
        /// Before the insert it rewrites obj in place: empty date strings become null so their
        /// columns get NULL, Data and DtVencimento are parsed and reformatted, and PrestacaoContas
        /// becomes "true" or "false". These changes stay on the caller's object. Because "true" is
        /// not "Sim", passing the same object again stores false.
        /// </summary>
        public int InsereCustaProcessual(int IdProc, Custa obj, int idDespesa, string status)
        {
            try
            {

                string strData = DateTime.Now.ToString("yyyy-MM-dd");

                var bd = new BDConn();
                using (SqlConnection sqlConn = new SqlConnection(bd.conn.ConnectionString))
                {
                    bd.Dispose();

                    // Only an exact empty string becomes null here. A null stays null and goes in
                    // as NULL, while whitespace is passed on unchanged.
                    if (obj.DtLibera == "")
                    {
                        obj.DtLibera = null;
                    }
                    if (obj.DataPagamentoCP == "")
                    {
                        obj.DataPagamentoCP = null;
                    }
                    if (obj.DataPagamentoCR == "")
                    {
                        obj.DataPagamentoCR = null;
                    }
                    if (obj.DtBloqueio == "")
                    {
                        obj.DtBloqueio = null;
                    }
                    if (obj.DtCancela == "")
                    {
                        obj.DtCancela = null;
                    }
                    // Convert.ToDateTime parses with the current culture. Under a day-first
                    // culture, "05/11/" text reads as day 5 of month 11, and under a month-first
                    // culture as day 11 of month 5. Text that does not parse throws
                    // FormatException and ends in the catch with 0. A null Data does not equal "",
                    // so Convert.ToDateTime receives it, returns DateTime.MinValue, and the value
                    // becomes "0001-01-01".
                    if (obj.Data == "")
                    {
                        obj.Data = null;
                    }
                    else
                    {
                        obj.Data = Convert.ToDateTime(obj.Data).ToString("yyyy-MM-dd");
                    }
                    // The same parsing rules as Data apply. The resulting text fills both
                    // DtPrevPagto and DtVencimento.
                    if (obj.DtVencimento == "")
                    {
                        obj.DtVencimento = null;
                    }
                    else
                    {
                        obj.DtVencimento = Convert.ToDateTime(obj.DtVencimento).ToString("yyyy-MM-dd");
                    }
                    // Only the exact text "Sim" counts as yes. "sim", "true" and null all become
                    // "false".
                    if (obj.PrestacaoContas == "Sim")
                    {
                        obj.PrestacaoContas = "true";
                    }
                    else
                    {
                        obj.PrestacaoContas = "false";
                    }
                    // NumGuia is computed in the same batch as one more than the highest existing
                    // NumGuia. It is 1 when the table is empty or every NumGuia is NULL, because
                    // MAX skips NULLs and ISNULL turns the result into 0. The INSERT column list
                    // and the SELECT list match by position. Descricao comes from CobrancaDe,
                    // NumDoc from NumeroDocumentoCR, UserCancelaCP from UserCancela, and Status
                    // and IdDespesa come from the method arguments.
                    return Convert.ToInt32(sqlConn.ExecuteScalar(@"DECLARE @ValorSelect int
                set @ValorSelect = (SELECT isnull(MAX(NumGuia),0)+1 as NumGuia from tbCustasProcessuais)
                INSERT INTO [dbo].[TbCustasProcessuais]
               ([Pasta]
               ,[Descricao]
               ,[Data]
               ,[Valor]
               ,[Status]
               ,[Obs]
               ,[NumDoc]
               ,[Tipo]
               ,[IDProc]
               ,[Dt_Libera]
               ,[UserCadastro]
               ,[UserLibera]
               ,[NumDocCP]
               ,[DtPgtoCP]
               ,[DtPgtoCR]
               ,[BloqueioCR]
               ,[MotivoBloqueio]
               ,[DtPrevPagto]
               ,[UserBloqueio]
               ,[DtBloqueio]
               ,[UserCancelaCP]
               ,[DtCancelaCP]
               ,[NumGuia]
               ,[Origem]
               ,[DtVencimento]
                ,[NumeroDocumento]
                ,[NumeroCodBarras]
                ,[IdDespesa]
                ,[PrestacaoContas]
                ,[Urgente]
                ,IdExterno )
               SELECT @Pasta AS Pasta,
                     @Descricao AS Descricao,
                     @Data AS Data,
                     @Valor AS Valor,
                     @Status AS Status,
                     @Obs AS Obs,
                     @NumDoc AS NumDoc,
                     @Tipo AS Tipo,
                     @IDProc AS IDProc,
                     @Dt_Libera AS Dt_Libera,
                     @UserCadastro AS UserCadastro,
                     @UserLibera AS UserLibera,
                     @NumDocCP AS NumDocCP,
                     @DtPgtoCP AS DtPgtoCP,
                     @DtPgtoCR AS DtPgtoCR,
                     @BloqueioCR AS BloqueioCR,
                     @MotivoBloqueio AS MotivoBloqueio,
                     @DtPrevPagto AS DtPrevPagto,
                     @UserBloqueio AS UserBloqueio,
                     @DtBloqueio AS DtBloqueio,
                     @UserCancelaCP AS UserCancelaCP,
                     @DtCancelaCP AS DtCancelaCP,
                      @ValorSelect AS NumGuia,
                     @Origem AS Origem,
                     @DtVencimento AS DtVencimento,
                     @NumeroDocumento AS NumeroDocumento,
                     @NumeroCodBarras AS NumeroCodBarras,
                     @IdDespesa AS IdDespesa,
                     @PrestacaoContas AS PrestacaoContas,
                     @Urgente AS Urgente,
                    @IdExterno AS IdExterno
                SELECT SCOPE_IDENTITY()"
                                                        , new
                                                        {
                                                            Pasta = obj.Pasta,
                                                            Descricao = obj.CobrancaDe,
                                                            Data = obj.Data,
                                                            Valor = obj.Valor,
                                                            Status = status,
                                                            Obs = obj.Obs,
                                                            NumDoc = obj.NumeroDocumentoCR,
                                                            Tipo = obj.Tipo,
                                                            IDProc = IdProc,
                                                            Dt_Libera = obj.DtLibera,
                                                            UserCadastro = obj.UserCadastro,
                                                            UserLibera = obj.UserLibera,
                                                            NumDocCP = obj.NumeroDocumentoCP,
                                                            DtPgtoCP = obj.DataPagamentoCP,
                                                            DtPgtoCR = obj.DataPagamentoCR,
                                                            BloqueioCR = obj.BloqueioCR,
                                                            MotivoBloqueio = obj.MotivoBloqueio,
                                                            DtPrevPagto = obj.DtVencimento,
                                                            UserBloqueio = obj.UserBloqueio,
                                                            DtBloqueio = obj.DtBloqueio,
                                                            UserCancelaCP = obj.UserCancela,
                                                            DtCancelaCP = obj.DtCancela,
                                                            Origem = obj.Origem,
                                                            DtVencimento = obj.DtVencimento,
                                                            NumeroDocumento = obj.NumeroDocumento,
                                                            NumeroCodBarras = obj.NumeroCodBarras,
                                                            IdDespesa = idDespesa,
                                                            PrestacaoContas = obj.PrestacaoContas,
                                                            Urgente = obj.Urgente,
                                                            IdExterno = obj.IdExterno
                                                        }));
                }


            }
            catch (Exception ex)
            {
                // Every failure returns 0, including a Data or DtVencimento that cannot be parsed.
                return 0;
            }
        }
        /// <summary>
        /// Returns the IdProc for a folder number, or 0 when none exists, because
        /// QueryFirstOrDefault&lt;int&gt; falls back to default(int). When several processes share
        /// a Pasta, the first row returned is used. Exceptions reach the caller.
        /// </summary>
        public int GetIdProcByPasta(int Pasta)
        {
            using (SqlConnection sqlConn = new SqlConnection(new BDConn().conn.ConnectionString))
            {
                return sqlConn.QueryFirstOrDefault<int>(string.Format("SELECT IdProc FRom tbProcessos where Pasta = {0}", Pasta));
            }
        }
        #endregion dbADM

    }

}
