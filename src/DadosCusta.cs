/*
 * Carries payment and document data for one cost. Every property is a string except
 * CancelarLiberacaoAtoCobravel, which is a bool and defaults to false. The file location comes in
 * two pairs: BucketName with NomeArquivo, and BucketNameNFe with NomeArquivoNFe for the invoice
 * file. Numbers and dates such as Valor, IdCusta and DataPagamentoCR stay as unparsed strings.
 */
using System.Data.SqlClient;
using System.Web;

namespace ralsaRa.Model
{
    public class DadosCusta
    {
        public string IdCusta { get; set; }
        public string NumeroDocumentoCP { get; set; }
        public string NumeroDocumentoCR { get; set; }
        public string DataPagamentoCR { get; set; }
        public string DataPagamentoCP { get; set; }
        public string Valor { get; set; }
        public string LinkDocumento { get; set; }
        public string Tipo { get; set; }
        public string CodRegistroExternoCP { get; set; }
        public string CodRegistroExternoCR { get; set; }
        public string MotivoCancelamento { get; set; }
        public string FormaLiquidacao { get; set; }
        public string MotivoReprovacao { get; set; }
        public string NumLote { get; set; }
        public string BucketName { get; set; }
        public string NomeArquivo { get; set; }
        /// <summary>
        /// The only non-string property; it reads false unless it is set.
        /// </summary>
        public bool CancelarLiberacaoAtoCobravel { get; set; }
        public string BucketNameNFe { get; set; }
        public string NomeArquivoNFe { get; set; }
        public string NumNFe { get; set; }
        public string NumLoteNFe { get; set; }

}
}
