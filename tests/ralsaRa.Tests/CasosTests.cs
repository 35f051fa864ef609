/*
 * Tests DAO's case queries and writes against the shared database. It covers the full case load
 * with parties, progress entries, deadlines and costs, the various case lookups, case insertion
 * with a lawyer and parties, the auxiliary lookup tables, exports of linked cases and phase
 * changes, and the integration log tables. GetProcesso runs inside a real WebServiceHost on a free
 * local port because its date filter depends on the current request; ConsultaProcesso exists for
 * that and keeps its result in a static field. Classes in the "banco" collection run serially, so
 * that static and the shared rows are never touched concurrently.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading;
using ralsaRa.Model;
using Xunit;

namespace ralsaRa.Tests
{
    // The WCF REST caller's part: GetProcesso runs inside a request that carries dtInicio/dtFim.
    [ServiceContract]
    public interface IConsultaProcesso
    {
        /// <summary>
        /// pasta comes from the path, and the dates come from the query string, where empty values
        /// are accepted.
        /// </summary>
        [OperationContract, WebGet(UriTemplate = "processo/{pasta}?dtInicio={dtInicio}&dtFim={dtFim}")]
        string Processo(string pasta, string dtInicio, string dtFim);
    }

    public class ConsultaProcesso : IConsultaProcesso
    {
        /// <summary>
        /// Holds the last result, which Consultar reads after the call returns; it is static
        /// because WCF creates the service instance itself.
        /// </summary>
        public static Processos Ultimo;
        public string Processo(string pasta, string dtInicio, string dtFim)
        {
            // Only pasta is passed on; dtInicio and dtFim exist in the signature just to bind the
            // URI template.
            Ultimo = new DAO().GetProcesso(pasta);
            return Ultimo.Mensagem;
        }
    }

    [Collection("banco")]
    public class CasosTests
    {
        private readonly BancoFixture banco;
        private readonly DAO dao = new DAO();

        public CasosTests(BancoFixture banco)
        {
            this.banco = banco;
        }

        private int NovoProcesso(int pasta, int idCliente, string cnj)
        {
            // The fixed values Vara 3, CodMateria 9, IdNucleo 4 and VlrCausa 2500.75 are asserted
            // later; cnj fills both NumProcesso and NumProcessoCNJ.
            return banco.Inserir("INSERT INTO TbProcessos (Pasta, IdCliente, NumProcesso, NumProcessoCNJ, IdNucleo, CodMateria, Vara, Status, DtAjuizamento, VlrCausa) VALUES (@pasta, @idCliente, @cnj, @cnj, 4, 9, 3, 1, '2024-03-15', 2500.75)", new { pasta, idCliente, cnj });
        }

        private static Processos Consultar(string caminho)
        {
            // Each call hosts on a fresh free port and disposes the host after one GET, so
            // consecutive calls do not collide.
            string url = "http://127.0.0.1:" + BancoFixture.PortaLivre() + "/";
            using (var host = new WebServiceHost(typeof(ConsultaProcesso), new Uri(url)))
            {
                host.AddServiceEndpoint(typeof(IConsultaProcesso), new WebHttpBinding(), "");
                host.Open();
                // The response body is ignored; the full Processos object is read from Ultimo.
                new WebClient().DownloadString(url + caminho);
            }
            return ConsultaProcesso.Ultimo;
        }

        [Fact]
        public void GetProcesso_TrazProcessoComPartesAndamentosPrazosECustas()
        {
            banco.Inserir("INSERT INTO TbClientes (IdCliente, NomeInterno) VALUES (501, 'Banco Alfa')");
            int idProc = NovoProcesso(5001, 501, "0005001-11.2024.8.26.0100");
            int idParte = banco.Inserir("INSERT INTO tbPartes (NomeParte, Doc) VALUES ('José Lima', '11122233344')");
            banco.Inserir("INSERT INTO tbPartesProcessos (IdProc, IdParte, Status, Cliente) VALUES (@idProc, @idParte, 'RÉU', 1)", new { idProc, idParte });
            banco.Inserir("INSERT INTO TbResumosAndamentos (CodResumo, Descricao) VALUES (12, 'Citação')");
            banco.Inserir("INSERT INTO TbAndamProcessual (IdProc, Data, Texto, CodAndamento, Status, UserCadastra, Ordem, HoraInclui) VALUES (@idProc, '2024-04-01', 'Citado', 12, 'Válido', 'ana', 1, '2024-04-22 09:05')", new { idProc });
            banco.Inserir("INSERT INTO TbTipoPrazo (CodTipoPrazo, DescTipoPrazo) VALUES (30, 'Contestação')");
            banco.Inserir("INSERT INTO TbPrazos (IdProc, CodTipoPrazo, DtCompromisso, Hora, Descricao, Status, DataCad, UserCad) VALUES (@idProc, 30, '2024-04-20', '2024-04-20 14:00', 'Contestar', 'P', '2024-04-02', 'ana')", new { idProc });
            // This cost falls inside the range used below; the next one is dated after it, so only
            // this cost shows up when the range is given.
            banco.Inserir("INSERT INTO TbCustasProcessuais (IDProc, Descricao, Data, Valor, Status, Tipo, UserCadastro, StatusCompPgto, Dt_CompPgto) VALUES (@idProc, 'Guia inicial', '2024-03-16', 180.40, 'A', 'Custas', 'ana', 'Pago', '2024-03-08')", new { idProc });
            banco.Inserir("INSERT INTO TbCustasProcessuais (IDProc, Descricao, Data, Valor, Status, Tipo, UserCadastro) VALUES (@idProc, 'Diligência', '2024-05-10', 60, 'A', 'Custas', 'ana')", new { idProc });

            // The range includes only the first cost, so ListaCustas.Single() succeeds.
            Processos p = Consultar("processo/5001?dtInicio=2024-03-01&dtFim=2024-03-31");
            Assert.Equal("Sucesso", p.Mensagem);
            Assert.Equal(idProc, p.idProc_Processos);
            Assert.Equal("Banco Alfa", p.cliente_Processos);
            Assert.Equal("5001", p.pasta_Processos);
            Assert.Equal(3, p.vara_Processos);
            Assert.Equal(2500.75, p.vlrCausa_Processos);
            // Dates and times are compared through ToShortDateString and ToShortTimeString, so
            // these assertions follow the current culture.
            Assert.Equal(new DateTime(2024, 3, 15).ToShortDateString(), p.dtAjuizamento_Processos);
            Assert.Equal(9, p.codMateria_Processos);
            Assert.Equal("José Lima", p.ListaPartes.Single().nomeParte_Partes);
            // Cliente = 1 on the party link becomes "Sim", and idCliente comes from the case's
            // client.
            Assert.Equal("Sim", p.ListaPartes.Single().clienteFC_Partes);
            Assert.Equal(501, p.ListaPartes.Single().idCliente);
            Assert.Equal("Citação", p.ListaAndamentos.Single().tipoAndamento_Andamentos);
            Assert.Equal(new DateTime(2024, 4, 22, 9, 5, 0).ToShortTimeString(), p.ListaAndamentos.Single().horaInclui_Andamentos);
            Assert.Equal("Contestação", p.ListaPrazos.Single().tipo_Prazos);
            Assert.Equal(new DateTime(2024, 4, 20, 14, 0, 0).ToShortTimeString(), p.ListaPrazos.Single().horacompromisso_Prazos);
            Assert.Equal("Guia inicial", p.ListaCustas.Single().descricao_Valores);
            Assert.Equal("Pago", p.ListaCustas.Single().statusCompPgto_Valores);
            Assert.Equal(new DateTime(2024, 3, 8).ToShortDateString(), p.ListaCustas.Single().dtCompPgto_Valores);
            // With empty dates no filter applies, and both costs come back.
            Assert.Equal(2, Consultar("processo/5001?dtInicio=&dtFim=").ListaCustas.Count);

            // An unknown folder returns an error code in Mensagem rather than an exception.
            Assert.Equal("ERROR_PASTA_NAO_ENCONTRADA", Consultar("processo/999999?dtInicio=&dtFim=").Mensagem);
            // chamada direta, fora de uma requisição WCF: nenhuma conexão fica aberta
            banco.SemVazarConexao(() => Assert.Equal("Sucesso", dao.GetProcesso("5001").Mensagem));
        }

        [Fact]
        public void BuscasDeProcesso_PorCnjPastaDocumentoENumero()
        {
            banco.Inserir("INSERT INTO tbTipoNucleo (Id, DescNucleo) VALUES (4, 'Cível')");
            int idProc = NovoProcesso(5002, 502, "0005002-22.2024.8.26.0100");
            int idParte = banco.Inserir("INSERT INTO tbPartes (NomeParte, Doc) VALUES ('Rita', '55566677788')");
            banco.Inserir("INSERT INTO tbPartesProcessos (IdProc, IdParte, Status, Cliente) VALUES (@idProc, @idParte, 'AUTOR', 0)", new { idProc, idParte });

            // The CNJ lookup also requires the client id, so the same number with client 999 gives
            // 0.
            Assert.Equal(idProc, dao.GetIdProcByCNJ("0005002-22.2024.8.26.0100", 502));
            Assert.Equal(0, dao.GetIdProcByCNJ("0005002-22.2024.8.26.0100", 999));
            // A null CNJ returns 0 and must leave no connection open.
            banco.SemVazarConexao(() => Assert.Equal(0, dao.GetIdProcByCNJ(null, 502)));
            Assert.Equal(idProc, dao.GetIdProcByPasta(5002));
            // A document given with punctuation matches the digits-only stored Doc, and the
            // folders come back as strings.
            Assert.Equal(new List<string> { "5002" }, dao.GetPastasByDocParte("555.666.777-88"));
            Assert.Equal("0005002-22.2024.8.26.0100", dao.GetNumeroDaPastaByProcesso(idProc));
            // The digits-only number matches the formatted NumProcessoCNJ; Nucleo is the
            // tbTipoNucleo description joined through IdNucleo 4.
            MinProcesso min = dao.ObterPastaPeloNumProcesso("00050022220248260100").Single();
            Assert.Equal(5002, min.Pasta);
            Assert.Equal("Cível", min.Nucleo);
            // Both lookups are called with the case's id.
            Assert.Equal(4, dao.ObterTipoNucleoProcessoPelaPasta(idProc));
            Assert.Equal(502, dao.ObterClienteProcessoByPasta(idProc));
        }

        [Fact]
        public void InsereProcesso_ComPartesEAdvogado()
        {
            var culturaAnterior = Thread.CurrentThread.CurrentCulture;
            // pt-BR is set for the whole test because the dates below are written day first; the
            // finally block restores the previous culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                banco.Inserir("INSERT INTO tbAdvogados (CodAdvogado, NomeAdvogado, OAB, Seccional) VALUES (71, 'Dr. Paulo', '12345', 'SP')");
                // The lawyer match needs name, OAB number and seccional together, so a different
                // seccional gives 0.
                int codAdv = dao.GetAdvogadoByNome("Dr. Paulo", "12345", "SP");
                Assert.Equal(71, codAdv);
                Assert.Equal(0, dao.GetAdvogadoByNome("Dr. Paulo", "12345", "RJ"));

                var processo = new Processo { NumProcesso = "0007001-11.2024.8.26.0100", NumProcessoCNJ = "00070011120248260100", DtDistribuicao = "10/02/2024", DtCadastro = "11/02/2024", Vara = "2ª", ValorCausa = "1500.25", CodMateria = "6", ProcEstrategico = "Sim", IdSistemaTJ = 3 };
                // The query below checks that "2ª" is stored as Vara 2 and that the trailing
                // arguments land in PosicaoFC and idnaturezajuridica.
                int idProc = dao.InsereProcesso(processo, codAdv, null, null, null, 601, null, null, 4, null, "ana", 88, "Réu", 12);
                Assert.True(idProc > 0);
                Assert.Equal(1500.25, banco.Valor<double>("SELECT VlrCausa FROM TbProcessos WHERE IDProc = @idProc AND Vara = 2 AND CodAdvogado = 71 AND Estrategico = 'Sim' AND PosicaoFC = 'Réu' AND idnaturezajuridica = 12", new { idProc }));
                // GetIdProcByPasta finds the new case by its id, so the inserted Pasta equals
                // IDProc.
                Assert.Equal(idProc, dao.GetIdProcByPasta(idProc));
                // An unparsable distribution date makes InsereProcesso return -1 without leaking a
                // connection.
                banco.SemVazarConexao(() => Assert.Equal(-1, dao.InsereProcesso(new Processo { DtDistribuicao = "sem data" }, null, null, null, null, 601, null, null, 4, null, "ana", 88)));
                Assert.True(dao.AtualizarCodMateria("8", idProc));
                // A code of "0" is rejected and leaves the previous 8 in place, as the next line
                // reads back.
                Assert.False(dao.AtualizarCodMateria("0", idProc));
                Assert.Equal(8, banco.Valor<int>("SELECT CodMateria FROM TbProcessos WHERE IDProc = @idProc", new { idProc }));

                // A formatted 14-digit document makes the party type J, checked below.
                int idParte = dao.InsereParte(new Parte { NomeParte = "Empresa Cliente Atlântica SA", DocParte = "12.345.678/0001-99" }, 3);
                int codContraria = dao.InsereParteContraria(" Dra. Sonia ", "SP999", 3);
                // Trimmed names and punctuation-insensitive document matching let "Dra. Sonia" and
                // "SP-999" find the row inserted with spaces and "SP999".
                Assert.Equal(codContraria, dao.GetParteContrariaByNomeAndDoc("Dra. Sonia", "SP-999"));
                // Status "autor" is stored upper-cased as AUTOR.
                Assert.True(dao.InserePartesProcesso(idProc, idParte, "autor", true, codContraria, true) > 0);
                Assert.Equal("J", banco.Valor<string>("SELECT TipoDev FROM tbPartes WHERE IdParte = @idParte", new { idParte }));
                Assert.Equal("AUTOR", banco.Valor<string>("SELECT Status FROM tbPartesProcessos WHERE IdProc = @idProc AND Cliente = 1", new { idProc }));

                // The pattern has no accent and lower case, yet it must match the stored name; the
                // returned document holds digits only.
                Parte cliente = dao.GetParteClienteByNome("empresa cliente atlantica%");
                Assert.Equal(idParte, cliente.CodParte);
                Assert.Equal("12345678000199", cliente.DocParte);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culturaAnterior;
            }
        }

        [Fact]
        public void CadastrosAuxiliares_SistemasNaturezaNucleoSolicitacaoEstado()
        {
            banco.Inserir("INSERT INTO tbSistemasTJ (Id, UF, Descricao, Status) VALUES (3, 'SP', 'e-SAJ', 1)");
            banco.Inserir("INSERT INTO tbSistemasTJ (Id, UF, Descricao, Status) VALUES (4, 'SP', 'Projudi', 0)");
            // Only active systems (Status 1) are listed, so id 4 is absent.
            Assert.Equal("e-SAJ", dao.GetListaSistemaTJ().Single(s => s.IdSistemaTJ == 3).Descricao);
            Assert.DoesNotContain(dao.GetListaSistemaTJ(), s => s.IdSistemaTJ == 4);
            // The description filter ignores case; with % it works as a pattern and also matches
            // Justiça without the accent.
            Assert.Equal(3, dao.GetListaSistemaTJ("E-SAJ").Single().IdSistemaTJ);
            banco.Inserir("INSERT INTO tbSistemasTJ (Id, UF, Descricao, Status) VALUES (5, 'SP', 'PJe - Justiça do Trabalho', 1)");
            Assert.Equal(5, dao.GetListaSistemaTJ("%justica%").Single().IdSistemaTJ);
            // The UF argument " sp" still matches after trimming and case folding.
            Assert.Equal(3, dao.GetSistemaTJByDesc("e-SAJ", " sp"));
            Assert.Equal(3, dao.GetSistemaTJ(3, "SP"));
            Assert.Equal(0, dao.GetSistemaTJ(3, "RJ"));

            banco.Inserir("INSERT INTO TbNaturezaJuridica (Id, Descricao) VALUES (15, 'Indenizatória')");
            Assert.Equal(15, dao.GetIdNaturezaJuridicaByDesc("Indenizatória"));
            banco.Inserir("INSERT INTO TbClientesNucleos (Id, IdCliente, IdNucleo) VALUES (21, 601, 4)");
            Assert.Equal(21, dao.ChecaClienteNucleo(601, 4));
            banco.Inserir("INSERT INTO tbItensSolicitacoesCadastro (CodSolicitacao, NumeroDiverso, NumProcessoCNJ) VALUES (88, ' 123.456/7 ', '0007001-11.2024.8.26.0100')");
            // The stored NumeroDiverso, with spaces, dots and a slash, matches the plain digits
            // 1234567; the CNJ lookup likewise matches digits against the formatted number.
            Assert.Equal(88, dao.GetNumeroSolicitacaoByNumeroDiverso("1234567"));
            Assert.Equal(88, dao.GetNumeroSolicitacaoByCNJ("00070011120248260100"));

            banco.Inserir("INSERT INTO tbComarcas (IdComarca, NomeComarca, UF) VALUES (40, 'Campinas', 'SP')");
            banco.Inserir("INSERT INTO tbEstado (IdEstado, SiglaEstado) VALUES (25, 'SP')");
            int idProc = banco.Inserir("INSERT INTO TbProcessos (Pasta, IdComarca) VALUES (7002, 40)");
            // The state is reached through the case's comarca UF and tbEstado's SiglaEstado.
            Assert.Equal(25, dao.GetCodEstadoByProcesso(idProc));
        }

        [Fact]
        public void Exportacoes_ProcessosComVinculadosEPartesEAlteracoesDeFase()
        {
            banco.Inserir("INSERT INTO TbClientes (IdCliente, NomeInterno) VALUES (268, 'Cliente SIR')");
            int idProc = banco.Inserir("INSERT INTO TbProcessos (Pasta, IdCliente, NumProcessoCNJ, ControleCliente, PosicaoFC) VALUES (7003, 268, '7003', 'SIR-1', 'R')");
            banco.Inserir("INSERT INTO TbProcessosVinculados (IDProcVinculado, Processo) VALUES (@idProc, 'apenso a & b')", new { idProc });
            banco.Inserir("INSERT INTO TbProcessosVinculados (IDProcVinculado, Processo) VALUES (@idProc, 'recurso')", new { idProc });
            int autor = banco.Inserir("INSERT INTO tbPartes (NomeParte) VALUES ('Cliente Sir')");
            int reu = banco.Inserir("INSERT INTO tbPartes (NomeParte) VALUES ('João')");
            banco.Inserir("INSERT INTO tbPartesProcessos (IdProc, IdParte, Status, Cliente) VALUES (@idProc, @autor, 'AUTOR', 1)", new { idProc, autor });
            banco.Inserir("INSERT INTO tbPartesProcessos (IdProc, IdParte, Status, Cliente) VALUES (@idProc, @reu, 'RÉU', 0)", new { idProc, reu });

            HigienizacaoProcessos h = dao.ObterTodosOsProcessos().Single(x => x.Pasta == 7003);
            // Linked cases are upper-cased, joined with ", ", and the & is escaped as &amp;.
            Assert.Equal("APENSO A &amp; B, RECURSO", h.Vinculados);
            // Party names come back upper-cased, while the client name keeps its stored case.
            Assert.Equal("CLIENTE SIR", h.ParteCliente);
            Assert.Equal("JOÃO", h.ParteContraria);
            Assert.Equal("Cliente SIR", h.Cliente);

            banco.Inserir("INSERT INTO TbAlteracaoFaseProcessual (IDProc, CodFaseAtual, CodFaseAntigo, DtInicioFase) VALUES (@idProc, 5, 4, '2024-06-10 09:30:00')", new { idProc });
            // Dates are given day first; a range whose start and end are the same day still
            // includes the change at 09:30, so the end date covers the whole day.
            JuicioEtapaEstado fase = dao.GetAlteracoesFases("10/06/2024", "10/06/2024", null).Single();
            Assert.Equal("SIR-1", fase.IdJuicioSIR);
            Assert.Equal("0", fase.Sentido);
            // Observaciones is built from the old and new phase codes.
            Assert.Equal("Etapa Alterada de 4 para 5", fase.Observaciones);
            // A range that misses the change gives nothing even with an empty id filter; with null
            // dates, the SIR id alone finds it.
            Assert.Empty(dao.GetAlteracoesFases("11/06/2024", "12/06/2024", ""));
            Assert.Equal("5", dao.GetAlteracoesFases(null, null, "SIR-1").Single().IdEtapa);
        }

        [Fact]
        public void LogsDeIntegracao_GravamCadaRegistro()
        {
            // true is stored as Status 1 and false as 0 in these log tables, as the queries below
            // check.
            int id = dao.InsereLogCadastrosAPI(7004, "0007004-11.2024", "Cadastro", "", "{\"a\":1}", true);
            Assert.True(id > 0);
            Assert.Equal("Cadastro", banco.Valor<string>("SELECT TipoTransacao FROM tbLogsCadastrosAPI WHERE Id = @id AND Pasta = 7004 AND Status = 1", new { id }));
            Assert.True(dao.InseretbLogsDiligenciaWebJurAPI(7004, 31, "Envio", "ok", "", "{}", false) > 0);
            Assert.Equal(31, banco.Valor<int>("SELECT IdDiligencia FROM tbLogsDiligenciaWebJurAPI WHERE Pasta = 7004 AND Status = 0"));
            Assert.True(dao.InseretbLogsDiligenciaDisponibilizadaWebJurAPI(7004, 31, "Disp", "d1", "m1", "{}", true) > 0);
            Assert.True(dao.InseretbLogsProcessosDisponibilizadosAPI(7004, 31, "Proc", "d2", "m2", "{}", true) > 0);
            Assert.True(dao.InseretbLogsProcessosDiariosAPI(7004, 31, "Diario", "d3", "m3", "{}", true) > 0);
            Assert.Equal("m3", banco.Valor<string>("SELECT Motivo FROM tbLogsProcessosDiariosAPI WHERE DescLog = 'd3'"));

            banco.Inserir("INSERT INTO TbArquivosProcesso (Pasta, IdDiligencia, NomeArquivo) VALUES (7004, 31, 'a.pdf')");
            banco.Inserir("INSERT INTO TbArquivosProcesso (Pasta, IdDiligencia, NomeArquivo) VALUES (7004, 31, 'b.pdf')");
            // Marks both files of that folder and diligence and returns the number of rows
            // changed, setting EnviarPortal, IdStatusGED 1 and user 9.
            Assert.Equal(2, dao.mudarEnviarPortalParaSim(7004, 31, 9));
            Assert.Equal(2, banco.Valor<int>("SELECT COUNT(*) FROM TbArquivosProcesso WHERE Pasta = 7004 AND EnviarPortal = 1 AND IdStatusGED = 1 AND IdUserEnviarPortal = 9"));
        }
    }
}
