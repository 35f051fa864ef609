/*
 * Keeps the data access for deadlines (prazos), progress entries (andamentos), publications and
 * actions (ações) in SQL Server. GetCodigoAdvogadoPrazo picks the lawyer for a new deadline. It
 * classifies the deadline type, resolves the group, nucleus and state, and then asks
 * ListaAdvogados for a candidate list already ranked by that day's workload, and keeps one code.
 * The other methods each read or write a handful of rows in one table or a join. The older methods
 * open BDConn's connection and read with a SqlDataReader. The Dapper methods build a new
 * SqlConnection from BDConn's connection string and dispose BDConn right away. Many methods catch
 * every exception and return null, false, 0 or an empty list, so callers must test for those
 * values.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

namespace ralsaRa.Model
{
    public partial class DAO
    {
        #region PRAZOS

        /// <summary>
        /// Returns the lawyer code for a new deadline, or 0 when no lawyer fits. The choice relies
        /// on ListaAdvogados returning candidates sorted by daily weight, then deadline count, then
        /// capacity. The pair loop below only separates candidates that still differ after that
        /// sort. Exceptions from the lookup helpers are not caught here, so they reach the caller.
        /// </summary>
        public int GetCodigoAdvogadoPrazo(int idProc, string tipoNucleo, int codTipoPrazo, int idCliente, DateTime dtCompromisso, int codAdvOrigem = 0, int codMateria = 0, int codNucleo = 0)
        {
            // Stays 0 unless ObterGrupoPrazo supplies a group; 0 is sent to ListaAdvogados as
            // CodGrupo = 0.
            int idGrupo = 0;

            // verificar se essa ação de prazo distribui por núcleo da pasta. se sim, verificar se o nucleo do processo é o mesmo do prazo.
            var classificacaoTipoPrazo = GetEnviaPrazoAdvTipoNucleoByCodAcao(codTipoPrazo); // A = Administrativo, J = Judicial, M = Matéria, N = Nenhum

            //SE A PASTA É PRÉ CADASTRO ESSE IF PARA DE VALER POIS NÃO TEM NÚCLEO NA PASTA
            if (tipoNucleo == "P" && classificacaoTipoPrazo != "M")
            {
                // A folder of type "P" skips the whole ranking and takes its lawyer from
                // getIdentificaCodNucleoAdvP, unless the deadline type is classified "M". Type "M"
                // still needs matter-based distribution.
                return getIdentificaCodNucleoAdvP(idProc);
            }

            // The nucleus is found from the process together with the deadline type.
            // ListaAdvogados uses it only when it is non-zero and the classification is not "M".
            var idNucleoProc =  getIdentificaCodNucleoAdv(idProc, codTipoPrazo); //Utilizando o núcleo do prazo para distribuição 
            // The group depends on the deadline type, the client, the classification and the
            // caller's codNucleo. Every candidate must belong to this group.
            idGrupo = ObterGrupoPrazo(codTipoPrazo, idCliente, classificacaoTipoPrazo, codNucleo);

            // A process with no state gives null. It becomes 0 so that ListaAdvogados adds no
            // state filter, because that filter runs only when idEstado > 0.
            var idEstado = GetCodEstadoByProcesso(idProc);
            if (!idEstado.HasValue)
                idEstado = 0;

            // The list comes back already ordered: lowest SomaPesoDia first, then lowest
            // QtdPrazosDia, then highest Capacit.
            List<DetalhesAdvogados> result = ListaAdvogados(dtCompromisso, codTipoPrazo, idGrupo, idCliente, codNucleo, classificacaoTipoPrazo, tipoNucleo, codAdvOrigem, codMateria, idNucleoProc, idEstado.Value);

            // existe só um registro. identificar e retornar
            if (result.Count == 1)
            {
                // With one candidate no comparison is needed.
                return result[0].MCodigoAdvogado;
            }
            //tem mais de um, selecionar os dados necessários e comparar
            else if (result.Count > 1)
            {
                // Compares each neighbour pair and returns the earlier one at the first pair that
                // differs on weight, count or capacity. Trace with weights [2,2,5], counts [1,1,0]
                // and capacities [3,3,0]. At i=1 nothing differs. At i=2, 2 < 5 returns result[1].
                for (int i = 1; i < result.Count; i++)
                {
                    // Lower summed weight of the day's pending deadlines wins first.
                    if (result[i - 1].MSomaPesoDia < result[i].MSomaPesoDia)
                    {
                        return result[i - 1].MCodigoAdvogado;
                    }
                    else
                    {
                        // The weight is not lower here, so the daily deadline count decides next.
                        if (result[i - 1].MQtdPrazosDia < result[i].MQtdPrazosDia)
                        {
                            return result[i - 1].MCodigoAdvogado;
                        }
                        else
                        {
                            // When weight and count give no winner, higher capacity wins.
                            if (result[i - 1].MCapacit > result[i].MCapacit)
                            {
                                return result[i - 1].MCodigoAdvogado;
                            }
                        }
                    }
                }

                //não houve diferenças nos itens acima, retornar o primeiro da lista
                return result[0].MCodigoAdvogado;
            }

            // Reached only when ListaAdvogados returned an empty list, which also happens when its
            // query failed.
            return 0;
        }

        /// <summary>
        /// Builds and runs the candidate query for the commitment date. It starts from active
        /// lawyers and narrows them by client, matter, state and group, and can exclude one lawyer.
        /// On any error it returns the rows read so far, which is often an empty list. Values go
        /// into the SQL text directly, so every integer filter is written as a literal.
        /// </summary>
        public List<DetalhesAdvogados> ListaAdvogados(DateTime DtCompromisso, int CodPrazo, int IdGrupoPrazo, int CodCliente, int IdNucleo, string classificacaoTipoPrazo = "", string tipoNucleoPasta = "", int codAdvOrigem = 0, int codMateria = 0, int idNucleoProc = 0, int idEstado = 0)
        {
            // The query text grows step by step through the filters below. The ORDER BY is
            // appended last.
            string sqlContarPrazoAdv = "";
            List<DetalhesAdvogados> retorno = new List<DetalhesAdvogados>();

            try
            {
                // A failure while creating the connection lands in the outer catch, which returns
                // the empty list.
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    // Left empty unless the process nucleus is known. When set, a group row passes
                    // if its IdNucleo is null or equals that nucleus.
                    string condicaoNucleoProc = "";

                    // Deadlines classified "M" ignore the process nucleus.
                    if (idNucleoProc != 0 && classificacaoTipoPrazo != "M")
                    {
                        condicaoNucleoProc = $" and (IdNucleo is null or IdNucleo = {idNucleoProc}) ";
                    }

                    //SQL utilizado para fórmula da ABA DE DISTRIBUIÇÃO
                    sqlContarPrazoAdv = @"select distinct 
                            tbAdvogados.CodAdvogado,
                            (	select isnull(sum(ptp.Peso),1) from tbPrazos pra (nolock)
                                inner join tbacoes a (nolock) on a.codacoes = pra.codtipoprazo
                                inner join tbpesotipoprazo ptp (nolock) on a.CodPeso = ptp.id
	                            where pra.Status = 'P' 
	                            and pra.CodAdvogado = tbAdvogados.CodAdvogado and pra.DtCompromisso BETWEEN '" + DtCompromisso.ToString("yyyy-MM-dd") + " 00:00' AND '" + DtCompromisso.ToString("yyyy-MM-dd") + " 23:59') as SomaPesoDia,\r\n\r\n                            (\tselect count(Id) from tbPrazos (nolock) where Status = 'P'  \r\n" +
                                "\t                            and CodAdvogado = tbAdvogados.CodAdvogado and DtCompromisso BETWEEN '" + DtCompromisso.ToString("yyyy-MM-dd") + " 00:00' AND '" + DtCompromisso.ToString("yyyy-MM-dd") + @" 23:59') as QtdPrazosDia,
                            IsNull(tbAdvogados.Capacit,0) as Capacit
                            from tbAdvogados (nolock) 

                            WHERE tbAdvogados.Status='Ativo'
                            
                            ";
                    //grupo PRINCIPAL
                    string stringAdvogadoGrupo = $" AND tbAdvogados.CodAdvogado IN (select distinct CodAdvogado from tbAdvogadoGrupo where CodGrupo = {IdGrupoPrazo} {condicaoNucleoProc})";

                    // For classifications other than "M", group membership must also match the
                    // client, and client, matter and state filters are added. For "M" only the
                    // group filter without a client is used.
                    if (classificacaoTipoPrazo != "M")
                    {
                        // Filled only when a matter is given. It is inserted into the matter
                        // subquery below.
                        string condicaoMateria = "";

                        if (codMateria != 0)
                        {
                            // Only matter links with Status = 1 count.
                            condicaoMateria += $" AND am.IdMateria = {codMateria} AND am.Status = 1 ";
                        }

                        // Replaces the plain group filter, so group rows must carry this client as
                        // well.
                        stringAdvogadoGrupo = $" AND tbAdvogados.CodAdvogado IN (select distinct CodAdvogado from tbAdvogadoGrupo where CodGrupo = {IdGrupoPrazo} AND CodCliente = {CodCliente} {condicaoNucleoProc}) ";

                        // With no matter, candidates are lawyers linked to the client through a
                        // client link that has no active matter assignment.
                        if (codMateria == 0)
                        {
                            // A client link that has any active row in TbAdvogadosMaterias
                            // disqualifies that link here.
                            sqlContarPrazoAdv += $@" AND tbAdvogados.CodAdvogado IN (select distinct CodAdvogado 
                                                                                                        from TbAdvogadosClientes 
                                                                                                        where CodCliente = {CodCliente}
                                                                                                        and Id not in (select IdAdvogadosClientes from TbAdvogadosMaterias where Status = 1))";
                        }
                        else
                        {
                            // With a matter, candidates must hold an active assignment of that
                            // matter on their link to this client.
                            sqlContarPrazoAdv += $@"AND tbAdvogados.CodAdvogado IN ( select distinct 
                                                                                                     ac.CodAdvogado 
                                                                                                    from TbAdvogadosClientes ac
                                                                                                    INNER JOIN TbAdvogadosMaterias am ON ac.Id = am.IdAdvogadosClientes 
                                                                                                    where ac.CodCliente = {CodCliente} {condicaoMateria})";
                        }

                        // Skipped when the process has no state, because GetCodigoAdvogadoPrazo
                        // passes 0 then.
                        if (idEstado > 0)
                        {
                            // Keeps only lawyers with an active registration for the process's
                            // state.
                            sqlContarPrazoAdv += $" AND tbAdvogados.CodAdvogado IN (select CodAdvogado from TbAdvogadosUFs where idEstado =  {idEstado} and status = 1) ";
                        }
                    }

                    // The group filter goes last, after any client, matter and state conditions.
                    sqlContarPrazoAdv += stringAdvogadoGrupo;

                    // A non-zero codAdvOrigem removes that lawyer from the candidates.
                    if (codAdvOrigem != 0)
                    {
                        sqlContarPrazoAdv += $" and tbAdvogados.CodAdvogado != {codAdvOrigem} ";
                    }

                    // SomaPesoDia comes from isnull(sum(Peso),1). A lawyer with no pending
                    // deadline that day scores 1, the same as one pending deadline of weight 1.
                    // QtdPrazosDia then separates them, 0 against 1.
                    sqlContarPrazoAdv += " order by SomaPesoDia ASC, QtdPrazosDia ASC, Capacit desc ";

                    // SELECT TO PRAZOS CONTADOS POR ADVOGADOS.
                    SqlCommand cmd;
                    SqlDataReader dr;

                    // The connection is opened only after the full text is built.
                    conexao.conn.Open(); //abrindo conexão

                    cmd = new SqlCommand(sqlContarPrazoAdv, conexao.conn);

                    dr = cmd.ExecuteReader();

                    // With no rows the list stays empty and is returned as is.
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            DetalhesAdvogados novo = new DetalhesAdvogados();

                            // A null column leaves the field at its default, which is 0 for the
                            // numeric fields.
                            if (dr["CodAdvogado"] != System.DBNull.Value)
                            {
                                novo.MCodigoAdvogado = Convert.ToInt32(dr["CodAdvogado"]);
                            }

                            if (dr["SomaPesoDia"] != System.DBNull.Value)
                            {
                                novo.MSomaPesoDia = Convert.ToInt32(dr["SomaPesoDia"]);
                            }

                            if (dr["QtdPrazosDia"] != System.DBNull.Value)
                            {
                                novo.MQtdPrazosDia = Convert.ToInt32(dr["QtdPrazosDia"]);
                            }

                            if (dr["Capacit"] != System.DBNull.Value)
                            {
                                novo.MCapacit = Convert.ToInt32(dr["Capacit"]);
                            }

                            retorno.Add(novo);
                        }
                    }

                    // Resources are released in order: reader, command, connection.
                    dr.Close();
                    cmd.Dispose();
                    conexao.conn.Close();
                }
                catch (Exception)
                {
                    // The list may already hold rows read before the failure, and those rows are
                    // returned.
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                
            }

            // Never null; callers get an empty list when nothing matched or the query failed.
            return retorno;
        }

        #endregion
        /// <summary>
        /// Marks a publication as handled by setting its type, progress id, the processing flag,
        /// the user and today's date. When gerouPrazo is true it also records that a deadline was
        /// created. Returns the number of rows changed, which is 0 when the ID does not exist or
        /// the update throws.
        /// </summary>
        public int ClassificaPublicacaoByConteudoLIA(int codPublicacao, int codTipoPublicacao, int idAndamento, bool gerouPrazo = false)
        {
            try
            {
                // BDConn is used only to obtain the connection string. It is disposed before the
                // query, and Dapper opens the separate SqlConnection itself.
                BDConn bdConn = new BDConn();

                using (var fastdapper = new SqlConnection(bdConn.conn.ConnectionString))
                {
                    bdConn.Dispose();

                    string sql = "";

                    if (gerouPrazo)
                    {
                        // Dates are written as yyyy-MM-dd only, so no time of day is stored.
                        sql = $@"UPDATE tbPublicacaoWS
                                set CodTipoPublicacao = {codTipoPublicacao}, ProcessamentoLIA = 1, IdAndamento = {idAndamento}, UserRegistra = 'PUBLICACAOWS.FC', DtRegistra = '{DateTime.Now.ToString("yyyy-MM-dd")}', UserPrazo = 'PUBLICACAOWS.FC', PrazoLancado = 1, DtUserPrazo = '{DateTime.Now.ToString("yyyy-MM-dd")}'
                                where ID = {codPublicacao}";
                    }
                    else
                    {
                        // Without a deadline the prazo columns are left untouched.
                        sql = $@"UPDATE tbPublicacaoWS
                                set CodTipoPublicacao = {codTipoPublicacao}, ProcessamentoLIA = 1, IdAndamento = {idAndamento}, UserRegistra = 'PUBLICACAOWS.FC', DtRegistra = '{DateTime.Now.ToString("yyyy-MM-dd")}'
                                where ID = {codPublicacao}";
                    }

                    // Execute returns the affected row count, so one matching ID gives 1.
                    return fastdapper.Execute(sql);
                }
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Finds a progress summary flagged to create progress entries from publications. Returns
        /// null when no row is flagged or on any error. TOP 1 has no ORDER BY, so if several rows
        /// are flagged, SQL Server may return any one of them.
        /// </summary>
        public ResumoAndamento GetResumoAndamentoGeraAndamentoPublicacao()
        {
            ResumoAndamento resumoAndamento = new ResumoAndamento();

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open(); //abrindo conexão
                    StringBuilder sql = new StringBuilder();
                    sql.Append("select top 1 CodResumo, RequerComprovante from TbResumosAndamentos where GeraAndamentoPublicacao = 1");

                    SqlCommand cmd = new SqlCommand(sql.ToString(), conexao.conn);

                    SqlDataReader dr = cmd.ExecuteReader();

                    // Only one row can arrive because of TOP 1, so the loop runs at most once.
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            if (dr[0] != System.DBNull.Value)
                            {
                                resumoAndamento.CodResumo = Convert.ToInt32(dr[0]);
                            }

                            if (dr[1] != System.DBNull.Value)
                            {
                                // The direct cast requires a bit column; any other type throws and
                                // the catch returns null.
                                resumoAndamento.RequerComprovante = (bool)dr[1];
                            }
                        }
                    }
                    else
                    {
                        // Callers must test for null; the default object is not returned when
                        // nothing matches.
                        resumoAndamento = null;
                    }

                    dr.Close();
                    cmd.Dispose();
                    conexao.conn.Close();
                }
                catch (Exception)
                {
                    resumoAndamento = null;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                resumoAndamento = null;
            }

            return resumoAndamento;
        }
        /// <summary>
        /// Reports whether the summary with this code requires proof. Returns false when no row
        /// exists, when the column is null, or on any error, so false cannot be told apart from a
        /// failure.
        /// </summary>
        public bool RequerComprovanteByCodTipoAndamento(int codTipoAndamento)
        {
            bool requerComprovante = false;

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open(); //abrindo conexão

                    //Importante - Esta consulta parte do pressuposto que existe apenas 1 andamento com o mesmo código no resumário.
                    //Se futuramente for necessário adicionar andamentos iguais em resumários diferentes, processo deve ser readequado

                    SqlCommand cmd = new SqlCommand($@"select RequerComprovante from TbResumosAndamentos WHERE CodResumo = {codTipoAndamento} ", conexao.conn);
                    // Only the first row read is used, even if more than one summary shares the
                    // code.
                    SqlDataReader dr = cmd.ExecuteReader();

                    // Short-circuit order matters: Read must succeed before the column is
                    // accessed.
                    if (dr.HasRows && dr.Read() && dr["RequerComprovante"] != System.DBNull.Value)
                    {
                        requerComprovante = (bool)dr["RequerComprovante"];
                    }

                    dr.Close();
                    cmd.Dispose();
                    conexao.conn.Close();
                }
                catch (Exception)
                {
                    requerComprovante = false;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                requerComprovante = false;
            }

            return requerComprovante;
        }
        /// <summary>
        /// Lists the actions linked to a publication type, keeping only actions whose Status is 1,
        /// ordered by CodAcao. Returns null instead of an empty list when nothing matches or on
        /// error.
        /// </summary>
        public List<TipoPublicacaoAcoes> GetByCodTipoPublicacao(int codTipoPublicacao)
        {
            List<TipoPublicacaoAcoes> retorno = new List<TipoPublicacaoAcoes>();

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open(); //abrindo conexão

                    SqlCommand cmd = new SqlCommand($@"select t.CodAcao, t.CodTipoPublicacao, t.ID from tbTipoPublicacaoAcoes t inner join tbAcoes a on t.CodAcao = a.CodAcoes 
                                    where a.Status = 1 AND t.CodTipoPublicacao = {codTipoPublicacao}  order by t.CodAcao", conexao.conn);

                    SqlDataReader dr = cmd.ExecuteReader();

                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            TipoPublicacaoAcoes novo = new TipoPublicacaoAcoes();

                            #region PREENCHIMENTO DOS CAMPOS
                            // Null columns keep the field's default, so a row is still added.
                            if (dr["CodTipoPublicacao"] != System.DBNull.Value)
                            {
                                novo.CodTipoPublicacao = Convert.ToInt32(dr["CodTipoPublicacao"]);
                            }

                            if (dr["CodAcao"] != System.DBNull.Value)
                            {
                                novo.CodAcao = Convert.ToInt32(dr["CodAcao"]);
                            }

                            if (dr["ID"] != System.DBNull.Value)
                            {
                                novo.ID = Convert.ToInt32(dr["ID"]);
                            }
                            #endregion

                            retorno.Add(novo);
                        }
                    }
                    else
                    {
                        // Callers must check for null, since no match gives null rather than an
                        // empty list.
                        retorno = null;
                    }

                    dr.Close();
                    cmd.Dispose();
                    conexao.conn.Close();
                }
                catch (Exception)
                {
                    retorno = null;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                retorno = null;
            }

            return retorno;
        }
        /// <summary>
        /// Inserts a progress entry and returns its identity value. Any exception triggers another
        /// attempt right away, with no delay, for up to 10 attempts in total. After the tenth
        /// failure it returns 0, and it also returns 0 for null input.
        /// </summary>
        public int InsereAndamento(Andamentos novoAndamento)
        {
            // Set once an attempt finishes without an exception, or when the attempts run out.
            bool sair = false;
            int numeroTentativas = 0;
            int retornoID = 0; // usado apenas na situação em que é incerta a inserção da publicação

            do
            {
                try
                {
                    if (novoAndamento != null)
                    {
                        // Each attempt builds a new BDConn and SqlConnection, so a broken
                        // connection is not reused on the next try.
                        BDConn bdConn = new BDConn();

                        using (var fastdapper = new SqlConnection(bdConn.conn.ConnectionString))
                        {
                            bdConn.Dispose();

                            // SCOPE_IDENTITY runs in the same batch as the INSERT, so it returns
                            // the new row's Id, which Convert.ToInt32 turns into an int. The
                            // OrigemAndamento property fills the Origem column.
                            retornoID = Convert.ToInt32(fastdapper.ExecuteScalar(@"INSERT INTO dbo.TbAndamProcessual (IdProc, Texto, CodAndamento, Data, Origem, CodPublicacao, DataInclui, HoraInclui, UserCadastra, RandomRobo, TipoImportacao, StatusRobo, Status, IdExterno)
                            VALUES(@IdProc, @Texto, @CodAndamento, @Data, @OrigemAndamento,
                            @CodPublicacao, @DataInclui, @HoraInclui, @UserCadastra,
                            @RandomRobo, @TipoImportacao, @StatusRobo, @Status, @IdExterno) SELECT SCOPE_IDENTITY()",
                            new
                            {
                                novoAndamento.IdProc,
                                novoAndamento.Texto,
                                novoAndamento.CodAndamento,
                                novoAndamento.Data,
                                novoAndamento.OrigemAndamento,
                                novoAndamento.CodPublicacao,
                                novoAndamento.DataInclui,
                                novoAndamento.HoraInclui,
                                novoAndamento.UserCadastra,
                                novoAndamento.RandomRobo,
                                novoAndamento.TipoImportacao,
                                novoAndamento.StatusRobo,
                                novoAndamento.Status,
                                novoAndamento.IdExterno
                            }));
                        }
                    }
                    else
                    {
                        // Null input ends the loop on the first pass without touching the
                        // database.
                        retornoID = 0;
                    }

                    // Reached only when no exception was thrown, so the loop stops after one
                    // successful insert.
                    sair = true;
                }
                catch (Exception)
                {
                    // Counts failed attempts; the loop repeats while this is below 10.
                    numeroTentativas++;

                    // At 10 failures the loop stops, and the return value is reset to 0.
                    if (numeroTentativas == 10)
                    {
                        sair = true;
                        retornoID = 0;
                    }
                }
            } while (!sair);

            return retornoID;
        }
        /// <summary>
        /// Marks a progress entry as 'Inválido' with today's date and a fixed user. Returns true
        /// whenever the command runs without an exception, even if no row has that Id, because the
        /// affected count is ignored.
        /// </summary>
        public bool InvalidaAndamento(int codAndamento)
        {
            bool sucessoAtualizar = false;

            try
            {
                BDConn conexao = new BDConn();

                using (var fastdapper = new SqlConnection(conexao.conn.ConnectionString))
                {
                    // The update runs on BDConn's own connection, which is opened here.
                    conexao.conn.Open(); //abrindo conexão
                    SqlCommand cmd = new SqlCommand($@"UPDATE TbAndamProcessual SET DataAltera = '{DateTime.Now.ToString("yyyy-MM-dd")}', UserAltera = 'PUBLICACAOWS.FC', Status = 'Inválido'  WHERE Id = {codAndamento}", conexao.conn);

                    // The command timeout comes from TimeoutSQL.t7.
                    cmd.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);

                    try
                    {
                        // The result is true as soon as the command runs, whatever number of rows
                        // it changed.
                        cmd.ExecuteNonQuery();
                        sucessoAtualizar = true;
                    }
                    catch (Exception)
                    {
                        sucessoAtualizar = false;
                    }
                    finally
                    {
                        // The finally block runs after success or failure. It clears the pool tied
                        // to this connection, then closes and disposes BDConn.
                        SqlConnection.ClearPool(conexao.conn);
                        conexao.conn.Close();
                        conexao.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                sucessoAtualizar = false;
            }

            return sucessoAtualizar;
        }
        #region ACOES
        /// <summary>
        /// Loads one active action by code. Returns null when no active row matches or on any
        /// error. The direct casts require the column types to match (int, smallint, bit, string);
        /// a mismatch throws and the method returns null.
        /// </summary>
        public Acoes GetAcaoByID(int id)
        {
            Acoes retorno = new Acoes();

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open(); //abrindo conexão

                    StringBuilder sql = new StringBuilder();
                    sql.Append($@"SELECT CodAcoes, DescAcoes, PrazoParaConclusao, Status, Alerta, AnexarDocumento, IdTipoPrazoTotal, CodPeso, AplicavelConduta, TipoAgendaAutomatica, Tipo,Peremptorio, DespesaVinculada, IdPrazosAtaAC, EnviaPrazoAdvTipoNucleo
                                      , AnexarAudCheck, ContagemAutomaticaDiasPrazo,Reincidente
                                FROM TbAcoes where Status = 1 and CodAcoes = {id}");

                    SqlCommand cmd = new SqlCommand(sql.ToString(), conexao.conn);

                    SqlDataReader dr = cmd.ExecuteReader();

                    if (dr.HasRows)
                    {
                        // If several rows came back, later rows would overwrite the fields set
                        // from earlier ones.
                        while (dr.Read())
                        {
                            #region PREENCHIMENTO DOS CAMPOS
                            if (dr["CodAcoes"] != System.DBNull.Value)
                            {
                                retorno.CodAcoes = (int)dr["CodAcoes"];
                            }

                            if (dr["DescAcoes"] != System.DBNull.Value)
                            {
                                retorno.DescAcoes = (string)dr["DescAcoes"];
                            }

                            if (dr["PrazoParaConclusao"] != System.DBNull.Value)
                            {
                                retorno.PrazoParaConclusao = (int)dr["PrazoParaConclusao"];
                            }

                            if (dr["Status"] != System.DBNull.Value)
                            {
                                retorno.Status = (bool)dr["Status"];
                            }

                            if (dr["Alerta"] != System.DBNull.Value)
                            {
                                retorno.Alerta = (string)dr["Alerta"];
                            }

                            if (dr["AnexarDocumento"] != System.DBNull.Value)
                            {
                                retorno.AnexarDocumento = (bool)dr["AnexarDocumento"];
                            }

                            if (dr["IdTipoPrazoTotal"] != System.DBNull.Value)
                            {
                                // Cast to short, so the column must be smallint; an int column
                                // here throws and the result becomes null.
                                retorno.IdTipoPrazoTotal = (short)dr["IdTipoPrazoTotal"];
                            }

                            if (dr["CodPeso"] != System.DBNull.Value)
                            {
                                retorno.CodPeso = (int)dr["CodPeso"];
                            }

                            if (dr["AplicavelConduta"] != System.DBNull.Value)
                            {
                                retorno.AplicavelConduta = (bool)dr["AplicavelConduta"];
                            }

                            if (dr["TipoAgendaAutomatica"] != System.DBNull.Value)
                            {
                                retorno.TipoAgendaAutomatica = (string)dr["TipoAgendaAutomatica"];
                            }

                            if (dr["Tipo"] != System.DBNull.Value)
                            {
                                retorno.Tipo = (string)dr["Tipo"];
                            }

                            if (dr["Peremptorio"] != System.DBNull.Value)
                            {
                                retorno.Peremptorio = (bool)dr["Peremptorio"];
                            }

                            if (dr["DespesaVinculada"] != System.DBNull.Value)
                            {
                                retorno.DespesaVinculada = (int)dr["DespesaVinculada"];
                            }

                            if (dr["IdPrazosAtaAC"] != System.DBNull.Value)
                            {
                                retorno.IdPrazosAtaAC = (int)dr["IdPrazosAtaAC"];
                            }

                            if (dr["EnviaPrazoAdvTipoNucleo"] != System.DBNull.Value)
                            {
                                retorno.EnviaPrazoAdvTipoNucleo = (string)dr["EnviaPrazoAdvTipoNucleo"];
                            }
                            if (dr["AnexarAudCheck"] != System.DBNull.Value)
                            {
                                retorno.AnexarAudCheck = (bool)dr["AnexarAudCheck"];
                            }
                            if (dr["ContagemAutomaticaDiasPrazo"] != System.DBNull.Value)
                            {
                                retorno.ContagemAutomaticaDiasPrazo = (bool)dr["ContagemAutomaticaDiasPrazo"];
                            }
                            if (dr["Reincidente"] != System.DBNull.Value)
                            {
                                retorno.Reincidente = (bool)dr["Reincidente"];
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        // Replaces the empty object with null, so callers can tell "not found"
                        // from a found action.
                        retorno = null;
                    }

                    dr.Close();
                    cmd.Dispose();
                    conexao.conn.Close();
                }
                catch (Exception)
                {
                    retorno = null;
                    // Errors in opening, the query or any cast all end here with null.
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                retorno = null;
            }

            return retorno;
        }
        /// <summary>
        /// Same mapping as GetAcaoByID, but the action is matched on exact description among active
        /// actions. If several active actions share a description, the last row read supplies every
        /// field.
        /// </summary>
        public Acoes GetAcaoByDescricao(string descAcao)
        {
            Acoes retorno = new Acoes();

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open(); //abrindo conexão

                    StringBuilder sql = new StringBuilder();
                    sql.Append(@"SELECT CodAcoes, DescAcoes, PrazoParaConclusao, Status, Alerta, AnexarDocumento, IdTipoPrazoTotal, CodPeso, AplicavelConduta, TipoAgendaAutomatica, Tipo,Peremptorio, DespesaVinculada, IdPrazosAtaAC, EnviaPrazoAdvTipoNucleo
                                      , AnexarAudCheck, ContagemAutomaticaDiasPrazo,Reincidente
                                FROM TbAcoes where Status = 1 and DescAcoes = @descAcao");

                    SqlCommand cmd = new SqlCommand(sql.ToString(), conexao.conn);

                    // The description is sent as a parameter, not written into the SQL text.
                    cmd.Parameters.Add(new SqlParameter("@descAcao", descAcao));

                    SqlDataReader dr = cmd.ExecuteReader();

                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            #region PREENCHIMENTO DOS CAMPOS
                            if (dr["CodAcoes"] != System.DBNull.Value)
                            {
                                retorno.CodAcoes = (int)dr["CodAcoes"];
                            }

                            if (dr["DescAcoes"] != System.DBNull.Value)
                            {
                                retorno.DescAcoes = (string)dr["DescAcoes"];
                            }

                            if (dr["PrazoParaConclusao"] != System.DBNull.Value)
                            {
                                retorno.PrazoParaConclusao = (int)dr["PrazoParaConclusao"];
                            }

                            if (dr["Status"] != System.DBNull.Value)
                            {
                                retorno.Status = (bool)dr["Status"];
                            }

                            if (dr["Alerta"] != System.DBNull.Value)
                            {
                                retorno.Alerta = (string)dr["Alerta"];
                            }

                            if (dr["AnexarDocumento"] != System.DBNull.Value)
                            {
                                retorno.AnexarDocumento = (bool)dr["AnexarDocumento"];
                            }

                            if (dr["IdTipoPrazoTotal"] != System.DBNull.Value)
                            {
                                retorno.IdTipoPrazoTotal = (short)dr["IdTipoPrazoTotal"];
                            }

                            if (dr["CodPeso"] != System.DBNull.Value)
                            {
                                retorno.CodPeso = (int)dr["CodPeso"];
                            }

                            if (dr["AplicavelConduta"] != System.DBNull.Value)
                            {
                                retorno.AplicavelConduta = (bool)dr["AplicavelConduta"];
                            }

                            if (dr["TipoAgendaAutomatica"] != System.DBNull.Value)
                            {
                                retorno.TipoAgendaAutomatica = (string)dr["TipoAgendaAutomatica"];
                            }

                            if (dr["Tipo"] != System.DBNull.Value)
                            {
                                retorno.Tipo = (string)dr["Tipo"];
                            }

                            if (dr["Peremptorio"] != System.DBNull.Value)
                            {
                                retorno.Peremptorio = (bool)dr["Peremptorio"];
                            }

                            if (dr["DespesaVinculada"] != System.DBNull.Value)
                            {
                                retorno.DespesaVinculada = (int)dr["DespesaVinculada"];
                            }

                            if (dr["IdPrazosAtaAC"] != System.DBNull.Value)
                            {
                                retorno.IdPrazosAtaAC = (int)dr["IdPrazosAtaAC"];
                            }

                            if (dr["EnviaPrazoAdvTipoNucleo"] != System.DBNull.Value)
                            {
                                retorno.EnviaPrazoAdvTipoNucleo = (string)dr["EnviaPrazoAdvTipoNucleo"];
                            }
                            if (dr["AnexarAudCheck"] != System.DBNull.Value)
                            {
                                retorno.AnexarAudCheck = (bool)dr["AnexarAudCheck"];
                            }
                            if (dr["ContagemAutomaticaDiasPrazo"] != System.DBNull.Value)
                            {
                                retorno.ContagemAutomaticaDiasPrazo = (bool)dr["ContagemAutomaticaDiasPrazo"];
                            }
                            if (dr["Reincidente"] != System.DBNull.Value)
                            {
                                retorno.Reincidente = (bool)dr["Reincidente"];
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        // Null marks "no active action with this description", as in GetAcaoByID.
                        retorno = null;
                    }

                    dr.Close();
                    cmd.Dispose();
                    conexao.conn.Close();
                }
                catch (Exception)
                {
                    retorno = null;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                retorno = null;
            }

            return retorno;
        }
        #endregion

        /// <summary>
        /// Returns true when the process already has a deadline of this action type. When a date is
        /// given, the deadline must also fall on that date. Exceptions are not caught here and
        /// reach the caller.
        /// </summary>
        public bool VerificarPrazoProcesso(int idProc, int codAcoes, DateTime? DtCompromisso)
        {
            bool retorno;

            // A null date checks the action type on any date.
            if (DtCompromisso != null)
            {
                // BDConn is used only for its connection string and is disposed before the query
                // runs.
                BDConn conexao = new BDConn();

                using (var fastdapper = new SqlConnection(conexao.conn.ConnectionString))
                {
                    conexao.Dispose();

                    // ToShortDateString follows the current culture, and style 103 reads the text
                    // as day/month/year. The match is correct only when the culture writes short
                    // dates in that order.
                    retorno = fastdapper.ExecuteScalar<int>($@" SELECT COUNT(Id) FROM TbPrazos WHERE IdProc = {idProc} AND CodTipoPrazo = {codAcoes} AND CONVERT(DATE, DtCompromisso, 103) = CONVERT(DATE,'{DtCompromisso.Value.ToShortDateString()}', 103)") > 0;
                }             
            }
            else
            {
                BDConn conexao = new BDConn();

                using (var fastdapper = new SqlConnection(conexao.conn.ConnectionString))
                {
                    conexao.Dispose();

                    // Without a date, any deadline of this type on the process counts.
                    retorno = fastdapper.ExecuteScalar<int>($@" SELECT COUNT(Id) FROM TbPrazos WHERE IdProc = {idProc} AND CodTipoPrazo = {codAcoes}") > 0;
                }
            }

            return retorno;
        }

        /// <summary>
        /// Returns true when the action is flagged Reincidente = 1, whatever its Status is.
        /// Exceptions reach the caller.
        /// </summary>
        public bool ChecaReincidencia(int codAcao)
        {
            BDConn conexao = new BDConn();

            using (var fastdapper = new SqlConnection(conexao.conn.ConnectionString))
            {
                conexao.Dispose();

                return fastdapper.ExecuteScalar<int>($@" select count(codacoes) from tbacoes where Reincidente = 1 AND codacoes = {codAcao}") > 0;
            }
        }

        /// <summary>
        /// Inserts a deadline and returns its new Id. Returns 0 when the deadline is null, when
        /// IdProc is not positive, or when the insert throws.
        /// </summary>
        public int InserePrazo(Prazos novoPrazo)
        {
            try
            {
                // An IdProc of 0 or below is rejected without opening a connection.
                if (novoPrazo != null && novoPrazo.IdProc > 0)
                {
                    BDConn conexao = new BDConn();

                    using (var fastdapper = new SqlConnection(conexao.conn.ConnectionString))
                    {
                        conexao.Dispose();

                        // The identity comes from SCOPE_IDENTITY in the same batch. Each column is
                        // filled from the property of the same name on novoPrazo.
                        return Convert.ToInt32(fastdapper.ExecuteScalar(@"INSERT INTO dbo.TbPrazos (CodTipoPrazo, DtCompromisso, Hora, Descricao, UserCad, Usuario, CodPublicacao, IdProc, Peso, Origem, DataCad, HoraCad, Status, CodGrupoPrincipal, CodAdvogado, DtAlerta1, DtAlerta2, DtAlerta3, DtAlerta4, DtAlerta5, TipoAudiencia, IdLocal, Peremptorio,UserConclui,DataConclui)
                            VALUES(@CodTipoPrazo, @DtCompromisso, @Hora, @Descricao, @UserCad, @Usuario, @CodPublicacao, @IdProc, @Peso,
                            @Origem, @DataCad, @HoraCad, @Status, @CodGrupoPrincipal, @CodAdvogado, @DtAlerta1, 
                            @DtAlerta2, @DtAlerta3, @DtAlerta4, @DtAlerta5, @TipoAudiencia, @IdLocal, @Peremptorio,@UserConclui,@DataConclui) SELECT SCOPE_IDENTITY()",
                            new
                            {
                                novoPrazo.CodTipoPrazo,
                                novoPrazo.DtCompromisso,
                                novoPrazo.Hora,
                                novoPrazo.Descricao,
                                novoPrazo.UserCad,
                                novoPrazo.Usuario,
                                novoPrazo.CodPublicacao,
                                novoPrazo.IdProc,
                                novoPrazo.Peso,
                                novoPrazo.Origem,
                                novoPrazo.DataCad,
                                novoPrazo.HoraCad,
                                novoPrazo.Status,
                                novoPrazo.CodGrupoPrincipal,
                                novoPrazo.CodAdvogado,
                                novoPrazo.DtAlerta1,
                                novoPrazo.DtAlerta2,
                                novoPrazo.DtAlerta3,
                                novoPrazo.DtAlerta4,
                                novoPrazo.DtAlerta5,
                                novoPrazo.TipoAudiencia,
                                novoPrazo.IdLocal,
                                novoPrazo.Peremptorio,
                                novoPrazo.UserConclui,
                                novoPrazo.DataConclui
                            }));
                    }
                }

                // Reached only for rejected input; a successful insert returns inside the using
                // block.
                return 0;
            }
            catch (Exception)
            {
                // Any database or conversion error also gives 0, the same value as rejected input.
                return 0;
            }
        }
    }
}
