/*
 * Data holder made of string fields plus one nullable DateTime; the using System directive is
 * there only for that DateTime? property.
 */
using System;

namespace ralsaRa.Model
{
    public class Documento
    {
        public string Pasta { get; set; }
        public string TipoDocumento { get; set; }
        public string NomeArquivo { get; set; }
        public string NomeArquivoWeb { get; set; }
        /// <summary>
        /// Nullable, so an unset value stays null instead of reading as DateTime.MinValue.
        /// </summary>
        public DateTime? DtCadastro { get; set; }
        public string UserCadastro { get; set; }
        public string AccessKeyID { get; set; }
        public string SecretAccessKeyID { get; set; }
        public string Region { get; set; }
        public string BucketName { get; set; }
        public string HostFTP { get; set; }
        public string UsuarioFTP { get; set; }
        public string SenhaFTP { get; set; }
        public string PastaFTP { get; set; }
    }
}
