/*
 * Plain record with eight string fields and one nullable int; dtCitacaoValida and citacaoValida
 * are held as text, not parsed.
 */
using System.Web;

namespace ralsaRa.Model
{
    public class Partes
    {
        public string nomeParte_Partes { get; set; }
        public string documento_Partes { get; set; }
        public string tipoParte_Partes { get; set; }
        public string clienteFC_Partes { get; set; }
        public string citacaoValida_Partes { get; set; }
        public string dtCitacaoValida_Partes { get; set; }
        public string userCitacaoValida_Partes { get; set; }
        public string advParteContraria_Partes { get; set; }
        /// <summary>
        /// Nullable, so a missing value stays null instead of 0.
        /// </summary>
        public int? idCliente { get; set; }
    }
}
