/*
 * Tests the DAO reads and writes on tbPublicacaoWS. Date and pending listings honour diaries
 * flagged as not sent to LIA. Other tests cover loading one publication with its process data,
 * classification and andamento linking, and incidental inserts. The remaining tests cover the
 * responsible-lawyer listing with its filters and batch distribution. Publicacao inserts a row
 * whose Pasta equals IdProc and whose search timestamp equals its date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaRa.Model;
using Xunit;

namespace ralsaRa.Tests
{
    [Collection("banco")]
    public class PublicacoesTests
    {
        private readonly BancoFixture banco;
        private readonly DAO dao = new DAO();

        public PublicacoesTests(BancoFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Returns the new id; origin defaults to "EBTech" and the responsible lawyer to none.
        /// </summary>
        private int Publicacao(int idProc, string data, int status, string diario, string origem = "EBTech", int? advogado = null)
        {
            return banco.Inserir("INSERT INTO tbPublicacaoWS (IdProc, Pasta, Data, Texto, Diario, StatusPublicacao, Origem, DtBuscaPublicacaoWs, IdAdvogadoResponsavel) VALUES (@idProc, @idProc, @data, 'Intimação', @diario, @status, @origem, @data, @advogado)", new { idProc, data, status, diario, origem, advogado });
        }

        [Fact]
        public void PublicacoesPorDataEPendentes_RespeitamDiariosQueNaoVaoParaLia()
        {
            int idProc = banco.Inserir("INSERT INTO TbProcessos (Pasta, NumProcessoCNJ, IdNucleo, IdCliente, CodMateria, CodCorrespondente) VALUES (8001, '0008001-11.2024.8.26.0100', 6, 801, 2, 15)");
            // DJE-RJ is flagged as not sent to LIA.
            banco.Inserir("INSERT INTO tbDiarioPublicacaoNaoEnviaLia (Diario, Status) VALUES ('DJE-RJ', 1)");
            // An active row with an empty diary name, which GetDiariosNaoEnviaLia leaves out
            // below.
            banco.Inserir("INSERT INTO tbDiarioPublicacaoNaoEnviaLia (Diario, Status) VALUES ('', 1)");
            int doDia = Publicacao(idProc, "2024-05-02 08:00:00", 1, "DJE-SP");
            int foraDoPeriodo = Publicacao(idProc, "2024-06-20", 1, "DJE-SP");
            // Status 2, dated in January, outside the queried month.
            int emProcessamento = Publicacao(idProc, "2024-01-01", 2, "DJE-MG");
            int naoVaiLia = Publicacao(idProc, "2024-05-03", 1, "DJE-RJ");

            // For May, doDia is in range. emProcessamento comes back despite its January date
            // because of status 2. The June row is out of range, and naoVaiLia is dropped for its
            // flagged diary.
            var porData = dao.GetPublicacoesByData("2024-05-01", "2024-05-31").Select(p => p.CodPublicacao).ToList();
            Assert.Contains(doDia, porData);
            Assert.Contains(emProcessamento, porData);
            Assert.DoesNotContain(foraDoPeriodo, porData);
            Assert.DoesNotContain(naoVaiLia, porData);
            // With false, only publications from flagged diaries come back.
            Assert.Equal(new[] { naoVaiLia }, dao.GetPublicacoesByData("2024-05-01", "2024-05-31", false).Select(p => p.CodPublicacao));
            // An empty result comes back as one item carrying a marker message, not as an empty
            // list.
            Assert.Equal("NENHUM_REGISTRO_ENCONTRADO", dao.GetPublicacoesByData("2020-01-01", "2020-01-02", false).Single().Mensagem);
            Assert.Equal(new List<string> { "DJE-RJ" }, dao.GetDiariosNaoEnviaLia());

            // The pending listing has no date range, so the June row is listed; the flagged diary
            // is excluded unless false is passed.
            var pendentes = dao.GetPublicacoesPendentes().Select(p => p.CodPublicacao).ToList();
            Assert.Contains(foraDoPeriodo, pendentes);
            Assert.DoesNotContain(naoVaiLia, pendentes);
            Assert.Contains(naoVaiLia, dao.GetPublicacoesPendentes(false).Select(p => p.CodPublicacao));
        }

        [Fact]
        public void Classificacao_DaPublicacaoComTipoAndamentoEAcoes()
        {
            banco.Inserir("INSERT INTO tbTipoNucleo (Id, DescNucleo, Tipo) VALUES (6, 'Trabalhista', 'T')");
            int idProc = banco.Inserir("INSERT INTO TbProcessos (Pasta, NumProcessoCNJ, IdNucleo, IdCliente, CodMateria, CodCorrespondente) VALUES (8002, '0008002-11.2024.8.26.0100', 6, 801, 2, 15)");
            int id = Publicacao(idProc, "2024-05-02", 1, "DJE-SP");

            // The row is read with process data: Pasta as the text "8002", TipoNucleo through the
            // process's núcleo 6, and CodCorrespondente as a short.
            Publicacoes pub = dao.GetPublicacaoById(id);
            Assert.Equal(idProc, pub.IdProc);
            Assert.Equal("8002", pub.Pasta);
            Assert.Equal("T", pub.TipoNucleo);
            Assert.Equal((short)15, pub.CodCorrespondente);
            // A missing id gives null.
            Assert.Null(dao.GetPublicacaoById(987654));

            banco.Inserir("INSERT INTO TbTipoPublicacao (CodTipoPublicacao, DescTipoPublicacao, Status, LancarPrazoLIA) VALUES (3, 'Sentença', 1, 0)");
            // The description match ignores case: "sentença" finds "Sentença".
            TipoPublicacao tipo = dao.GetTipoPublicacaoByDescricao("sentença");
            Assert.Equal(3, tipo.CodTipoPublicacao);
            Assert.False(tipo.LancarPrazoLIA);
            Assert.Null(dao.GetTipoPublicacaoByDescricao("Outro"));

            banco.Inserir("INSERT INTO TbResumosAndamentos (CodResumo, Descricao, RequerComprovante, GeraAndamentoPublicacao) VALUES (44, 'Publicação', 1, 1)");
            // Returns the resumo flagged GeraAndamentoPublicacao, code 44.
            ResumoAndamento resumo = dao.GetResumoAndamentoGeraAndamentoPublicacao();
            Assert.Equal(44, resumo.CodResumo);
            Assert.True(resumo.RequerComprovante);

            int idAndamento = banco.Inserir("INSERT INTO TbAndamProcessual (IdProc, CodPublicacao, Status) VALUES (@idProc, @id, 'Válido')", new { idProc, id });
            Assert.True(dao.VerificaAndamentoDataPublicacao(idProc, id));
            Assert.Equal(idAndamento, dao.GetIdAndamentoByIdProcAndCodPublicacao(idProc, id));
            // Not classified before the call.
            Assert.False(dao.VerificaClassificacaoPublicacao(id));
            // Returns one affected row and marks the publication with PrazoLancado 1 from the true
            // argument, UserPrazo "PUBLICACAOWS.FC" and ProcessamentoLIA 1, as the query below
            // checks.
            Assert.Equal(1, dao.ClassificaPublicacaoByConteudoLIA(id, 3, idAndamento, true));
            Assert.True(dao.VerificaClassificacaoPublicacao(id));
            Assert.Equal(1, banco.Valor<int>("SELECT PrazoLancado FROM tbPublicacaoWS WHERE ID = @id AND UserPrazo = 'PUBLICACAOWS.FC' AND ProcessamentoLIA = 1", new { id }));
            dao.AtualizaPublicacaoIdAndamento(id, 77);
            Assert.Equal(77, banco.Valor<int>("SELECT IdAndamento FROM tbPublicacaoWS WHERE ID = @id", new { id }));

            banco.Inserir("INSERT INTO TbAcoes (CodAcoes, Status) VALUES (91, 1)");
            banco.Inserir("INSERT INTO TbAcoes (CodAcoes, Status) VALUES (92, 0)");
            banco.Inserir("INSERT INTO tbTipoPublicacaoAcoes (CodAcao, CodTipoPublicacao) VALUES (91, 3)");
            banco.Inserir("INSERT INTO tbTipoPublicacaoAcoes (CodAcao, CodTipoPublicacao) VALUES (92, 3)");
            // Both ações link to type 3, but only the active 91 is returned.
            Assert.Equal(new[] { 91 }, dao.GetByCodTipoPublicacao(3).Select(a => a.CodAcao));
        }

        [Fact]
        public void PublicacaoIncidental_InsereEAchaPeloCodigoDoInformador()
        {
            // PastaMax 8003 supplies both IdProc and Pasta of the stored row.
            var incidental = new Publicacoes { DataPublicacao = "2024-07-01", NomeVinculo = "Banco", CodIntegracao = "INT-1", CNJ = "0008003-11.2024.8.26.0100", Diario = "DJE-SP", TextoPublicacao = "Despacho", CodPublicacaoInformador = "INF-77", PastaMax = 8003, DtBuscaPublicacaoWs = new DateTime(2024, 7, 1, 6, 0, 0) };
            int id = dao.InserePublicacaoIncidental(incidental);
            Assert.True(id > 0);
            // Origem is "EBTech" and StatusPublicacao is 1.
            Assert.Equal("EBTech", banco.Valor<string>("SELECT Origem FROM tbPublicacaoWS WHERE ID = @id AND IdProc = 8003 AND Pasta = 8003 AND StatusPublicacao = 1", new { id }));
            // Found by integration code, informer code and pasta; another informer code gives 0.
            Assert.Equal(id, dao.ObterPublicacaoIncidentalPeloCodIntegracao("INT-1", "INF-77", "8003"));
            Assert.Equal(0, dao.ObterPublicacaoIncidentalPeloCodIntegracao("INT-1", "INF-78", "8003"));
        }

        [Fact]
        public void Distribuicao_ResponsaveisEPublicacoesSemAdvogado()
        {
            banco.Inserir("INSERT INTO tbTipoNucleo (Id, DescNucleo) VALUES (11, 'Cível')");
            banco.Inserir("INSERT INTO tbTipoNucleo (Id, DescNucleo) VALUES (12, 'Bancário')");
            banco.Inserir("INSERT INTO tbAdvogados (CodAdvogado, NomeAdvogado, UserAdv) VALUES (301, 'Ana', 'ana')");
            banco.Inserir("INSERT INTO tbAdvogados (CodAdvogado, NomeAdvogado, UserAdv) VALUES (302, 'Bia', 'bia')");
            banco.Inserir("INSERT INTO tbAdvogados (CodAdvogado, NomeAdvogado, UserAdv) VALUES (303, 'Caio', 'caio')");
            // 301 is active and receives unidentified publications, 302 is active without them,
            // and 303 is inactive with ReceberNaoIdentificadas left unset.
            banco.Inserir("INSERT INTO TbPublicacaoResponsaveis (IdAdvogado, IdUserCadastra, DtUserCadastra, Status, ReceberNaoIdentificadas) VALUES (301, 1, '2024-01-01', 1, 1)");
            banco.Inserir("INSERT INTO TbPublicacaoResponsaveis (IdAdvogado, IdUserCadastra, DtUserCadastra, Status, ReceberNaoIdentificadas) VALUES (302, 1, '2024-01-01', 1, 0)");
            banco.Inserir("INSERT INTO TbPublicacaoResponsaveis (IdAdvogado, IdUserCadastra, DtUserCadastra, Status) VALUES (303, 1, '2024-01-01', 0)");
            // 301 covers núcleos 11 and 12; 302 covers only cliente 900.
            banco.Inserir("INSERT INTO TbPubResponsaveisNucleos VALUES (301, 11)");
            banco.Inserir("INSERT INTO TbPubResponsaveisNucleos VALUES (301, 12)");
            banco.Inserir("INSERT INTO TbPubResponsaveisClientes VALUES (302, 900)");
            // One publication assigned to 301, counted in its QtdPublicacoes.
            Publicacao(8004, "2024-07-01", 1, "DJE-SP", "WebJur-X", 301);

            // Filtered to these ids because the shared database may hold other responsáveis.
            List<PublicacoesResponsaveis> ativos = dao.ObterTodosResponsaveis().Where(r => r.IdAdvogado >= 301 && r.IdAdvogado <= 303).ToList();
            // Inactive 303 is left out by default.
            Assert.Equal(new int?[] { 301, 302 }, ativos.Select(r => r.IdAdvogado).OrderBy(x => x));
            PublicacoesResponsaveis ana = ativos.Single(r => r.IdAdvogado == 301);
            // Núcleo names are joined with " / ".
            Assert.Equal("Cível / Bancário", ana.Nucleo);
            Assert.Equal(1, ana.QtdPublicacoes);
            // true brings inactive responsáveis too.
            Assert.Contains(dao.ObterTodosResponsaveis(true), r => r.IdAdvogado == 303);
            Assert.Equal(new int?[] { 301 }, dao.ObterTodosResponsaveis(idTipoNucleo: 12).Select(r => r.IdAdvogado).Distinct());
            // Any núcleo in the list matches; 99 has no responsável.
            Assert.Equal(new int?[] { 301 }, dao.ObterTodosResponsaveis(idsTipoNucleo: new List<int> { 11, 99 }).Select(r => r.IdAdvogado).Distinct());
            // -1 selects responsáveis with no núcleo: 302 but not 301.
            Assert.Contains(dao.ObterTodosResponsaveis(idTipoNucleo: -1), r => r.IdAdvogado == 302);
            Assert.DoesNotContain(dao.ObterTodosResponsaveis(idTipoNucleo: -1), r => r.IdAdvogado == 301);
            // Filters on ReceberNaoIdentificadas in both directions.
            Assert.Equal(new int?[] { 302 }, dao.ObterTodosResponsaveis(receberNaoIdentificadas: false).Where(r => r.IdAdvogado >= 301).Select(r => r.IdAdvogado));
            Assert.Equal(new int?[] { 301 }, dao.ObterTodosResponsaveis(receberNaoIdentificadas: true).Where(r => r.IdAdvogado >= 301).Select(r => r.IdAdvogado));
            Assert.Equal(new int?[] { 302 }, dao.ObterTodosResponsaveis(IdCliente: 900).Select(r => r.IdAdvogado));

            // Current local time, formatted like the stored dates, so the date filter below keeps
            // only the three rows inserted now.
            string hoje = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            int a = Publicacao(8005, hoje, 1, "DJE-SP", "Lote-A");
            int b = Publicacao(8005, hoje, 1, "DJE-SP", "Lote-A");
            int c = Publicacao(8005, hoje, 1, "DJE-SP", "Lote-A");
            int antiga = Publicacao(8005, "2020-01-01", 1, "DJE-SP", "Lote-A");
            // The filter "Lote" matches origin "Lote-A"; all four rows have no responsável.
            Assert.Equal(new[] { a, b, c, antiga }, dao.GetPublicacoesNaoDistribuidas("Lote").Select(p => p.Id).OrderBy(x => x));
            // With the date, the 2020 row drops out.
            Assert.Equal(new[] { a, b, c }, dao.GetPublicacoesNaoDistribuidas("Lote", hoje).Select(p => p.Id).OrderBy(x => x));

            // Assigns 302 to 2 of today's 3 undistributed rows, so 2 rows carry 302 and 1 of
            // today's remains.
            Assert.True(dao.AtualizaIdAdvogadoResponsavelEmLote(2, 302, "Lote", hoje));
            Assert.Equal(2, banco.Valor<int>("SELECT COUNT(*) FROM tbPublicacaoWS WHERE Origem = 'Lote-A' AND IdAdvogadoResponsavel = 302"));
            Assert.Single(dao.GetPublicacoesNaoDistribuidas("Lote", hoje));
            // A quantity of 10 exceeds the 2 rows left (one from today and the 2020 row), so all
            // are assigned and none remain.
            Assert.True(dao.AtualizaIdAdvogadoResponsavelEmLote(10, 301, "Lote"));
            Assert.Empty(dao.GetPublicacoesNaoDistribuidas("Lote"));
            // With nothing left to assign, the call gives false.
            Assert.False(dao.AtualizaIdAdvogadoResponsavelEmLote(10, 301, "Lote"));
        }
    }
}
