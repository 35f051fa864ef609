/*
 * Reads open procedural phase changes, and writes the records that automatic generation creates
 * for a process conduct: andamentos, prazo justifications and diligences. It then links those
 * records to the conduct's file row and closes prazos, conducts and diligences.
 * GetDadosGeracaoAutomatica loads the configuration for a conduct and flow, and each insert method
 * returns 0 when that configuration comes back null. Otherwise each insert first looks for a row
 * already tagged with the same IdCondutaQRCode, so a repeated call returns the existing id instead
 * of adding a second row. Every method except GetAlteracoesFases builds its own SqlConnection from
 * a BDConn connection string and lets Dapper open and close it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using Dapper;
using System.Web.Caching;

namespace ralsaRa.Model
{
    public partial class DAO
    {
        /// <summary>
        /// Returns one JuicioEtapaEstado per distinct open phase change. The filter is either one
        /// client control code or a range of phase start dates, never both. Errors close the
        /// connection and are rethrown to the caller.
        /// </summary>
        public List<JuicioEtapaEstado> GetAlteracoesFases(string dtInicio, string dtFim, string controleCliente)
        {
            List<JuicioEtapaEstado> lstFases = new List<JuicioEtapaEstado>();
            BDConn conn = new BDConn(new BDConn().CriarConexaoEntity());
            try
            {
                // The raw SqlCommand and reader below do not open the connection themselves, so it
                // must be open before ExecuteReader.
                conn.conn.Open();

                string sql = "";
                List<SqlParameter> parametros = new List<SqlParameter>();

                // A non-empty client control code takes priority, and dtInicio and dtFim are then
                // ignored. For example, ("01/01", "31/01", "ABC") filters only by "ABC".
                if (controleCliente != null && controleCliente != "")
                {
                    // Only rows with no DtFimFase, meaning phases still in progress, for that
                    // client code are returned.
                    sql = "WHERE P.IdCliente = 268 AND P.ControleCliente = @ControleCliente AND DtFimFase is null";
                    parametros.Add(new SqlParameter("@ControleCliente", controleCliente));
                }
                else
                {
                    sql = "WHERE F.DtInicioFase BETWEEN @DtInicio and @DtFim AND DtFimFase is null ";
                    // Whatever TratarData returns gets a start-of-day time appended, and the end
                    // date below gets 23:59, so the range spans whole days.
                    parametros.Add(new SqlParameter("@DtInicio", new funcoes().TratarData(dtInicio) + " 00:00"));
                    parametros.Add(new SqlParameter("@DtFim", new funcoes().TratarData(dtFim) + " 23:59"));
                }


                // The reader below indexes columns by position (0 = ControleCliente, 1 =
                // PosicaoFC, 2 = CodFaseAtual, 3 = DtInicioFase, 4 = CodFaseAntigo), so reordering
                // this select list changes every mapping.
                SqlCommand cmd2 = new SqlCommand(@"SELECT DISTINCT P.ControleCliente,P.PosicaoFC,F.CodFaseAtual,DtInicioFase,F.CodFaseAntigo,DtFimFase                                          
                                          FROM TbAlteracaoFaseProcessual F
                                          INNER JOIN TbProcessos P ON (P.IdProc = F.IDProc)
                                          " + sql + " ", conn.conn);
                cmd2.Parameters.AddRange(parametros.ToArray());


                SqlDataReader dr = cmd2.ExecuteReader();
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        JuicioEtapaEstado etapa = new JuicioEtapaEstado();

                        // Each DBNull check leaves the matching property at its default rather
                        // than converting a null column.
                        if (DBNull.Value != dr[0])
                        {
                            etapa.IdJuicioSIR = (string)dr[0];
                        }
                        if (DBNull.Value != dr[1])
                        {
                            // PosicaoFC "R" maps to "0"; any other non-null value, for example
                            // "A", maps to "1".
                            etapa.Sentido = ((string)dr[1] == "R" ? "0" : "1");
                        }
                        if (DBNull.Value != dr[2])
                        {
                            etapa.IdEtapa = Convert.ToString(dr[2]);
                        }
                        if (DBNull.Value != dr[3])
                        {
                            // DtInicioFase feeds both FechaEtapa and FechaModificacion, as a
                            // string formatted by the current culture.
                            etapa.FechaEtapa = Convert.ToString(dr[3]);
                        }
                        if (DBNull.Value != dr[4])
                        {
                            // With old phase 3 and current phase 5 this yields "Etapa Alterada de
                            // 3 para 5". It is set only when the old phase is not null.
                            etapa.Observaciones = "Etapa Alterada de "+Convert.ToString(dr[4]) + " para "+Convert.ToString(dr[2]);
                        }
                        if (DBNull.Value != dr[3])
                        {
                            etapa.FechaModificacion = Convert.ToString(dr[3]);
                        }
                        lstFases.Add(etapa);
                    }
                }

                dr.Close();
                cmd2.Dispose();
                conn.conn.Close();

            }
            catch (Exception e)
            {
                // The connection is closed before rethrowing, so a failed query does not leave it
                // open; throw keeps the original stack trace.
                conn.conn.Close();
                throw;
            }
            return lstFases;
        }

        /// <summary>
        /// Returns the id of the andamento it updated or inserted for the conduct. It returns 0
        /// when there is no generation configuration or when anything throws, so 0 covers both
        /// "nothing done" and "error".
        /// </summary>
        public int InsereAndamentosProcesso(int codArquivo, int idProc, string user, int idConduta, int codFluxoProcesso)
        {
            try
            {
                DadosGeracaoAutomatica dadosGeracao = GetDadosGeracaoAutomatica(idConduta, codFluxoProcesso);

                if (dadosGeracao != null)
                {
                    BDConn conn = new BDConn();
                    // Only the connection string is taken from BDConn, which is disposed right
                    // away; Dapper opens cn for each call below.
                    using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                    {
                        conn.Dispose();

                        string NumeroDaPastaByProcesso = GetNumeroDaPastaByProcesso(idProc);
                        int codUsuario = GetCodUsuarioByLogin(user);
                        // Looks for a valid andamento of the configured type on the same process
                        // whose date equals today at midnight.
                        int idAndamentoProcesso = VerificaAndamentoLancadaNoProcessoByCodAndamentoAndIdproc(idProc, dadosGeracao.CodTipoAndamento);

                        int idAndamentoLancado = VerificaAndamentoLancada(idConduta);

                        // An andamento already tagged with this conduct wins. Its text is
                        // refreshed and its id returned, so repeated calls for one conduct never
                        // insert twice.
                        if (idAndamentoLancado > 0)
                        {
                            cn.ExecuteScalar($@"UPDATE [dbo].[TbAndamProcessual] SET                               
                                        Texto = @Texto,
                                        IdCondutaQRCode = {idConduta}
                                        where Id = {idAndamentoLancado}", new { Texto = dadosGeracao.TextoAndamento ?? "" });
                            return idAndamentoLancado;
                        }

                        // Otherwise an andamento of the same type from today is reused and tagged
                        // with this conduct, so later calls find it through
                        // VerificaAndamentoLancada.
                        if (idAndamentoProcesso > 0)
                        {
                            cn.ExecuteScalar($@"UPDATE [dbo].[TbAndamProcessual] SET                               
                                        Texto = @Texto,
                                        IdCondutaQRCode = {idConduta}
                                        where Id = {idAndamentoProcesso}", new { Texto = dadosGeracao.TextoAndamento ?? "" });
                            return idAndamentoProcesso;
                        }

                        // The NOT EXISTS guard skips the insert if another call tagged a row in
                        // the meantime. SCOPE_IDENTITY then yields NULL, and the method returns 0
                        // in that case.
                        return Convert.ToInt32(cn.ExecuteScalar($@"INSERT INTO [dbo].[TbAndamProcessual] (IdProc, Data, Texto, CodAndamento, idUserInclui, Status, DataInclui, HoraInclui, userCadastra, Origem, IdCondutaQRCode)
                                SELECT {idProc}, '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', @Texto, {dadosGeracao.CodTipoAndamento}, {codUsuario}, 'Válido', '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', @User, 'MAX APP', {idConduta} WHERE NOT EXISTS (Select  ID from TbAndamProcessual where IdCondutaQRCode = {idConduta})
                                SELECT SCOPE_IDENTITY()", new { Texto = dadosGeracao.TextoAndamento ?? "", User = user ?? "" }));
                    }
                }

                return 0;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes the justification text onto the prazo, then returns the id of an existing or
        /// newly inserted justification row for the conduct. It returns 0 on missing configuration
        /// or any exception.
        /// </summary>
        public int InsereJustificativaProcesso(int codArquivo, int idProc, int idPrazo, int idAndamento, int idDiligencia, string user, int idConduta, int codFluxoProcesso)
        {
            try
            {
                DadosGeracaoAutomatica dadosGeracao = GetDadosGeracaoAutomatica(idConduta, codFluxoProcesso);

                if (dadosGeracao != null)
                {
                    BDConn conn = new BDConn();
                    using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                    {
                        conn.Dispose();

                        string NumeroDaPastaByProcesso = GetNumeroDaPastaByProcesso(idProc);
                        int codUsuario = GetCodUsuarioByLogin(user);


                        // This prazo update runs before the existence check, so every call
                        // rewrites the prazo's justification fields. With folder "0001234" and
                        // file "peticao.pdf", the text is "0001234 - peticao.pdf".
                        AtualizaJustificativaPrazoByCodPrazo(idPrazo, DateTime.Now, NumeroDaPastaByProcesso + " - " + dadosGeracao.NomeArquivo, dadosGeracao.IdTipoJustificativa);

                        // An existing justification for this conduct is returned as is, and no
                        // second row is inserted.
                        int idJustificativaExiste = VerificaJustificativaLancada(idConduta);

                        if (idJustificativaExiste > 0)
                        {
                            return idJustificativaExiste;
                        }


                        // The same text goes into both TextoJustificativa and
                        // TextoPadraoJustificativa. SCOPE_IDENTITY returns the new row's id.
                        return Convert.ToInt32(cn.ExecuteScalar($@"INSERT INTO [dbo].[tbjustificativaprazoprocesso] (IdPrazo, DataJustificativa, IdTipoJustificativa, IdUserJustificativa, IdAndamento, IdDiligencia, TextoJustificativa, TextoPadraoJustificativa, IdCondutaQRCode, Origem)
                                VALUES({idPrazo}, '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', {dadosGeracao.IdTipoJustificativa}, {codUsuario}, {idAndamento}, {idDiligencia}, @Texto, @Texto,
                                    {idConduta},'APP MAX') 
                                SELECT SCOPE_IDENTITY()", new { Texto = NumeroDaPastaByProcesso + " - " + dadosGeracao.NomeArquivo }));
                    }
                }
                return 0;

            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Stores the given andamento, diligence and justification ids, plus the configured
        /// andamento type, on the file row linked to the conduct. It is true only when that row was
        /// updated.
        /// </summary>
        public bool AtualizaArquivo(int codArquivo, int idAdamento, int idDiligencia, int idjustificativaPrazoProcesso, int idConduta, int codFluxoProcesso)
        {
            try
            {

                DadosGeracaoAutomatica dadosGeracao = GetDadosGeracaoAutomatica(idConduta, codFluxoProcesso);

                if (dadosGeracao != null)
                {
                    BDConn conn = new BDConn();

                    using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                    {

                        conn.Dispose();
                        // The target row is the IdArquivo found by the configuration query's left
                        // join on the conduct. The result is true only if at least one row
                        // changed.
                        if (cn.Execute($@"UPDATE TbArquivosProcesso SET 
                                    IdAndamento = {idAdamento},
                                    CodTipoAndamento = {dadosGeracao.CodTipoAndamento},
                                    IdDiligencia = {idDiligencia},
                                    IdjustificativaPrazoProcesso = {idjustificativaPrazoProcesso}
                                where Id = {dadosGeracao.IdArquivo}") > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Marks the prazo as concluded with status 'C', the user and the current timestamp. It
        /// returns false when no row matches or the update throws.
        /// </summary>
        public bool ConcluiPrazo(int idPrazo, string user)
        {
            try
            {
                BDConn conn = new BDConn();
                using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                {
                    conn.Dispose();
                    if (cn.Execute($@"UPDATE TbPrazos SET 
                                    UserConclui = @User,
                                    DataConclui = '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}',
                                    Status = 'C'
                                where Id = {idPrazo}", new { User = user ?? "" }) > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the id of an existing or newly inserted diligence for the conduct. It returns 0
        /// when there is no configuration, no correspondent, or an exception.
        /// </summary>
        public int InsereDiligencia(int codArquivo, int idProc, string user, int idConduta, int codFluxoProcesso)
        {
            try
            {
                DadosGeracaoAutomatica dadosGeracao = GetDadosGeracaoAutomatica(idConduta, codFluxoProcesso);

                if (dadosGeracao != null)
                {
                    BDConn conn = new BDConn();
                    using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                    {
                        conn.Dispose();

                        string NumeroDaPastaByProcesso = GetNumeroDaPastaByProcesso(idProc);
                        int codUsuario = GetCodUsuarioByLogin(user);
                        // This lookup yields 0 when the process has no correspondent priced for
                        // this diligence type.
                        int codCorresponte = GetCodCorrespondenteByProcesso(idProc, dadosGeracao.CodTipoDiligencia);

                        // The existence check runs before the correspondent check, so an existing
                        // diligence is returned even if no correspondent is found now. Cancelled
                        // diligences are not counted, so after a cancellation a new one is
                        // inserted.
                        int idDiligencaExiste = VerificaDiligenciaLancada(idConduta);

                        if (idDiligencaExiste > 0)
                        {
                            return idDiligencaExiste;
                        }

                        // Without a correspondent no diligence is inserted and 0 is returned.
                        if (codCorresponte > 0)
                        {
                            DadosDiligencia prazoDiligencia = GetDadosDiligencia(dadosGeracao.CodTipoDiligencia);

                            // The flags become SQL text spliced into the insert: true gives the
                            // quoted literal 'Sim', false gives the NULL keyword.
                            string autorizadoLider = prazoDiligencia.AutorizadoLider ? "'Sim'" : "NULL";
                            string autorizadoNelp = prazoDiligencia.AutorizadoNelp ? "'Sim'" : "NULL";


                            // Data gets only today's date, while Hora gets the full timestamp. The
                            // diligence type code is stored as IdDespesa, and the same description
                            // fills both Descricao and Obs.
                            return Convert.ToInt32(cn.ExecuteScalar($@"INSERT INTO [dbo].[tbDiligencias] (IdProc, Data, Hora, Descricao, DataLimite, userCadastro, IdDespesa, IdCorrespondente, Status, Obs, IdCondutaQRCode, Instancia, CategoriaPE, TipoPeticao, Origem, Autorizado, AutorizadoNelp)
                                VALUES({idProc}, '{DateTime.Now.ToString("yyyy-MM-dd")}', '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}', @Descricao, '{prazoDiligencia.DataLimite.ToString("yyyy-MM-dd")}', @User, 
                                    {dadosGeracao.CodTipoDiligencia}, {codCorresponte}, 'Pendente', @Descricao, {idConduta}, {dadosGeracao.Instancia}, {dadosGeracao.CategoriaPE}, 
                                    {dadosGeracao.TipoPeticao}, 'MAX APP', {autorizadoLider}, {autorizadoNelp}) 
                                SELECT SCOPE_IDENTITY() ", new { Descricao = NumeroDaPastaByProcesso + " - " + dadosGeracao.NomeArquivo, User = user ?? "" }));
                        }

                        return 0;
                    }
                }
                return 0;

            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Stamps DataConclusao on the conduct row with the current time. It returns true only when
        /// a row was updated.
        /// </summary>
        public bool ConcluiConduta(int idConduta, string user)
        {
            try
            {
                BDConn conn = new BDConn();

                using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                {
                    conn.Dispose();
                    if (cn.Execute($@"UPDATE tbAcoesEtapaFluxoProcesso SET 
                                    DataConclusao = '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}'
                                where CodAcaoEtapaFluxoProcesso = {idConduta}") > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the diligence to 'Concluído' with the concluding user and timestamp. It returns
        /// false when no row matches or the update throws.
        /// </summary>
        public bool ConcluiDiligencia(int idDiligencia, string user)
        {
            try
            {
                BDConn conn = new BDConn();

                using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                {
                    conn.Dispose();
                    if (cn.Execute($@"UPDATE tbDiligencias SET 
                                    UserConclui = @User,
                                    DataConclusao = '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}',
                                    Status = 'Concluído',
                                    OrigemAtualizacao = 'MAX APP'
                                where Id = {idDiligencia}", new { User = user ?? "" }) > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Dapper maps the first column of the first matching row to int, and returns 0 when no
        /// description matches. There is no catch here, so database errors reach the caller.
        /// </summary>
        public int GetIdMotivoReprovacao(string descricao)
        {

            using (SqlConnection cn = new SqlConnection(new BDConn().conn.ConnectionString))
            {
                return cn.QueryFirstOrDefault<int>("select * from tbMotivosRepDiligencia WHERE Descricao = @Descricao", new { Descricao = descricao ?? "" });
            }

        }

        /// <summary>
        /// Records the rejecting user, reason code and text, and the timestamp. It sets status
        /// 'Reprovado' and clears StatusWebJur, returning true only when a row changed.
        /// </summary>
        public bool ReprovarDiligencia(int idDiligencia, string user, int codMotivo, string motivo)
        {
            try
            {
                BDConn conn = new BDConn();

                using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                {
                    conn.Dispose();
                    if (cn.Execute($@"UPDATE tbDiligencias SET 
                                    UserReprova = @User,
                                    CodMotReprova = {codMotivo},
                                    MotivoReprova = @Motivo,
                                    DataReprova = '{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}',
                                    Status = 'Reprovado',
                                    OrigemAtualizacao = 'MAX APP',
                                    StatusWebJur = NULL
                                where Id = {idDiligencia}", new { User = user ?? "", Motivo = motivo ?? "" }) > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the generation configuration for a conduct within a flow, or null when no
        /// configuration row exists or any query fails.
        /// </summary>
        public DadosGeracaoAutomatica GetDadosGeracaoAutomatica(int idConduta, int codFluxoProcesso)
        {
            DadosGeracaoAutomatica dadosGeracao = new DadosGeracaoAutomatica();

            try
            {
                using (SqlConnection cn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    // QueryFirstOrDefault returns null when no active document configuration
                    // matches. Because of the left join, IdArquivo and NomeArquivo can be null
                    // when the conduct has no file.
                    dadosGeracao = cn.QueryFirstOrDefault<DadosGeracaoAutomatica>($@"
	                                SELECT CodTipoDiligencia, DF.CodTipoAndamento,TextoAndamento, AR.Id as IdArquivo,DF.Instancia,DF.CategoriaPE,DF.TipoPeticao,AR.NomeArquivo
                                    FROM tbDocumentosFluxoProcesso DF
										inner join tbAcoesEtapaFluxoProcesso A on (DF.CodFluxoProcesso = A.CodFluxoProcesso)
                                    Left join TbArquivosProcesso  AR ON (A.CodAcaoEtapaFluxoProcesso = AR.IdConduta)
                                    WHERE DF.Status  = 1 AND DF.CodFluxoProcesso = {codFluxoProcesso}  and A.CodAcaoEtapaFluxoProcesso = {idConduta}");
                }

                // If the first query returned null, setting the property here throws. The catch
                // then turns the result into null, which the insert methods treat as "return 0".
                using (SqlConnection cn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    // Takes the first justification type flagged for automatic generation, or 0
                    // when none is flagged.
                    dadosGeracao.IdTipoJustificativa = cn.ExecuteScalar<int>($@"SELECT J.IdTipoJustificativa FROM tbTipoJustificativa J WHERE GeracaoAutomatica  = 1");
                }
            }
            catch (Exception e)
            {
                dadosGeracao = null;
            }

            return dadosGeracao;
        }

        /// <summary>
        /// Returns the process's numProcesso, or null when the id matches no process. Errors
        /// propagate to the caller.
        /// </summary>
        public string GetNumeroDaPastaByProcesso(int idProc)
        {
            using (SqlConnection cn = new SqlConnection(new BDConn().conn.ConnectionString))
            {
                return cn.QueryFirstOrDefault<string>($"SELECT numProcesso FRom tbProcessos where IDProc = {idProc}");
            }
        }

        /// <summary>
        /// A null login is searched as an empty string. The result is 0 when no user matches.
        /// </summary>
        public int GetCodUsuarioByLogin(string login)
        {
            using (SqlConnection cn = new SqlConnection(new BDConn().conn.ConnectionString))
            {
                return cn.QueryFirstOrDefault<int>("SELECT idUsuario FRom tbUsuarios where login = @Login", new { Login = login ?? "" });
            }
        }

        /// <summary>
        /// Uses the default correspondent when it is positive, otherwise the process's own
        /// correspondent. For example, CodCorrespPadrao 12 gives 12, while CodCorrespPadrao 0 or
        /// NULL with CodCorresp 57 gives 57, and no matching price row gives 0.
        /// </summary>
        public int GetCodCorrespondenteByProcesso(int idProc, int codTipoDiligencia)
        {
            using (SqlConnection cn = new SqlConnection(new BDConn().conn.ConnectionString))
            {
                return cn.QueryFirstOrDefault<int>($@"select  case when (vc.CodCorrespPadrao is not null AND vc.CodCorrespPadrao > 0 ) then vc.CodCorrespPadrao  else vc.CodCorresp end  as CodCorresponte from tbValorCorresp vc 
                               inner join tbdespesas d on d.iddespesa = vc.CodDespesa
							   inner join tbProcessos p on (p.CodCorrespondente = vc.CodCorresp) 
                               WHERE CodDespesa = {codTipoDiligencia}  and p.IdProc= {idProc}");

            }
        }
        /// <summary>
        /// Only the date part of DataJustificativa is written. The same text fills Justificativa
        /// and justadv, and exceptions are swallowed, so callers get no signal either way.
        /// </summary>
        public void AtualizaJustificativaPrazoByCodPrazo(int idPrazo, DateTime DataJustificativa, string TextoJustificativa, int IdTipoJustificativa)
        {
            try
            {
                BDConn conn = new BDConn();
                using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                {
                    conn.Dispose();

                    cn.Execute($@"UPDATE tbPrazos
                                set DtJustAdv = '{DataJustificativa.ToString("yyyy-MM-dd")}', Justificativa = @Texto, justadv = @Texto, CodJustificativa = {IdTipoJustificativa},OrigemAtualizacao = 'MAX APP'
                                where ID = {idPrazo} ", new { Texto = TextoJustificativa ?? "" });
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Returns the id of the first andamento tagged with the conduct, or 0 when there is none
        /// or the query fails.
        /// </summary>
        public int VerificaAndamentoLancada(int idConduta)
        {
            try
            {
                BDConn conn = new BDConn();
                using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                {
                    conn.Dispose();
                    return cn.ExecuteScalar<int>($"Select  ID from TbAndamProcessual where IdCondutaQRCode = {idConduta} ");
                }
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Only andamentos whose data equals today at midnight match, so a row stored with a time
        /// of day is not found here.
        /// </summary>
        public int VerificaAndamentoLancadaNoProcessoByCodAndamentoAndIdproc(int IdProc, int CodAndamento)
        {
            try
            {
                BDConn conn = new BDConn();
                using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                {
                    conn.Dispose();
                    return cn.ExecuteScalar<int>($"Select top 1 ID from TbAndamProcessual WHERE IdProc = {IdProc} and CodAndamento = {CodAndamento} and Status = 'Válido' and data = '{DateTime.Now.ToString("yyyy-MM-dd") + "  00:00:00.000"}'");
                }
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        /// <summary>
        /// Counts valid andamentos of the type on the given date. The date string converts to
        /// midnight, so only rows dated exactly at midnight are counted, and errors give 0.
        /// </summary>
        public int VerificarExistenciaAndamentoPasta(int IdProc, int CodAndamento, DateTime data)
        {
            try
            {
                BDConn conn = new BDConn();
                using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                {
                    conn.Dispose();
                    return cn.ExecuteScalar<int>($"Select COUNT(ID) from TbAndamProcessual WHERE IdProc = {IdProc} and CodAndamento = {CodAndamento} and Status = 'Válido' and data = '{data:yyyy-MM-dd}'");
                }
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        /// <summary>
        /// Counts valid andamentos with the given external id. A null IdExterno compares as unknown
        /// under SQL Server's default ANSI_NULLS, so the count is 0.
        /// </summary>
        public int VerificarExistenciaAndamentoPastaPublicacao(int IdProc, long? IdExterno)
        {
            try
            {
                BDConn conn = new BDConn();
                using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                {
                    conn.Dispose();
                    return cn.ExecuteScalar<int>($"Select COUNT(ID) from TbAndamProcessual WHERE IdProc = {IdProc} and IdExterno = @IdExterno and Status = 'Válido' ", new { IdExterno });
                }
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        /// <summary>
        /// Same external-id count as above, on TbPrazos and without a status filter. Errors give 0.
        /// </summary>
        public int VerificarExistenciaPrazoPeloIdExterno(int IdProc, long? IdExterno)
        {
            try
            {
                BDConn conn = new BDConn();
                using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                {
                    conn.Dispose();
                    return cn.ExecuteScalar<int>($"Select COUNT(ID) from TbPrazos WHERE IdProc = {IdProc} and IdExterno = @IdExterno ", new { IdExterno });
                }
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        /// <summary>
        /// Returns the first justification id tagged with the conduct, or 0 when there is none or
        /// the query fails.
        /// </summary>
        public int VerificaJustificativaLancada(int idConduta)
        {
            try
            {
                BDConn conn = new BDConn();
                using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                {
                    conn.Dispose();
                    return cn.ExecuteScalar<int>($"Select IdJustificativaPrazoProcesso from tbjustificativaprazoprocesso where IdCondutaQRCode = {idConduta} ");
                }
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Cancelled diligences are excluded, so 0 also means the conduct's only diligences were
        /// cancelled.
        /// </summary>
        public int VerificaDiligenciaLancada(int idConduta)
        {
            try
            {
                BDConn conn = new BDConn();
                using (SqlConnection cn = new SqlConnection(conn.conn.ConnectionString))
                {
                    conn.Dispose();
                    return cn.ExecuteScalar<int>($"Select Id from tbDiligencias where IdCondutaQRCode = {idConduta} AND Status <> 'Cancelado'");
                }
            }
            catch (Exception e)
            {
                return 0;
            }
        }
    }
}
