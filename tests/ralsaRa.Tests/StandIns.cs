/*
 * Sets up the environment the service tests run against: a shared fixture launches two local
 * Python servers, one speaking the SQL Server protocol and one S3-style, each on a free loopback
 * port. It publishes their addresses through environment variables of this process and seeds
 * parameter rows. It also offers helpers to run SQL and to count server-side TCP connections for
 * leak checks. ContextoWcf builds a WCF operation context for a given address without a real
 * channel, and BancoCollection ties the fixture to the "banco" collection so one instance serves
 * all its classes and is disposed once at the end.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Dapper;
using Xunit;

namespace ralsaRa.Tests
{
    // Starts the SQL Server stand-in on a free port with a fresh database and points BDConn at it.
    public class BancoFixture : IDisposable
    {
        /// <summary>
        /// Computed once per process: the nearest directory holding db/schema.sql, against which
        /// the Python script paths are resolved.
        /// </summary>
        public static readonly string Raiz = AcharRaiz();
        public readonly string Servidor;
        /// <summary>
        /// Unique per fixture instance and deleted with its contents on Dispose.
        /// </summary>
        public readonly string PastaS3 = Path.Combine(Path.GetTempPath(), "ralsaRa-s3-" + Guid.NewGuid().ToString("N"));
        private readonly Process processo, s3;
        private readonly string arquivo;

        public BancoFixture()
        {
            int porta = PortaLivre();
            // Database file for the SQL server; its log file sits beside it with ".log" appended.
            arquivo = Path.Combine(Path.GetTempPath(), "ralsaRa-" + Guid.NewGuid().ToString("N") + ".db");
            processo = Iniciar("stubs/sqlserver/tdsserver.py --port " + porta + " --db " + arquivo + " --log " + arquivo + ".log", porta);
            // SqlClient takes an explicit port in the host,port form.
            Servidor = "127.0.0.1," + porta;
            Environment.SetEnvironmentVariable("SqlServer", Servidor);
            int portaS3 = PortaLivre();
            s3 = Iniciar("stubs/s3/s3server.py --port " + portaS3 + " --dir " + PastaS3, portaS3);
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", "http://127.0.0.1:" + portaS3);
            // Each entry is split on ':' into DescParametro and ValorParametro; this runs only
            // after the database server accepted a connection, since Inserir connects to it.
            foreach (var p in new[] { "AccessKeyID:AKIATESTE", "SecretAccessKey:segredo-teste", "Region:USEast1" })
                Inserir("INSERT INTO tbParametro (DescParametro, ValorParametro) VALUES (@d, @v)", new { d = p.Split(':')[0], v = p.Split(':')[1] });
        }

        public SqlConnection Conexao()
        {
            return new SqlConnection("Data Source=" + Servidor + ";Initial Catalog=t;User ID=u;Password=p");
        }

        public int Inserir(string sql, object param = null)
        {
            // The identity query runs in the same batch so that SCOPE_IDENTITY sees this insert;
            // the result is the id the insert generated.
            using (var con = Conexao())
                return con.ExecuteScalar<int>(sql + " SELECT CAST(SCOPE_IDENTITY() AS INT)", param);
        }

        public T Valor<T>(string sql, object param = null)
        {
            using (var con = Conexao())
                return con.ExecuteScalar<T>(sql, param);
        }

        // Connections the stand-in holds open (its side, ESTABLISHED in /proc/net/tcp): a pooled one is reused, a leaked one stays open.
        public int ConexoesAbertas()
        {
            // /proc/net/tcp writes ports as four uppercase hex digits, for example port 1433
            // becomes ":0599".
            string porta = ":" + int.Parse(Servidor.Split(',')[1]).ToString("X4");
            return File.ReadAllLines("/proc/net/tcp").Skip(1).Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).Count(c => c[1].EndsWith(porta) && c[3] == "01");
        }

        // After a first call the pool holds what the call needs: repeating it opens nothing more.
        public void SemVazarConexao(Action chamada)
        {
            // Clearing the pools first makes the count after one call the baseline of what the
            // pool keeps for it.
            SqlConnection.ClearAllPools();
            chamada();
            int depoisDaPrimeira = ConexoesAbertas();
            chamada();
            chamada();
            // Two more calls must not raise the count, since a connection left undisposed would
            // add one per call.
            Assert.InRange(ConexoesAbertas(), 0, depoisDaPrimeira);
        }

        public static Process Iniciar(string argumentos, int porta)
        {
            var p = Process.Start(new ProcessStartInfo("python3", argumentos) { WorkingDirectory = Raiz, UseShellExecute = false });
            // Up to 100 tries 100 ms apart, about ten seconds, until a TCP connect to the port
            // succeeds.
            for (int i = 0; i < 100; i++)
            {
                try { using (var c = new TcpClient("127.0.0.1", porta)) return p; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new InvalidOperationException("stand-in did not start: " + argumentos);
        }

        public static int PortaLivre()
        {
            // Port 0 lets the system pick an unused port; the listener is stopped again so the
            // server can bind it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int porta = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return porta;
        }

        private static string AcharRaiz()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the directory the test binaries run from.
            while (!File.Exists(Path.Combine(dir.FullName, "db", "schema.sql")))
                dir = dir.Parent;
            return dir.FullName;
        }

        public void Dispose()
        {
            // Both servers are killed before their database file and folder are deleted.
            if (!processo.HasExited) processo.Kill();
            if (!s3.HasExited) s3.Kill();
            processo.WaitForExit();
            File.Delete(arquivo);
            Directory.Delete(PastaS3, true);
        }
    }

    /// <summary>
    /// Requisicao returns a scope that makes a built OperationContext current until the scope is
    /// disposed; its request message is addressed to the given Uri.
    /// </summary>
    public static class ContextoWcf
    {
        // The WCF host's part: the operation context of a request to the given address.
        private class Canal : RealProxy
        {
            public Canal() : base(typeof(IContextChannel)) { }
            /// <summary>
            /// Answers every channel call with a null return value and no out arguments.
            /// </summary>
            public override IMessage Invoke(IMessage msg) => new ReturnMessage(null, null, 0, null, (IMethodCallMessage)msg);
        }

        /// <summary>
        /// Only RequestMessage carries data; reply, close and abort do nothing, and BeginReply
        /// returns null.
        /// </summary>
        private class RequisicaoFalsa : RequestContext
        {
            private readonly Message mensagem;
            public RequisicaoFalsa(string para)
            {
                // SOAP 1.2 with WS-Addressing, so the message has a To header that can be set.
                mensagem = Message.CreateMessage(MessageVersion.Soap12WSAddressing10, "acao");
                mensagem.Headers.To = new Uri(para);
            }
            public override Message RequestMessage => mensagem;
            public override void Abort() { }
            public override IAsyncResult BeginReply(Message message, AsyncCallback callback, object state) => null;
            public override IAsyncResult BeginReply(Message message, TimeSpan timeout, AsyncCallback callback, object state) => null;
            public override void Close() { }
            public override void Close(TimeSpan timeout) { }
            public override void EndReply(IAsyncResult result) { }
            public override void Reply(Message message) { }
            public override void Reply(Message message, TimeSpan timeout) { }
        }

        public static OperationContextScope Requisicao(string para)
        {
            // The cast works because the transparent proxy stands for IContextChannel.
            return new OperationContextScope(new OperationContext((IContextChannel)new Canal().GetTransparentProxy()) { RequestContext = new RequisicaoFalsa(para) });
        }
    }

    /// <summary>
    /// xUnit creates one BancoFixture for every class marked with this collection name and disposes
    /// it after the last of them.
    /// </summary>
    [CollectionDefinition("banco")]
    public class BancoCollection : ICollectionFixture<BancoFixture> { }
}
