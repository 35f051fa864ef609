/*
 * Exercises the web service end to end: each test seeds rows through the shared BancoFixture,
 * calls an operation over HTTP, and checks both the JSON answer and the rows the call left in the
 * database. xUnit builds a new instance for every test, so the constructor starts a host on a
 * newly chosen port and Dispose closes it. The database fixture lives across the whole "banco"
 * collection. Several tests end by wrapping a repeated call in SemVazarConexao, which checks that
 * the operation returns its connections to the pool.
 */
using System;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.ServiceModel.Web;
using System.Text;
using Newtonsoft.Json.Linq;
using ralsaRa.Model;
using Xunit;

namespace ralsaRa.Tests
{
    /// <summary>
    /// Joins the collection whose definition hands one BancoFixture to every class in it through
    /// the constructor; classes in one collection do not run in parallel, which matters because
    /// they all write to one database.
    /// </summary>
    [Collection("banco")]
    public class ServiceTests : IDisposable
    {
        private readonly BancoFixture banco;
        private readonly WebServiceHost host;
        /// <summary>
        /// An instance field, so each test's host listens on its own loopback port.
        /// </summary>
        private readonly string url = "http://127.0.0.1:" + BancoFixture.PortaLivre() + "/";

        public ServiceTests(BancoFixture banco)
        {
            this.banco = banco;
            host = Program.Iniciar(url);
        }

        public void Dispose()
        {
            host.Close();
        }

        /// <summary>
        /// Sends a GET when json is null and otherwise POSTs the body (UploadString's default
        /// method), then parses the reply as JSON. WebClient throws WebException on an error
        /// status, so the assertions on Mensagem hold only if the service answers those cases with
        /// a success status and a message body.
        /// </summary>
        private JToken Chamar(string caminho, string json = null)
        {
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                // Set for GETs as well, where it is not needed.
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                return JToken.Parse(json == null ? web.DownloadString(url + caminho) : web.UploadString(url + caminho, json));
            }
        }

        /// <summary>
        /// Inserts a request in status 2 with a fixed proposal form and legal contract number and
        /// returns its ID_Solicitacao through Inserir's identity query; the RegistrarContrato test
        /// reads the 'MAX-77' stored here.
        /// </summary>
        private int NovaSolicitacao(long nContratoSAP)
        {
            return banco.Inserir("INSERT INTO TbSolicitacaoContrato (ID_StatusSolicitacao, NumContratoSAP, FormularioProposta, NumContratoJuridico) VALUES (2, @nContratoSAP, 'FP-1', 'MAX-77')", new { nContratoSAP });
        }

        [Fact]
        public void AutenticarUsuario_DaTokenValidoOuRecusaSenha()
        {
            // The stored hash is HMACSHA512 keyed by the salt over the UTF-8 password, so the
            // first call succeeds only if the service derives the same value from this login's
            // salt.
            byte[] salt = Encoding.UTF8.GetBytes("sal");
            byte[] hash = new HMACSHA512(salt).ComputeHash(Encoding.UTF8.GetBytes("senha123"));
            banco.Inserir("INSERT INTO tbUsuarios (IdUsuario, Login, PasswordHash, PasswordSalt) VALUES (42, 'ana.lima', @hash, @salt)", new { hash, salt });

            JToken ok = Chamar("AutenticarUsuario", "{\"Login\":\"ana.lima\",\"Senha\":\"senha123\"}");
            Assert.True((bool)ok["Sucesso"]);
            Assert.True(JwtGenerator.ValidateJwtToken((string)ok["Token"]));

            JToken errada = Chamar("AutenticarUsuario", "{\"Login\":\"ana.lima\",\"Senha\":\"outra\"}");
            Assert.False((bool)errada["Sucesso"]);
            // Passes only when the reply omits Token altogether, because a JSON null would come
            // back as a JValue, not a C# null.
            Assert.Null(errada["Token"]);
            // An unknown login and empty credentials must both be refused with Sucesso false.
            Assert.False((bool)Chamar("AutenticarUsuario", "{\"Login\":\"ninguem\",\"Senha\":\"x\"}")["Sucesso"]);
            Assert.False((bool)Chamar("AutenticarUsuario", "{\"Login\":\"\",\"Senha\":\"\"}")["Sucesso"]);
        }

        [Fact]
        public void CriarSolicitacaoContrato_GravaSolicitacaoEHistorico()
        {
            // The creation history is expected under IdUsuario 7, the user seeded here with this
            // login.
            banco.Inserir("INSERT INTO tbUsuarios (IdUsuario, Login) VALUES (7, 'MIGRACAO.SAP')");
            banco.Inserir("INSERT INTO tbEstruturaOrganizacional VALUES (3, 'Diretoria Jurídica', 1)");
            // EstruturaOrganizacional is stored as the text '3', matching the id of the structure
            // row above.
            banco.Inserir("INSERT INTO TbUnidadesDemandantes (Descricao, EstruturaOrganizacional, CodSapUnidadeDemandante, Status) VALUES ('DJUR', '3', 5501, 1)");
            banco.Inserir("INSERT INTO TbTipo_solicitacao VALUES (2, 'Prestação de Serviços', 1)");
            // Valor uses a comma as the decimal separator; the assertion below expects "1500,50"
            // to be stored as 1500.5.
            string contrato = "{\"EstruturaOrganizacional\":\"Diretoria Jurídica\",\"UnidadeDemandante\":\"DJUR\",\"TipoSolicitacao\":\"Prestação de Serviços\",\"Contratado\":\"Predial Ltda\",\"Prazo\":\"12\",\"Valor\":\"1500,50\",\"NContratoSAP\":\"4500012345\"}";

            JToken r = Chamar("CriarSolicitacaoContrato", contrato);
            Assert.True((bool)r["Sucesso"]);
            int id = int.Parse((string)r["IdSolicitacao"]);
            Assert.Equal(1500.5, banco.Valor<double>("SELECT Valor FROM TbSolicitacaoContrato WHERE ID_Solicitacao = @id AND NumContratoSAP = 4500012345 AND Contratado = 'Predial Ltda'", new { id }));
            // Exactly one history row is looked up, recording the move to status 1 by user 7.
            Assert.Equal(1, banco.Valor<int>("SELECT ID_StatusSolicitacaoNovo FROM TbAndamentoContrato WHERE ID_Solicitacao = @id AND IdUsuario = 7", new { id }));

            // Only Prazo holds the quoted string "12"; NContratoSAP contains 12 but not in quotes,
            // so only Prazo changes.
            JToken semPrazo = Chamar("CriarSolicitacaoContrato", contrato.Replace("\"12\"", "\"doze\""));
            Assert.Equal("Prazo inválido.", (string)semPrazo["Mensagem"]);
            JToken semTipo = Chamar("CriarSolicitacaoContrato", contrato.Replace("Prestação de Serviços", "Outro"));
            Assert.False((bool)semTipo["Sucesso"]);

            // valor no formato local, com ponto de milhar
            foreach (var v in new[] { "1.234,56:1234.56", "12.000:12000" })
            {
                // Each pair is input:expected, so "12.000" must be stored as 12000, with the dot
                // read as a thousands separator. The expected side is parsed with the invariant
                // culture so the test machine's locale cannot change it.
                JToken milhar = Chamar("CriarSolicitacaoContrato", contrato.Replace("1500,50", v.Split(':')[0]));
                Assert.Equal(double.Parse(v.Split(':')[1], CultureInfo.InvariantCulture), banco.Valor<double>("SELECT Valor FROM TbSolicitacaoContrato WHERE ID_Solicitacao = @id", new { id = int.Parse((string)milhar["IdSolicitacao"]) }));
            }
            // Each of the three calls creates one more request from the same body.
            banco.SemVazarConexao(() => Assert.True((bool)Chamar("CriarSolicitacaoContrato", contrato)["Sucesso"]));
        }

        [Fact]
        public void RecuperarStatusSolicitacaoContrato_ComLinksDosArquivos()
        {
            // Status 2 is the one NovaSolicitacao assigns, so the answer should show this
            // description.
            banco.Inserir("INSERT INTO TbStatusSolicitacao VALUES (2, 'Em Análise')");
            int id = NovaSolicitacao(4500020000);
            // One attachment in folder 'contratos' named 'manifestacao.pdf'; the answer should
            // list a link built from both and followed by a query string.
            banco.Inserir("INSERT INTO TbAnexosSolicitaContratos VALUES (@id, 'contratos', 'manifestacao.pdf', 1)", new { id });

            // Segments are id then SAP number, with 0 meaning not given: here the request is found
            // by its SAP number alone.
            JToken r = Chamar("RecuperarStatusSolicitacaoContrato/0/4500020000");
            Assert.Equal(id.ToString(), (string)r["IdSolicitacao"]);
            Assert.Equal("Em Análise", (string)r["Status"]);
            Assert.Contains("/contratos/manifestacao.pdf?", (string)r["ArquivosManifestacao"][0]);

            // The reverse form looks up by id alone and must report not found; non-numeric
            // segments get their own message.
            Assert.Equal("Solicitação não encontrada.", (string)Chamar("RecuperarStatusSolicitacaoContrato/98765/0")["Mensagem"]);
            Assert.Equal("Informe um IdSolicitacao ou NContratoSAP numérico.", (string)Chamar("RecuperarStatusSolicitacaoContrato/abc/xyz")["Mensagem"]);
        }

        [Fact]
        public void SalvarInstrumentoJuridico_AtualizaOuInsere()
        {
            int id = NovaSolicitacao(4500030000);
            // Update by id: the link must land on the row NovaSolicitacao created.
            JToken porId = Chamar("SalvarInstrumentoJuridicoContrato", "{\"IdSolicitacao\":" + id + ",\"FormularioProposta\":\"FP-2\",\"LinkInstrumento\":\"https://docs/1\"}");
            Assert.Equal(id.ToString(), (string)porId["IdSolicitacao"]);
            Assert.Equal("https://docs/1", banco.Valor<string>("SELECT LinkInstrumento FROM TbSolicitacaoContrato WHERE ID_Solicitacao = @id", new { id }));

            // Without an id, the SAP number locates the same row and the new link overwrites the
            // old one.
            JToken porContrato = Chamar("SalvarInstrumentoJuridicoContrato", "{\"NContratoSAP\":\"4500030000\",\"LinkInstrumento\":\"https://docs/2\"}");
            Assert.Equal(id.ToString(), (string)porContrato["IdSolicitacao"]);
            Assert.Equal("https://docs/2", banco.Valor<string>("SELECT LinkInstrumento FROM TbSolicitacaoContrato WHERE ID_Solicitacao = @id", new { id }));

            // An unknown SAP number inserts a new row, and the returned id must be that row's.
            JToken novo = Chamar("SalvarInstrumentoJuridicoContrato", "{\"NContratoSAP\":\"4500039999\",\"FormularioProposta\":\"FP-3\"}");
            Assert.Equal((string)novo["IdSolicitacao"], banco.Valor<int>("SELECT ID_Solicitacao FROM TbSolicitacaoContrato WHERE NumContratoSAP = 4500039999 AND FormularioProposta = 'FP-3'").ToString());
            // Checks pooling on the path keyed by SAP number and, on the next line, on the update
            // by id.
            banco.SemVazarConexao(() => Chamar("SalvarInstrumentoJuridicoContrato", "{\"NContratoSAP\":\"4500039998\",\"LinkInstrumento\":\"https://docs/3\"}"));
            banco.SemVazarConexao(() => Chamar("SalvarInstrumentoJuridicoContrato", "{\"IdSolicitacao\":" + id + ",\"LinkInstrumento\":\"https://docs/4\"}"));
        }

        [Fact]
        public void RegistrarContrato_LeSolicitacaoOuAvisa()
        {
            int id = NovaSolicitacao(4500040000);
            // Reads by id, with 0 for the SAP number; the answer must carry both numbers
            // NovaSolicitacao stored.
            JToken r = Chamar("RegistrarContrato/" + id + "/0");
            Assert.Equal("4500040000", (string)r["NContratoSAP"]);
            Assert.Equal("MAX-77", (string)r["NContratoMax"]);
            Assert.Equal("Solicitação não encontrada.", (string)Chamar("RegistrarContrato/0/111")["Mensagem"]);
        }

        [Fact]
        public void CadastrarUnidadeDemandante_CriaEAtualiza()
        {
            // A unit to be updated through its id; Inserir returns that id.
            int existente = banco.Inserir("INSERT INTO TbUnidadesDemandantes (Descricao, Status) VALUES ('VELHA', 1)");
            // The body is an array: the first item has no id and creates a unit, the second names
            // an existing id and updates it. The answer is read back by position, so its order
            // must follow the request.
            JToken r = Chamar("CadastrarUnidadeDemandante", "[{\"Sigla\":\"DFIN\",\"SiglaCompleta\":\"Diretoria Financeira\",\"IdDaEstruturaOrganizacional\":3},{\"IdUnidadeDemandante\":" + existente + ",\"Sigla\":\"NOVA\"}]");
            int nova = int.Parse((string)r[0]["IdUnidadeDemandanteMAX"]);
            // IdDaEstruturaOrganizacional 3 must be stored as the text '3', and SiglaCompleta must
            // go to its own column.
            Assert.Equal("Diretoria Financeira", banco.Valor<string>("SELECT SiglaCompleta FROM TbUnidadesDemandantes WHERE Id = @nova AND EstruturaOrganizacional = '3'", new { nova }));
            Assert.Equal(existente.ToString(), (string)r[1]["IdUnidadeDemandanteMAX"]);
            // The update writes Sigla into Descricao.
            Assert.Equal("NOVA", banco.Valor<string>("SELECT Descricao FROM TbUnidadesDemandantes WHERE Id = @existente", new { existente }));
            banco.SemVazarConexao(() => Chamar("CadastrarUnidadeDemandante", "[{\"IdUnidadeDemandante\":" + existente + ",\"Sigla\":\"NOVA\"}]"));
        }
    }
}
