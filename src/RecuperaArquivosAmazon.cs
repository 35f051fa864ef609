/*
 * Plain data holder of two strings, a bucket name and a file name.
 */
namespace ralsaRa.Model
{
    public class RecuperaArquivosAmazon
    {
        public string BucketName { get; set; }
        public string NomeArquivoBucketS3 { get; set; }
    }
}
