/*
 * Tests DAO and BDConn against the shared test database: inserting parties and finding them again,
 * typed reading of an action row, which catalog the connection string selects, and SQL errors
 * surfacing as SqlException.
 */
using System;
using System.Data.SqlClient;
using ralsaRa.Model;
using Xunit;

namespace ralsaRa.Tests
{
    [Collection("banco")]
    public class BancoTests
    {
        private readonly BancoFixture banco;
        private readonly DAO dao = new DAO();

        public BancoTests(BancoFixture banco)
        {
            this.banco = banco;
        }

        [Fact]
        public void InsereParte_EGetParteByNomeAndDoc_LeDeVolta()
        {
            // The name has surrounding spaces and the document is formatted, yet the lookups below
            // use lower case and digits only and must still find the row.
            var parte = new Parte { NomeParte = " Maria Souza ", DocParte = "123.456.789-09", DtNascimento = "1980-05-17", Cidade = "Recife" };
            int id = dao.InsereParte(parte, 3);
            Assert.True(id > 0);
            Assert.Equal(id, dao.GetParteByNomeAndDoc("maria souza", "12345678909"));
            Assert.Equal(id, dao.GetParteByIdParte(id));
            // An 11-digit document is stored as person type F.
            Assert.Equal("F", banco.Valor<string>("SELECT TipoDev FROM tbPartes WHERE IdParte = @id", new { id }));
            // A document that does not match gives 0, not an exception.
            Assert.Equal(0, dao.GetParteByNomeAndDoc("Maria Souza", "999"));
        }

        [Fact]
        public void GetAcaoByID_LeColunasTipadas()
        {
            int cod = 7001;
            banco.Inserir("INSERT INTO TbAcoes (CodAcoes, DescAcoes, PrazoParaConclusao, Status, AnexarDocumento, IdTipoPrazoTotal, CodPeso, Tipo, Peremptorio) VALUES (@cod, 'Contestação', 15, 1, 0, 2, 3, 'P', 1)", new { cod });
            Acoes acao = dao.GetAcaoByID(cod);
            Assert.Equal(cod, acao.CodAcoes);
            Assert.Equal("Contestação", acao.DescAcoes);
            Assert.Equal(15, acao.PrazoParaConclusao);
            Assert.True(acao.Status);
            Assert.False(acao.AnexarDocumento);
            // IdTipoPrazoTotal is a short on Acoes, so the expected value is cast.
            Assert.Equal((short)2, acao.IdTipoPrazoTotal);
            Assert.True(acao.Peremptorio);
        }

        [Fact]
        public void Ambiente_VemDoEnderecoDoServicoENaoDaRequisicao()
        {
            // The catalog follows the service address, so a request URL in the simulated context
            // does not change it, and PROD is expected.
            using (ContextoWcf.Requisicao("http://localhost/Service1.svc"))
            {
                Assert.Contains("Initial Catalog=CLIENTE_PROD", new BDConn().conn.ConnectionString);
                Assert.Contains("Initial Catalog=CLIENTE_PROD", new BDConn().CriarConexaoEntity());
            }
            // A homolog ServiceUrl switches the catalog; the finally block clears it so later
            // tests see PROD again.
            Environment.SetEnvironmentVariable("ServiceUrl", "https://max-homolog.example/ralsaRa/");
            try
            {
                Assert.Contains("Initial Catalog=CLIENTE_HOMOLOG", new BDConn().conn.ConnectionString);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ServiceUrl", null);
            }
        }

        [Fact]
        public void ComandoInvalido_ChegaComoSqlException()
        {
            banco.Inserir("INSERT INTO TbAndamProcessual (IdProc, IdExterno, Status) VALUES (901, 55, 'Válido')");
            Assert.Equal(1, dao.VerificarExistenciaAndamentoPastaPublicacao(901, 55));
            // with IdExterno null no entry matches
            Assert.Equal(0, dao.VerificarExistenciaAndamentoPastaPublicacao(901, null));
            // A raw connection shows that a missing table raises SqlException with the server's
            // error number kept.
            using (var con = new BDConn().conn)
            {
                con.Open();
                var ex = Assert.Throws<SqlException>(() => new SqlCommand("SELECT Nada FROM TabelaInexistente", con).ExecuteScalar());
                Assert.Equal(208, ex.Number);
            }
        }
    }
}
