/*
 * Checks pure helpers in funcoes, Utilidades, DAO, JwtGenerator and Criptografia without the
 * database. These cover date and string cleanup, SQL literal formatting, where the three
 * toStringSQL copies must agree, MD5, JSON reading, JWT round trips and HMAC password checks. The
 * cross-instance JWT test sets the process-wide JwtSecretKey variable and clears it in finally.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using ralsaRa.Model;
using Xunit;

namespace ralsaRa.Tests
{
    public class HelpersTests
    {
        private readonly funcoes fn = new funcoes();

        [Fact]
        public void TratarData_InverteDataBrasileiraEMantemIso()
        {
            Assert.Equal("2024-03-25", fn.TratarData("25/03/2024"));
            Assert.Equal("2024-03-25", fn.TratarData("2024-03-25"));
        }

        [Fact]
        public void RemoveCaracteresEspeciais()
        {
            Assert.Equal("12345678900", fn.GetNumberOfString("123.456.789-00"));
            // Accented letters, spaces and punctuation are dropped, not transliterated: "ó"
            // vanishes, unlike in SubstituiCaracterEspecial below.
            Assert.Equal("Relatrio2024", fn.RemoveSpecialCharactersExtension("Relatório 2024!"));
            Assert.Equal("Petioinicial.pdf", fn.NomeArquivoSemSpecialCharacters("Petição inicial.pdf"));
            Assert.Equal("semextensao", fn.NomeArquivoSemSpecialCharacters("semextensao"));
            // Only the last dot survives as the extension separator; the dots inside the name are
            // removed.
            Assert.Equal("Procurao12032025.pdf", fn.NomeArquivoSemSpecialCharacters("Procuração 12.03.2025.pdf"));
            // Accents become plain letters and '/' becomes '-'.
            Assert.Equal("Acao de cobranca - Sao Paulo-SP", fn.SubstituiCaracterEspecial("Ação de cobrança - São Paulo/SP"));
            Assert.Null(fn.SubstituiCaracterEspecial(null));
            Assert.Equal("Acao de cobranca - Sao Paulo-SP", new Utilidades().removeCaracterEspecialString("Ação de cobrança - São Paulo/SP"));
        }

        [Fact]
        public void ToStringSQL_FormataCadaTipoNasTresCopias()
        {
            var data = new DateTime(2024, 1, 2, 3, 4, 5);
            Func<object, string>[] copias = { fn.toStringSQL, new Utilidades().toStringSQL, new DAO().toStringSQL };
            foreach (var toStringSQL in copias)
            {
                Assert.Equal("NULL", toStringSQL(null));
                Assert.Equal("'2024-01-02 03:04:05'", toStringSQL(data));
                Assert.Equal("1", toStringSQL(true));
                Assert.Equal("0", toStringSQL(false));
                Assert.Equal("42", toStringSQL(42));
                // Apostrophes are replaced by an acute accent rather than doubled, and the text is
                // wrapped in quotes.
                Assert.Equal("'D´Avila'", toStringSQL("D'Avila"));
            }
        }

        [Fact]
        public void EncodePassword_DaMd5Maiusculo()
        {
            // Expected as 32 uppercase hex characters, the 128-bit digest.
            Assert.Equal("E1DB6F0379E148A24BE84916D1457BD0", fn.EncodePassword("123456"));
        }

        [DataContract]
        public class Item
        {
            [DataMember] public int Id { get; set; }
            [DataMember] public string Nome { get; set; }
        }

        [Fact]
        public void ConverteJSonParaObject_LeObjetoEPropagaErro()
        {
            Item item = fn.ConverteJSonParaObject<Item>("{\"Id\":7,\"Nome\":\"Ação\"}");
            Assert.Equal(7, item.Id);
            Assert.Equal("Ação", item.Nome);
            // Malformed input must throw rather than return null.
            Assert.ThrowsAny<Exception>(() => fn.ConverteJSonParaObject<Item>("{nao e json"));
        }

        [Fact]
        public void JwtGerado_ValidaEAdulteradoNao()
        {
            string token = JwtGenerator.GenerateJwtToken(15);
            Assert.True(JwtGenerator.ValidateJwtToken(token));
            string[] partes = token.Split('.');
            // Swaps the payload's second-to-last character for 'x' while keeping header and
            // signature, so the signature no longer matches; a payload "abcdef" becomes "abcdxf".
            string adulterado = partes[0] + "." + partes[1].Substring(0, partes[1].Length - 2) + "x" + partes[1].Substring(partes[1].Length - 1) + "." + partes[2];
            Assert.False(JwtGenerator.ValidateJwtToken(adulterado));
            // A three-part string that is not a token gives false, not an exception.
            Assert.False(JwtGenerator.ValidateJwtToken("nao.um.token"));
        }

        // Outra instância do serviço (ou o mesmo depois de reiniciado): outro domínio de aplicação.
        public class Instancia : MarshalByRefObject
        {
            public string Gerar(int idUsuario) => JwtGenerator.GenerateJwtToken(idUsuario);
            public bool Validar(string token) => JwtGenerator.ValidateJwtToken(token);
        }

        private static Instancia NovaInstancia()
        {
            // Reuses the current setup so the new domain finds the test assembly; JwtGenerator's
            // static state is separate in each domain, while environment variables are per
            // process.
            AppDomain dominio = AppDomain.CreateDomain("instancia-" + Guid.NewGuid(), null, AppDomain.CurrentDomain.SetupInformation);
            return (Instancia)dominio.CreateInstanceAndUnwrap(typeof(Instancia).Assembly.FullName, typeof(Instancia).FullName);
        }

        [Fact]
        public void JwtDeOutraInstancia_ValeComAChaveConfigurada()
        {
            Environment.SetEnvironmentVariable("JwtSecretKey", "chave-de-teste-compartilhada-entre-instancias");
            try
            {
                // The token is generated in one fresh domain and validated in another; both see
                // the process-wide variable.
                Assert.True(NovaInstancia().Validar(NovaInstancia().Gerar(15)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("JwtSecretKey", null);
            }
        }

        [Fact]
        public void VerifyPasswordHash_ConfereSenha()
        {
            byte[] salt = Encoding.UTF8.GetBytes("sal-do-usuario");
            // Mirrors what VerifyPasswordHash must recompute: HMAC-SHA512 keyed by the salt over
            // the UTF-8 password.
            byte[] hash = new HMACSHA512(salt).ComputeHash(Encoding.UTF8.GetBytes("segredo"));
            var cripto = new Criptografia();
            Assert.True(cripto.VerifyPasswordHash("segredo", hash, salt));
            Assert.False(cripto.VerifyPasswordHash("errada", hash, salt));
            // A null stored hash gives false, not an exception.
            Assert.False(cripto.VerifyPasswordHash("segredo", null, salt));
        }
    }
}
