/*
 * Parameters for automatic generation: type codes, file id and name, and text; any unset int reads
 * 0.
 */
using System.Web;

namespace ralsaRa.Model
{
    public class DadosGeracaoAutomatica
    {
        public int IdTipoJustificativa { get; set; }
        public int CodTipoAndamento { get; set; }
        public int CodTipoDiligencia { get; set; }
        public int IdArquivo { get; set; }
        public string TextoAndamento { get; set; }
        public int Instancia { get; set; }
        public int CategoriaPE { get; set; }
        public int TipoPeticao { get; set; }
        public string NomeArquivo { get; set; }
    }
}
