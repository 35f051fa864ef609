/*
 * Drives funcoes helpers against real outside pieces. A Python smtpd DebuggingServer child process
 * receives the cost emails. A second ASP.NET application domain writes a publications PDF. A fake
 * request session holds the holiday table used by the business-day math. The class shares the
 * "banco" collection with the DAO tests, so it gets the same BancoFixture and xUnit never runs it
 * in parallel with them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using ralsaRa.Model;
using Xunit;

namespace ralsaRa.Tests
{
    [Collection("banco")]
    public class FuncoesTests
    {
        private readonly BancoFixture banco;
        private readonly funcoes fn = new funcoes();

        public FuncoesTests(BancoFixture banco)
        {
            this.banco = banco;
        }

        // The ASP.NET caller's part: a request context with a session.
        private static HttpContext Requisicao(string pastaFisica)
        {
            var contexto = new HttpContext(new SimpleWorkerRequest("/", pastaFisica, "default.aspx", "", new StringWriter()));
            // Adds a new, empty, writable InProc session, so the holiday test can store
            // Session["Feriados"] for funcoes to use.
            SessionStateUtility.AddHttpSessionStateToContext(contexto, new HttpSessionStateContainer("s1", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            return contexto;
        }

        private static string Mensagem(StringBuilder saida)
        {
            // Polls up to 100 times at 100 ms, about 10 seconds, for the end marker; on timeout it
            // parses whatever has arrived.
            for (int i = 0; i < 100 && !saida.ToString().Contains("END MESSAGE"); i++) Thread.Sleep(100);
            string texto = saida.ToString();
            saida.Clear();
            // DebuggingServer prints each line as b'...': headers, b'', then the base64 body
            var linhas = texto.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("b'")).Select(l => l.Substring(2, l.Length - 3)).ToList();
            // The first empty item splits headers from body; the body items are concatenated and
            // base64-decoded as UTF-8 so accented text such as "ilegível" can be matched.
            int corpo = linhas.IndexOf("");
            return string.Join("\n", linhas.Take(corpo)) + Encoding.UTF8.GetString(Convert.FromBase64String(string.Concat(linhas.Skip(corpo))));
        }

        // The ASP.NET host's part: an application domain with a request context for the call.
        public class HostAspNet : MarshalByRefObject
        {
            /// <summary>
            /// Runs inside the ApplicationHost domain and is reached through a proxy; returns the
            /// PDF's full path only when printPdfPublicacoes echoes the requested name, otherwise
            /// null.
            /// </summary>
            public string GerarPdf(string html, string nome)
            {
                // This SimpleWorkerRequest overload takes its application path from the hosting
                // domain, which is the temporary web folder.
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", new StringWriter()));
                var fn = new funcoes();
                return fn.printPdfPublicacoes(html, nome) == nome ? fn.recuperarFileInfoPublicacoes(nome).FullName : null;
            }
        }

        private static bool PortaAberta(int porta)
        {
            try { using (new System.Net.Sockets.TcpClient("127.0.0.1", porta)) return true; }
            catch (System.Net.Sockets.SocketException) { return false; }
        }

        [Fact]
        public void EmailsDeCusta_ChegamAoServidorSmtp()
        {
            int porta = BancoFixture.PortaLivre();
            var saida = new StringBuilder();
            // -u keeps output unbuffered so each line reaches OutputDataReceived as it is printed;
            // redirecting output needs UseShellExecute false.
            var sink = new Process { StartInfo = new ProcessStartInfo("python3", "-u -W ignore -m smtpd -n -c DebuggingServer 127.0.0.1:" + porta) { UseShellExecute = false, RedirectStandardOutput = true } };
            // The handler runs on another thread, hence the lock on the shared builder.
            sink.OutputDataReceived += (s, e) => { lock (saida) saida.AppendLine(e.Data); };
            sink.Start();
            sink.BeginOutputReadLine();
            try
            {
                Environment.SetEnvironmentVariable("SmtpHost", "127.0.0.1");
                Environment.SetEnvironmentVariable("SmtpPort", porta.ToString());
                Environment.SetEnvironmentVariable("SmtpEnableSsl", "false");
                // Start returns before Python binds the port, so this waits up to about 10 seconds
                // for a listener.
                for (int i = 0; i < 100 && !PortaAberta(porta); i++) Thread.Sleep(100);

                Assert.True(fn.EnviarEmailCustaAprovada("1234", "Carla Dias", "carla@cliente.example", "0001234-55.2024.8.26.0100", "20/03/2024", "22/03/2024"));
                string aprovada = Mensagem(saida);
                Assert.Contains("carla@cliente.example", aprovada);
                Assert.Contains("Debit N° 1234 , processo Nº 0001234-55.2024.8.26.0100 pagamento será realizado dia 20/03/2024 e comprovante disponível no Max dia 22/03/2024", aprovada);

                Assert.True(fn.EnviarEmailCustaReprovada("1235", "Carla Dias", "carla@cliente.example", "0001234-55.2024.8.26.0100", "Guia ilegível"));
                string reprovada = Mensagem(saida);
                Assert.Contains("O debit N° 1235 , processo Nº 0001234-55.2024.8.26.0100 foi recusado", reprovada);
                Assert.Contains("Guia ilegível", reprovada);
            }
            finally
            {
                sink.Kill();
            }
            // The sink is gone and a fresh port is used, so the send is expected to fail and
            // return false rather than throw.
            Environment.SetEnvironmentVariable("SmtpPort", BancoFixture.PortaLivre().ToString());
            Assert.False(fn.EnviarEmailCustaReprovada("1", "X", "x@cliente.example", "1", "sem servidor"));
        }

        [Fact]
        public void PdfDePublicacoes_GravaOTextoDoHtml()
        {
            string pasta = Path.Combine(Path.GetTempPath(), "ralsaRa-web-" + Guid.NewGuid().ToString("N"));
            // ASP.NET loads application assemblies from bin, so every file of the test output
            // directory is copied there.
            Directory.CreateDirectory(Path.Combine(pasta, "bin"));
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                File.Copy(dll, Path.Combine(pasta, "bin", Path.GetFileName(dll)));
            var host = (HostAspNet)ApplicationHost.CreateApplicationHost(typeof(HostAspNet), "/", pasta);

            string caminho = host.GerarPdf("<p>Intimação da parte autora</p><p>Prazo de 15 dias</p>", "pub.pdf");
            Assert.Equal(Path.Combine(pasta, "Publicacoes", "pub.pdf"), caminho);
            byte[] pdf = File.ReadAllBytes(caminho);
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
            // ISO-8859-1 maps each byte to one char, so page 1's raw content stream can be
            // searched as text.
            string texto = Encoding.GetEncoding("ISO-8859-1").GetString(new iTextSharp.text.pdf.PdfReader(pdf).GetPageContent(1));
            Assert.Contains("Prazo de 15 dias", texto);
        }

        [Fact]
        public void DiasUteis_PulamFimDeSemanaEFeriadosDoBanco()
        {
            banco.Inserir("INSERT INTO TbFeriadoNacional VALUES (20, 11, 'Consciência Negra', 1, 0)");
            banco.Inserir("INSERT INTO TbFeriadoNacional VALUES (27, 11, 'Recesso local', 1, 1)");
            HttpContext.Current = Requisicao(Path.GetTempPath());
            try
            {
                // Keys in year 1900 make lookups depend on day and month only, which is why 2030
                // still matches below.
                HttpContext.Current.Session["Feriados"] = new DAO().GetAllFeriados(true).ToDictionary(f => new DateTime(1900, f.Mes, f.Dia), f => f.Recesso);
                // Fri 15/11/2024 + 3 business days: skips the weekend and Wed 20/11 -> Thu 21/11
                Assert.Equal(new DateTime(2024, 11, 21), fn.GetDataComDiasUteis(new DateTime(2024, 11, 15), 3));
                // Backwards from Thu 21/11: 20 is skipped, then 19, 18 and, past the weekend, Fri
                // 15.
                Assert.Equal(new DateTime(2024, 11, 15), fn.GetDataComDiasUteis(new DateTime(2024, 11, 21), -3));
                Assert.True(fn.eFeriado(new DateTime(2030, 11, 20)));
                // A recess day counts only when true is passed; regular holidays count either way.
                Assert.False(fn.eFeriado(new DateTime(2024, 11, 27)));
                Assert.True(fn.eFeriado(new DateTime(2024, 11, 27), true));
                Assert.True(fn.eFeriado(new DateTime(2024, 11, 20), true));
                // Tue 26/11 plus 1 with recess counted skips Wed 27, giving Thu 28.
                Assert.Equal(new DateTime(2024, 11, 28), fn.GetDataComDiasUteis(new DateTime(2024, 11, 26), 1, true));
            }
            finally
            {
                // Cleared so later tests on this thread see no fake context.
                HttpContext.Current = null;
            }
            Assert.True(fn.IsFeriado(new DateTime(2024, 12, 25)));
            Assert.False(fn.IsFeriado(new DateTime(2024, 12, 24)));
        }
    }
}
