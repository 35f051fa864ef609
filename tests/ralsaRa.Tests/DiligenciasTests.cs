/*
 * Drives the DAO diligence workflows against the shared database, in three tests. The first covers
 * automatic generation from a QR-code conduct: it creates a movement, a justification and a
 * diligence, links them to the file, concludes the deadline, the conduct and the diligence, and
 * then rejects the diligence. The second reads new and edited diligences as Audiencia objects,
 * together with parent item, selected documents and business-day deadline data. The third covers
 * the WebJur listing, its status transitions and the value lookups. Processo seeds one linked set
 * of rows keyed by the pasta number, so each test uses a distinct pasta to avoid key clashes in
 * the shared tables.
 */
using System;
using System.Linq;
using ralsaRa.Model;
using ralsaRa.Model.WebJur;
using Xunit;

namespace ralsaRa.Tests
{
    [Collection("banco")]
    public class DiligenciasTests
    {
        private readonly BancoFixture banco;
        private readonly DAO dao = new DAO();

        public DiligenciasTests(BancoFixture banco)
        {
            this.banco = banco;
        }

        // Processo com cliente, comarca, jurisdição, advogado e correspondente; despesa 'Protocolo eletrônico'.
        private int Processo(int pasta)
        {
            // Every seeded key equals the pasta, so the process row can reference each of them
            // with the same parameter.
            banco.Inserir("INSERT INTO TbClientes (IdCliente, Nome, NomeInterno, CPF, CobrancaAC) VALUES (@pasta, 'Cliente WebJur', 'CWJ', '123.456.789-00', 1)", new { pasta });
            banco.Inserir("INSERT INTO tbComarcas (IdComarca, NomeComarca, UF) VALUES (@pasta, 'Santos', 'SP')", new { pasta });
            banco.Inserir("INSERT INTO tbJurisdicao (CodJurisdicao, DescJurisdicao) VALUES (@pasta, 'Vara Cível')", new { pasta });
            banco.Inserir("INSERT INTO tbAdvogados (CodAdvogado, NomeAdvogado, OAB) VALUES (@pasta, 'Dr. Rui', 'SP1')", new { pasta });
            banco.Inserir("INSERT INTO tbCorrespondentes (CodCorrespondente, NomeCorrespondente, CorrespVirtual, Status, CPF) VALUES (@pasta, 'Robô WebJur', 1, 'Ativo', '')", new { pasta });
            // The concatenation gives NumProcesso "55-9001" for pasta 9001, which the
            // justification text is later expected to contain; the value Inserir returns is used
            // as the process id.
            return banco.Inserir("INSERT INTO TbProcessos (Pasta, NumProcesso, NumProcessoCNJ, IdCliente, IdComarca, CodJurisdicao, CodAdvogado, CodCorrespondente, Vara, VlrCausa) VALUES (@pasta, '55-' || @pasta, '0009001-11.2024.8.26.0562', @pasta, @pasta, @pasta, @pasta, @pasta, 3, 1000)", new { pasta });
        }

        [Fact]
        public void GeracaoAutomatica_CriaAndamentoJustificativaDiligenciaEConclui()
        {
            int idProc = Processo(9001);
            banco.Inserir("INSERT INTO tbUsuarios (IdUsuario, Login) VALUES (9, 'ana.app')");
            // Conduct 6001 belongs to flow 61, whose document settings supply movement type 15 and
            // the text "Juntada de AR" used in later assertions.
            banco.Inserir("INSERT INTO tbAcoesEtapaFluxoProcesso (CodAcaoEtapaFluxoProcesso, CodFluxoProcesso) VALUES (6001, 61)");
            banco.Inserir("INSERT INTO tbDocumentosFluxoProcesso (CodFluxoProcesso, Status, CodTipoAndamento, TextoAndamento, CodTipoDiligencia, Instancia, CategoriaPE, TipoPeticao) VALUES (61, 1, 15, 'Juntada de AR', 9001, 1, 2, 3)");
            // The file is tied to conduct 6001 through IdConduta; GetDadosGeracaoAutomatica is
            // expected to return its id.
            int arquivo = banco.Inserir("INSERT INTO TbArquivosProcesso (IdProc, IdConduta, NomeArquivo) VALUES (@idProc, 6001, 'ar.pdf')", new { idProc });
            // Type 4 is the justification type flagged for automatic generation, as the assertion
            // on IdTipoJustificativa expects.
            banco.Inserir("INSERT INTO tbTipoJustificativa (IdTipoJustificativa, GeracaoAutomatica) VALUES (4, 1)");
            // Correspondent 9001 is registered for expense 9001, so the lookup by process and
            // expense is expected to return 9001.
            banco.Inserir("INSERT INTO tbValorCorresp (CodCorresp, CodDespesa) VALUES (9001, 9001)");
            banco.Inserir("INSERT INTO TbDespesas (IdDespesa, Despesa, AutorizadoLider, AutorizadoValnoto) VALUES (9001, 'Protocolo eletrônico', 0, 1)");
            banco.Inserir("INSERT INTO tbParametro (DescParametro, ValorParametro) VALUES ('qtdeDiasDiligencias', '2')");
            // Pending deadline ("P") that the justification later fills and ConcluiPrazo marks
            // "C".
            int prazo = banco.Inserir("INSERT INTO TbPrazos (IdProc, Status) VALUES (@idProc, 'P')", new { idProc });

            DadosGeracaoAutomatica dados = dao.GetDadosGeracaoAutomatica(6001, 61);
            Assert.Equal(arquivo, dados.IdArquivo);
            Assert.Equal(4, dados.IdTipoJustificativa);
            Assert.Equal(9, dao.GetCodUsuarioByLogin("ana.app"));
            Assert.Equal(9001, dao.GetCodCorrespondenteByProcesso(idProc, 9001));

            // The movement is expected to record user 9, resolved from the login "ana.app".
            int andamento = dao.InsereAndamentosProcesso(arquivo, idProc, "ana.app", 6001, 61);
            Assert.True(andamento > 0);
            Assert.Equal(andamento, dao.VerificaAndamentoLancada(6001));
            // Repeating the call for the same conduct returns the existing id instead of adding a
            // second movement.
            Assert.Equal(andamento, dao.InsereAndamentosProcesso(arquivo, idProc, "ana.app", 6001, 61));
            Assert.Equal("Juntada de AR", banco.Valor<string>("SELECT Texto FROM TbAndamProcessual WHERE ID = @andamento AND CodAndamento = 15 AND IdUserInclui = 9", new { andamento }));
            // lançamento manual do mesmo tipo no dia: a releitura do QR Code atualiza só o andamento da conduta
            int hoje = banco.Inserir("INSERT INTO TbAndamProcessual (IdProc, CodAndamento, Status, Data, Texto) VALUES (@idProc, 15, 'Válido', @data, 'digitado')", new { idProc, data = DateTime.Today });
            Assert.Equal(hoje, dao.VerificaAndamentoLancadaNoProcessoByCodAndamentoAndIdproc(idProc, 15));
            // Valor is used here only to run an UPDATE; its result is ignored.
            banco.Valor<int>("UPDATE tbDocumentosFluxoProcesso SET TextoAndamento = 'Juntada de AR positivo' WHERE CodFluxoProcesso = 61");
            // After the flow text changes, the repeat call is expected to rewrite the text of the
            // conduct's own movement, while the manual row keeps "digitado" and a null
            // IdCondutaQRCode.
            Assert.Equal(andamento, dao.InsereAndamentosProcesso(arquivo, idProc, "ana.app", 6001, 61));
            Assert.Equal("Juntada de AR positivo", banco.Valor<string>("SELECT Texto FROM TbAndamProcessual WHERE ID = @andamento", new { andamento }));
            Assert.Equal("digitado", banco.Valor<string>("SELECT Texto FROM TbAndamProcessual WHERE ID = @hoje AND IdCondutaQRCode IS NULL", new { hoje }));

            int justificativa = dao.InsereJustificativaProcesso(arquivo, idProc, prazo, andamento, 0, "ana.app", 6001, 61);
            Assert.True(justificativa > 0);
            Assert.Equal(justificativa, dao.VerificaJustificativaLancada(6001));
            // The justification text is expected as NumProcesso, " - ", then the file name, e.g.
            // "55-9001 - ar.pdf".
            Assert.Equal("55-9001 - ar.pdf", banco.Valor<string>("SELECT Justificativa FROM TbPrazos WHERE ID = @prazo AND CodJustificativa = 4", new { prazo }));

            int diligencia = dao.InsereDiligencia(arquivo, idProc, "ana.app", 6001, 61);
            Assert.True(diligencia > 0);
            Assert.Equal(diligencia, dao.VerificaDiligenciaLancada(6001));
            // The new diligence is expected to be pending for correspondent 9001, with
            // AutorizadoNelp "Sim" and Autorizado left null.
            Assert.Equal("Sim", banco.Valor<string>("SELECT AutorizadoNelp FROM tbDiligencias WHERE Id = @diligencia AND Autorizado IS NULL AND IdCorrespondente = 9001 AND Status = 'Pendente'", new { diligencia }));

            // Writes the movement, diligence and justification ids back onto the file row, along
            // with movement type 15.
            Assert.True(dao.AtualizaArquivo(arquivo, andamento, diligencia, justificativa, 6001, 61));
            Assert.Equal(diligencia, banco.Valor<int>("SELECT IdDiligencia FROM TbArquivosProcesso WHERE Id = @arquivo AND IdAndamento = @andamento AND CodTipoAndamento = 15", new { arquivo, andamento }));
            Assert.True(dao.ConcluiPrazo(prazo, "ana.app"));
            Assert.Equal("C", banco.Valor<string>("SELECT Status FROM TbPrazos WHERE ID = @prazo AND UserConclui = 'ana.app'", new { prazo }));
            Assert.True(dao.ConcluiConduta(6001, "ana.app"));
            // Conduct 6999 was never seeded, so concluding it is expected to return false.
            Assert.False(dao.ConcluiConduta(6999, "ana.app"));
            Assert.True(dao.ConcluiDiligencia(diligencia, "ana.app"));
            Assert.Equal("Concluído", banco.Valor<string>("SELECT Status FROM tbDiligencias WHERE Id = @diligencia", new { diligencia }));

            banco.Inserir("INSERT INTO tbMotivosRepDiligencia (Id, Descricao) VALUES (3, 'Documento ilegível')");
            int motivo = dao.GetIdMotivoReprovacao("Documento ilegível");
            Assert.Equal(3, motivo);
            Assert.True(dao.ReprovarDiligencia(diligencia, "lider", motivo, "refazer"));
            // Rejection is expected to set status "Reprovado" and motive 3 and to clear
            // StatusWebJur.
            Assert.Equal("Reprovado", banco.Valor<string>("SELECT Status FROM tbDiligencias WHERE Id = @diligencia AND CodMotReprova = 3 AND StatusWebJur IS NULL", new { diligencia }));
            // Flow 62 has no document settings, so generation returns 0 instead of creating a
            // movement.
            Assert.Equal(0, dao.InsereAndamentosProcesso(arquivo, idProc, "ana.app", 6001, 62));
        }

        [Fact]
        public void Diligencias_NovaEditadaPaiDocumentosEPrazo()
        {
            int idProc = Processo(9002);
            // AutorizadoLider 1 with AutorizadoValnoto 0 is expected to surface as AutorizadoLider
            // true and AutorizadoNelp false in GetDadosDiligencia.
            banco.Inserir("INSERT INTO TbDespesas (IdDespesa, Despesa, TipoDiligencia, AutorizadoLider, AutorizadoValnoto) VALUES (9002, 'Audiência', 'Audiência', 1, 0)");
            int prazo = banco.Inserir("INSERT INTO TbPrazos (IdProc, IdItemAC) VALUES (@idProc, 321)", new { idProc });
            // This row has a deadline, date fields and two times; the pauta time is expected from
            // HoraAutorizado (14:30:45), not from Hora.
            int nova = banco.Inserir("INSERT INTO tbDiligencias (IdProc, IdDespesa, IdCorrespondente, Data, DataLimite, Hora, HoraAutorizado, VlrContratado, IdPrazos) VALUES (@idProc, 9002, 9002, '2024-08-05', '2024-08-09', '2024-08-05 14:30:00', '2024-08-05 14:30:45', 180, @prazo)", new { idProc, prazo });
            // The edited-style row carries IdItemAC 77 and an Obs text but no deadline.
            int editada = banco.Inserir("INSERT INTO tbDiligencias (IdProc, IdDespesa, IdCorrespondente, Data, IdItemAC, Obs) VALUES (@idProc, 9002, 9002, '2024-08-06', 77, 'Levar preposto')", new { idProc });

            Audiencia a = dao.GetNovaDiligenciaByID(nova, "");
            // An empty subtype is expected to be reported as "Não informado".
            Assert.Equal("Não informado", a.Subtipo);
            // Dates are expected in dd/MM/yyyy form.
            Assert.Equal("05/08/2024", a.DataPauta);
            Assert.Equal("09/08/2024", a.DataLimite);
            Assert.Equal("14:30:45", a.HorarioPauta);
            // VaraTribunal is expected to join Vara 3 and the jurisdiction description with a
            // space.
            Assert.Equal("3 Vara Cível", a.VaraTribunal);
            // VlrCausa 1000 is expected to be formatted with two decimals and a dot.
            Assert.Equal("1000.00", a.Contingencia);
            Assert.Equal("180", a.ValorContratado);
            // The client has only a CPF, and that value is expected in CNPJCliente.
            Assert.Equal("123.456.789-00", a.CNPJCliente);
            Assert.Equal("9002", a.ID);
            Assert.Equal("Audiência", a.TipoDiligencia);
            // The new-diligence reader still returns an object for the edited row, but with a null
            // ID.
            Assert.Null(dao.GetNovaDiligenciaByID(editada, "Preposto").ID);

            Audiencia e = dao.GetDiligenciaEditadaByID(editada, "Preposto");
            Assert.Equal("Preposto", e.Subtipo);
            Assert.Equal("77", e.CodItem);
            Assert.Equal("Levar preposto", e.DescDiligencia);
            // The edited-diligence reader returns null for the new row, so the two readers don't
            // overlap on these rows.
            Assert.Null(dao.GetDiligenciaEditadaByID(nova, ""));

            // The parent code is expected to be the IdItemAC (321) of the diligence's deadline,
            // and 0 when there is no deadline.
            Assert.Equal(321, dao.GetCodPai(nova));
            Assert.Equal(0, dao.GetCodPai(editada));
            banco.Inserir("INSERT INTO tbTipoDoctoDiligencia (ID, Descricao, Reincidencia) VALUES (5, 'Procuração', 1)");
            banco.Inserir("INSERT INTO tbDoctoDiligencia (ID, IdDiligencia, IdTipoDoctoDiligencia) VALUES (1, @nova, 5)", new { nova });
            DoctoDiligencias doc = dao.GetAllSelecionadasByIdDiligencia(nova).Single();
            Assert.Equal("Procuração", doc.DescTipoDocumento);
            Assert.True(doc.Reincidencia);

            // The UPDATE plus conditional INSERT sets the parameter to 3 whether or not an earlier
            // test already inserted it, because tests share the database in no fixed order.
            banco.Valor<int>("UPDATE tbParametro SET ValorParametro = '3' WHERE DescParametro = 'qtdeDiasDiligencias'");
            banco.Inserir("INSERT INTO tbParametro (DescParametro, ValorParametro) SELECT 'qtdeDiasDiligencias', '3' WHERE NOT EXISTS (SELECT 1 FROM tbParametro WHERE DescParametro = 'qtdeDiasDiligencias')");
            DadosDiligencia dados = dao.GetDadosDiligencia(9002);
            Assert.True(dados.AutorizadoLider);
            Assert.False(dados.AutorizadoNelp);
            int uteis = 0;
            // Counts days from tomorrow through DataLimite, inclusive, that are neither weekend
            // days nor holidays according to funcoes.IsFeriado; a count of 3 means DataLimite
            // falls on the third business day.
            for (DateTime d = DateTime.Now.Date.AddDays(1); d <= dados.DataLimite.Date; d = d.AddDays(1))
                if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday && !new funcoes().IsFeriado(d)) uteis++;
            Assert.Equal(3, uteis);
            Assert.NotEqual(DayOfWeek.Saturday, dados.DataLimite.DayOfWeek);
            Assert.NotEqual(DayOfWeek.Sunday, dados.DataLimite.DayOfWeek);
        }

        [Fact]
        public void WebJur_ListaAtualizaEConsultaValores()
        {
            int idProc = Processo(9003);
            banco.Inserir("INSERT INTO tbEstado (IdEstado, SiglaEstado) VALUES (35, 'SP')");
            banco.Inserir("INSERT INTO TbDespesas (IdDespesa, Despesa, Urgente) VALUES (9003, 'Protocolo eletrônico', 'S')");
            banco.Inserir("INSERT INTO TbTiposPeticao (Id, Descricao) VALUES (3, 'DISTRIBUIÇÃO')");
            banco.Inserir("INSERT INTO tbTipoNucleo (Id, DescNucleo, TipoRetornoProtocolo) VALUES (9003, 'Cível SP', 2)");
            banco.Valor<int>("UPDATE TbProcessos SET IdNucleo = 9003 WHERE IDProc = @idProc", new { idProc });
            int prazo = banco.Inserir("INSERT INTO TbPrazos (IdProc, CodTipoPrazo, CodigoIntimacao) VALUES (@idProc, 540, 'INT-9')", new { idProc });
            int autor = banco.Inserir("INSERT INTO tbPartes (NomeParte) VALUES ('Cliente WebJur')");
            int reu = banco.Inserir("INSERT INTO tbPartes (NomeParte) VALUES ('Devedor')");
            banco.Inserir("INSERT INTO tbPartesProcessos (IdProc, IdParte, Status, Cliente) VALUES (@idProc, @autor, 'AUTOR', 1)", new { idProc, autor });
            banco.Inserir("INSERT INTO tbPartesProcessos (IdProc, IdParte, Status, Cliente) VALUES (@idProc, @reu, 'RÉU', 0)", new { idProc, reu });
            // The diligence links expense 9003, petition type 3 and deadline INT-9, and two files
            // are attached to it below.
            int os = banco.Inserir("INSERT INTO tbDiligencias (IdProc, IdDespesa, IdCorrespondente, TipoPeticao, Status, DataLimite, Obs, IdPrazos, VlrContratado, UserCadastro) VALUES (@idProc, 9003, 9003, 3, 'Pendente', '2024-09-20 18:00:00', 'Protocolar', @prazo, 80.25, 'ana')", new { idProc, prazo });
            banco.Inserir("INSERT INTO TbArquivosProcesso (IdProc, IdDiligencia, NomeArquivo, BucketName, NomeArquivoBucketS3) VALUES (@idProc, @os, 'peticao.pdf', 'max-docs', '9003/peticao.pdf')", new { idProc, os });
            banco.Inserir("INSERT INTO TbArquivosProcesso (IdProc, IdDiligencia, NomeArquivo, BucketName, NomeArquivoBucketS3) VALUES (@idProc, @os, 'doc.pdf', 'max-docs', '9003/doc.pdf')", new { idProc, os });

            // o portal segue o endereço do próprio serviço, não o da requisição; fora de uma requisição também
            using (ContextoWcf.Requisicao("http://127.0.0.1/homolog/WebJur.svc"))
                Assert.Equal(2, dao.Get_LinkBy_IdIdDiligencia("9003", os.ToString()).Count(l => l.StartsWith("https://prod.docportal.example/")));
            // The listing is expected to take its link prefix from the ServiceUrl environment
            // variable; the finally block clears the variable so later tests don't inherit it.
            Environment.SetEnvironmentVariable("ServiceUrl", "http://127.0.0.1/homolog/WebJur.svc");
            try
            {
                ProcessosWebJur p = dao.GetProcessosWebJur().Single(x => x.PASTA == "9003");
                // OS is expected to be the diligence id followed by the digit 3, so id 57 would
                // give 573.
                Assert.Equal(int.Parse(os + "3"), p.OS);
                Assert.Equal("SP", p.UF);
                // PARTE is expected to be the non-client party and SOLICITANTE the client party.
                Assert.Equal("Devedor", p.PARTE);
                Assert.Equal("Cliente WebJur", p.SOLICITANTE);
                // The time limit is expected in dd/MM/yyyy HH:mm:ss form.
                Assert.Equal("20/09/2024 18:00:00", p.LIMITE_DATE);
                Assert.Equal("540", p.CodTipoPrazo);
                Assert.Equal("INT-9", p.CodigoIntimacao);
                Assert.Equal(2, p.ARQUIVO_RETORNO);
                Assert.Equal(2, p.NRDOCS);
                Assert.All(p.LinkArquivos, l => Assert.StartsWith("https://homolog.docportal.example/", l));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ServiceUrl", null);
            }
            Assert.Equal(2, dao.Get_NRDOCS_ByIdIdDiligencia("9003", os.ToString()));

            Diligencia d = dao.GetDiligenciaByID(os);
            Assert.Equal(idProc, d.IdProc);
            Assert.Equal(80.25, d.VlrContratado);
            Assert.Equal("Protocolo eletrônico", d.DescDespesa);
            Assert.Equal("ana", dao.GetDiligenciaBiOS_PastaWebJur(os, 9003).UserCadastro);
            // A wrong pasta is expected to yield an empty object with Id 0 rather than null.
            Assert.Equal(0, dao.GetDiligenciaBiOS_PastaWebJur(os, 9999).Id);

            Assert.Equal("sucesso", dao.AtualizarSolicitaDiligenciaWebJur(os));
            // Requesting is expected to move the diligence to StatusWebJur "B" and status "Em
            // andamento".
            Assert.Equal("B", banco.Valor<string>("SELECT StatusWebJur FROM tbDiligencias WHERE Id = @os AND Status = 'Em andamento'", new { os }));
            Assert.Equal("sucesso", dao.AtualizarStatusDiligenciaWebJur(os, 9003));
            // The status update is expected to finish it as "E" and "Concluído", concluded by
            // "WebJur" with a conclusion date.
            Assert.Equal("E", banco.Valor<string>("SELECT StatusWebJur FROM tbDiligencias WHERE Id = @os AND Status = 'Concluído' AND UserConclui = 'WebJur' AND DataConclusao IS NOT NULL", new { os }));
            dao.AtualizarSolicitaDiligenciaWebJur(os);
            // Requesting again leaves the finished diligence at "E" instead of moving it back to
            // "B".
            Assert.Equal("E", banco.Valor<string>("SELECT StatusWebJur FROM tbDiligencias WHERE Id = @os", new { os }));

            banco.Inserir("INSERT INTO TbValorDiligCliente (IdDespesa, CodCliente, ValorCobrado) VALUES (9003, 9003, 95.40)");
            // The charged value is looked up per expense and client pair.
            Assert.Equal(95.40m, dao.GetValorCobradoByIdDespesaAndIdCliente(9003, 9003));
            banco.Inserir("INSERT INTO TbCustasProcessuais (IDProc, IdDiligencia, Descricao, Valor, VlrRepasseCorresp, CodCorrespondente, Data) VALUES (@idProc, @os, 'Diligência', 120.60, 60.40, 9003, '2024-09-21')", new { idProc, os });
            // Costs are matched on both the diligence and the process, so the single seeded cost
            // row is expected here.
            Custas c = dao.GetCustasByIdDiligenciaByIdProc(os, idProc).Single();
            Assert.Equal(120.60m, c.Valor);
            Assert.Equal(60.40m, c.VlrRepasseCorresp);
            Assert.Equal(9003, c.CodCorrespondente);
        }
    }
}
