/*
 * Reads and writes publication responsibles, deadline types and their auxiliary items, legal
 * natures, holidays and deadline records in SQL Server, mostly through Dapper. Each method builds
 * its own SQL text, either with DynamicParameters or with values written straight into the string,
 * and opens its own SqlConnection from the connection string held by BDConn. No state is shared
 * between calls, and the methods can be called in any order. Many methods catch any exception and
 * return null, 0 or false, so to a caller a failure looks the same as having no data.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using Dapper;

namespace ralsaRa.Model
{
    public partial class DAO
    {
        /// <summary>
        /// DAO de responsáaveis pelas publicacoes
        /// </summary>
        /// <param name="inativos">RETORNA INATIVOS OU TODOS OS RESPONSÁVEIS</param>
        /// <param name="idTipoNucleo">PASSAR 0 PARA RETORNAR TODOS NÚCLEOS E PASSAR -1 PARA LISTAR RESPONSAVEL SEM NÚCKEIS CADASTRADOS</param>
        /// <param name="receberNaoIdentificadas">FILTRO PUBLICACOES NÃO IDENTIFICADAS</param>
        /// <param name="idsTipoNucleo">LISTAGEM DE IDs DE NUCLEOS TIPO INT</param>
        /// <param name="IdCliente">ID D ECLIENTE A SER FILTRADO NO RETORNO DOS RESPONSÁVEIS</param>
        public List<PublicacoesResponsaveis> ObterTodosResponsaveis(bool inativos = false, int idTipoNucleo = 0, bool? receberNaoIdentificadas = null, List<int> idsTipoNucleo = null, int IdCliente = 0)
        {
            // Holds only the values bound by the branches below; the núcleo id list and the -1
            // case are written into the SQL text instead.
            var parameters = new DynamicParameters();

            // Each entry is one predicate, and they are joined with AND after the FROM clause; if
            // the list is empty, no WHERE is added.
            var where = new List<String>();

            //FILTRO RESPONSÁVEIS INATIVOS OU ATIVOS
            if (!inativos)
            {
                where.Add(" p.Status = 1");
            }

            // -1 keeps responsibles with no linked núcleo, because the STUFF/FOR XML concatenation
            // used for the Nucleo column yields NULL when the subquery has no rows. A positive
            // idTipoNucleo takes priority over idsTipoNucleo, so the list only applies when
            // idTipoNucleo is neither -1 nor positive.
            if (idTipoNucleo == -1)
            {
                where.Add(" STUFF((SELECT ' / ' + CAST(tn.DescNucleo AS VARCHAR) FROM tbTipoNucleo tn INNER JOIN TbPubResponsaveisNucleos ptn ON ptn.IdTipoNucleo = tn.Id " +
                    " WHERE ptn.CodAdvogado = a.CodAdvogado FOR XML PATH ('')), 1, 3, '' ) is null ");
            }
            else if (idTipoNucleo > 0)
            {
                where.Add(" prn.IdTipoNucleo = @IdTipoNucleo ");
                parameters.Add("@IdTipoNucleo", idTipoNucleo);
            }
            else if (idsTipoNucleo != null && idsTipoNucleo.Count() > 0)
            {
                where.Add(" prn.IdTipoNucleo IN (" + String.Join(",", idsTipoNucleo) + ") ");
            }

            // prc comes from a LEFT JOIN, so a responsible with no client link has prc.IdCliente
            // NULL and is dropped when this filter is on.
            if(IdCliente > 0)
            {
                where.Add(" (prc.IdCliente = @IdCliente) ");
                parameters.Add("@IdCliente", IdCliente);
            }

            //FILTRO NÃO IDENTIFICADAS
            if(receberNaoIdentificadas != null)
            {
                // true keeps only flag 1; false treats NULL the same as 0; a null argument skips
                // this filter entirely.
                if (receberNaoIdentificadas == true)
                {
                    where.Add(" p.ReceberNaoIdentificadas = 1 ");
                }
                else
                {
                    where.Add(" (p.ReceberNaoIdentificadas = 0 OR p.ReceberNaoIdentificadas IS NULL) ");
                }
            }
            
            // The joins to tbPublicacaoWS, client links and núcleo links can repeat a responsible
            // once per matching row; none of their columns are selected, so DISTINCT folds those
            // repeats back into one. QtdPublicacoes counts the lawyer's pending publications: no
            // deadline launched, no publication type and not discarded. ORDER BY 1 sorts by that
            // count, lowest first.
            var sql = @"
                SELECT DISTINCT
                    (SELECT COUNT(Id) FROM tbPublicacaoWS WHERE IdAdvogadoResponsavel = a.CodAdvogado AND (PrazoLancado IS NULL OR PrazoLancado = 0) AND CodTipoPublicacao IS NULL AND DtDescarte IS NULL) AS QtdPublicacoes,
                    p.Id,
                    p.IdAdvogado,
	                a.NomeAdvogado AS Advogado,
                    STUFF((SELECT ' / ' + CAST(tn.DescNucleo AS VARCHAR(MAX)) FROM tbTipoNucleo tn INNER JOIN TbPubResponsaveisNucleos ptn ON ptn.IdTipoNucleo = tn.Id 
                    WHERE ptn.CodAdvogado = a.CodAdvogado FOR XML PATH ('')), 1, 3, '' ) Nucleo,
                    a.UserAdv,
                    p.IdUserCadastra,
                    p.DtUserCadastra,
                    uc.Login AS LoginUserCadastra,
                    p.IdUserEdita,
                    p.DtUserEdita,
                    ue.Login AS LoginUserEdita,
                    p.IdUserInativa,
                    p.DtUserInativa,
                    ui.Login AS LoginUserInativa,
                    p.IdUserReativa,
                    p.DtUserReativa,
                    ur.Login AS LoginUserReativa,
                    p.Status,
                    p.ReceberNaoIdentificadas
                FROM TbPublicacaoResponsaveis p
                INNER JOIN TbAdvogados a ON a.CodAdvogado = p.IdAdvogado
                LEFT JOIN tbPublicacaoWS pws on pws.IdAdvogadoResponsavel =  p.IdAdvogado
                LEFT JOIN tbUsuarios uc ON p.IdUserCadastra = uc.IdUsuario
                LEFT JOIN tbUsuarios ue ON p.IdUserEdita = ue.IdUsuario
                LEFT JOIN tbUsuarios ui ON p.IdUserInativa = ui.IdUsuario
                LEFT JOIN tbUsuarios ur ON p.IdUserReativa = ur.IdUsuario
                LEFT JOIN TbPubResponsaveisClientes prc on prc.CodAdvogado = a.CodAdvogado
                LEFT JOIN TbPubResponsaveisNucleos prn ON prn.CodAdvogado = a.CodAdvogado " +
                (where.Count > 0 ? " WHERE " + string.Join(" AND ", where) : "")
                +" ORDER BY 1";

            // BDConn is used only to read its connection string and is disposed right away; the
            // SqlConnection is the connection that runs the query, and Dapper opens and closes it.
            var conexao = new BDConn();
            using (var conn = new SqlConnection(conexao.conn.ConnectionString))
            {
                conexao.Dispose();

                // ToList reads every row before the using block disposes the connection.
                return conn.Query<PublicacoesResponsaveis>(sql, parameters).ToList();
            }

            
        }

        /// <summary>
        /// Atualiza a coluna IdAdvogadoResponsavel da tabela tbPublicacaoWS que estao sem o advogado responsavel setado
        /// </summary>
        /// <param name="origem">Origem das Publicacoes a serem atualizadas</param>
        /// <param name="horaDownload">Data da publicação passada no horaDownload</param>
        public Boolean AtualizaIdAdvogadoResponsavelEmLote(int topPublicacao, int idAdvogado, string origem, string horaDownload = "")
        {
            var conexao = new BDConn();
            using (var conn = new SqlConnection(conexao.conn.ConnectionString))
            {
                conexao.Dispose();

                List<String> where = new List<String>();

                var parameters = new DynamicParameters();

                //Adicionando no parametro id advogado passado
                parameters.Add("@IdAdvogadoResponsavel", idAdvogado);

                // dataFiltro is only used when horaDownload is given. It becomes the parsed date
                // minus 90 days: a horaDownload ten days ago gives a lower bound 100 days ago.
                // Text that Convert.ToDateTime can't parse throws, and nothing here catches it.
                var dataFiltro = DateTime.Now;
                if (!string.IsNullOrEmpty(horaDownload)) { dataFiltro = Convert.ToDateTime(horaDownload); }

                dataFiltro = dataFiltro.AddDays(-90);

                //Adicionando where e parametro Data Publicacao
                if (!string.IsNullOrEmpty(horaDownload))
                {
                    where.Add("DtBuscaPublicacaoWs >= @HoraDownload");
                    // The parameter is named HoraDownload but carries the date 90 days earlier,
                    // not horaDownload itself.
                    parameters.Add("@HoraDownload", dataFiltro);
                }

                //Adicionando where e parametro origem da publicacao
                if (!string.IsNullOrEmpty(origem))
                {
                    where.Add("Origem LIKE @Origem + '%'");
                    // Prefix match: any % or _ inside origem also act as LIKE wildcards.
                    parameters.Add("@Origem", origem);
                }

                // topPublicacao is written into the text as the TOP count. UPDATE TOP has no ORDER
                // BY, so the rows picked are arbitrary. Only rows whose IdAdvogadoResponsavel is
                // still NULL match, so a row is never reassigned, and repeated calls hand out
                // successive batches until no unassigned row remains.
                string query = String.Format(@"
                    UPDATE TOP ({0}) tbPublicacaoWS
                    SET IdAdvogadoResponsavel = @IdAdvogadoResponsavel
                    FROM tbPublicacaoWS 
                    WHERE (PrazoLancado IS NULL OR PrazoLancado = 0) {1} AND CodTipoPublicacao IS NULL AND IdAdvogadoResponsavel IS NULL AND DtDescarte IS NULL",
                    topPublicacao,
                    (where.Count() > 0 ? " AND " + string.Join(" AND ", where) : ""));

                // false means no pending, unassigned row matched the filters.
                return conn.Execute(query, parameters) > 0;
            }

        }

        /// <summary>
        /// Sets idAndamento on one publication. Any exception is swallowed, so the caller gets no
        /// sign of a failure, and an Id that doesn't exist simply updates no row.
        /// </summary>
        public void AtualizaPublicacaoIdAndamento(int IdPublicacao, int idAndamento)
        {
            try
            {
                BDConn conexao = new BDConn();
                using (var conn = new SqlConnection(conexao.conn.ConnectionString))
                {
                    conexao.Dispose();

                    string query = "UPDATE tbPublicacaoWS SET idAndamento = @idAndamento WHERE Id = @IdPublicacao ";

                    //Passando Parametros
                    var parameters = new DynamicParameters();
                    parameters.Add("@IdPublicacao", IdPublicacao);
                    parameters.Add("@idAndamento", idAndamento);

                    conn.Execute(query, parameters);
                    }
            }
            catch (Exception)
            {
                //Nao faz nada com a exceção.
            }
           
        }

        /// <summary>
        /// Pega o id de advogado no banco de acordo o login do mesmo
        /// </summary>
        /// <param name="login">login do advogado</param>
        public int? GetAdvByLogin(string login)
        {
            var conexao = new BDConn();
            using (var conn = new SqlConnection(conexao.conn.ConnectionString))
            {
                var parameters = new DynamicParameters();
                parameters.Add("@login", login);

                // Only lawyers whose Status text is 'Ativo' are considered. Returns null when none
                // has that login; if several match, which one comes first is not defined because
                // there is no ORDER BY.
                return conn.QueryFirstOrDefault<int?>(" select CodAdvogado from TbAdvogados A where A.Status = 'Ativo' and A.UserAdv = @login", parameters);
            }

        }

        public int ObterCodAdvPeloPrazo(int id)
        {
            var conexao = new BDConn();
            using (var conn = new SqlConnection(conexao.conn.ConnectionString))
            {
                var parameters = new DynamicParameters();
                parameters.Add("@id", id);

                // Returns 0 when the deadline id doesn't exist, which a caller can't tell apart
                // from a stored 0.
                return conn.QueryFirstOrDefault<int>(" select CodAdvogado from TbPrazos where id = @id", parameters);
            }

        }

        public List<Acoes> GetAllPermissaoPrazoProcesso(int CodNucleo = 0, int? idNaturezaJuridica = 0)
        {
            // null is treated as 0, meaning no legal-nature filter.
            if (idNaturezaJuridica == null)
            {
                idNaturezaJuridica = 0;
            }

            var where = "";
            // With a núcleo, keeps action types linked to that núcleo plus the ones linked to no
            // núcleo at all; CodNucleo goes into the text as a number.
            if (CodNucleo > 0)
            {
                where += $" and (TbAcoes.CodAcoes in (select tp.IdTipoPrazo from tbTipoPrazoNucleos tp where tp.IdNucleo = {CodNucleo}) " +
                    $"or TbAcoes.CodAcoes not in (select tp.IdTipoPrazo from tbTipoPrazoNucleos tp)) ";
            }
             
            var qWherePrazoNatureza = "";
            if (idNaturezaJuridica > 0)
            {
                // Actions with no nature row (NULL from the LEFT JOIN) or with the given nature
                // pass. There is no DISTINCT, so without this filter an action linked to three
                // natures appears three times.
                qWherePrazoNatureza = $" AND (n.IdNaturezaJuridica is null or n.IdNaturezaJuridica = {idNaturezaJuridica}) ";
            }

            var q = $"SELECT TbAcoes.[CodAcoes], [DescAcoes], [PrazoParaConclusao], [Status], [AnexarDocumento], [IdTipoPrazoTotal], [Peremptorio], [Tipo], [ContagemAutomaticaDiasPrazo], [LancarPrazoDefasado] " +
                                $"FROM [dbo].[TbAcoes] " +
                                $"LEFT JOIN TbAcoesNaturezaJuridica n on n.CodAcoes = TbAcoes.CodAcoes " +
                                $"where [Status] = 1 {where} {qWherePrazoNatureza} " +
                                $"order by[DescAcoes]";

            try
            {
                using (var conn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    // Any exception returns null instead of a list (see the catch).
                    return conn.Query<Acoes>(q, null).AsList();
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public List<ItemTipoPrazo> GetPrazosAuxiliaresByPrazo(int CodTipoPrazo)
        {
            string query = "";
            // Auxiliary items of one deadline type. The inner join drops items whose CodTipo has
            // no TbAcoes row, and the rows are sorted by Dias, fewest days first. Returns null on
            // any error.
            query = "Select Id, CodTipo, Dias, CodTipoPrazo, PeremptorioAuto, FlagTipoDispensa, Alerta, FlagGerarDtCadastro from tbItemTipoPrazo i " +
                                $" inner join tbAcoes a on (i.CodTipo = a.CodAcoes) " +
                                $" where codTipoPrazo = {CodTipoPrazo}" +
                                $" order by Dias";

            try
            {
                using (var conn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    return conn.Query<ItemTipoPrazo>(query).AsList();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public List<NaturezaJuridica> GetListaNaturezaJuridica(bool ativos)
        {
            string where = "";

            // With ativos false, natures of every Status are returned.
            if (ativos)
            {
                where = " WHERE Status = 1 ";
            }

            string query = "";
            // The aliases match the NaturezaJuridica property names so Dapper can map the columns.
            query = "SELECT Id as IdNaturezaJuridica, Descricao as DescNaturezaJuridica FROM TbNaturezaJuridica " + where;

            try
            {
                using (var conn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    return conn.Query<NaturezaJuridica>(query).AsList();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool ConsideraDtRecesso(int id)
        {
            string query = "";
            var parameters = new DynamicParameters();
            parameters.Add("@Id", id);

            query = @"SELECT
                    n.ConsideraDtRecesso
                FROM TbNaturezaJuridica n
                WHERE Id = @Id";

            try
            {
                using (var conn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    // false both when the id doesn't exist and on error, so absence reads the same
                    // as a stored false.
                    return conn.Query<bool>(query, parameters).AsList().FirstOrDefault();
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool ChecaIdNaturezaJuridica(int? idNaturezaJuridica)
        {
            string query = "";
            var parameters = new DynamicParameters();
            parameters.Add("@Id", idNaturezaJuridica);
             
            query = "SELECT Id FROM TbNaturezaJuridica WHERE Id  = @Id AND Status = 1";

            try
            {
                using (var conn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    // An id with no active row yields the default 0 and so false. A null
                    // idNaturezaJuridica binds as SQL NULL, and "Id = NULL" never matches, which
                    // also gives false.
                    if(conn.Query<int>(query, parameters).AsList().FirstOrDefault() > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }                    
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public int GetPesoTipoPrazoByID(int id)
        {
            string query = "";
            query = $"SELECT  Peso" +
                                $" FROM tbPesoTipoPrazo " +
                                $" where Id = {id}";

            try
            {
                using (var conn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    // 0 when the id doesn't exist or the query fails.
                    return conn.Query<int>(query).AsList().FirstOrDefault();
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public int InserirPrazo(Prazos registro)
        {
            try
            {
                BDConn bd = new BDConn();

                using (var conn = new SqlConnection(bd.conn.ConnectionString))
                {

                    bd.Dispose();

                    // Dates stay null when the record's value is null and are stored as NULL
                    // columns; a value Convert.ToDateTime can't convert throws, and the catch
                    // turns that into 0.
                    DateTime? dtCadastro = null;
                    DateTime? dtConclusao = null;
                    DateTime? dtCompromisso = null;

                    if (registro.dtCadastro_Prazos != null)
                    {
                        dtCadastro = Convert.ToDateTime(registro.dtCadastro_Prazos);
                    }

                    if (registro.dtConclusao != null)
                    {
                        dtConclusao = Convert.ToDateTime(registro.dtConclusao);
                    }

                    if (registro.dtCompromisso_Prazos != null)
                    {
                        dtCompromisso = Convert.ToDateTime(registro.dtCompromisso_Prazos);
                    }

                    var parameters = new DynamicParameters();
                    parameters.Add("@Status", registro.Status);
                    parameters.Add("@UserConclui", registro.UserConclui);
                    parameters.Add("@IdLocal", registro.IdLocal);
                    parameters.Add("@DataCad", dtCadastro);
                    parameters.Add("@Peremptorio", registro.Peremptorio);
                    parameters.Add("@TipoAudiencia", registro.TipoAudiencia);
                    parameters.Add("@UserCad", registro.UserCad);
                    parameters.Add("@CodTipoPrazo", registro.CodTipoPrazo);
                    parameters.Add("@DtCompromisso", dtCompromisso);
                    parameters.Add("@Hora", registro.horacompromisso_Prazos);
                    parameters.Add("@Descricao", registro.Descricao);
                    parameters.Add("@DataConclui", dtConclusao);
                    parameters.Add("@Peso", registro.Peso);
                    parameters.Add("@CodGrupoPrincipal", registro.CodGrupoPrincipal);
                    parameters.Add("@CodAdvogado", registro.CodAdvogado);
                    parameters.Add("@IdProc", registro.IdProc);
                    parameters.Add("@IdExterno", registro.IdExterno);

                    // SCOPE_IDENTITY returns the identity created by this INSERT in this scope, so
                    // inserts done by triggers in other tables don't change it; the result is the
                    // new TbPrazos id.
                    return Convert.ToInt32(conn.ExecuteScalar("INSERT INTO TbPrazos (Status,UserConclui,IdLocal,DataCad,Peremptorio,TipoAudiencia,UserCad,CodTipoPrazo,DtCompromisso,Hora,Descricao,DataConclui,Peso,CodGrupoPrincipal,CodAdvogado, Idproc, IdExterno)" +
                        @"VALUES(@Status,
                                @UserConclui,
                                @IdLocal,
                                @DataCad,
                                @Peremptorio,
                                @TipoAudiencia,
                                @UserCad,
                                @CodTipoPrazo,
                                @DtCompromisso,
                                @Hora,
                                @Descricao,
                                @DataConclui,
                                @Peso,
                                @CodGrupoPrincipal,
                                @CodAdvogado,
                                @IdProc,
                                @IdExterno) SELECT SCOPE_IDENTITY()", parameters));
                }
            }
            catch (Exception e)
            {
                // 0 means the insert failed; callers must not treat it as a valid id.
                return 0;
            }
        }

        public int? GetIdLocalByNome(string localAudiencia)
        {
            var query = "";

            // SELECT * mapped to int? makes Dapper read only the first column of the first row. A
            // missing description gives null, while an error gives 0.
            query = @"SELECT * FROM tbLocalAudiencia WHERE Descricao = @Local";

            var parameters = new DynamicParameters();
            parameters.Add("@Local", localAudiencia);

            int? retorno;
            try
            {
                using (var conn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    retorno = conn.Query<int?>(query, parameters).AsList().FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                retorno = 0;
            }

            return retorno;
        }

        public int GetIdCitacaoByCitacao(string citacao)
        {
            var query = "";
            query = "select codcitacao from tbTipoCitacao Where Desccitacao = @citacao";
            var parameters = new DynamicParameters();
            parameters.Add("@citacao", citacao);
            try
            {
                using (var conn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    // 0 when no citation type has exactly this description, or when the query
                    // fails.
                    return conn.Query<int>(query, parameters).AsList().FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                return 0;
            }

        }

        public List<int> GetIdNucleoByCodAcao(int id)
        {
            // Reads tbTipoPrazoNucleosVinculados, not the tbTipoPrazoNucleos table used by
            // GetAllPermissaoPrazoProcesso.
            var query = @" SELECT  c.IdNucleo
                            FROM tbTipoPrazoNucleosVinculados c                            
                            Where c.IdTipoPrazo = @IdTipoPrazo ";

            var parameters = new DynamicParameters();
            parameters.Add("@IdTipoPrazo", id);
            try
            {
                using (var conn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    return conn.Query<int>(query, parameters).AsList();
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public List<ItemTipoPrazoPrincipal> GetPrazosByCodTipoPrazo(int CodPrazoPai)
        {
            var query = "";

            // Lists the direct children of a deadline type; returns null on error.
            query = $"Select Id,CodPrazoPai,CodTipoPrazo from tbItemTipoPrazoPrincipal where CodPrazoPai = {CodPrazoPai}";

            try
            {
                using (var conn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    return conn.Query<ItemTipoPrazoPrincipal>(query).AsList();
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public List<DataBaseLayer.Classes.FeriadoNacional> GetAllFeriados(bool recesso = false)
        {
            var query = "";

            // Only active holidays, stored as day and month with no year; recess days are added
            // only when recesso is true.
            query = $"SELECT Dia, Mes, Descricao, Status, Recesso FROM TbFeriadoNacional WHERE Status = 1 " + (recesso ? "" : " AND Recesso = 0 ");

            try
            {
                using (var conn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    return conn.Query<DataBaseLayer.Classes.FeriadoNacional>(query).AsList();
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public int GetDiasByIdAcao(int idAcao)
        {
            BDConn BD = new BDConn();
            // ISNULL turns a missing PrazoParaConclusao into 0.
            var qry = $"SELECT ISNULL(PrazoParaConclusao, 0) AS PrazoParaConclusao from TbAcoes where CodAcoes = {idAcao} ";
            try
            {
                // If Open fails, the pool for this connection is cleared and the open is tried
                // once more; a second failure throws to the caller.
                BD.conn.Open();
            }
            catch
            {
                System.Data.SqlClient.SqlConnection.ClearPool(BD.conn);
                BD.conn.Close();
                BD.conn.Open();
            }

            System.Text.StringBuilder tx = new System.Text.StringBuilder();

            tx.Append(qry);
            System.Data.SqlClient.SqlCommand cm = BD.conn.CreateCommand();
            cm.CommandText = tx.ToString();
            // A CommandTimeout of 0 lets the command run with no time limit.
            cm.CommandTimeout = 0;
            System.Data.SqlClient.SqlDataReader dr = cm.ExecuteReader();
            int prazoParaConclusao = 0;
            // If several rows match, the last one read wins; with no row, the result stays 0.
            while (dr.Read())
            {
                prazoParaConclusao = Convert.ToInt32(dr["PrazoParaConclusao"]);
            }

            dr.Close();
            // The pool is cleared again before closing, so the next caller gets a new physical
            // connection.
            System.Data.SqlClient.SqlConnection.ClearPool(BD.conn);
            BD.conn.Close();
            cm.Dispose();

            return prazoParaConclusao;
        }

        /// <summary>
        /// Turns a value into SQL literal text for queries that are built by concatenation.
        /// </summary>
        public string toStringSQL(object objeto)
        {
            string format = "yyyy-MM-dd HH:mm:ss";

            // null gives NULL; DateTime gives a quoted yyyy-MM-dd HH:mm:ss; bool gives 0 or 1;
            // Double, Decimal and float swap a comma for a dot, so 1,5 under a comma-decimal
            // culture becomes 1.5; int and Int16 are printed as they are. Every other type,
            // including long, ends up quoted, with each single quote turned into ´, so d'água
            // becomes 'd´água'.
            if (objeto == null) return "NULL";
            else if (objeto.GetType() == typeof(DateTime)) return "'" + ((DateTime?)objeto).Value.ToString(format) + "'";
            else if (objeto.GetType() == typeof(bool)) return (!(bool)objeto) ? "0" : "1";
            else if (objeto.GetType() == typeof(Double) || objeto.GetType() == typeof(Decimal) || objeto.GetType() == typeof(float)) return ((objeto ?? "").ToString()).Replace(",", ".");
            else if (objeto.GetType() == typeof(int) || objeto.GetType() == typeof(Int16)) return string.Format("{0}", objeto);
            else return "'" + objeto.ToString().Replace("'", "´") + "'";
        }
    }
}
