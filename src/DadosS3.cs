/*
 * Holds an access key ID, a secret key and a region name as text; no client is created here.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.Runtime.Internal.Util;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;

namespace ralsaRa.Model
{
    public class DadosS3
    {
        public string AccessKeyID { get; set; }
        public string SecretAccessKey { get; set; }
        public string Region { get; set; }
    }
}
