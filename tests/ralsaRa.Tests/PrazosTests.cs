/*
 * Exercises the DAO paths that assign deadlines (prazos). These resolve the group and núcleo of an
 * ação, rank a group's lawyers by that day's weighted load and pick one. The tests also cover
 * deadline and andamento inserts and the lookups of ações, natureza jurídica, locations and
 * parameters. Rows go in through BancoFixture.Inserir, which returns the new id, and Valor runs
 * scalar queries and updates. Each test works with its own codes, with ações from 500 to 531 and
 * clientes from 900 to 920.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using ralsaRa.Model;
using Xunit;

namespace ralsaRa.Tests
{
    [Collection("banco")]
    public class PrazosTests
    {
        private readonly BancoFixture banco;
        private readonly DAO dao = new DAO();

        public PrazosTests(BancoFixture banco)
        {
            this.banco = banco;
        }

        // Núcleo 20, prazo 500 (distribui por núcleo 'J', peso 3) no grupo 70 do cliente 900.
        private int Cenario(int cliente, int grupo, int acao)
        {
            // CodPeso equals the ação code so it finds the tbPesoTipoPrazo row below;
            // PrazoParaConclusao 5 and Reincidente 1 are what GetDiasByIdAcao and
            // ChecaReincidencia return later.
            banco.Inserir("INSERT INTO TbAcoes (CodAcoes, DescAcoes, Status, EnviaPrazoAdvTipoNucleo, CodPeso, PrazoParaConclusao, Reincidente, GeraPrazoPublicacao) VALUES (@acao, 'Manifestação', 1, 'J', @acao, 5, 1, 1)", new { acao });
            banco.Inserir("INSERT INTO tbPesoTipoPrazo (Id, Peso) VALUES (@acao, 3)", new { acao });
            // Ties ação, grupo and cliente to núcleo 20, the núcleo the group lookups ask for.
            banco.Inserir("INSERT INTO tbTipoPrazoGrupo (CodPrazo, CodGrupo, CodCliente, IdNucleo) VALUES (@acao, @grupo, @cliente, 20)", new { acao, grupo, cliente });
            // Pasta and IdCliente both take the cliente code; the new process id is returned.
            return banco.Inserir("INSERT INTO TbProcessos (Pasta, IdNucleo, IdCliente) VALUES (@cliente, 20, @cliente)", new { cliente });
        }

        /// <summary>
        /// Creates an active lawyer of núcleo 20 with the given capacity, a member of the group for
        /// that cliente and linked to the cliente; a cliente with no linked lawyer gets 0 from
        /// GetCodigoAdvogadoPrazo below.
        /// </summary>
        private void Advogado(int cod, int cliente, int grupo, int capacit)
        {
            banco.Inserir("INSERT INTO tbAdvogados (CodAdvogado, NomeAdvogado, Status, Tipo, IdNucleo, Capacit, UserAdv) VALUES (@cod, 'Adv', 'Ativo', 'Advogado', 20, @capacit, 'adv' || @cod)", new { cod, capacit });
            banco.Inserir("INSERT INTO tbAdvogadoGrupo (CodGrupo, CodAdvogado, CodCliente) VALUES (@grupo, @cod, @cliente)", new { grupo, cod, cliente });
            banco.Inserir("INSERT INTO TbAdvogadosClientes (CodAdvogado, CodCliente) VALUES (@cod, @cliente)", new { cod, cliente });
        }

        [Fact]
        public void GetCodigoAdvogadoPrazo_EscolheOMenosCarregadoDoGrupo()
        {
            int idProc = Cenario(900, 70, 500);
            banco.Inserir("INSERT INTO tbTipoNucleo (Id, DescNucleo, Tipo) VALUES (20, 'Contencioso', 'J')");
            Advogado(401, 900, 70, 10);
            Advogado(402, 900, 70, 5);
            Advogado(403, 900, 70, 20);
            var dia = new DateTime(2024, 9, 10);
            // Two pending deadlines that day, one each for 401 and 403, each of weight 3.
            banco.Inserir("INSERT INTO TbPrazos (IdProc, CodTipoPrazo, CodAdvogado, Status, DtCompromisso) VALUES (@idProc, 500, 401, 'P', '2024-09-10 10:00')", new { idProc });
            banco.Inserir("INSERT INTO TbPrazos (IdProc, CodTipoPrazo, CodAdvogado, Status, DtCompromisso) VALUES (@idProc, 500, 403, 'P', '2024-09-10 15:00')", new { idProc });

            Assert.Equal("J", dao.GetEnviaPrazoAdvTipoNucleoByCodAcao(500));
            Assert.Equal(70, dao.ObterGrupoPrazo(500, 900, "J", 20));
            Assert.Equal(70, dao.IdentificaGrupo(500, 900));
            Assert.Equal(20, dao.getIdentificaCodNucleoAdv(idProc, 500));
            Assert.Equal("J", dao.getIdentificaTipoNucleo(idProc));
            var lista = dao.ListaAdvogados(dia, 500, 70, 900, 20, "J");
            // Lowest load first; at equal load 403 (Capacit 20) precedes 401 (Capacit 10).
            Assert.Equal(new[] { 402, 403, 401 }, lista.Select(a => a.MCodigoAdvogado));
            // A lawyer with no deadline reports 1, not 0, so the sums are 1 for 402 and 3 for the
            // others.
            Assert.Equal(new[] { 1, 3, 3 }, lista.Select(a => a.MSomaPesoDia));
            // The least loaded lawyer, 402, is chosen.
            Assert.Equal(402, dao.GetCodigoAdvogadoPrazo(idProc, "J", 500, 900, dia, codNucleo: 20));
            // o advogado de origem fica de fora; entre 403 e 401 (mesma carga) vence a ordem da lista
            Assert.Equal(403, dao.GetCodigoAdvogadoPrazo(idProc, "J", 500, 900, dia, codAdvOrigem: 402, codNucleo: 20));
            // dois livres (402 e 404): vence a maior capacidade, a primeira da lista
            Advogado(404, 900, 70, 3);
            // 404 is also free but has Capacit 3, so 402 (Capacit 5) still comes first.
            Assert.Equal(402, dao.GetCodigoAdvogadoPrazo(idProc, "J", 500, 900, dia, codNucleo: 20));
            // sem núcleo do chamador: grupo geral do prazo, restrito ao núcleo 20 do processo; 405, livre e de maior capacidade, só atende o núcleo 99
            banco.Inserir("INSERT INTO tbTipoPrazoGrupo (CodPrazo, CodGrupo, CodCliente, IdNucleo) VALUES (500, 70, 900, NULL)");
            Advogado(405, 900, 70, 50);
            // Valor runs the update; its return value is ignored.
            banco.Valor<int>("UPDATE tbAdvogadoGrupo SET IdNucleo = 99 WHERE CodAdvogado = 405");
            Assert.Equal(402, dao.GetCodigoAdvogadoPrazo(idProc, "J", 500, 900, dia));
            // nenhum advogado atende ao cliente
            Assert.Equal(0, dao.GetCodigoAdvogadoPrazo(idProc, "J", 500, 901, dia, codNucleo: 20));

            // pasta de pré-cadastro: o advogado da pasta
            banco.Valor<int>("UPDATE TbProcessos SET CodAdvogado = 401 WHERE IDProc = @idProc", new { idProc });
            // Returns the CodAdvogado stored on the process, 401.
            Assert.Equal(401, dao.getIdentificaCodNucleoAdvP(idProc));
            // Tipo "P" returns the process's lawyer regardless of load; 401 carries weight 3 that
            // day.
            Assert.Equal(401, dao.GetCodigoAdvogadoPrazo(idProc, "P", 500, 900, dia));
        }

        [Fact]
        public void GruposDePrazo_ComNucleoSemNucleoEInativos()
        {
            banco.Inserir("INSERT INTO tbTipoPrazoGrupo (CodPrazo, CodGrupo, CodCliente, IdNucleo) VALUES (510, 71, 910, NULL)");
            banco.Inserir("INSERT INTO tbTipoPrazoGrupo (CodPrazo, CodGrupo, CodCliente, IdNucleo) VALUES (510, 72, 910, 21)");
            // An exact núcleo match takes the núcleo 21 group.
            Assert.Equal(72, dao.ObterGrupoPrazo(510, 910, "J", 21));
            // No row exists for núcleo 22, so it falls back to group 71, which has no núcleo.
            Assert.Equal(71, dao.ObterGrupoPrazo(510, 910, "J", 22));
            // The núcleo-free lookup returns group 71.
            Assert.Equal(71, dao.ObterGrupoPrazoSemNucleo(510, 910, "M"));
            banco.Inserir("INSERT INTO tbTipoPrazoGrupoInativos (CodGrupo, CodPrazo, CodCliente, IdNucleo) VALUES (72, 510, 910, 21)");
            // Once 72 is listed as inactive for that combination, the fallback 71 is returned.
            Assert.Equal(71, dao.ObterGrupoPrazo(510, 910, "J", 21));
            // An unknown prazo gives 0.
            Assert.Equal(0, dao.ObterGrupoPrazo(511, 910, "J", 21));
        }

        [Fact]
        public void InserePrazoEInserirPrazo_GravamEContam()
        {
            var culturaAnterior = Thread.CurrentThread.CurrentCulture;
            // InserirPrazo receives dates as strings; under pt-BR "05/10/2024" reads as 5 October,
            // which the stored DtCompromisso confirms. The culture is restored in finally.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                int idProc = banco.Inserir("INSERT INTO TbProcessos (Pasta) VALUES (9301)");
                var dia = new DateTime(2024, 10, 1, 9, 0, 0);
                int id = dao.InserePrazo(new Prazos { IdProc = idProc, CodTipoPrazo = 520, DtCompromisso = dia, Hora = dia, Descricao = "Contestar", UserCad = "ana", CodPublicacao = 61, Status = "P", CodAdvogado = 402, Peremptorio = true });
                Assert.True(id > 0);
                // IdProc 0 gives 0 instead of an id.
                Assert.Equal(0, dao.InserePrazo(new Prazos { IdProc = 0 }));
                Assert.Equal(402, dao.ObterCodAdvPeloPrazo(id));
                Assert.Equal(1, dao.GetQtdPrazosProcessoPublicacao(idProc, 61));
                // Narrowed by type and day; the next day gives 0.
                Assert.Equal(1, dao.GetQtdPrazosProcessoPublicacao(idProc, 61, 520, dia));
                Assert.Equal(0, dao.GetQtdPrazosProcessoPublicacao(idProc, 61, 520, dia.AddDays(1)));
                // Matches on the day alone: the deadline is at 09:00 and the query date at
                // midnight; a null date matches any day.
                Assert.True(dao.VerificarPrazoProcesso(idProc, 520, new DateTime(2024, 10, 1)));
                Assert.False(dao.VerificarPrazoProcesso(idProc, 520, new DateTime(2024, 10, 2)));
                Assert.True(dao.VerificarPrazoProcesso(idProc, 520, null));

                // This variant takes string fields for date, time and registration date, plus
                // IdExterno.
                int outro = dao.InserirPrazo(new Prazos { IdProc = idProc, CodTipoPrazo = 521, dtCompromisso_Prazos = "05/10/2024", horacompromisso_Prazos = "14:00", dtCadastro_Prazos = "01/10/2024", Descricao = "Audiência", Status = "P", UserCad = "bia", IdExterno = 99001 });
                Assert.True(outro > 0);
                Assert.Equal("2024-10-05", banco.Valor<DateTime>("SELECT DtCompromisso FROM TbPrazos WHERE ID = @outro AND IdExterno = 99001", new { outro }).ToString("yyyy-MM-dd"));
                Assert.Equal(1, dao.VerificarExistenciaPrazoPeloIdExterno(idProc, 99001));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culturaAnterior;
            }
        }

        [Fact]
        public void ConsultasDeAcoesNaturezaLocaisEParametros()
        {
            Cenario(920, 73, 530);
            // Reads tbPesoTipoPrazo by id directly.
            Assert.Equal(3, dao.GetPesoTipoPrazoByID(530));
            // GetPesoTipoPrazo is checked after adding a TbTipoPrazo row that points type 530 at
            // peso 530.
            banco.Inserir("INSERT INTO TbTipoPrazo (CodTipoPrazo, CodPeso) VALUES (530, 530)");
            Assert.Equal(3, dao.GetPesoTipoPrazo(530));
            Assert.True(dao.ChecaReincidencia(530));
            Assert.Equal(5, dao.GetDiasByIdAcao(530));
            Assert.Equal(530, dao.GetAcaoByDescricao("Manifestação").CodAcoes);
            // Cenario's ação has GeraPrazoPublicacao 1; the result only needs to be positive.
            Assert.True(dao.GetTipoAcaoGeraPrazoPublicacao() > 0);

            banco.Inserir("INSERT INTO TbAcoes (CodAcoes, DescAcoes, Status) VALUES (531, 'Recurso', 1)");
            banco.Inserir("INSERT INTO tbTipoPrazoNucleos (IdTipoPrazo, IdNucleo) VALUES (531, 30)");
            banco.Inserir("INSERT INTO TbAcoesNaturezaJuridica (CodAcoes, IdNaturezaJuridica) VALUES (531, 16)");
            // 531 is allowed for núcleo 30 with natureza 16; a different núcleo or natureza
            // excludes it.
            Assert.Contains(dao.GetAllPermissaoPrazoProcesso(30, 16), a => a.CodAcoes == 531);
            Assert.DoesNotContain(dao.GetAllPermissaoPrazoProcesso(31), a => a.CodAcoes == 531);
            Assert.DoesNotContain(dao.GetAllPermissaoPrazoProcesso(30, 17), a => a.CodAcoes == 531);

            // An auxiliary deadline of 10 days under 530.
            banco.Inserir("INSERT INTO tbItemTipoPrazo (CodTipo, Dias, CodTipoPrazo) VALUES (531, 10, 530)");
            Assert.Equal(10, dao.GetPrazosAuxiliaresByPrazo(530).Single().Dias);
            // Parent 530 now lists 531 through the principal link table.
            banco.Inserir("INSERT INTO tbItemTipoPrazoPrincipal (CodPrazoPai, CodTipoPrazo) VALUES (530, 531)");
            Assert.Equal(531, dao.GetPrazosByCodTipoPrazo(530).Single().CodTipoPrazo);
            banco.Inserir("INSERT INTO tbTipoPrazoNucleosVinculados (IdTipoPrazo, IdNucleo) VALUES (530, 33)");
            Assert.Equal(new[] { 33 }, dao.GetIdNucleoByCodAcao(530));

            banco.Inserir("INSERT INTO TbNaturezaJuridica (Id, Descricao, Status, ConsideraDtRecesso) VALUES (16, 'Cobrança', 1, 1)");
            banco.Inserir("INSERT INTO TbNaturezaJuridica (Id, Descricao, Status, ConsideraDtRecesso) VALUES (17, 'Antiga', 0, 0)");
            // Natureza 16 is active and considers recess; 17 is neither, so both checks give false
            // for it.
            Assert.True(dao.ConsideraDtRecesso(16));
            Assert.False(dao.ConsideraDtRecesso(17));
            Assert.True(dao.ChecaIdNaturezaJuridica(16));
            Assert.False(dao.ChecaIdNaturezaJuridica(17));
            // true returns active naturezas only; false includes inactive ones.
            Assert.Contains(dao.GetListaNaturezaJuridica(true), n => n.IdNaturezaJuridica == 16);
            Assert.DoesNotContain(dao.GetListaNaturezaJuridica(true), n => n.IdNaturezaJuridica == 17);
            Assert.Contains(dao.GetListaNaturezaJuridica(false), n => n.DescNaturezaJuridica == "Antiga");

            banco.Inserir("INSERT INTO TbTiposPrazosCliente (CodCliente, CodTipoPrazo, PosicaoEscritorio, IdUserCadastra, DtCadastra) VALUES (920, 530, 'R', 1, '2024-01-01')");
            // Stored as 'R' but queried with "Réu", so the label is mapped to the code; "Autor"
            // finds nothing.
            TiposPrazosCliente tpc = dao.GetAllByCodClienteAndPosicaoEscritorio(920, "Réu").Single();
            Assert.Equal(530, tpc.CodTipoPrazo);
            Assert.Empty(dao.GetAllByCodClienteAndPosicaoEscritorio(920, "Autor"));

            banco.Inserir("INSERT INTO tbAdvogados (CodAdvogado, Status, UserAdv) VALUES (450, 'Ativo', 'dra.lia')");
            Assert.Equal(450, dao.GetAdvByLogin("dra.lia"));
            // An unknown login gives null, not 0.
            Assert.Null(dao.GetAdvByLogin("ninguem"));
            banco.Inserir("INSERT INTO tbLocalAudiencia (Id, Descricao) VALUES (12, 'Fórum Central')");
            Assert.Equal(12, dao.GetIdLocalByNome("Fórum Central"));
            banco.Inserir("INSERT INTO tbTipoCitacao (CodCitacao, DescCitacao) VALUES (2, 'Citado')");
            Assert.Equal(2, dao.GetIdCitacaoByCitacao("Citado"));
            banco.Inserir("INSERT INTO tbParametro (DescParametro, ValorParametro) VALUES ('qtdeDias', '3')");
            Assert.Equal("3", dao.GetParametroByDesc("qtdeDias"));
            // Unknown parameters give null.
            Assert.Null(dao.GetParametroByDesc("inexistente"));
        }

        [Fact]
        public void Andamentos_InsereVerificaInvalidaECancelaLiberacao()
        {
            int idProc = banco.Inserir("INSERT INTO TbProcessos (Pasta) VALUES (9302)");
            var dia = new DateTime(2024, 11, 4);
            // OrigemAndamento is stored in the Origem column, as the next query checks.
            int id = dao.InsereAndamento(new Andamentos { IdProc = idProc, Texto = "Juntada", CodAndamento = 15, Data = dia, OrigemAndamento = "ROBO", CodPublicacao = 71, DataInclui = dia, HoraInclui = dia, UserCadastra = "robo", Status = "Válido", IdExterno = 5551 });
            Assert.True(id > 0);
            Assert.Equal("ROBO", banco.Valor<string>("SELECT Origem FROM TbAndamProcessual WHERE ID = @id", new { id }));
            // A null andamento gives 0.
            Assert.Equal(0, dao.InsereAndamento(null));
            Assert.Equal(1, dao.VerificarExistenciaAndamentoPasta(idProc, 15, dia));
            // Found again by its IdExterno 5551.
            Assert.Equal(1, dao.VerificarExistenciaAndamentoPastaPublicacao(idProc, 5551));

            banco.Inserir("INSERT INTO TbResumosAndamentos (CodResumo, RequerComprovante) VALUES (15, 1)");
            Assert.True(dao.RequerComprovanteByCodTipoAndamento(15));
            // 16 has no row, so the result is false.
            Assert.False(dao.RequerComprovanteByCodTipoAndamento(16));

            // Invalidation sets Status 'Inválido' and UserAltera "PUBLICACAOWS.FC", after which
            // the existence check no longer counts the andamento.
            Assert.True(dao.InvalidaAndamento(id));
            Assert.Equal(0, dao.VerificarExistenciaAndamentoPasta(idProc, 15, dia));
            Assert.Equal("PUBLICACAOWS.FC", banco.Valor<string>("SELECT UserAltera FROM TbAndamProcessual WHERE ID = @id AND Status = 'Inválido'", new { id }));

            // Here CodAndamento carries the andamento's row ID; the call writes the status, the
            // changing user and LiberacaoAutomaticaIdPrazo 8, as the next query checks.
            Assert.True(dao.CancelarLiberacaoAutomaticaAndamentoAtos(new Andamentos { CodAndamento = id, DataAltera = dia, IdUserAltera = 3, UserAltera = "ana", Status = "Válido", Data = dia, LiberacaoAutomaticaIdPrazo = 8 }));
            Assert.Equal(8, banco.Valor<int>("SELECT LiberacaoAutomaticaIdPrazo FROM TbAndamProcessual WHERE ID = @id AND Status = 'Válido' AND UserAltera = 'ana'", new { id }));
            // An unknown ID gives false.
            Assert.False(dao.CancelarLiberacaoAutomaticaAndamentoAtos(new Andamentos { CodAndamento = 999999, Data = dia }));
        }
    }
}
