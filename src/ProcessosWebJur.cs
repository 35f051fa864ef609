/*
 * Record in the ralsaRa.Model.WebJur namespace with upper-case field names, a Base64 string, int
 * counters and a LinkArquivos list that stays null until assigned.
 */
using System.Collections.Generic;

namespace ralsaRa.Model.WebJur
{
    public class ProcessosWebJur
    {
        public int OS { get; set; }
        public string PASTA { get; set; }
        public string UF { get; set; }
        public string PROCESS_NUMBER { get; set; }
        public string PARTE { get; set; }
        public string SOLICITANTE { get; set; }
        public string LIMITE_DATE { get; set; }
        public string OBS { get; set; }
        public string TIPO { get; set; }
        public string OUTRAS_INFO1 { get; set; }
        public string OUTRAS_INFO2 { get; set; }
        public string INSTANCIA { get; set; }
        public string TpArq { get; set; }
        public string Base64 { get; set; }
        public string Urgente { get; set; }
        /// <summary>
        /// CodTipoPrazo is a string here, while Prazos holds it as int?, so moving a value between
        /// them needs parsing.
        /// </summary>
        public string CodTipoPrazo { get; set; }
        public int ORDEM_RETORNO { get; set; }
        public int ARQUIVO_RETORNO { get; set; }
        public string CodigoIntimacao { get; set; }
        public int NRDOCS { get; set; }
        public List<string> LinkArquivos { get; set; }
    }
}
