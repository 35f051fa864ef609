/*
 * One int id and three strings; the id reads zero and the strings null until set.
 */
namespace ralsaRa.Model
{
    public class InstrumentoJuridico
    {
        public int IdSolicitacao { get; set; }
        public string FormularioProposta { get; set; }
        public string NContratoSAP { get; set; }
        public string LinkInstrumento { get; set; }
    }
}
