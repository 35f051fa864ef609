/*
 * Reads and updates pending legal service orders (diligências) for the WebJur integration, using
 * SQL Server through ADO.NET and Amazon S3 for stored files. GetProcessosWebJur selects pending
 * orders that have attached files, builds one ProcessosWebJur per row and calls
 * Get_LinkBy_IdIdDiligencia to attach document download links, keeping only orders that end up
 * with at least one link. The two Atualizar methods then move an order through the WebJur states,
 * 'B' when it is taken up and 'E' when it is concluded. The remaining readers load one order, its
 * charged value or its court costs. Each method opens and closes its own connection, so calls can
 * nest while an outer reader is still open.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Dapper;
using ralsaRa.Model.WebJur;
using Amazon;
using Amazon.S3;
using Amazon.Runtime;
using Amazon.S3.Model;

namespace ralsaRa.Model
{
    public partial class DAO
    {
        /// <summary>
        /// Filled with the S3 credentials each time GerarUrlPorTempoDeterminado runs, so they hold
        /// whatever that method loaded last and are shared by every call on the same DAO instance.
        /// </summary>
        private string AccessKeyID = "";
        private String SecretAccessKey = "";

        /// <summary>
        /// Returns the orders ready to send: status 'Pendente', StatusWebJur still NULL, assigned
        /// to an active virtual correspondent, with a matching expense and petition type, and with
        /// at least one file in TbArquivosProcesso. Failures close the connection and are rethrown
        /// to the caller.
        /// </summary>
        public List<ProcessosWebJur> GetProcessosWebJur()
        {
            var Processos = new List<ProcessosWebJur>();
            var opencon = new BDConn();
            BDConn objbdconn = new BDConn(opencon.CriarConexaoEntity());
            try
            {
                objbdconn.conn.Open();
                // Styles 103 and 108 make LIMITE_DATE day/month/year followed by
                // hours:minutes:seconds. INSTANCIA is the first character of the instance
                // description, or '1' when there is none. ARQUIVO_RETORNO is forced to 1 when the
                // court system has EnviarSomenteRecibo = 1, otherwise it is the núcleo's
                // TipoRetornoProtocolo. In the LIKE patterns each underscore matches any one
                // character. The EXISTS clause drops orders with no files at all. Rows come latest
                // deadline first.
                SqlCommand cmd = new SqlCommand(
                        @" SELECT
                                                        CONVERT(varchar(30), d.id) AS OS,
                                                        CONVERT(varchar(70), p.pasta) AS PASTA,
                                                        p.NumProcessoCNJ AS PROCESS_NUMBER,
                                                        E.SiglaEstado AS UF,
                                                        (
                                                            SELECT TOP 1 pa.NomeParte
                                                            FROM tbPartesProcessos pp WITH (NOLOCK)
                                                            INNER JOIN tbpartes pa WITH (NOLOCK) ON pa.idparte = pp.idparte
                                                            WHERE pp.IDProc = p.IDProc
                                                                AND pp.Cliente <> 1
                                                                AND ISNUMERIC(pp.Status) = 0
                                                            ORDER BY pp.DtCadastra
                                                        ) AS PARTE,
                                                        (
                                                            SELECT TOP 1 pa.NomeParte
                                                            FROM tbPartesProcessos pp WITH (NOLOCK)
                                                            INNER JOIN tbpartes pa WITH (NOLOCK) ON pa.idparte = pp.idparte
                                                            WHERE pp.IDProc = p.IDProc
                                                                AND pp.Cliente = 1
                                                        ) AS SOLICITANTE,
                                                        CONVERT(varchar, d.DataLimite, 103) + ' ' + CONVERT(varchar, d.DataLimite, 108) AS LIMITE_DATE,
                                                        (Select COUNT(a1.ID) from TbArquivosProcesso (nolock) a1 inner join TbProcessos (nolock) p1 on p1.idProc = a1.idProc where p1.IDProc = p.IDProc and a1.IdDiligencia= d.Id) AS NRDOCS,
                                                        d.Obs AS OBS,
                                                        'P' AS TIPO,
                                                        tp.DescNucleo AS OUTRAS_INFO1,
                                                        cl.Nome AS OUTRAS_INFO2,
                                                        SUBSTRING(ISNULL(I.Descricao, '1'), 1, 1) AS INSTANCIA,
                                                        'L' AS TpArq,
                                                        '' AS LinkArquivos,
                                                        ' ' AS Base64,
                                                        S.Urgente,
                                                        prz.CodTipoPrazo,
                                                        1 AS ORDER_RETORNO,
                                                        CASE WHEN stj.EnviarSomenteRecibo = 1 THEN 1 ELSE tp.TipoRetornoProtocolo END AS ARQUIVO_RETORNO,
                                                        prz.CodigoIntimacao
                                                    FROM tbDiligencias d
                                                    JOIN TbProcessos p WITH (NOLOCK) ON p.IDProc = d.IdProc
                                                    LEFT JOIN TbSistemasTJ stj WITH (NOLOCK) ON stj.Id = p.IdSistemaTJ
                                                    JOIN tbClientes cl ON p.IdCliente = cl.IdCliente
                                                    JOIN tbComarcas co WITH (NOLOCK) ON p.idComarca = co.idComarca
                                                    JOIN tbEstado E WITH (NOLOCK) ON E.SiglaEstado = Co.UF
                                                    JOIN TbCorrespondentes C WITH (NOLOCK) ON C.CodCorrespondente = d.IdCorrespondente
                                                        AND c.NomeCorrespondente IN (SELECT NomeCorrespondente FROM tbCorrespondentes WHERE CorrespVirtual = 1 AND Status = 'Ativo')
                                                    JOIN TbDespesas S WITH (NOLOCK) ON s.IdDespesa = d.IdDespesa AND s.Despesa LIKE 'Protocolo eletr_nico'
                                                    JOIN TbTiposPeticao X WITH (NOLOCK) ON x.Id = d.TipoPeticao
                                                        AND (x.Descricao LIKE 'DISTRIBUI__O' OR x.Descricao LIKE 'HABILITA__O' OR x.Descricao LIKE 'PETICIONAMENTO INTERMEDI_RIO')
                                                    LEFT JOIN TbInstancias I WITH (NOLOCK) ON I.Id = D.Instancia
                                                    LEFT JOIN tbTipoNucleo tp WITH (NOLOCK) ON p.IdNucleo = tp.Id
                                                    LEFT JOIN TbPrazos prz WITH (NOLOCK) ON d.IdPrazos = prz.ID
                                                    WHERE d.Status = 'Pendente'
                                                        AND d.StatusWebJur IS NULL
                                                        AND EXISTS (
                                                            SELECT 1
                                                            FROM TbArquivosProcesso a1 WITH (NOLOCK)
                                                            INNER JOIN TbProcessos p1 WITH (NOLOCK) ON p1.idProc = a1.idProc
                                                            WHERE p1.IDProc = p.IDProc
                                                                AND a1.IdDiligencia = d.Id
                                                        )
                                                    ORDER BY d.DataLimite DESC, d.Hora DESC, d.Data;
                            ", objbdconn.conn);

                // The value is in seconds, so the query may run up to three minutes before it
                // times out.
                cmd.CommandTimeout = 180;

                SqlDataReader sqldrOs = cmd.ExecuteReader();
                // Zero rows skips the loop and returns an empty list.
                if (sqldrOs.HasRows)
                {
                    while (sqldrOs.Read())
                    {
                        ProcessosWebJur process = new ProcessosWebJur();
                        // The digit 3 is appended to the id text before it is converted, so id
                        // "1234" becomes OS 12343. An id long enough that the result passes
                        // Int32.MaxValue throws OverflowException, and the catch below rethrows
                        // it.
                        if (System.DBNull.Value != sqldrOs["OS"]) process.OS = Convert.ToInt32(sqldrOs["OS"] + "3");
                        if (System.DBNull.Value != sqldrOs["PASTA"]) process.PASTA = (String)sqldrOs["PASTA"];
                        if (System.DBNull.Value != sqldrOs["UF"]) process.UF = (String)sqldrOs["UF"];
                        if (System.DBNull.Value != sqldrOs["PROCESS_NUMBER"]) process.PROCESS_NUMBER = (String)sqldrOs["PROCESS_NUMBER"];
                        if (System.DBNull.Value != sqldrOs["PARTE"]) process.PARTE = (String)sqldrOs["PARTE"];
                        if (System.DBNull.Value != sqldrOs["SOLICITANTE"]) process.SOLICITANTE = (String)sqldrOs["SOLICITANTE"];
                        if (System.DBNull.Value != sqldrOs["LIMITE_DATE"]) process.LIMITE_DATE = (String)sqldrOs["LIMITE_DATE"];
                        if (System.DBNull.Value != sqldrOs["OBS"]) process.OBS = (String)sqldrOs["OBS"];
                        if (System.DBNull.Value != sqldrOs["TIPO"]) process.TIPO = (String)sqldrOs["TIPO"];
                        if (System.DBNull.Value != sqldrOs["OUTRAS_INFO1"]) process.OUTRAS_INFO1 = (String)sqldrOs["OUTRAS_INFO1"];
                        if (System.DBNull.Value != sqldrOs["OUTRAS_INFO2"]) process.OUTRAS_INFO2 = (String)sqldrOs["OUTRAS_INFO2"];
                        if (System.DBNull.Value != sqldrOs["INSTANCIA"]) process.INSTANCIA = (String)sqldrOs["INSTANCIA"];
                        if (System.DBNull.Value != sqldrOs["TpArq"]) process.TpArq = (String)sqldrOs["TpArq"];
                        if (System.DBNull.Value != sqldrOs["Base64"]) process.Base64 = (String)sqldrOs["Base64"];
                        if (System.DBNull.Value != sqldrOs["Urgente"]) process.Urgente = (String)sqldrOs["Urgente"];
                        if (System.DBNull.Value != sqldrOs["CodTipoPrazo"]) process.CodTipoPrazo = sqldrOs["CodTipoPrazo"].ToString();
                        if (System.DBNull.Value != sqldrOs["ORDER_RETORNO"]) process.ORDEM_RETORNO = Convert.ToInt32(sqldrOs["ORDER_RETORNO"]);
                        if (System.DBNull.Value != sqldrOs["ARQUIVO_RETORNO"]) process.ARQUIVO_RETORNO = Convert.ToInt32(sqldrOs["ARQUIVO_RETORNO"]);
                        if (System.DBNull.Value != sqldrOs["CodigoIntimacao"]) process.CodigoIntimacao = (String)sqldrOs["CodigoIntimacao"];
                        if (System.DBNull.Value != sqldrOs["NRDOCS"]) process.NRDOCS = Convert.ToInt32(sqldrOs["NRDOCS"]);

                        // The raw PASTA and OS strings from the row are passed, not the converted
                        // process.OS, so the file lookup uses the real diligence id (1234, not
                        // 12343). NRDOCS counts every file, while links are made only for files
                        // stored in S3.
                        if (process.NRDOCS > 0 && System.DBNull.Value != sqldrOs["PASTA"] && System.DBNull.Value != sqldrOs["OS"])
                        {
                            process.LinkArquivos = Get_LinkBy_IdIdDiligencia((String)sqldrOs["PASTA"], (String)sqldrOs["OS"]);
                        }

                        // An order whose files all lack a bucket or S3 key gets no links and is
                        // left out, even though the query found files for it.
                        if (process.LinkArquivos != null && process.LinkArquivos.Count > 0)
                        {
                            Processos.Add(process);
                        }

                    }
                }

                sqldrOs.Close();
                cmd.Dispose();
                objbdconn.conn.Close();
            }
            catch (Exception ex)
            {
                objbdconn.conn.Close();
                throw;
            }

            return Processos;
        }

        /// <summary>
        /// Builds one download link per file of the given folder and order that has both a bucket
        /// name and an S3 key. Files are ordered by Ordem, with NULL Ordem values placed last
        /// through the 99999 substitute. An empty list comes back when no file qualifies, and
        /// errors close the connection and are rethrown.
        /// </summary>
        public List<String> Get_LinkBy_IdIdDiligencia(String PASTA, String IdDiligencia)
        {
            List<String> objLinks = new List<String>();

            try
            {
                var opencon = new BDConn();
                BDConn objbdconn = new BDConn(opencon.CriarConexaoEntity());

                try
                {
                    objbdconn.conn.Open();
                    StringBuilder sqlselect = new StringBuilder();
                    sqlselect.Append(" Select a.Ordem, a.NomeArquivo, a.NomeArquivoWeb, a.BucketName,a.NomeArquivoBucketS3, a.IdArquivosSistema, a.Id" +
                                        " from TbArquivosProcesso (nolock) a " +
                                        " inner join TbProcessos  (nolock) p on p.idProc = a.idProc" +
                                        " where p.Pasta = @Pasta " +
                                        " and a.IdDiligencia= @IdDiligencia" +
                                        " " +
                                        " ORDER BY CASE " +
                                        "     WHEN a.Ordem IS NULL THEN 99999" +
                                        "     ELSE a.Ordem" +
                                        " END, 1" +
                                        " ");

                    SqlCommand objsqlcomselect = new SqlCommand(sqlselect.ToString(), objbdconn.conn);
                    objsqlcomselect.Parameters.AddWithValue("@Pasta", PASTA);
                    objsqlcomselect.Parameters.AddWithValue("@IdDiligencia", IdDiligencia);

                    SqlDataReader sqldrselect = objsqlcomselect.ExecuteReader();

                    if (sqldrselect.HasRows)
                    {
                        while (sqldrselect.Read())
                        {
                            if (System.DBNull.Value != sqldrselect["NomeArquivoBucketS3"] && System.DBNull.Value != sqldrselect["BucketName"])
                            {
                                var NomeArquivo = sqldrselect["NomeArquivo"].ToString();

                                Int32 IdArquivosSistema;
                                // A NULL column gives an empty string here, so TryParse fails and
                                // the id becomes 0 instead of throwing.
                                IdArquivosSistema = Int32.TryParse(sqldrselect["IdArquivosSistema"].ToString(), out IdArquivosSistema) == true ? IdArquivosSistema : 0;

                                Int32 IdArquivosProcesso;
                                IdArquivosProcesso = Int32.TryParse(sqldrselect["Id"].ToString(), out IdArquivosProcesso) == true ? IdArquivosProcesso : 0;

                                // Besides requesting a 30-day signed URL, this call reloads the S3
                                // credentials into this instance's AccessKeyID and SecretAccessKey
                                // fields.
                                var a = GerarUrlPorTempoDeterminado((String)sqldrselect["NomeArquivoBucketS3"], (String)sqldrselect["BucketName"], 30);

                                var enderecoServico = BDConn.EnderecoServico;
                                string linkSP = "";
                                // The portal host depends on whether the configured service
                                // address contains the text "homolog". Contains is case-sensitive,
                                // so "Homolog" would select the other host.
                                if (!enderecoServico.OriginalString.Contains("homolog"))
                                {
                                    linkSP = "https://prod.docportal.example";
                                }
                                else
                                {
                                    linkSP = "https://homolog.docportal.example";
                                }
                                // The file name is escaped for use in a query string, so "peticao
                                // inicial.pdf" is sent as "peticao%20inicial.pdf". A file whose
                                // system id could not be parsed is linked with
                                // IdArquivosSistema=0.
                                linkSP = linkSP + "/SuperTotal/Documento/DownloadDocumentos/?NomeArquivo=" + Uri.EscapeDataString(NomeArquivo) + "&IdArquivosSistema=" + IdArquivosSistema;

                                objLinks.Add(linkSP);
                            }
                        }
                    }

                    sqldrselect.Close();
                    objsqlcomselect.Dispose();
                    objbdconn.conn.Close();
                }
                catch (Exception ex)
                {
                    objbdconn.conn.Close();
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw;
            }

            return objLinks;
        }

        /// <summary>
        /// Counts the files of a folder and order that have both a bucket name and an S3 key. It
        /// uses the same filter as Get_LinkBy_IdIdDiligencia, so for the same data it returns that
        /// method's list length. The ORDER BY has no effect on the count.
        /// </summary>
        public int Get_NRDOCS_ByIdIdDiligencia(String PASTA, String IdDiligencia)
        {
            Int32 nrDocs = 0;

            try
            {
                var opencon = new BDConn();
                BDConn objbdconn = new BDConn(opencon.CriarConexaoEntity());

                try
                {
                    objbdconn.conn.Open();
                    StringBuilder sqlselect = new StringBuilder();
                    sqlselect.Append(" Select a.NomeArquivo, a.NomeArquivoWeb, a.BucketName,a.NomeArquivoBucketS3" +
                                        " from TbArquivosProcesso (nolock) a " +
                                        " inner join TbProcessos  (nolock) p on p.idProc = a.idProc" +
                                        " where p.Pasta = @Pasta " +
                                        " and a.IdDiligencia= @IdDiligencia" +
                                        " order by  a.dtupload ");

                    SqlCommand objsqlcomselect = new SqlCommand(sqlselect.ToString(), objbdconn.conn);
                    objsqlcomselect.Parameters.AddWithValue("@Pasta", PASTA);
                    objsqlcomselect.Parameters.AddWithValue("@IdDiligencia", IdDiligencia);

                    SqlDataReader sqldrselect = objsqlcomselect.ExecuteReader();

                    if (sqldrselect.HasRows)
                    {
                        while (sqldrselect.Read())
                        {
                            if (System.DBNull.Value != sqldrselect["NomeArquivoBucketS3"] && System.DBNull.Value != sqldrselect["BucketName"])
                            {
                                nrDocs += 1;
                            }
                        }
                    }

                    sqldrselect.Close();
                    objsqlcomselect.Dispose();
                    objbdconn.conn.Close();
                }
                catch (Exception ex)
                {
                    // Errors are not rethrown here or in the outer catch. The method returns the
                    // count reached so far, which is 0 when the failure came before reading.
                    objbdconn.conn.Close();
                }
            }
            catch (Exception ex)
            {

            }

            return nrDocs;
        }

        /// <summary>
        /// Returns a presigned GET URL for the object key NomeArquivo in BucketName, valid for Dias
        /// days (default 2). Any S3 or other exception is written to the console and a FileUrl is
        /// returned with URL left unassigned.
        /// </summary>
        public FileUrl GerarUrlPorTempoDeterminado(string NomeArquivo, string BucketName, int Dias = 2)
        {
            FileUrl objFileurl = new FileUrl();

            try
            {
                DadosS3 dados = GetDadosS3();
                AccessKeyID = dados.AccessKeyID;
                SecretAccessKey = dados.SecretAccessKey;
                // The region comes from the AmazonS3 helper, and the credentials come from
                // GetDadosS3 on every call, so new credentials take effect without restarting.
                AmazonS3Client objS3Client = new AmazonS3Client(new BasicAWSCredentials(AccessKeyID, SecretAccessKey), new AmazonS3().GetRegion());

                GetPreSignedUrlRequest request = new GetPreSignedUrlRequest
                {
                    BucketName = BucketName,
                    Key = NomeArquivo,
                    Expires = System.DateTime.Now.AddDays(Dias)
                };

                // DateExpiration uses a second reading of DateTime.Now, so it can be a few
                // milliseconds later than the real Expires value. It is formatted with the current
                // culture.
                objFileurl.DateExpiration = System.DateTime.Now.AddDays(Dias).ToString();

                objFileurl.URL = objS3Client.GetPreSignedURL(request);
                // Any HTML-encoded ampersands in the signed URL are turned back into plain '&' so
                // the query string can be used directly.
                objFileurl.URL = objFileurl.URL.Replace("&amp;", "&");
            }
            catch (AmazonS3Exception s3Exception)
            {
                Console.WriteLine("Error encountered on server. Message:'{0}' when writing an object", s3Exception.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("Unknown encountered on server. Message:'{0}' when writing an object", e.Message);
            }

            return objFileurl;
        }
        /// <summary>
        /// Loads one order by id together with its process, client and expense description. Because
        /// of the inner joins, an order without a matching process or expense returns no row. In
        /// that case, or on any exception (including a cast failure if a column type differs), the
        /// method returns a default or partly filled Diligencia and does not throw.
        /// </summary>
        public Diligencia GetDiligenciaByID(int OS)
        {
            Diligencia objDiligencia = new Diligencia();

            try
            {
                var opencon = new BDConn();
                BDConn objbdconn = new BDConn(opencon.CriarConexaoEntity());
                objbdconn.conn.Open();
                SqlCommand objsqlcomselect = new SqlCommand(
                String.Format(
                @" SELECT  TOP 1 D.ID Id, P.IdProc IdProc , D.StatusWebJur , D.IdDespesa, p.IdCliente, S.Despesa  DescDespesa, d.VlrContratado,  d.IdCorrespondente
                                                        FROM tbDiligencias D
                                                        INNER JOIN TbProcessos P ON P.IDProc = D.IDProc
                                                        inner join TbDespesas  S on S.IdDespesa = D.IdDespesa
													WHERE D.ID = {0} ", OS), objbdconn.conn);
                SqlDataReader sqldrselect = objsqlcomselect.ExecuteReader();

                if (sqldrselect.HasRows)
                {
                    // TOP 1 means this loop runs at most once.
                    while (sqldrselect.Read())
                    {
                        if (System.DBNull.Value != sqldrselect["Id"]) { objDiligencia.Id = (Int32)sqldrselect["Id"]; }
                        if (System.DBNull.Value != sqldrselect["IdCorrespondente"]) { objDiligencia.IdCorrespondente = (Int32)sqldrselect["IdCorrespondente"]; }
                        if (System.DBNull.Value != sqldrselect["IdProc"]) { objDiligencia.IdProc = (Int32)sqldrselect["IdProc"]; }
                        if (System.DBNull.Value != sqldrselect["StatusWebJur"]) { objDiligencia.StatusWebJur = (String)sqldrselect["StatusWebJur"]; }
                        if (System.DBNull.Value != sqldrselect["IdDespesa"]) { objDiligencia.IdDespesa = (Int32)sqldrselect["IdDespesa"]; }
                        if (System.DBNull.Value != sqldrselect["IdCliente"]) { objDiligencia.IdCliente = (Int32)sqldrselect["IdCliente"]; }
                        if (System.DBNull.Value != sqldrselect["DescDespesa"]) { objDiligencia.DescDespesa = (String)sqldrselect["DescDespesa"]; }
                        // The direct casts require int, varchar and float columns. A different
                        // column type throws InvalidCastException, which the empty catch absorbs.
                        if (System.DBNull.Value != sqldrselect["VlrContratado"]) { objDiligencia.VlrContratado = (Double)sqldrselect["VlrContratado"]; }
                    }
                }

                sqldrselect.Close();
                objsqlcomselect.Dispose();
                objbdconn.conn.Close();
            }
            catch (Exception ex)
            {

            }
            return objDiligencia;
        }


        /// <summary>
        /// Same lookup as GetDiligenciaByID, but it also requires the process folder to equal PASTA
        /// and reads UserCadastro. A folder/id pair that does not match returns a default
        /// Diligencia.
        /// </summary>
        public Diligencia GetDiligenciaBiOS_PastaWebJur(int OS, int PASTA)
        {
            Diligencia objDiligencia = new Diligencia();

            try
            {
                var opencon = new BDConn();
                BDConn objbdconn = new BDConn(opencon.CriarConexaoEntity());
                objbdconn.conn.Open();
                SqlCommand objsqlcomselect = new SqlCommand(
                String.Format(
                @" SELECT  TOP 1 D.ID Id, P.IdProc IdProc , D.StatusWebJur , D.IdDespesa, p.IdCliente, S.Despesa  DescDespesa, d.VlrContratado,  d.IdCorrespondente, d.UserCadastro
                                                        FROM tbDiligencias D
                                                        INNER JOIN TbProcessos P ON P.IDProc = D.IDProc
                                                        inner join TbDespesas  S on S.IdDespesa = D.IdDespesa
													WHERE P.PASTA = {0}
													  AND D.ID = {1} ", PASTA, OS), objbdconn.conn);
                SqlDataReader sqldrselect = objsqlcomselect.ExecuteReader();

                if (sqldrselect.HasRows)
                {
                    while (sqldrselect.Read())
                    {
                        if (System.DBNull.Value != sqldrselect["Id"]) { objDiligencia.Id = (Int32)sqldrselect["Id"]; }
                        if (System.DBNull.Value != sqldrselect["IdCorrespondente"]) { objDiligencia.IdCorrespondente = (Int32)sqldrselect["IdCorrespondente"]; }
                        if (System.DBNull.Value != sqldrselect["IdProc"]) { objDiligencia.IdProc = (Int32)sqldrselect["IdProc"]; }
                        if (System.DBNull.Value != sqldrselect["StatusWebJur"]) { objDiligencia.StatusWebJur = (String)sqldrselect["StatusWebJur"]; }
                        if (System.DBNull.Value != sqldrselect["IdDespesa"]) { objDiligencia.IdDespesa = (Int32)sqldrselect["IdDespesa"]; }
                        if (System.DBNull.Value != sqldrselect["IdCliente"]) { objDiligencia.IdCliente = (Int32)sqldrselect["IdCliente"]; }
                        if (System.DBNull.Value != sqldrselect["DescDespesa"]) { objDiligencia.DescDespesa = (String)sqldrselect["DescDespesa"]; }
                        if (System.DBNull.Value != sqldrselect["VlrContratado"]) { objDiligencia.VlrContratado = (Double)sqldrselect["VlrContratado"]; }
                        if (System.DBNull.Value != sqldrselect["UserCadastro"]) { objDiligencia.UserCadastro = (string)sqldrselect["UserCadastro"]; }
                    }
                }

                sqldrselect.Close();
                objsqlcomselect.Dispose();
                objbdconn.conn.Close();
            }
            catch (Exception ex)
            {

            }
            return objDiligencia;
        }

        /// <summary>
        /// Marks an order as concluded by WebJur: StatusWebJur 'E', Status 'Concluído', UserConclui
        /// set and DataConclusao set to the server's current time. The update matches on both
        /// folder and order id. It returns "sucesso" whenever the statement runs, even when no row
        /// matched, and returns "erro" when it fails.
        /// </summary>
        public string AtualizarStatusDiligenciaWebJur(int OS, int PASTA)
        {
            // This constructor is used instead of the CriarConexaoEntity connection used by the
            // readers.
            BDConn objbdconn = new BDConn();
            string resultado = "";
            try
            {
                // If opening fails, the connection pool is cleared and the open is tried once
                // more. A second failure is not caught and propagates to the caller.
                objbdconn.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(objbdconn.conn);
                objbdconn.conn.Close();
                objbdconn.conn.Open();
            }

            using (SqlCommand objsqlcomselect = new SqlCommand(
                String.Format(
                @" update tbDiligencias
                                    set tbDiligencias.StatusWebJur = 'E' , 
                                        tbDiligencias.Status = 'Concluído' , 
                                        tbDiligencias.UserConclui= 'WebJur' , 
                                        tbDiligencias.DataConclusao = getdate()
                                    FROM tbDiligencias D
                                    INNER JOIN TbProcessos P ON P.IDProc = D.IDProc
                                    WHERE P.PASTA = {0}
                                    AND D.ID = {1} ", PASTA, OS), objbdconn.conn))
            {
                objsqlcomselect.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                try
                {
                    objsqlcomselect.ExecuteNonQuery();

                    resultado = "sucesso";
                }
                catch (Exception ex)
                {
                    resultado = "erro";
                }
                finally
                {
                    // The pool is cleared and the connection closed and disposed whether or not
                    // the update succeeded.
                    SqlConnection.ClearPool(objbdconn.conn);
                    objbdconn.conn.Close();
                    objbdconn.Dispose();
                }
            }

            return resultado;
        }

        /// <summary>
        /// Marks an order as taken up: StatusWebJur 'B' and Status 'Em andamento'. The ISNULL
        /// condition treats a NULL status as an empty string, so only orders already at 'E' are
        /// left untouched, and a concluded order is never moved back. Connection retry, cleanup and
        /// the "sucesso"/"erro" result work as in AtualizarStatusDiligenciaWebJur.
        /// </summary>
        public string AtualizarSolicitaDiligenciaWebJur(int codDiligencia)
        {
            BDConn objbdconn = new BDConn();
            string resultado = "";
            try
            {
                objbdconn.conn.Open();
            }
            catch
            {
                SqlConnection.ClearPool(objbdconn.conn);
                objbdconn.conn.Close();
                objbdconn.conn.Open();
            }

            using (SqlCommand objsqlcomselect = new SqlCommand(
                String.Format(
                    @" update tbDiligencias
                                    set tbDiligencias.StatusWebJur = 'B',  tbDiligencias.Status = 'Em andamento'                                    
                                    WHERE ID = {0} 
                                    and  isnull(StatusWebJur,'') <> 'E'", codDiligencia), objbdconn.conn))
            {
                objsqlcomselect.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                try
                {
                    objsqlcomselect.ExecuteNonQuery();

                    resultado = "sucesso";
                }
                catch (Exception ex)
                {
                    resultado = "erro";
                }
                finally
                {
                    SqlConnection.ClearPool(objbdconn.conn);
                    objbdconn.conn.Close();
                    objbdconn.Dispose();
                }
            }

            return resultado;
        }

        /// <summary>
        /// Returns the value charged to a client for an expense type, or 0 when no row exists or
        /// the value is NULL. Errors close the connection and are rethrown. The cast requires the
        /// column to be a SQL decimal.
        /// </summary>
        public decimal GetValorCobradoByIdDespesaAndIdCliente(int idDespesa, int codCliente)
        {
            decimal valorCobrado = 0;
            var opencon = new BDConn();
            BDConn objbdconn = new BDConn(opencon.CriarConexaoEntity());
            try
            {
                objbdconn.conn.Open();
                SqlCommand objsqlcomselect = new SqlCommand(
                String.Format(
                @" SELECT TOP 1 ValorCobrado
                            FROM  TbValorDiligCliente
                            where IdDespesa = {0}
                            and CodCliente = {1} ", idDespesa, codCliente), objbdconn.conn);
                SqlDataReader sqldrselect = objsqlcomselect.ExecuteReader();

                if (sqldrselect.HasRows && sqldrselect.Read())
                {
                    if (System.DBNull.Value != sqldrselect["ValorCobrado"]) { valorCobrado = (decimal)sqldrselect["ValorCobrado"]; }
                }

                sqldrselect.Close();
                objsqlcomselect.Dispose();
                objbdconn.conn.Close();
            }
            catch (Exception ex)
            {
                objbdconn.conn.Close();
                throw;
            }
            return valorCobrado;
        }

        /// <summary>
        /// Returns up to 10 court-cost rows for an order and process. The query has no ORDER BY, so
        /// the server decides which 10 rows come back when there are more.
        /// </summary>
        public List<Custas> GetCustasByIdDiligenciaByIdProc(int IdDiligencia, int IdProc)
        {
            var listaCustas = new List<Custas>();
            try
            {
                var opencon = new BDConn();
                BDConn objbdconn = new BDConn(opencon.CriarConexaoEntity());
                objbdconn.conn.Open();

                var query = new StringBuilder();
                // ISNULL turns missing CodCorrespondente, VlrRepasseCorresp and Valor into 0, so
                // their DBNull checks below always pass. The decimal(18,2) conversions round to
                // two places, so 12.345 becomes 12.35.
                query.Append(
                String.Format(@" select top 10 
                                        ID IdCusta,
										IDProc,
										Data ,
										Descricao ,
										IdDespesa ,
										Dt_Libera ,
										UserLibera ,
										Obs ,
										IdDiligencia ,
										convert(Integer , isnull(CodCorrespondente,0))  CodCorrespondente,
										convert(decimal(18,2) , isnull(VlrRepasseCorresp,0)) VlrRepasseCorresp ,
										UserCadastro,
										Status ,
										Tipo,                    
										convert(decimal(18,2) , isnull(Valor,0))  Valor ,
										Origem
									from TbcustasProcessuais
									WHERE IdDiligencia = {0} 
									and IDProc = {1}  ", IdDiligencia, IdProc));

                SqlCommand objsqlcomselect = new SqlCommand(query.ToString(), objbdconn.conn);
                SqlDataReader sqldrselect = objsqlcomselect.ExecuteReader();
                if (sqldrselect.HasRows)
                {
                    while (sqldrselect.Read())
                    {
                        Custas objCustas = new Custas();
                        if (System.DBNull.Value != sqldrselect["IDProc"]) { objCustas.IDProc = (int?)sqldrselect["IDProc"]; }
                        if (System.DBNull.Value != sqldrselect["IdCusta"]) { objCustas.IdCusta = (int)sqldrselect["IdCusta"]; }
                        if (System.DBNull.Value != sqldrselect["Data"]) { objCustas.Data = (DateTime?)sqldrselect["Data"]; }
                        if (System.DBNull.Value != sqldrselect["Descricao"]) { objCustas.Descricao = (String)sqldrselect["Descricao"]; }
                        if (System.DBNull.Value != sqldrselect["IdDespesa"]) { objCustas.IdDespesa = (int?)sqldrselect["IdDespesa"]; }
                        if (System.DBNull.Value != sqldrselect["Dt_Libera"]) { objCustas.Dt_Libera = (DateTime?)sqldrselect["Dt_Libera"]; }
                        if (System.DBNull.Value != sqldrselect["UserLibera"]) { objCustas.UserLibera = (String)sqldrselect["UserLibera"]; }
                        if (System.DBNull.Value != sqldrselect["Obs"]) { objCustas.Obs = (String)sqldrselect["Obs"]; }
                        if (System.DBNull.Value != sqldrselect["IdDiligencia"]) { objCustas.IdDiligencia = (int?)sqldrselect["IdDiligencia"]; }
                        if (System.DBNull.Value != sqldrselect["CodCorrespondente"]) { objCustas.CodCorrespondente = (int?)sqldrselect["CodCorrespondente"]; }
                        if (System.DBNull.Value != sqldrselect["VlrRepasseCorresp"]) { objCustas.VlrRepasseCorresp = (decimal?)sqldrselect["VlrRepasseCorresp"]; }
                        if (System.DBNull.Value != sqldrselect["UserCadastro"]) { objCustas.UserCadastro = (String)sqldrselect["UserCadastro"]; }
                        if (System.DBNull.Value != sqldrselect["Status"]) { objCustas.Status = (String)sqldrselect["Status"]; }
                        if (System.DBNull.Value != sqldrselect["Tipo"]) { objCustas.Tipo = (String)sqldrselect["Tipo"]; }
                        if (System.DBNull.Value != sqldrselect["Valor"]) { objCustas.Valor = (decimal)sqldrselect["Valor"]; }
                        if (System.DBNull.Value != sqldrselect["Origem"]) { objCustas.Origem = (String)sqldrselect["Origem"]; }

                        // Rows added before an exception stay in the list, because the empty catch
                        // returns whatever was collected up to that point.
                        listaCustas.Add(objCustas);
                    }
                }

                sqldrselect.Close();
                objsqlcomselect.Dispose();
                objbdconn.conn.Close();
            }
            catch (Exception ex)
            {

            }
            return listaCustas;
        }
    }
}
