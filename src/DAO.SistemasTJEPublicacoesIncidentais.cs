/*
 * Data-access methods on the shared DAO class that run parameterized Dapper queries against SQL
 * Server for court-system lookups, progress-entry updates, process lookups, parameters, client
 * deadline rules and incidental publications. Each method opens its own SqlConnection from the
 * BDConn connection string and closes it before returning. Publications inserted by
 * InserePublicacaoIncidental can be looked up again by ObterPublicacaoIncidentalPeloCodIntegracao.
 * Rows that are not yet distributed are returned by GetPublicacoesNaoDistribuidas. Many methods
 * catch every exception and return 0, false or null, so callers cannot tell a failure from an
 * empty result.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ralsaRa.Model.Cadastros;
using ralsaRa.Model.WebJur;

namespace ralsaRa.Model
{


    public partial class DAO 
    {



        /// <summary>
        /// Returns active court systems (Status = 1) ordered by Descricao. Renames Id to
        /// IdSistemaTJ so it maps onto SistemasTJ. A null or empty descricao returns the whole
        /// active list.
        /// </summary>
        public List<SistemasTJ> GetListaSistemaTJ(string descricao = "")
        {
            using (SqlConnection con = new SqlConnection(new BDConn().conn.ConnectionString))
            {
                DynamicParameters p = new DynamicParameters();

                if (!string.IsNullOrEmpty(descricao))
                {
                    // The value goes to LIKE with no wildcards added. It matches the trimmed
                    // column ignoring case and accents under Latin1_General_CI_AI. Only a caller
                    // that includes % or _ gets a pattern match.
                    p.Add("@Descricao", descricao.Trim());
                    return con.Query<SistemasTJ>($@"Select Id as IdSistemaTJ,UF,Descricao from tbsistemastj where
                                                                Trim(Descricao) like @Descricao COLLATE Latin1_General_CI_AI and 
                                                                Status = 1 order by Descricao", p).ToList();
                }
                else
                {
                    return con.Query<SistemasTJ>($@" Select Id as IdSistemaTJ,UF,Descricao from tbsistemastj where status = 1 order by Descricao", p).ToList();
                }
            }
        }

        /// <summary>
        /// Resolves an active court system's Id from an exact description and a state code. Returns
        /// 0 when nothing matches or the query throws.
        /// </summary>
        public int GetSistemaTJByDesc(string desc, string UF)
        {
            try
            {

                using (SqlConnection con = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    var p = new DynamicParameters();
                    p.Add("@Descricao", desc);
                    // The state code is trimmed and upper-cased to match UPPER(Trim(UF)) on the
                    // column side. A null UF becomes "", which only matches rows whose UF is blank
                    // after trimming.
                    p.Add("@UF", UF != null ? UF.Trim().ToUpper() : "");

                    var r = con.Query<int>($@" Select Id from tbsistemastj where Descricao = @Descricao and UPPER(Trim(UF)) = @UF and Status = 1 ", p);

                    // If several rows match, the first one the database returns is used.
                    if (r != null && r.Any())
                        return r.FirstOrDefault();
                    else
                        return 0;
                }
            }
            catch (Exception ex)
            {

                return 0;
            }
        }

        /// <summary>
        /// Returns the given id back only when that row is active and belongs to the given state.
        /// Otherwise it returns 0, including on exceptions, so it works as an existence check.
        /// </summary>
        public int GetSistemaTJ(int id, string UF)
        {
            try
            {

                using (SqlConnection con = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    var p = new DynamicParameters();
                    p.Add("@Id", id);
                    p.Add("@UF", UF != null ? UF.Trim().ToUpper() : "");

                    var r = con.Query<int>($@" Select Id from tbsistemastj where Id = @Id and UPPER(Trim(UF)) = @UF and Status = 1 ", p);

                    if (r != null && r.Any())
                        return r.FirstOrDefault();
                    else
                        return 0;
                }
            }
            catch (Exception ex)
            {

                return 0;
            }
        }


        public bool CancelarLiberacaoAutomaticaAndamentoAtos(Andamentos obj) 
        {
            string Sql = @"UPDATE TbAndamProcessual SET                            
                               DataAltera = @DataAltera,
                               IdUserAltera = @IdUserAltera,
                               UserAltera = @UserAltera,
                               Status = @Status,
                               Hon_Pendente = @Hon_Pendente,
                               UserLibera = @UserLibera,
                               Data = @Data,
                               LiberacaoAutomaticaCodAndamProcessual = @LiberacaoAutomaticaCodAndamProcessual,
                               LiberacaoAutomaticaIdPrazo = @LiberacaoAutomaticaIdPrazo,
                               LiberacaoAutomaticaIdJustificativaPrazoProcesso = @LiberacaoAutomaticaIdJustificativaPrazoProcesso
                                where Id = @Id";

            var p = new DynamicParameters();
            p.Add("@DataAltera", obj.DataAltera);
            p.Add("@IdUserAltera", obj.IdUserAltera);
            p.Add("@UserAltera", obj.UserAltera);
            p.Add("@Status", obj.Status);
            p.Add("@Hon_Pendente", obj.Hon_Pendente);
            p.Add("@UserLibera", obj.UserLibera);
            p.Add("@Data", obj.Data);
            p.Add("@LiberacaoAutomaticaCodAndamProcessual", obj.LiberacaoAutomaticaCodAndamProcessual);
            p.Add("@LiberacaoAutomaticaIdPrazo", obj.LiberacaoAutomaticaIdPrazo);
            p.Add("@LiberacaoAutomaticaIdJustificativaPrazoProcesso", obj.LiberacaoAutomaticaIdJustificativaPrazoProcesso);
            p.Add("@Id", obj.CodAndamento);

            var c = new BDConn();
            using (SqlConnection cn = new SqlConnection(c.conn.ConnectionString))
            {
                // BDConn is disposed as soon as its connection string has been handed to the
                // SqlConnection. The query below uses only the SqlConnection, which Dapper opens
                // on demand.
                c.Dispose();
                return cn.Execute(Sql, p) > 0;
            }
        }

        /// <summary>
        /// Sets CodMateria on one process. Returns false without touching the database when the
        /// code converts to 0 or less.
        /// </summary>
        public bool AtualizarCodMateria(string CodMateria, int IdProc)
        {
            try
            {
                // A null string converts to 0 and returns false. Non-numeric text throws
                // FormatException, which the catch turns into false. For example, "12" passes and
                // updates the row.
                if(Convert.ToInt32(CodMateria) > 0)
                {

                    BDConn c = new BDConn();
                    using (SqlConnection cn = new SqlConnection(c.conn.ConnectionString))
                    {
                        c.Dispose();
                        string Sql = "UPDATE tbProcessos SET CodMateria = @CodMateria WHERE IdProc = @IdProc";
                        DynamicParameters p = new DynamicParameters();

                        p.Add("@CodMateria", CodMateria);
                        p.Add("@IdProc", IdProc);

                        return cn.Execute(Sql, p) > 0;
                    }
                }
                return false;

            }
            catch (Exception ex)
            {

                return false;
            }
          
        }

        /// <summary>
        /// Loads every process, ordered by Pasta, for the HigienizacaoProcessos shape. Linked
        /// process numbers, client parties and opposing parties are each flattened into one
        /// comma-separated string. Returns null if the query fails.
        /// </summary>
        public List<HigienizacaoProcessos> ObterTodosOsProcessos(int lote = 5000)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    // Each STUFF(... FOR XML PATH('')) prefixes every item with ", " and then
                    // removes the first two characters. Rows A and B give ", A, B", which becomes
                    // "A, B". ISNULL turns a process with no rows into "". ParteContraria keeps
                    // non-client parties whose Status differs from every status held by a client
                    // party of the same process. The LEFT JOINs leave Cliente and UF null when the
                    // process has no client or comarca row.
                    return con.Query<HigienizacaoProcessos>(@" SELECT P.NumProcessoCNJ, P.NumProcesso, P.Pasta, 

                        isnull( STUFF((
                            SELECT ', ' +Upper( PV.Processo) 
                            FROM TbProcessosVinculados PV
                            WHERE PV.IDProcVinculado = P.IDProc
    
                            FOR XML PATH('')), 1, 2, ''
                        ),'' ) AS Vinculados, 

                        isnull( STUFF((
                            SELECT ', ' +Upper( Pa.NomeParte) 
                            FROM tbPartesProcessos PP
	                        INNER JOIN TbPartes Pa ON PP.IdParte = Pa.IdParte 
                            WHERE PP.IDProc = P.IDProc AND PP.Status <> '1' AND Cliente = 1
    
                            FOR XML PATH('')), 1, 2, ''
                        ),'' ) AS ParteCliente, 

                        isnull( STUFF((
                            SELECT ', ' +Upper( Pa.NomeParte) 
                            FROM tbPartesProcessos PP
	                        INNER JOIN TbPartes Pa ON PP.IdParte = Pa.IdParte 
                            WHERE PP.IDProc = P.IDProc AND PP.Status <> '1' AND Cliente = 0 AND PP.Status NOT IN (Select Status From TbPartesProcessos PP1 WHERE PP1.IDProc = PP.IDProc AND PP1.Status <> '1' AND PP1.Cliente = 1)
    
                            FOR XML PATH('')), 1, 2, ''
                        ),'' ) AS ParteContraria, 

                        C.NomeInterno AS Cliente, Co.UF

                        FROM tbProcessos P 
                        LEFT JOIN TbClientes C ON P.IdCliente = C.IdCliente
                        LEFT JOIN TbComarcas Co ON P.IdComarca = Co.IdComarca

                        order by pasta ").AsList();
                }

            }
            catch (Exception ex)
            {

                return null;
            }          
        }


        /// <summary>
        /// Finds processes by number, tolerating different punctuation. Returns null on any
        /// exception, including a null NumProcesso, whose Replace call throws inside the try.
        /// </summary>
        public List<MinProcesso> ObterPastaPeloNumProcesso(string NumProcesso)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    DynamicParameters param = new DynamicParameters();
                    param.Add("@NumProcesso", NumProcesso);
                    // Removes '-', '.' and '/' so formatted and bare numbers compare equal. For
                    // example, "0001234-56.2020.8.26.0100" becomes "00012345620208260100". The SQL
                    // strips the same characters from NumProcesso and NumProcessoCNJ, and also
                    // accepts an exact match on the raw NumProcesso.
                    param.Add("@NumProcessoFormatado", NumProcesso.Replace("-", "").Replace(".", "").Replace("/", ""));

                    return con.Query<MinProcesso>($@" Select Pasta,NumProcesso, NumProcessoCNJ, Tn.DescNucleo as Nucleo
                                                        from tbprocessos p left join tbTipoNucleo tn on p.idNucleo = tn.Id                                                            
                                                        where 
                                                            (Replace(Replace(Replace(NumProcesso, '-', ''), '.', ''), '/', '') =  @NumProcessoFormatado or NumProcesso = @NumProcesso OR Replace(Replace(Replace(NumProcessoCNJ, '-', ''), '.', ''), '/', '') =  @NumProcessoFormatado)  ", param).AsList();
                }
            }
            catch (Exception ex)
            {

                return null;
            }


        }


        /// <summary>
        /// Reads one configuration value by its description. QueryFirstOrDefault yields null when
        /// no row exists, and the catch also yields null. The NOLOCK hint reads without waiting on
        /// shared locks.
        /// </summary>
        public string GetParametroByDesc(string nomeParametro)
        {
            try
            {


                using (SqlConnection con = new SqlConnection(new BDConn().conn.ConnectionString))
                {

                    string Sql = @"SELECT  ValorParametro
                        from tbParametro (nolock)
                        WHERE  DescParametro = @descParametro";

                    DynamicParameters param = new DynamicParameters();
                    param.Add("@descParametro", nomeParametro, DbType.String);

                    return con.QueryFirstOrDefault<string>(Sql, param);

                }
            }
            catch (Exception ex)
            {

                return null;
            }
            
        }

        /// <summary>
        /// Lists a client's deadline-type rules for one office position, each with the Peremptorio
        /// flag from TbAcoes. Rules whose CodTipoPrazo has no TbAcoes row are dropped by the inner
        /// join. Returns null on failure.
        /// </summary>
        public List<TiposPrazosCliente> GetAllByCodClienteAndPosicaoEscritorio(int codCliente, string polo)
        {
            try
            {
                if (!string.IsNullOrEmpty(polo))
                {
                    // Only the first character is compared against PosicaoEscritorio, so "Ativo"
                    // is sent as "A". A null or empty polo is sent as "".
                    polo = polo.Substring(0, 1);
                }
                using (SqlConnection con = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    string sql = @"SELECT  
                                    tpc.Id 
                                    ,tpc.CodCliente
						            ,tpc.CodTipoPrazo				
						            ,tpc.PosicaoEscritorio
						            ,tpc.IdUserCadastra				
						            ,tpc.DtCadastra
						            ,tpc.IdUserEdita				
						            ,tpc.DtEdita
                                    ,a.Peremptorio
					        FROM TbTiposPrazosCliente tpc
                                INNER JOIN TbAcoes a on tpc.CodTipoPrazo = a.CodAcoes
                                WHERE CodCliente = @CodCliente AND PosicaoEscritorio = @Polo";

                    DynamicParameters param = new DynamicParameters();
                    param.Add("@CodCliente", codCliente);
                    param.Add("@Polo", polo ?? "");

                    return con.Query<TiposPrazosCliente>(sql, param).AsList();
                }
            }
            catch (Exception ex)
            {

                return null;
            }
            
        }
        /// <summary>
        /// Returns the id of a stored publication for a given provider publication code and
        /// process, or 0 when none exists. The lookup filters on CodPublicacaoWebJur and IdProc
        /// only, which are the columns InserePublicacaoIncidental fills from
        /// CodPublicacaoInformador and PastaMax.
        /// </summary>
        public int ObterPublicacaoIncidentalPeloCodIntegracao(string codIntegracao, string CodPublicacaoInformador, string idproc)
        {
            int? codPublicacao = 0;

            BDConn c = new BDConn();
            using (SqlConnection cn = new SqlConnection(c.conn.ConnectionString))
            {

                var p = new DynamicParameters();
                p.Add("@codIntegracao", codIntegracao);
                p.Add("@CodPublicacaoInformador", CodPublicacaoInformador);
                p.Add("@idproc", idproc);


                c.Dispose();
                // QueryFirstOrDefault<int> gives 0 when no row comes back, and the check below
                // also turns any non-positive id into 0.
                codPublicacao = (cn.QueryFirstOrDefault<int>
                    ("SELECT ID FROM TbPublicacaoWs WHERE CodPublicacaoWebJur = @CodPublicacaoInformador AND IdProc = @idproc ", p));

            }
            return (codPublicacao <= 0) ? 0 : (int)codPublicacao;
        }
        /// <summary>
        /// The argument is matched against IdProc. InserePublicacaoIncidental writes PastaMax into
        /// both IdProc and Pasta, so the two hold the same value for those rows. Returns 0 when the
        /// process is missing or its IdNucleo is not positive.
        /// </summary>
        public int ObterTipoNucleoProcessoPelaPasta(int pastaMax)
        {
            int? tipoNucleo = 0;

            BDConn c = new BDConn();
            using (SqlConnection cn = new SqlConnection(c.conn.ConnectionString))
            {

                var p = new DynamicParameters();
                p.Add("@idproc", pastaMax);



                c.Dispose();
                tipoNucleo = (cn.QueryFirstOrDefault<int>
                    ("SELECT IdNucleo FROM TbProcessos WHERE IdProc = @idproc ", p));

            }
            return (tipoNucleo <= 0) ? 0 : (int)tipoNucleo;
        }

        /// <summary>
        /// Same lookup as ObterTipoNucleoProcessoPelaPasta, but it returns the process's IdCliente,
        /// or 0 when the process is missing or the value is not positive.
        /// </summary>
        public int ObterClienteProcessoByPasta(int pastaMax)
        {
            int? idCliente = 0;

            BDConn c = new BDConn();
            using (SqlConnection cn = new SqlConnection(c.conn.ConnectionString))
            {

                var p = new DynamicParameters();
                p.Add("@idproc", pastaMax);



                c.Dispose();
                idCliente = (cn.QueryFirstOrDefault<int>
                    ("SELECT IdCliente FROM TbProcessos WHERE IdProc = @idproc ", p));

            }
            return (idCliente <= 0) ? 0 : (int)idCliente;
        }
        /// <summary>
        /// Inserts one incidental publication with a fixed origin label and StatusPublicacao = 1.
        /// Returns the new row id. Exceptions propagate to the caller.
        /// </summary>
        public int InserePublicacaoIncidental(Publicacoes publicacoesIncidentais)
        {
            var retorno = 0;
            var c = new BDConn();
            using (SqlConnection cn = new SqlConnection(c.conn.ConnectionString))
            {
                c.Dispose();


                // @Pasta fills both IdProc and Pasta, and @NomeVinculo fills both GrupoPesquisa
                // and Nome. The CNJ number goes into Processo and the court description goes into
                // Obs. SELECT SCOPE_IDENTITY() returns the identity created by this INSERT in the
                // same batch.
                string SQL = @"INSERT INTO tbPublicacaoWS (Data, IdProc, Pasta, GrupoPesquisa, Codigo, Nome, Processo, Pagina, Diario, Obs, Texto, Origem, DtBuscaPublicacaoWs, CodPublicacaoWebJur, StatusPublicacao)
                                VALUES (@DataPublicacao, @Pasta, @Pasta, @NomeVinculo, @CodIntegracao, @NomeVinculo, @NumProcesso, @Pagina, @Diario, @VaraDescricao, @Texto, 'EBTech', @DtBuscaPublicacaoWs, @CodPublicacao, 1)
                               SELECT SCOPE_IDENTITY()";

                DynamicParameters param = new DynamicParameters();

                param.Add("@DataPublicacao", publicacoesIncidentais.DataPublicacao);
                param.Add("@NomeVinculo", publicacoesIncidentais.NomeVinculo);
                param.Add("@CodIntegracao", publicacoesIncidentais.CodIntegracao);
                param.Add("@NumProcesso", publicacoesIncidentais.CNJ);
                param.Add("@Pagina", publicacoesIncidentais.PaginaInicial);
                param.Add("@Diario", publicacoesIncidentais.Diario);
                param.Add("@VaraDescricao", publicacoesIncidentais.VaraDescricao);
                param.Add("@Texto", publicacoesIncidentais.TextoPublicacao);
                param.Add("@CodPublicacao", publicacoesIncidentais.CodPublicacaoInformador);
                param.Add("@Pasta", publicacoesIncidentais.PastaMax);
                param.Add("@DtBuscaPublicacaoWs", publicacoesIncidentais.DtBuscaPublicacaoWs);


                // SCOPE_IDENTITY comes back as a decimal, so Convert.ToInt32 narrows it to the int
                // id.
                retorno = Convert.ToInt32(cn.ExecuteScalar(SQL, param));

            }
            return retorno;
        }

        /// <summary>
        /// Returns publications that still have no deadline posted, no publication type, no
        /// responsible lawyer and no discard date, optionally narrowed by download time and origin.
        /// The LEFT JOIN keeps publications without a matching process and leaves IdNucleo null for
        /// them.
        /// </summary>
        public List<Publicacoes> GetPublicacoesNaoDistribuidas(string origem, string horaDownload = "")
        {
            var c = new BDConn();
            using (SqlConnection cn = new SqlConnection(c.conn.ConnectionString))
            {
                c.Dispose();
                var sqlWhere = new List<string>();
                var param = new DynamicParameters();

                var dataCorte = DateTime.Now;
                if (!string.IsNullOrEmpty(horaDownload))
                    dataCorte = Convert.ToDateTime(horaDownload);
                dataCorte = dataCorte.AddDays(-90); // Adiciona uma margem de segurança de 3 meses

                // The cutoff only becomes a filter when horaDownload is given, so the DateTime.Now
                // starting value never reaches the SQL. A horaDownload parsed as moment T keeps
                // rows with DtBuscaPublicacaoWs at or after T minus 90 days.
                if (!string.IsNullOrEmpty(horaDownload))
                {
                    sqlWhere.Add("DtBuscaPublicacaoWs >= @HoraDownload");
                    param.Add("@HoraDownload", dataCorte);
                }

                if (!string.IsNullOrEmpty(origem))
                {
                    // The origin is a prefix match: "X" also returns rows whose Origem starts with
                    // "X".
                    sqlWhere.Add("Origem LIKE @Origem + '%'");
                    param.Add("@Origem", origem);
                }

                // The optional conditions are joined with AND and inserted between the fixed
                // filters. With no optional conditions, only the fixed filters apply. Only these
                // fixed fragments are interpolated; the user-supplied values stay as parameters.
                var sql = $@"
                    SELECT 
                        pub.Id
                        ,pub.IdProc
                        ,p.IdNucleo
                        ,pub.Pasta
                        ,pub.Origem
                        ,pub.Data
                        ,pub.Processo
                        ,pub.Diario
                        ,pub.Texto
                        ,pub.DtBuscaPublicacaoWs
                        ,pub.CodTipoPublicacao
                        ,pub.CodPublicacaoWebJur
                        ,pub.StatusPublicacao
                        ,pub.IdAdvogadoResponsavel
                    FROM tbPublicacaoWS pub
                    LEFT JOIN TbProcessos p ON p.IDProc = pub.IdProc
                    WHERE (PrazoLancado IS NULL OR PrazoLancado = 0) {(sqlWhere.Count() > 0 ? " AND " + string.Join(" AND ", sqlWhere) : "")} AND CodTipoPublicacao IS NULL AND IdAdvogadoResponsavel IS NULL AND DtDescarte IS NULL";

                return cn.Query<Publicacoes>(sql, param).ToList();


            }
        }







    }
}
