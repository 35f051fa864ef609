/*
 * Reads legal-process records from SQL Server and maps each result row onto model objects.
 * GetProcesso loads one process by its folder number (Pasta). It then passes the IdProc it read to
 * the partes, andamentos, prazos and custas list readers; each of these opens its own connection,
 * runs one query filtered by that id and builds its list row by row. GetIdProcByCNJ and
 * GetPastasByDocParte look up identifiers from a CNJ number or a party document, and
 * GetDadosDiligencia pairs a tbDespesas row with a deadline counted in business days. The readers
 * map columns by ordinal, skip DBNull so fields keep their defaults, and turn dates into
 * culture-dependent short strings; most methods catch every exception and return what they built
 * so far.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Linq;
using System.ServiceModel.Web;
using System.Text;
using System.Web;
using System.Web.Services;
using Dapper;
using ralsaRa;

namespace ralsaRa.Model
{
    public partial class DAO
    {
        /// <summary>
        /// Returns a Processos whose Mensagem gives the outcome: "Sucesso" when at least one row
        /// matched Pasta, ERROR_PASTA_NAO_ENCONTRADA when none did, or the exception text when the
        /// query or a cast failed. In the error case, fields read before the failure stay filled
        /// in. A null Pasta is sent as an empty string rather than as DBNull.
        /// </summary>
        public Processos GetProcesso(string Pasta)
        {
            // Created before the try so the catch can still return it with Mensagem set; any field
            // whose column is NULL keeps the value it already had.
            Processos processos = new Processos();

            // Every method here builds its own BDConn, so the nested list readers called below run
            // on separate connections while this reader is still open on this one.
            BDConn objConexoes = new BDConn(new BDConn().CriarConexaoEntity());
            try
            {
                objConexoes.conn.Open();

                //SELECIONA DADOS DO PROCESSO
                SqlCommand myCommand = new SqlCommand(@" SELECT p.IDProc, c.nomeinterno as NomeCliente, cm.nomecomarca as Comarca, p.Pasta, p.NumProcesso, tip.TipoProcesso, p.DtAjuizamento, NumProcessoNovo, Vara, VlrCustas, VlrCausa,
                                                            VlrDepositoJudicial, VlrDebito, VlrCheque, DespesaCartorio, VlrHonorarios, DtAcordo, VlrAcordo, SituacaoAcordo, Obs, NumParcelas, FormaPagto, NumParcelasPagas, VlrRecebido, 
                                                            VlrRepassado, p.Honorarios, Assunto, a.NomeAdvogado, n.DescNucleo as NucleoAdv, e.DescEncerramento as MotivoEncerramento, j.DescJurisdicao as Competencia, Ult_Andamento, 
                                                            ControleCliente, fc.fase as Status, fp.descfaseproc as FaseAtual, f.nome as DescFilial, cr.NomeCorrespondente, p.UserCadastro, p.UserEncerramento, p.DtCadastro, DtEncerramento, 
                                                            cl.DescClassificacao as DescClassificacao, Rito, ResumoProcesso, Placa, OpiniaoExito, Estrategico, ts.TipoSegmento as Segmento, ProcEletronico, JustificaHonorario, TerceirizacaoAto, 
                                                            StatusRejeicao, DescRejeicao, TipoArquivo, LocalArquivo, IdMotEstrategico, DtRecupJudicial, DtFatoGerador, VlrProvisionado, NContrato, DocRecebidoZR, SentencaFav, AcordaoFav, DtPrevFinal,
                                                            DtArquivamento, Penhoras, ProcuradorCad, ProcessoPublicacao, PossuiLiminar, DtTerceirizacao, tc.descricao as TipoContrato, rp.letraRating as DescRating, ip.LetraGrupoIp as FaseImpulsaoProc, 
                                                            ip.DescGrupoIp as DescrImpulsaoProc, PosicaoFC, tci.DescCitacao, p.DtCitacao, tp.DescPenhora, p.Penhoras as BensPenhora, p.IdCliente, n.DescNucleo, p.IdNucleo, p.CodMateria, p.NumProcessoCNJ                                  
                                                        from tbprocessos P 
                                                            inner join tbclientes c on p.idcliente = c.idcliente
                                                            left join tbcomarcas cm on cm.idcomarca = p.idcomarca
                                                            left join tbfasescobranca fc on fc.codfase = p.status
                                                            left join tbfiliais f on f.idfilial = p.codfilial
                                                            left join tbcorrespondentes cr on cr.codcorrespondente = p.codcorrespondente
                                                            left join tbadvogados a on a.codadvogado = p.codadvogado
                                                            left join tbtiponucleo n on a.idnucleo = n.id
                                                            left join TbEncerramentos e on e.codencerramento = p.codencerramento
                                                            left join tbjurisdicao j on j.codjurisdicao = p.codjurisdicao
                                                            left join TbFasesProc FP on fp.codfaseproc = p.codfase
                                                            left join TbTipoSegmento TS on ts.id = p.codtiposegmento
                                                            left join TbGrupoIP IP on ip.codgrupoIP = p.codgrupoIP
                                                            left join tbclassificacao cl on cl.codclassificacao = p.codclassificacao
                                                            left join tbtipocontrato tc on tc.id = p.codtipocontrato
                                                            left join tbRatingProcesso RP on rp.id = p.codrating
                                                            left join tbTipoCitacao tci on tci.CodCitacao = p.CodCitacao
                                                            left join tbTipoPenhora tp on tp.CodPenhora = p.CodPenhora
                                                            left join tbTipoProcesso tip on p.IdTipoProcesso = tip.IdTipoProcesso
                                                        where 
                                                            p.Pasta = @Pasta
                                                        order by p.status", objConexoes.conn);
                // The SELECT list is fixed and only Pasta varies, so columns arrive in the order
                // written above. Every rdr[n] below depends on that order, and inserting or
                // removing a column in the SELECT shifts every later ordinal and breaks the
                // mapping.
                myCommand.Parameters.AddWithValue("@Pasta", Pasta ?? string.Empty);
                SqlDataReader rdr = myCommand.ExecuteReader();

                // HasRows separates the not-found message from the success path without consuming
                // a row, so the loop below still starts at the first matching row.
                if (rdr.HasRows)
                {
                    // When several rows share the Pasta, each pass overwrites the same object. The
                    // row sorted last by status wins, except where that row has NULL, which leaves
                    // the earlier row's value in place. The four child lists are also fetched
                    // again on every pass.
                    while (rdr.Read())
                    {
                        // Direct casts such as (int) and (string) need the exact CLR type the
                        // provider returns for the column; a mismatch throws InvalidCastException,
                        // which the catch turns into the Mensagem text.
                        if (DBNull.Value != rdr[0])
                        {
                            processos.idProc_Processos = (int)rdr[0];
                        }
                        if (DBNull.Value != rdr[1])
                        {
                            processos.cliente_Processos = (string)rdr[1];
                        }
                        if (DBNull.Value != rdr[2])
                        {
                            processos.comarca_Processos = (string)rdr[2];
                        }
                        if (DBNull.Value != rdr[3])
                        {
                            // Going through Int32 and back to text normalises the folder number. A
                            // text value such as 00042 and a numeric 42 both come out as "42", and
                            // a value that cannot be converted throws into the catch.
                            processos.pasta_Processos = Convert.ToInt32(rdr[3]).ToString();
                        }
                        if (DBNull.Value != rdr[4])
                        {
                            processos.numprocesso_Processos = (string)rdr[4];
                        }
                        if (DBNull.Value != rdr[5])
                        {
                            processos.tipoProcesso_Processos = Convert.ToString(rdr[5]);
                        }
                        if (DBNull.Value != rdr[6])
                        {
                            // ToShortDateString drops the time and formats with the current thread
                            // culture's short date pattern, so the text returned here changes with
                            // the server's culture settings.
                            processos.dtAjuizamento_Processos = Convert.ToDateTime(rdr[6]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[7])
                        {
                            processos.numprocessoNovo_Processos = (string)rdr[7];
                        }
                        if (DBNull.Value != rdr[8])
                        {
                            // The (int?) cast unboxes a boxed int into the nullable field. The
                            // DBNull check is still needed because unboxing DBNull.Value to int?
                            // throws.
                            processos.vara_Processos = (int?)rdr[8];
                        }
                        if (DBNull.Value != rdr[9])
                        {
                            processos.vlrCustas_Processos = Convert.ToDouble(rdr[9]);
                        }
                        if (DBNull.Value != rdr[10])
                        {
                            processos.vlrCausa_Processos = Convert.ToDouble(rdr[10]);
                        }
                        if (DBNull.Value != rdr[11])
                        {
                            processos.vlrDepositoJudicial_Processos = Convert.ToDouble(rdr[11]);
                        }
                        if (DBNull.Value != rdr[12])
                        {
                            processos.vlrDebito_Processos = Convert.ToDouble(rdr[12]);
                        }
                        if (DBNull.Value != rdr[13])
                        {
                            processos.vlrCheque_Processos = Convert.ToDouble(rdr[13]);
                        }
                        if (DBNull.Value != rdr[14])
                        {
                            processos.despesaCartorio_Processos = Convert.ToDouble(rdr[14]);
                        }
                        if (DBNull.Value != rdr[15])
                        {
                            processos.vlrHonorarios_Processos = Convert.ToDouble(rdr[15]);
                        }
                        if (DBNull.Value != rdr[16])
                        {
                            processos.dtAcordo_Processos = Convert.ToDateTime(rdr[16]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[17])
                        {
                            processos.vlrAcordo_Processos = Convert.ToDouble(rdr[17]);
                        }
                        if (DBNull.Value != rdr[18])
                        {
                            processos.situacaoAcordo_Processos = (string)rdr[18];
                        }
                        if (DBNull.Value != rdr[19])
                        {
                            processos.obs_Processos = (string)rdr[19];
                        }
                        if (DBNull.Value != rdr[20])
                        {
                            processos.numParcelas_Processos = (int?)rdr[20];
                        }
                        if (DBNull.Value != rdr[21])
                        {
                            processos.formaPagto_Processos = (string)rdr[21];
                        }
                        if (DBNull.Value != rdr[22])
                        {
                            processos.numParcelasPagas_Processos = (int?)rdr[22];
                        }
                        if (DBNull.Value != rdr[23])
                        {
                            processos.vlrRecebido_Processos = Convert.ToDouble(rdr[23]);
                        }
                        if (DBNull.Value != rdr[24])
                        {
                            processos.vlrRepassado_Processos = Convert.ToDouble(rdr[24]);
                        }
                        if (DBNull.Value != rdr[25])
                        {
                            // Convert.ToString accepts any column type here, unlike the (string)
                            // casts around it, which need an actual string value.
                            processos.honorarios_Processos = Convert.ToString(rdr[25]);
                        }
                        if (DBNull.Value != rdr[26])
                        {
                            processos.assunto_Processos = (string)rdr[26];
                        }
                        if (DBNull.Value != rdr[27])
                        {
                            processos.nomeAdvogado_Processos = (string)rdr[27];
                        }
                        if (DBNull.Value != rdr[28])
                        {
                            processos.nucleoAdv_Processos = (string)rdr[28];
                        }
                        if (DBNull.Value != rdr[29])
                        {
                            processos.motivoEncerramento_Processos = (string)rdr[29];
                        }
                        if (DBNull.Value != rdr[30])
                        {
                            processos.competencia_Processos = (string)rdr[30];
                        }
                        if (DBNull.Value != rdr[31])
                        {
                            // Ult_Andamento is reduced to its date part in the culture's short
                            // date pattern, like the other date columns of this row.
                            processos.ultAndamento_Processos = Convert.ToDateTime(rdr[31]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[32])
                        {
                            processos.controleCliente_Processos = (string)rdr[32];
                        }
                        if (DBNull.Value != rdr[33])
                        {
                            // Status is the fase text from tbfasescobranca, joined on p.status,
                            // not the raw code that the query sorts by.
                            processos.statusProcesso_Processos = (string)rdr[33];
                        }
                        if (DBNull.Value != rdr[34])
                        {
                            processos.faseAtual_Processos = (string)rdr[34];
                        }
                        if (DBNull.Value != rdr[35])
                        {
                            processos.filial_Processos = (string)rdr[35];
                        }
                        if (DBNull.Value != rdr[36])
                        {
                            processos.nomeCorrespondente_Processos = (string)rdr[36];
                        }
                        if (DBNull.Value != rdr[39])
                        {
                            processos.dtCadastro_Processos = Convert.ToDateTime(rdr[39]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[40])
                        {
                            processos.dtEncerramento_Processos = Convert.ToDateTime(rdr[40]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[41])
                        {
                            processos.classificAcao_Processos = (string)rdr[41];
                        }
                        if (DBNull.Value != rdr[42])
                        {
                            processos.rito_Processos = (string)rdr[42];
                        }
                        if (DBNull.Value != rdr[43])
                        {
                            processos.resumoProcesso_Processos = (string)rdr[43];
                        }
                        if (DBNull.Value != rdr[44])
                        {
                            processos.placa_Processos = (string)rdr[44];
                        }
                        if (DBNull.Value != rdr[45])
                        {
                            processos.opiniaoExito_Processos = (string)rdr[45];
                        }
                        if (DBNull.Value != rdr[46])
                        {
                            processos.estrategico_Processos = (string)rdr[46];
                        }
                        if (DBNull.Value != rdr[47])
                        {
                            processos.segmento_Processos = (string)rdr[47];
                        }
                        if (DBNull.Value != rdr[51])
                        {
                            processos.statusRejeicao_Processos = (string)rdr[51];
                        }
                        if (DBNull.Value != rdr[52])
                        {
                            processos.descRejeicao_Processos = (string)rdr[52];
                        }
                        if (DBNull.Value != rdr[55])
                        {
                            processos.idMotEstrategico_Processos = (int?)rdr[55];
                        }
                        if (DBNull.Value != rdr[56])
                        {
                            processos.dtRecupJudicial_Processos = Convert.ToDateTime(rdr[56]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[58])
                        {
                            processos.vlrProvisionado_Processos = Convert.ToDouble(rdr[58]);
                        }
                        if (DBNull.Value != rdr[59])
                        {
                            processos.nContrato_Processos = (string)rdr[59];
                        }
                        if (DBNull.Value != rdr[60])
                        {
                            processos.docRecebidoZR_Processos = (string)rdr[60];
                        }
                        if (DBNull.Value != rdr[61])
                        {
                            processos.sentencaFav_Processos = (string)rdr[61];
                        }
                        if (DBNull.Value != rdr[62])
                        {
                            processos.acordaoFav_Processos = (string)rdr[62];
                        }
                        if (DBNull.Value != rdr[64])
                        {
                            processos.dtArquivamento_Processos = Convert.ToDateTime(rdr[64]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[65])
                        {
                            processos.penhoras_Processos = (string)rdr[65];
                        }
                        if (DBNull.Value != rdr[68])
                        {
                            processos.possuiLiminar_Processos = (string)rdr[68];
                        }
                        if (DBNull.Value != rdr[69])
                        {
                            processos.dtTerceirizacao_Processos = Convert.ToDateTime(rdr[69]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[70])
                        {
                            processos.tipoContrato_Processos = (string)rdr[70];
                        }
                        if (DBNull.Value != rdr[71])
                        {
                            processos.rating_Processos = (string)rdr[71];
                        }
                        if (DBNull.Value != rdr[72])
                        {
                            processos.faseImpulsaoProc_Processos = (string)rdr[72];
                        }
                        if (DBNull.Value != rdr[73])
                        {
                            processos.descrImpulsaoProc_Processos = (string)rdr[73];
                        }
                        if (DBNull.Value != rdr[74])
                        {
                            processos.posicaoFC_Processos = (string)rdr[74];
                        }
                        if (DBNull.Value != rdr[75])
                        {
                            processos.citacao_Processos = (string)rdr[75];
                        }
                        if (DBNull.Value != rdr[76])
                        {
                            processos.dtCitacao_Processos = Convert.ToDateTime(rdr[76]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[77])
                        {
                            processos.penhora_Processos = (string)rdr[77];
                        }
                        if (DBNull.Value != rdr[78])
                        {
                            processos.bensPenhora_Processos = (string)rdr[78];
                        }
                        // The inner join to tbclientes keeps only processes whose IdCliente
                        // matches a client, so any row that reaches this loop carries a client id
                        // here.
                        if (DBNull.Value != rdr[79])
                        {
                            processos.idCliente_Processos = (int)rdr[79];
                        }
                        // Ordinal 80 repeats n.DescNucleo, the nucleus joined through the lawyer's
                        // a.idnucleo, while ordinal 81 is the process's own p.IdNucleo; the two
                        // values come from different columns.
                        if (DBNull.Value != rdr[80])
                        {
                            processos.tipoNucleo_Processos = (string)rdr[80];
                        }
                        if (DBNull.Value != rdr[81])
                        {
                            processos.idNucleo_Processos = (int)rdr[81];
                        }
                        if (DBNull.Value != rdr[82])
                        {
                            processos.codMateria_Processos = (int)rdr[82];
                        }
                        if (DBNull.Value != rdr[83])
                        {
                            processos.numProcessoCNJ_Processos = (string)rdr[83];
                        }
                        // Reached only after the whole row has been mapped; if a cast above
                        // throws, the catch sets Mensagem to the error text instead.
                        processos.Mensagem = "Sucesso";

                        // The child lists use the IdProc just mapped. Each helper swallows its own
                        // errors and returns an empty or partial list, so a failure there never
                        // shows up in Mensagem.
                        processos.ListaPartes = GetListaPartesProcesso(processos.idProc_Processos);
                        processos.ListaAndamentos = GetListaAndamentosProcesso(processos.idProc_Processos);
                        processos.ListaPrazos = GetListaPrazosProcesso(processos.idProc_Processos);
                        // GetListaCustasProcesso also reads dtInicio and dtFim from the current
                        // web request, so the costs attached here are filtered by the caller's
                        // query string when both values are given.
                        processos.ListaCustas = GetListaCustasProcesso(processos.idProc_Processos);
                    }
                }
                else
                {
                    // Set only when the query returned no row. Because of the inner join, this
                    // also happens when the process exists but its IdCliente has no match in
                    // tbclientes.
                    processos.Mensagem = "ERROR_PASTA_NAO_ENCONTRADA";
                }
                // Closing and disposing are explicit rather than done through using, so these
                // lines run only on the success path; on failure the catch closes the connection
                // instead.
                rdr.Close();
                myCommand.Dispose();
                objConexoes.conn.Close();
            }
            catch (Exception ex)
            {
                objConexoes.conn.Close();
                // InnerException is preferred when present. ToString includes the exception type,
                // message and stack trace, so the caller receives the full diagnostic text in
                // Mensagem.
                processos.Mensagem = (ex.InnerException ?? ex).ToString();
            }
            return processos;
        }

        /// <summary>
        /// Returns the IdProc of the client's process whose NumProcessoCNJ equals CNJ either as
        /// given or in the form returned by RemoveSpecialCharactersExtension, so a number stored in
        /// either form is found. It returns 0 when nothing matches and also when any error occurs.
        /// </summary>
        public int GetIdProcByCNJ(string CNJ, int codCliente)
        {
            int IdProcesso = 0;

            BDConn objConexoes = new BDConn(new BDConn().CriarConexaoEntity());
            try
            {
                objConexoes.conn.Open();

                //SELECIONA DADOS DO PROCESSO
                SqlCommand myCommand = new SqlCommand(string.Format(@" SELECT top 1 IDProc
                                                        from tbprocessos                                                              
                                                        where 
                                                            (NumProcessoCNJ = @CNJ or NumProcessoCNJ = @CNJSemMascara)
                                                        AND idCliente = {0}", codCliente), objConexoes.conn);
                // codCliente goes into the SQL text through string.Format as an integer, while
                // both CNJ forms are bound as parameters; null values are sent as empty strings.
                myCommand.Parameters.AddWithValue("@CNJ", CNJ ?? string.Empty);
                myCommand.Parameters.AddWithValue("@CNJSemMascara", new funcoes().RemoveSpecialCharactersExtension(CNJ) ?? string.Empty);
                SqlDataReader rdr = myCommand.ExecuteReader();

                // TOP 1 without ORDER BY returns any one of several matching rows, so this loop
                // runs at most once and the id it picks is not fixed when duplicates exist.
                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        if (DBNull.Value != rdr[0])
                        {
                            IdProcesso = (int)rdr[0];
                        }
                    }
                }
                rdr.Close();
                myCommand.Dispose();
                objConexoes.conn.Close();
            }
            catch (Exception ex)
            {
                // Errors leave IdProcesso at 0, the same value as "not found", so callers cannot
                // tell the two cases apart from the return value.
                objConexoes.conn.Close();
            }
            return IdProcesso;
        }

        /// <summary>
        /// Lists the folder number of each process linked to a party whose doc equals the given
        /// text or the form returned by GetNumberOfString, ordered by process status. A process
        /// appears once per matching party link, so the same pasta can repeat.
        /// </summary>
        public List<string> GetPastasByDocParte(string doc)
        {
            List<string> Pastas = new List<string>();

            BDConn BdConn = new BDConn(new BDConn().CriarConexaoEntity());
            // Open runs before the try, so a connection failure reaches the caller as an exception
            // instead of producing an empty list.
            BdConn.conn.Open();
            try
            {    
                // GetNumberOfString runs inside the try, so any exception it raises ends in the
                // catch and the method returns an empty list.
                String NumberDoc = new funcoes().GetNumberOfString(doc);

                SqlCommand myCommand = new SqlCommand(@" SELECT p.pasta FROM TbProcessos p 
                                                        INNER JOIN tbpartesprocessos pp ON p.idproc = pp.idproc
                                                        INNER JOIN tbpartes pa ON pp.idparte = pa.idparte
                                                        WHERE pa.doc = @Doc OR pa.doc = @NumberDoc
                                                        ORDER BY p.status", BdConn.conn);
                myCommand.Parameters.AddWithValue("@Doc", doc ?? string.Empty);
                myCommand.Parameters.AddWithValue("@NumberDoc", NumberDoc ?? string.Empty);
                SqlDataReader rdr = myCommand.ExecuteReader();

                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        if (DBNull.Value != rdr[0])
                        {
                            // Same normalisation as in GetProcesso: the value passes through
                            // Int32, so the text has no leading zeros and no decimal part.
                            Pastas.Add(Convert.ToInt32(rdr[0]).ToString());
                        }
                    }
                }
                rdr.Close();
                myCommand.Dispose();
                BdConn.conn.Close();
            }
            catch (Exception ex)
            {
                // Errors after the connection opens are swallowed, and the pastas added before the
                // failure are still returned.
                BdConn.conn.Close();
            }

            return Pastas;
        }

        /// <summary>
        /// Builds one Partes for each tbpartesprocessos row of the process. Links whose idparte has
        /// no tbpartes row are dropped by the inner join, while a missing opposing-lawyer record
        /// only leaves advParteContraria unset.
        /// </summary>
        public List<Partes> GetListaPartesProcesso(int IdProc)
        {
            List<Partes> partes = new List<Partes>();

            BDConn objConexoes = new BDConn(new BDConn().CriarConexaoEntity());
            try
            {
                objConexoes.conn.Open();

                SqlCommand myCommand = new SqlCommand(string.Format(@"SELECT D.NomeParte, d.DOC, p.status AS TipoParte, CASE WHEN p.cliente = 0 THEN 'Não' ELSE 'Sim' END AS ClienteFC, p.CitacaoValida, p.DtCitacaoValida, p.userCitacaoValida, 
                                                    pc.DescParteContraria AS AdvParteContraria, CASE WHEN p.cliente = 1 THEN pr.IdCliente ELSE null END AS IdCliente
                                                    FROM tbpartesprocessos p
                                                    inner join tbprocessos pr ON p.idproc = pr.idproc
                                                    inner join tbpartes d ON p.idparte = d.idparte
                                                    left join tbParteContraria pc ON pc.codpartecontraria = p.codpartecontraria
                                                    WHERE p.idproc = {0}", IdProc), objConexoes.conn);

                // IdProc is an int placed into the SQL text, so the command has no parameters.
                // ClienteFC comes from the CASE on p.cliente: 0 gives 'Não', and any other value,
                // including NULL, gives 'Sim'.
                SqlDataReader rdr = myCommand.ExecuteReader();

                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        // A fresh object for each row, so NULL columns leave that party's fields
                        // at their defaults instead of carrying values over from the previous
                        // party.
                        Partes partesModel = new Partes();

                        if (DBNull.Value != rdr[0])
                        {
                            partesModel.nomeParte_Partes = (string)rdr[0];
                        }
                        if (DBNull.Value != rdr[1])
                        {
                            partesModel.documento_Partes = (string)rdr[1];
                        }
                        if (DBNull.Value != rdr[2])
                        {
                            partesModel.tipoParte_Partes = (string)rdr[2];
                        }
                        if (DBNull.Value != rdr[3])
                        {
                            partesModel.clienteFC_Partes = (string)rdr[3];
                        }
                        if (DBNull.Value != rdr[4])
                        {
                            // CitacaoValida is read with a string cast, so the column must come
                            // back as text; another type throws and ends the list at this row.
                            partesModel.citacaoValida_Partes = (string)rdr[4];
                        }
                        if (DBNull.Value != rdr[5])
                        {
                            partesModel.dtCitacaoValida_Partes = Convert.ToDateTime(rdr[5]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[6])
                        {
                            partesModel.userCitacaoValida_Partes = (string)rdr[6];
                        }
                        if (DBNull.Value != rdr[7])
                        {
                            partesModel.advParteContraria_Partes = (string)rdr[7];
                        }
                        if (DBNull.Value != rdr[8])
                        {
                            // Filled only for links with p.cliente = 1, where the CASE returns the
                            // process's IdCliente. For example, a party with cliente = 2 shows
                            // ClienteFC 'Sim' but keeps idCliente null.
                            partesModel.idCliente = (int?)rdr[8];
                        }

                        // Every row is added, even when all of its columns were NULL.
                        partes.Add(partesModel);
                    }
                }
                rdr.Close();
                myCommand.Dispose();
                objConexoes.conn.Close();
            }
            catch (Exception ex)
            {
                // Errors are swallowed; the list keeps the parties read before the failure, so
                // GetProcesso can show a partial list with no error message.
                objConexoes.conn.Close();
            }
            return partes;
        }


        /// <summary>
        /// Returns the process's movement entries with the newest Data first. Entries whose
        /// codandamento has no TbResumosAndamentos row are left out by the inner join, and each
        /// type description comes from ra.descricao.
        /// </summary>
        public List<AndamProcessual> GetListaAndamentosProcesso(int IdProc)
        {
            List<AndamProcessual> amprocessuais = new List<AndamProcessual>();

            BDConn objConexoes = new BDConn(new BDConn().CriarConexaoEntity());
            try
            {
                objConexoes.conn.Open();

                // IdProc is formatted into the text as an integer, so the only filter is the
                // numeric id, and no parameters are attached.
                SqlCommand myCommand = new SqlCommand(string.Format(@" Select Ordem, Data, ra.descricao as TipoAndamento, Texto, UserCadastra, DataInclui, HoraInclui, Status, DataAltera, UserAltera, DtLibera, EnviadoNectar
                                                        from tbAndamProcessual a
                                                            inner join TbResumosAndamentos RA on RA.Codresumo = a.codandamento
                                                        where a.idproc = {0}
                                                        order by Data desc", IdProc), objConexoes.conn);

                SqlDataReader rdr = myCommand.ExecuteReader();

                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        AndamProcessual andamento = new AndamProcessual();

                        if (DBNull.Value != rdr[0])
                        {
                            // Ordem is unboxed to int?, so the column must hold an int; another
                            // integer width would throw InvalidCastException and end the list.
                            andamento.ordem_Andamentos = (int?)rdr[0];
                        }
                        if (DBNull.Value != rdr[1])
                        {
                            andamento.data_Andamentos = Convert.ToDateTime(rdr[1]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[2])
                        {
                            andamento.tipoAndamento_Andamentos = Convert.ToString(rdr[2]);
                        }
                        if (DBNull.Value != rdr[3])
                        {
                            andamento.texto_Andamentos = (string)rdr[3];
                        }
                        if (DBNull.Value != rdr[4])
                        {
                            andamento.userCadastra_Andamentos = (string)rdr[4];
                        }
                        if (DBNull.Value != rdr[5])
                        {
                            andamento.dataInclui_Andamentos = Convert.ToDateTime(rdr[5]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[6])
                        {
                            // Only the time of HoraInclui is kept, in the culture's short time
                            // pattern. Convert.ToDateTime cannot convert a TimeSpan, so this
                            // column must come back as a date-time value.
                            andamento.horaInclui_Andamentos = Convert.ToDateTime(rdr[6]).ToShortTimeString();
                        }
                        if (DBNull.Value != rdr[7])
                        {
                            andamento.status_Andamentos = (string)rdr[7];
                        }
                        if (DBNull.Value != rdr[8])
                        {
                            andamento.dataAltera_Andamentos = Convert.ToDateTime(rdr[8]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[9])
                        {
                            andamento.userAltera_Andamentos = (string)rdr[9];
                        }
                        if (DBNull.Value != rdr[10])
                        {
                            andamento.dtLibera_Andamentos = Convert.ToDateTime(rdr[10]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[11])
                        {
                            // Convert.ToString accepts any type; if the column is a bit, the text
                            // becomes True or False.
                            andamento.enviadoNectar_Andamentos = Convert.ToString(rdr[11]);
                        }

                        amprocessuais.Add(andamento);
                    }
                }
                rdr.Close();
                myCommand.Dispose();
                objConexoes.conn.Close();
            }
            catch (Exception ex)
            {
                // As with the other list readers, errors return the entries read so far, with no
                // indication that the list is incomplete.
                objConexoes.conn.Close();
            }
            return amprocessuais;
        }

        /// <summary>
        /// Returns the deadlines of the process, latest DtCompromisso first, each with its type
        /// description from TbTipoPrazo. Deadlines whose codtipoPrazo has no match are left out by
        /// the inner join.
        /// </summary>
        public List<Prazos> GetListaPrazosProcesso(int IdProc)
        {
            List<Prazos> prazos = new List<Prazos>();

            BDConn objConexoes = new BDConn(new BDConn().CriarConexaoEntity());
            try
            {
                objConexoes.conn.Open();

                SqlCommand myCommand = new SqlCommand(string.Format(@" Select DtCompromisso, Hora as Horacompromisso, TP.DescTipoPrazo, Descricao, Status, DataCad as DtCadastro, UserCad as Usercadastro
                                                        from tbPrazos P
                                                            inner join TbTipoPrazo TP on tp.codtipoPrazo = p.codtipoPrazo 
                                                        where p.idproc = {0}
                                                        order by DtCompromisso desc", IdProc), objConexoes.conn);

                SqlDataReader rdr = myCommand.ExecuteReader();

                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        Prazos prazo = new Prazos();

                        if (DBNull.Value != rdr[0])
                        {
                            prazo.dtCompromisso_Prazos = Convert.ToDateTime(rdr[0]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[1])
                        {
                            // Hora must come back as a date-time value or parseable text.
                            // Convert.ToDateTime cannot convert a TimeSpan, so a time-typed column
                            // would throw and end the list at that row.
                            prazo.horacompromisso_Prazos = Convert.ToDateTime(rdr[1]).ToShortTimeString();
                        }
                        if (DBNull.Value != rdr[2])
                        {
                            prazo.tipo_Prazos = Convert.ToString(rdr[2]);
                        }
                        if (DBNull.Value != rdr[3])
                        {
                            prazo.descricao_Prazos = (string)rdr[3];
                        }
                        if (DBNull.Value != rdr[4])
                        {
                            // Status goes through Convert.ToString, so it is read whatever its
                            // column type is, unlike the (string) casts used for Descricao and
                            // UserCad.
                            prazo.status_Prazos = Convert.ToString(rdr[4]);
                        }
                        if (DBNull.Value != rdr[5])
                        {
                            prazo.dtCadastro_Prazos = Convert.ToDateTime(rdr[5]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[6])
                        {
                            prazo.usercadastro_Prazos = (string)rdr[6];
                        }
                        prazos.Add(prazo);
                    }
                }
                rdr.Close();
                myCommand.Dispose();
                objConexoes.conn.Close();
            }
            catch (Exception ex)
            {
                objConexoes.conn.Close();
            }
            return prazos;
        }

        /// <summary>
        /// Returns the authorisation flags stored for expense type codTipoDiligencia, together with
        /// DataLimite, which is the current moment moved forward by the configured number of
        /// business days. Any failure returns null.
        /// </summary>
        public DadosDiligencia GetDadosDiligencia(int codTipoDiligencia)
        {
            try
            {
                DadosDiligencia dadosDiligencias = new DadosDiligencia();

                //DADOS PADRÃO
                using (SqlConnection conn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    // Dapper matches columns to members by name, so the alias makes
                    // AutorizadoValnoto arrive under the name AutorizadoNelp. When no row matches,
                    // QueryFirstOrDefault gives null, and the DataLimite assignment below then
                    // throws into the catch.
                    dadosDiligencias = conn.QueryFirstOrDefault<DadosDiligencia>(@"select AutorizadoLider, AutorizadoValnoto AS AutorizadoNelp from tbDespesas where IdDespesa = @codTipoDiligencia", new { codTipoDiligencia = codTipoDiligencia });
                }

                //DATA LIMITE EM DIAS ÚTEIS

                int diasDiligencia = 0;
                // Counting starts from the current moment, so DataLimite keeps today's time of
                // day. When the parameter is zero or negative, the loop is skipped and DataLimite
                // is simply now.
                DateTime dataDiligencia = DateTime.Now;

                using (SqlConnection conn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    // The number of business days comes from the tbParametro row
                    // qtdeDiasDiligencias. Dapper converts ValorParametro to int, so a non-numeric
                    // value throws and the method returns null.
                    diasDiligencia = conn.ExecuteScalar<int>(@"SELECT ValorParametro from tbParametro
                                WHERE  DescParametro = 'qtdeDiasDiligencias'");
                }

                int diasuteis = 0;
                // The guard matters because the loop exits only when diasuteis equals
                // diasDiligencia exactly; counting up from 0 can reach only a positive target.
                if(diasDiligencia > 0) {
                    // Each pass moves one calendar day forward and counts it only if IsFeriado
                    // reports no holiday and the day is not a weekend. For example, starting on a
                    // Friday with 2 days and no holidays, Saturday and Sunday are skipped, Monday
                    // counts 1 and Tuesday counts 2, so DataLimite is Tuesday at the current time.
                    do
                    {
                        dataDiligencia = dataDiligencia.AddDays(1);
                        // The holiday test runs first, so a holiday that falls on a weekday is
                        // skipped just like a Saturday or Sunday.
                        if (new funcoes().IsFeriado(dataDiligencia) == false)
                        {
                            if (dataDiligencia.DayOfWeek == DayOfWeek.Saturday || dataDiligencia.DayOfWeek == DayOfWeek.Sunday)
                            {

                            }
                            else
                            {
                                diasuteis++;
                            }
                        }

                    } while (diasuteis != diasDiligencia);
                }

                dadosDiligencias.DataLimite = dataDiligencia;

                return dadosDiligencias;
            }
            catch (Exception)
            {
                // Null, not an empty object, signals failure, including a missing tbDespesas row
                // or a bad parameter value, so callers must check for it before reading any field.
                return null;

            }
        }

        /// <summary>
        /// Returns the cost entries of the process except those whose tipo is 'Honorários'. When
        /// the current WCF web request carries both dtInicio and dtFim in its query string, only
        /// costs dated between them are returned.
        /// </summary>
        public List<Custas> GetListaCustasProcesso(int IdProc)
        {
            List<Custas> Custas = new List<Custas>();

            BDConn objConexoes = new BDConn(new BDConn().CriarConexaoEntity());
            try
            {
                objConexoes.conn.Open();

                StringBuilder cmdSql = new StringBuilder();
                List<SqlParameter> parametros = new List<SqlParameter>();

                // WebOperationContext.Current exists only inside a WCF web operation. Outside one
                // it is null, the NullReferenceException is caught and the list comes back empty;
                // since GetProcesso calls this method, its costs follow the same query string.
                string Inicio = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters["dtInicio"];
                string Fim = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters["dtFim"];

                // Both bounds must be present and non-empty for the date filter; if only one is
                // given, every non-fee cost of the process is returned.
                if (Inicio != "" && Inicio != null && Fim != "" && Fim != null)
                {
                    // Convert.ToDateTime parses with the current culture, so the expected order of
                    // day and month in the query string follows server settings; an unparseable
                    // value throws and yields an empty list.
                    DateTime dtInicio = Convert.ToDateTime(Inicio);
                    DateTime dtFim = Convert.ToDateTime(Fim);

                    cmdSql.Append(string.Format(@"Select Descricao, Data, Valor, Status, Obs,  Tipo,  UserCadastro, StatusCompPgto, Dt_CompPgto, NumDocCP, DtPgtoCP, NumDoc as NumDocCR, DtPgtoCR, BloqueioCR, 
                                            m.descmotivo as MotivoBloqueio, C.ID AS IdCusta 
                                        from tbCustasProcessuais C 
                                            left join tbMotivoBloqueioCR M on m.id = C.CodMotivoBloqueio
                                        where C.tipo <> 'Honorários' and C.idproc = {0}
                                        AND C.Data between @dtInicio and @dtFim", IdProc));
                    // The bounds are typed DateTime parameters, not text placed in the query.
                    // BETWEEN includes both ends, so a cost dated exactly at dtInicio or dtFim is
                    // returned.
                    parametros.Add(new SqlParameter("@dtInicio", SqlDbType.DateTime) { Value = dtInicio });
                    parametros.Add(new SqlParameter("@dtFim", SqlDbType.DateTime) { Value = dtFim });
                }
                else
                {
                    // Same SELECT without the date condition. In both forms, C.tipo <>
                    // 'Honorários' also drops rows whose tipo is NULL, because a comparison with
                    // NULL is never true in SQL.
                    cmdSql.Append(string.Format(@"Select Descricao, Data, Valor, Status, Obs,  Tipo,  UserCadastro, StatusCompPgto, Dt_CompPgto, NumDocCP, DtPgtoCP, NumDoc as NumDocCR, DtPgtoCR, BloqueioCR, 
                                            m.descmotivo as MotivoBloqueio, C.ID AS IdCusta 
                                        from tbCustasProcessuais C 
                                            left join tbMotivoBloqueioCR M on m.id = C.CodMotivoBloqueio
                                        where C.tipo <> 'Honorários' and C.idproc = {0}", IdProc));

                }

                SqlCommand myCommand = new SqlCommand(cmdSql.ToString(), objConexoes.conn);
                // In the unfiltered branch the array is empty and AddRange adds nothing, so one
                // command path serves both query forms.
                myCommand.Parameters.AddRange(parametros.ToArray());

                SqlDataReader rdr = myCommand.ExecuteReader();

                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        Custas custasModel = new Custas();

                        if (DBNull.Value != rdr[0])
                        {
                            custasModel.descricao_Valores = (string)rdr[0];
                        }
                        if (DBNull.Value != rdr[1])
                        {
                            // The cost date is reduced to the culture's short date string, so any
                            // time stored with it, which the BETWEEN filter above still uses, is
                            // not returned.
                            custasModel.data_Valores = Convert.ToDateTime(rdr[1]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[2])
                        {
                            custasModel.valor_Valores = Convert.ToDouble(rdr[2]);
                        }
                        if (DBNull.Value != rdr[3])
                        {
                            custasModel.status_Valores = (string)rdr[3];
                        }
                        if (DBNull.Value != rdr[4])
                        {
                            custasModel.obs_Valores = (string)rdr[4];
                        }
                        if (DBNull.Value != rdr[5])
                        {
                            custasModel.tipo_Valores = (string)rdr[5];
                        }
                        if (DBNull.Value != rdr[6])
                        {
                            custasModel.userCadastro_Valores = (string)rdr[6];
                        }
                        if (DBNull.Value != rdr[7])
                        {
                            custasModel.statusCompPgto_Valores = (string)rdr[7];
                        }
                        if (DBNull.Value != rdr[8])
                        {
                            custasModel.dtCompPgto_Valores = Convert.ToDateTime(rdr[8]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[9])
                        {
                            custasModel.numDocCP_Valores = (string)rdr[9];
                        }
                        if (DBNull.Value != rdr[10])
                        {
                            custasModel.dtPgtoCP_Valores = Convert.ToDateTime(rdr[10]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[11])
                        {
                            custasModel.numDocCR_Valores = (string)rdr[11];
                        }
                        if (DBNull.Value != rdr[12])
                        {
                            custasModel.dtPgtoCR_Valores = Convert.ToDateTime(rdr[12]).ToShortDateString();
                        }
                        if (DBNull.Value != rdr[13])
                        {
                            custasModel.bloqueioCR_Valores = (string)rdr[13];
                        }
                        if (DBNull.Value != rdr[14])
                        {
                            custasModel.motivoBloqueio_Valores = (string)rdr[14];
                        }
                        if (DBNull.Value != rdr[15])
                        {
                            // C.ID is unboxed to int?, so it must come back as an int; the DBNull
                            // check is needed because unboxing DBNull.Value to int? throws.
                            custasModel.id_Valores = (int?)rdr[15];
                        }

                        Custas.Add(custasModel);
                    }
                }
                rdr.Close();
                myCommand.Dispose();
                objConexoes.conn.Close();
            }
            catch (Exception ex)
            {
                // Errors are swallowed and the entries read before the failure are returned, so a
                // bad date in the query string and a process with no costs both produce an empty
                // list.
                objConexoes.conn.Close();
            }

            return Custas;
        }

    }
}
