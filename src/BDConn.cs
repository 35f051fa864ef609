/*
 * Builds SQL Server connection strings and holds one SqlConnection whose database is chosen from
 * the service's configured address. Configuracao reads each setting from an environment variable,
 * then appSettings, then a given default. The default constructor and CriarConexaoEntity pick the
 * development catalog when that address contains "localhost", the homologation catalog when it
 * contains "homolog", and otherwise keep the production one. The string constructor instead fills
 * every field by position from a semicolon-separated string. CriarConexaoEntity wraps the fields
 * in an Entity Framework connection string, while CriarConexaoEntitySGN builds one for a fixed
 * second database.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Data.EntityClient;
using System.Collections.Generic;
using Dapper;

namespace ralsaRa.Model
{
    public class BDConn : IDisposable
    {
        /// <summary>
        /// Both constructors create this connection and set its string but do not open it; Dispose
        /// releases it.
        /// </summary>
        public SqlConnection conn;

        public void Dispose()
        {
            if (conn != null)
            {
                conn.Dispose();
                // Clearing the field makes a second Dispose call do nothing.
                conn = null;
            }
        }

        // Conexão com MAX
        protected string server = Configuracao("SqlServer", "sqlserver.example");
        /// <summary>
        /// Production catalog by default; the default constructor and CriarConexaoEntity may
        /// replace it.
        /// </summary>
        protected string database = "CLIENTE_PROD";
        protected string user = "<DB_USER>";
        protected string pass = "<DB_PASSWORD>";
        protected string metadata = "res://*/Model.TOTAL_FC.csdl|res://*/Model.TOTAL_FC.ssdl|res://*/Model.TOTAL_FC.msl";
        protected string provider = "System.Data.SqlClient";



        // Configuração do ambiente: variável de ambiente, appSettings do .config, ou o padrão
        public static string Configuracao(string chave, string padrao)
        {
            // Example: with no SqlServer environment variable and no appSettings key, this returns
            // "sqlserver.example".
            return Environment.GetEnvironmentVariable(chave) ?? System.Configuration.ConfigurationManager.AppSettings[chave] ?? padrao;
        }

        // Endereço do próprio serviço (configuração do servidor): escolhe o ambiente, nunca um cabeçalho da requisição
        public static Uri EnderecoServico => new Uri(Configuracao("ServiceUrl", "http://127.0.0.1:8080/"));

        public BDConn()
        {
            conn = new SqlConnection();
            // Any exception while reading the address is swallowed, so the production server and
            // catalog stay in place.
            try
            {
                Uri OriginalUri = EnderecoServico;

                if (OriginalUri != null && OriginalUri.OriginalString.Contains("localhost"))
                {
                    server = Configuracao("SqlServer", "sqlserver.example");
                    database = "CLIENTE_DEV";
                }
                else if (OriginalUri != null && OriginalUri.OriginalString.ToLower().Contains("homolog"))
                {
                    database = "CLIENTE_HOMOLOG";
                }
            }
            catch { }
            //convert MAX String de conexão para MSSql
            conn.ConnectionString = "Password=" + pass + ";Persist Security Info=True;User ID=" + user + ";Initial Catalog=" + database + ";Data Source=" + server;
        }

        public BDConn(string stringConexao)
        {
            // Fields are read by position: 0 metadata, 1 provider, 2 server, 3 database, 5 user, 6
            // password, with 4 skipped. A string with fewer than seven segments throws, and each
            // value is the text after its last '=', so "Password=a=b" gives "b".
            List<string> elementosConexao = stringConexao.Split(';').ToList();

            metadata = elementosConexao[0].Split('=').ToList().LastOrDefault();
            provider = elementosConexao[1].Split('=').ToList().LastOrDefault();
            server = elementosConexao[2].Split('=').ToList().LastOrDefault();
            database = elementosConexao[3].Split('=').ToList().LastOrDefault();
            user = elementosConexao[5].Split('=').ToList().LastOrDefault();
            pass = elementosConexao[6].Split('=').ToList().LastOrDefault();

            conn = new SqlConnection();
            conn.ConnectionString = "Password=" + pass + ";Persist Security Info=True;User ID=" + user + ";Initial Catalog=" + database + ";Data Source=" + server;
        }

        public string CriarConexaoEntity()
        {
            try
            {
                // Repeats the constructor's selection and writes it back to this instance's
                // fields.
                Uri OriginalUri = EnderecoServico;
                if (OriginalUri != null && OriginalUri.OriginalString.Contains("localhost"))
                {
                    server = Configuracao("SqlServer", "sqlserver.example");
                    database = "CLIENTE_DEV";
                }
                else if (OriginalUri.OriginalString.ToLower().Contains("homolog"))
                {
                    database = "CLIENTE_HOMOLOG";
                }
            }
            catch { }
            // Unlike the constructors' string, this one turns off PersistSecurityInfo and enables
            // MARS, a pool of up to 200 and a three-second load balance timeout.
            string mssqlconnection = new SqlConnectionStringBuilder
            {
                DataSource = server,
                InitialCatalog = database,
                PersistSecurityInfo = false,
                UserID = user,
                Password = pass,
                MultipleActiveResultSets = true,
                ApplicationName = "MAX API",
                MaxPoolSize = 200,
                LoadBalanceTimeout = 3
             
            }.ToString();

            // Metadata and provider come from the field defaults or from the parsed string.
            string entityconnection = new EntityConnectionStringBuilder
            {
                Metadata = metadata,
                Provider = provider,
                ProviderConnectionString = mssqlconnection
            }.ToString();

            return entityconnection;
        }

        public string CriarConexaoEntitySGN()
        {
            // These locals shadow the fields, so this method ignores the instance's server,
            // database and credentials.
            string server = "sgn-sql.example";
            string database = "SGN_DB";
            string User = "<SGN_DB_USER>";
            string Pass = "<SGN_DB_PASSWORD>";

            // Reading HttpContext.Current means this method needs an active web request.
            string hostname = System.Web.HttpContext.Current.Request.Url.Host;

            string mssqlconnection = new SqlConnectionStringBuilder
            {
                DataSource = server,
                InitialCatalog = database,
                PersistSecurityInfo = false,
                UserID = User,
                Password = Pass,
                MultipleActiveResultSets = true,
                ApplicationName = "MAX API",
                MaxPoolSize = 200,
                LoadBalanceTimeout = 3
            }.ToString();

            // Uses a different model's metadata from CriarConexaoEntity's, with a fixed provider.
            string entityconnection = new EntityConnectionStringBuilder
            {
                Metadata = "res://*/Model.ZalnedexSGN.csdl|res://*/Model.ZalnedexSGN.ssdl|res://*/Model.ZalnedexSGN.msl",
                Provider = "System.Data.SqlClient",
                ProviderConnectionString = mssqlconnection
            }.ToString();

            return entityconnection;
        }
    }
}
