/*
 * Exercises the DAO write paths for costs against the shared database fixture. The paths are
 * inserting a processual cost with guide numbering and then approving it, saving complementary
 * cost info with its document, and the CobMais chain of charge, occurrence, address and billed
 * cost. Each test seeds prerequisite rows with BancoFixture.Inserir, calls the DAO, and checks the
 * outcome by reading single columns back with BancoFixture.Valor, often folding several expected
 * values into one WHERE clause. Two tests switch the thread culture to pt-BR around DAO calls,
 * because what gets stored depends on culture formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using ralsaRa.Model;
using Xunit;

namespace ralsaRa.Tests
{
    [Collection("banco")]
    public class CustasTests
    {
        private readonly BancoFixture banco;
        /// <summary>
        /// xUnit creates a new class instance for each fact, so every test gets its own DAO.
        /// </summary>
        private readonly DAO dao = new DAO();

        public CustasTests(BancoFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Sets every public string property to an empty string rather than leaving it null, then
        /// overrides the fields the tests assert on; a string property added to Custa later also
        /// starts empty.
        /// </summary>
        private static Custa NovaCusta()
        {
            var custa = new Custa();
            foreach (var p in typeof(Custa).GetProperties().Where(p => p.PropertyType == typeof(string)))
                p.SetValue(custa, "");
            custa.CobrancaDe = "Guia de preparo";
            // Dates are passed as strings; the test below expects DtVencimento to end up as the
            // DateTime column DtPrevPagto.
            custa.Data = "2024-10-15";
            custa.Valor = 250.75m;
            custa.Tipo = "Custas";
            custa.Pasta = "9501";
            custa.DtVencimento = "2024-10-30";
            custa.PrestacaoContas = "Sim";
            custa.UserCadastro = "ana";
            custa.Origem = "API.EB";
            custa.NumeroCodBarras = "8966000";
            return custa;
        }

        [Fact]
        public void CustaProcessual_InsereComGuiaSeguinteEAprova()
        {
            // The previous culture is restored in the finally block, so pt-BR number and date
            // formats don't leak into later tests on this thread.
            var culturaAnterior = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                int idProc = banco.Inserir("INSERT INTO TbProcessos (Pasta) VALUES (9501)");
                // Seeds guide 41 so that MAX(NumGuia) is at least 41 even when the table was
                // empty; expectations use this max rather than 41 because other tests may have
                // left higher guides.
                banco.Inserir("INSERT INTO TbCustasProcessuais (IDProc, NumGuia, Tipo) VALUES (@idProc, 41, 'Custas')", new { idProc });
                int guiaAntes = banco.Valor<int>("SELECT MAX(NumGuia) FROM TbCustasProcessuais");

                // The arguments 12 and "A" are expected to land in IdDespesa and Status, as the
                // query two lines down checks together with PrestacaoContas "Sim" stored as 1 and
                // Pasta "9501" stored as 9501.
                int id = dao.InsereCustaProcessual(idProc, NovaCusta(), 12, "A");
                Assert.True(id > 0);
                // Each insert is expected to take the next guide after the current maximum: with a
                // max of 41, this row gets 42.
                Assert.Equal(guiaAntes + 1, banco.Valor<int>("SELECT NumGuia FROM TbCustasProcessuais WHERE ID = @id", new { id }));
                Assert.Equal(250.75m, banco.Valor<decimal>("SELECT Valor FROM TbCustasProcessuais WHERE ID = @id AND PrestacaoContas = 1 AND IdDespesa = 12 AND Status = 'A' AND Pasta = 9501", new { id }));
                Assert.Equal(new DateTime(2024, 10, 30), banco.Valor<DateTime>("SELECT DtPrevPagto FROM TbCustasProcessuais WHERE ID = @id", new { id }));
                // The second insert runs inside the parameter object and is expected to get
                // guiaAntes + 2, for example 43, so numbering continues from the row just added.
                Assert.Equal(guiaAntes + 2, banco.Valor<int>("SELECT NumGuia FROM TbCustasProcessuais WHERE ID = @id", new { id = dao.InsereCustaProcessual(idProc, NovaCusta(), 12, "A") }));

                // Approval is expected to write the two document numbers to NumDocCP and NumDoc
                // and the two external codes to their columns, and to set CodStatusCIGAM to 3.
                Assert.True(dao.AprovarCusta(id, "CP-900", "CR-901", "EXT-CP", "EXT-CR"));
                Assert.Equal("CP-900", banco.Valor<string>("SELECT NumDocCP FROM TbCustasProcessuais WHERE ID = @id AND CodStatusCIGAM = 3 AND NumDoc = 'CR-901' AND CodRegistroExternoCP = 'EXT-CP' AND CodRegistroExternoCR = 'EXT-CR'", new { id }));
                // Id 0 matches no cost, so approval is expected to report false rather than throw.
                Assert.False(dao.AprovarCusta(0, "x", "y", "z", "w"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culturaAnterior;
            }
        }

        [Fact]
        public void InformacoesComplementares_CustaEDocumento()
        {
            Custa custa = NovaCusta();
            // Id 77 and Urgente are checked later through the WHERE clause of the CobrancaDe
            // query.
            custa.Id = 77;
            custa.Urgente = true;
            var culturaAnterior = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            int idInfo = dao.SalvarCustasTbInfoComplementarCustas(custa);
            Thread.CurrentThread.CurrentCulture = culturaAnterior;
            Assert.True(idInfo > 0);
            // Under pt-BR the decimal 250.75 is expected to be read back as the text "250,75",
            // with a comma separator.
            Assert.Equal("250,75", banco.Valor<string>("SELECT Valor FROM TbInfoComplementarCustas WHERE IdInfoComplementarCustas = @idInfo", new { idInfo }));
            Assert.Equal("Guia de preparo", banco.Valor<string>("SELECT CobrancaDe FROM TbInfoComplementarCustas WHERE IdInfoComplementarCustas = @idInfo AND Id = 77 AND Urgente = 1", new { idInfo }));

            var doc = new Documento { Pasta = "9501", TipoDocumento = "Guia", NomeArquivo = "guia.pdf", NomeArquivoWeb = "guia_web.pdf", DtCadastro = new DateTime(2024, 10, 15), UserCadastro = "ana", BucketName = "max-docs" };
            // Links the document to the info row through idInfo; the next assertion reads that key
            // back by file name and bucket.
            int idDoc = dao.SalvarDocumentoTbInfoComplementarDocumento(doc, idInfo);
            Assert.True(idDoc > 0);
            Assert.Equal(idInfo, banco.Valor<int>("SELECT IdInfoComplementarCustas FROM TbInfoComplementarDocumento WHERE NomeArquivo = 'guia.pdf' AND BucketName = 'max-docs'"));
        }

        [Fact]
        public void CobMais_CobrancaComOcorrenciasEnderecosECustaFaturada()
        {
            var cobranca = new CobrancasCobMais { PastaContrato = 9502, CodContratoInterno = 1, CodClienteInterno = 2, NomeCliente = "Banco", DocumentoCliente = "123", NomeDevedor = "Carlos", Carteira = "Varejo", NumeroContrato = "CT-1", StatusContrato = "Ativo", DtUltimaAlteracaoContrato = "2024-10-01", DtProximaTarefa = "2024-10-20", DataInclusao = "2024-09-01", DiasAtraso = 40, SaldoDevedor = 1234.56m, Mercadoria = "Veículo", Segmentacao = "PF", Operador = "op1" };
            int idCobranca = dao.InsereInfosCobrancaCobMais(cobranca);
            Assert.True(idCobranca > 0);
            // Expects SaldoDevedor in Saldo, NomeDevedor in NOME_DEV and NumeroContrato in
            // Contrato.
            Assert.Equal(1234.56m, banco.Valor<decimal>("SELECT Saldo FROM TbCobrancasCobMais WHERE Id = @idCobranca AND NOME_DEV = 'Carlos' AND Contrato = 'CT-1'", new { idCobranca }));

            int ocorrencia = dao.InsereOcorrenciasCobrancasCobMais(new OcorrenciasCobrancasCobMais { TipoOcorrencia = "Ligação", OrigemOcorrencia = "URA", DescricaoOcorrencia = "Promessa de pagamento", DtOcorrencia = "2024-10-02", DtProximaTarefa = "2024-10-09" }, idCobranca);
            Assert.True(ocorrencia > 0);
            int endereco = dao.InsereEnderecosCobrancasCobMais(new EnderecosCobrancasCobMais { NomeDevedor = "Carlos", DocumentoDevedor = "999", Logradouro = "Rua A", Numero = "10", Cidade = "Recife", UF = "PE", CEP = "50000-000" }, idCobranca);
            Assert.True(endereco > 0);
            // The join on IdCobrancaCobMais yields a count of 1 only when exactly one occurrence
            // row and one address row reference this charge, with DescricaoOcorrencia stored in
            // COMPL_AND and Cidade stored in CIDAD_END.
            Assert.Equal(1, banco.Valor<int>("SELECT COUNT(*) FROM TbOcorrenciasCobrancasCobMais o JOIN TbEnderecosCobrancasCobMais e ON e.IdCobrancaCobMais = o.IdCobrancaCobMais WHERE o.IdCobrancaCobMais = @idCobranca AND e.CIDAD_END = 'Recife' AND o.COMPL_AND = 'Promessa de pagamento'", new { idCobranca }));

            int idProc = banco.Inserir("INSERT INTO TbProcessos (Pasta) VALUES (9502)");
            // The value goes in as the string "180.50" and is expected as the numeric 180.5, with
            // Tipo taken from the fourth argument and Origem from the sixth.
            int custa = dao.InsereCustaProcessualFaturamentoCobMais(idProc, "Honorário CobMais", 31, "Honorários", "cobmais", "COBMAIS", "180.50", "lote 7");
            Assert.True(custa > 0);
            Assert.Equal("COBMAIS", banco.Valor<string>("SELECT Origem FROM TbCustasProcessuais WHERE ID = @custa AND IDProc = @idProc AND Status = 'A' AND Tipo = 'Honorários' AND Valor = 180.5", new { custa, idProc }));
        }
    }
}
