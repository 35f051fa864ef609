/*
 * Checks that the Entity Framework context Zalnedex_SGNEntities reads and filters TbClientes rows
 * that were seeded through raw SQL on the shared "banco" database fixture, using an EF metadata
 * connection string that points at the fixture's server.
 */
using System.Linq;
using ralsaRa.Model;
using Xunit;

namespace ralsaRa.Tests
{
    [Collection("banco")]
    public class ClientesSgnTests
    {
        /// <summary>
        /// Fixture injected by xUnit for the "banco" collection; test classes in one collection
        /// share it and are not run in parallel with each other.
        /// </summary>
        private readonly BancoFixture banco;

        public ClientesSgnTests(BancoFixture banco)
        {
            this.banco = banco;
        }

        [Fact]
        public void TbClientes_ListaEFiltraPeloContextoEntity()
        {
            banco.Inserir("INSERT INTO TbClientes (IdCliente, Nome, NomeInterno, CNPJ, CobrancaAC) VALUES (7701, 'Banco Sul S.A.', 'SGN Banco Sul', '11.111.111/0001-11', 1)");
            banco.Inserir("INSERT INTO TbClientes (IdCliente, Nome, NomeInterno, CPF, CobrancaAC) VALUES (7702, 'Maria Lopes', 'SGN Maria', '222.222.222-22', 0)");
            // The metadata parts name the conceptual, storage and mapping resources embedded in
            // the assembly; only the server comes from the fixture, while catalog and credentials
            // are fixed.
            string conexao = "metadata=res://*/Model.ZalnedexSGN.csdl|res://*/Model.ZalnedexSGN.ssdl|res://*/Model.ZalnedexSGN.msl;provider=System.Data.SqlClient;provider connection string=\"Data Source=" + banco.Servidor + ";Initial Catalog=SGN_DB;User ID=sgn;Password=sgn\"";

            using (var contexto = new Zalnedex_SGNEntities(conexao))
            {
                // Both seeded rows have a NomeInterno starting with "SGN", so ordering by id gives
                // 7701 then 7702; any other row in the shared database with that prefix would
                // break the sequence assertion.
                var sgn = contexto.TbClientes.Where(c => c.NomeInterno.StartsWith("SGN")).OrderBy(c => c.IdCliente).ToList();
                Assert.Equal(new[] { 7701, 7702 }, sgn.Select(c => c.IdCliente));
                Assert.Equal("Banco Sul S.A.", sgn[0].Nome);
                Assert.True(sgn[0].CobrancaAC);
                Assert.Equal("222.222.222-22", sgn[1].CPF);

                // Single throws unless exactly one row matches; the id window keeps rows from
                // other tests out, and only 7701 was seeded with CobrancaAC set.
                TbClientes comCobranca = contexto.TbClientes.Single(c => c.CobrancaAC == true && c.IdCliente > 7700 && c.IdCliente < 7800);
                Assert.Equal("SGN Banco Sul", comCobranca.NomeInterno);
                Assert.Equal(0, contexto.TbClientes.Count(c => c.NomeInterno == "Outro"));
            }
        }
    }
}
