/*
 * Stores and retrieves files in Amazon S3 buckets using credentials and a region read once in the
 * constructor. GetRegion turns the stored region name into an SDK endpoint. Each operation builds
 * its own AmazonS3Client from the stored fields, sends a single request, and reports failure
 * through its return value instead of throwing. The download methods differ only in what they
 * return: a byte array, Base64 text, or a rewound in-memory stream. GerarUrlPorTempo returns a
 * pre-signed link that expires two days from now.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Web.Configuration;
using ralsaRa.Model;
using ralsaRa.Model.Cadastros;

namespace ralsaRa.Model
{
    public class AmazonS3
    {
        /// <summary>
        /// These start empty and the constructor overwrites them, so every later call uses whatever
        /// DadosS3 held when the instance was built.
        /// </summary>
        private string AccessKeyID = "";
        private string SecretAccessKey = "";
        private string Region = "";

        /// <summary>
        /// The settings are read once per instance, so later changes to the stored credentials take
        /// effect only in new instances.
        /// </summary>
        public AmazonS3()
        {
            DadosS3 dados = new DAO().GetDadosS3();
            this.AccessKeyID = dados.AccessKeyID;
            this.SecretAccessKey = dados.SecretAccessKey;
            this.Region = dados.Region;
        }

        /// <summary>
        /// The match is exact and case-sensitive. For example, "SAEast1" maps to SAEast1, while
        /// "saeast1", an empty string or any unlisted name such as "EUWest2" falls back to USEast1.
        /// </summary>
        internal RegionEndpoint GetRegion()
        {
            switch (Region)
            {
                case "USEast1":
                    return RegionEndpoint.USEast1;
                case "CNNorth1":
                    return RegionEndpoint.CNNorth1;
                case "USGovCloudWest1":
                    return RegionEndpoint.USGovCloudWest1;
                case "SAEast1":
                    return RegionEndpoint.SAEast1;
                case "APSoutheast2":
                    return RegionEndpoint.APSoutheast2;
                case "APNortheast2":
                    return RegionEndpoint.APNortheast2;
                case "APSoutheast1":
                    return RegionEndpoint.APSoutheast1;
                case "APNortheast1":
                    return RegionEndpoint.APNortheast1;
                case "USWest2":
                    return RegionEndpoint.USWest2;
                case "USWest1":
                    return RegionEndpoint.USWest1;
                case "EUCentral1":
                    return RegionEndpoint.EUCentral1;
                case "EUWest1":
                    return RegionEndpoint.EUWest1;
                default:
                    return RegionEndpoint.USEast1;
            }
        }

        /// <summary>
        /// Upload of a file to Amazon bucket
        /// </summary>
        /// <param name="FilePath">File path location in local machine</param>
        /// <param name="novoNome">The object(key) name saving in amazon</param>
        /// <param name="bucketName">Name of already created bucket in amazon</param>
        public bool UploadFileToPath(string FilePath, string novoNome, string bucketName, int idProc = 0)
        {
            // Returns true as soon as PutObject completes; any exception from building the client
            // or sending the request makes the result false.
            try
            {
                string contentType = "";

                // The object key is novoNome exactly as given, so a key that already exists in the
                // bucket is overwritten by this upload.
                AmazonS3Client client = new AmazonS3Client(new BasicAWSCredentials(this.AccessKeyID, this.SecretAccessKey), this.GetRegion());
                PutObjectRequest request = new PutObjectRequest
                {
                    BucketName = bucketName,
                    Key = novoNome,
                    FilePath = FilePath,
                    ContentType = contentType
                };

                client.PutObject(request);

                #region Salvando Documento
                try
                {
                    if (idProc > 0)
                    {
                        string numeroPasta = new DAO().GetNumeroDaPastaByProcesso(idProc);

                        using (FileStream fs = File.OpenRead(FilePath))
                        {
                            Stream file = new MemoryStream();
                            fs.CopyTo(file);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                #endregion

                return true;
            }
            catch (AmazonS3Exception)
            { return false; }
            catch (Exception)
            { return false; }
        }

        /// <summary>
        /// Same upload as the overload above, except the key is only the file name taken from the
        /// path. For example, "C:\docs\a.pdf" is stored as "a.pdf", so files with the same name in
        /// different folders share one key.
        /// </summary>
        public bool UploadFileToPath(string FilePath, string bucketName, string numProc)
        {
            try
            {
                string contentType = "";

                AmazonS3Client client = new AmazonS3Client(new BasicAWSCredentials(this.AccessKeyID, this.SecretAccessKey), this.GetRegion());
                PutObjectRequest request = new PutObjectRequest
                {
                    BucketName = bucketName,
                    Key = Path.GetFileName(FilePath),
                    FilePath = FilePath,
                    ContentType = contentType
                };

                client.PutObject(request);

                #region Salvando Documento
                try
                {
                    using (FileStream fs = File.OpenRead(FilePath))
                    {
                        Stream file = new MemoryStream();
                        fs.CopyTo(file);
                    }
                }
                catch (Exception ex)
                {
                }
                #endregion

                return true;
            }
            catch (AmazonS3Exception)
            { return false; }
            catch (Exception)
            { return false; }
        }

        /// <summary>
        /// Uploading a file to Bucket in Amazon
        /// </summary>
        /// <param name="file">HttpPostedFileBase object</param>
        /// <param name="novoNome">Gets or sets the object (key) name.</param>
        /// <param name="bucketName">Gets or sets the bucket name.</param>
        public bool UploadFile(HttpPostedFileBase file, string novoNome, string bucketName)
        {
            // Streams the posted file's InputStream straight to S3 under the browser-reported
            // content type. A null file throws inside the try and yields false.
            try
            {
                string contentType = file.ContentType;
                AmazonS3Client client = new AmazonS3Client(new BasicAWSCredentials(this.AccessKeyID, this.SecretAccessKey), this.GetRegion());
                PutObjectRequest request = new PutObjectRequest
                {
                    BucketName = bucketName,
                    Key = novoNome,
                    InputStream = file.InputStream,
                    ContentType = contentType,
                };
                client.PutObject(request);
                return true;
            }
            catch (AmazonS3Exception)
            { return false; }
            catch (Exception)
            { return false; }
        }
        /// <summary>
        /// Downloading file from amazon bucket
        /// </summary>
        /// <param name="NomeArquivo">The object(key) name saving in amazon</param>
        /// <param name="BucketName">Name of already created bucket in amazon</param>
        public async Task<byte[]> DownloadFile(string NomeArquivo, string BucketName)
        {
            byte[] bytes = null;
            try
            {
                AmazonS3Client client = new AmazonS3Client(new BasicAWSCredentials(this.AccessKeyID, this.SecretAccessKey), this.GetRegion());
                GetObjectRequest request = new GetObjectRequest
                {
                    BucketName = BucketName,
                    Key = NomeArquivo
                };
                using (GetObjectResponse response = await client.GetObjectAsync(request))
                using (Stream stream = response.ResponseStream)
                {
                    // The body must be read here, before the using blocks dispose the response and
                    // close its stream.
                    bytes = ConverteStreamToByteArray(stream);
                }
                return bytes;
            }
            catch (AmazonS3Exception)
            { return bytes; }
            catch (Exception)
            { return bytes; }
        }

        public async Task<string> DownloadFileBase64(string NomeArquivo, string BucketName)
        {
            // A null result from a failed download passes through as null instead of reaching
            // Convert. For example, 3 bytes become a 4-character Base64 string.
            byte[] bytes = await DownloadFile(NomeArquivo, BucketName);
            return bytes == null ? null : Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Buffers the whole object in memory so it stays readable after the S3 response is
        /// disposed. The caller owns and must dispose the returned stream, which is null if the
        /// request or the copy fails.
        /// </summary>
        public Stream DownloadFileReturnStream(string NomeArquivo, string BucketName)
        {
            Stream response = null;
            try
            {
                AmazonS3Client client = new AmazonS3Client(new BasicAWSCredentials(this.AccessKeyID, this.SecretAccessKey), this.GetRegion());
                GetObjectRequest request = new GetObjectRequest
                {
                    BucketName = BucketName,
                    Key = NomeArquivo
                };
                using (var resposta = client.GetObject(request))
                using (Stream stream = resposta.ResponseStream)
                {
                    MemoryStream copia = new MemoryStream();
                    stream.CopyTo(copia);
                    // Rewinding to 0 lets the caller read from the start; otherwise the stream
                    // would appear empty because the copy left it at the end.
                    copia.Position = 0;
                    response = copia;
                }
                return response;
            }
            catch (AmazonS3Exception)
            { return response; }
            catch (Exception)
            { return response; }
        }
        /// <summary>
        /// Deleting file from amazon bucket
        /// </summary>
        /// <param name="NomeArquivo">The object(key) name saving in amazon</param>
        /// <param name="BucketName">Name of already created bucket in amazon</param>
        public bool DeleteFile(string NomeArquivo, string BucketName)
        {
            // True means DeleteObject returned without an exception; any exception yields false.
            try
            {
                AmazonS3Client client = new AmazonS3Client(new BasicAWSCredentials(this.AccessKeyID, this.SecretAccessKey), this.GetRegion());
                var deleteRequest = new DeleteObjectRequest
                {
                    BucketName = BucketName,
                    Key = NomeArquivo
                };
                client.DeleteObject(deleteRequest);
                return true;
            }
            catch (AmazonS3Exception)
            { return false; }
            catch (Exception)
            { return false; }
        }

        /// <summary>
        /// Reads from the stream's current position to its end and does not rewind it. An empty
        /// stream gives an empty array.
        /// </summary>
        public static byte[] ConverteStreamToByteArray(Stream stream)
        {
            const int bufferSize = 16 * 1024;
            byte[] buffer = new byte[bufferSize];

            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                // Read can return fewer bytes than asked, so only the count actually read is
                // written. For example, a 40,000-byte stream is read as 16,384, 16,384 and 7,232
                // bytes, then 0 ends the loop.
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// URL com período de tempo definido - 2 dias
        /// </summary>
        public FileUrl GerarUrlPorTempo(string NomeArquivo, string BucketName)
        {
            // On any failure this object is still returned, holding only what was set before the
            // failing step, and the error message goes to the console.
            FileUrl fileUrl = new FileUrl();

            try
            {
                var client = new AmazonS3Client(new BasicAWSCredentials(this.AccessKeyID, this.SecretAccessKey), this.GetRegion());

                GetPreSignedUrlRequest request = new GetPreSignedUrlRequest
                {
                    BucketName = BucketName,
                    Key = NomeArquivo,
                    Expires = DateTime.Now.AddDays(2)
                };

                // This second DateTime.Now call can differ slightly from the expiry that was
                // signed. The value is local time formatted with the current culture's default
                // pattern.
                fileUrl.DateExpiration = DateTime.Now.AddDays(2).ToString();

                fileUrl.URL = client.GetPreSignedURL(request);

                // Turns HTML-escaped ampersands back into plain "&" so the query string can be
                // used as a URL.
                fileUrl.URL = fileUrl.URL.Replace("&amp;", "&");

            }
            catch (AmazonS3Exception amazonS3Exception)
            {
                Console.WriteLine("Error encountered on server. Message:'{0}' when writing an object", amazonS3Exception.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("Unknown encountered on server. Message:'{0}' when writing an object", e.Message);
            }
            return fileUrl;
        }
    }
}
