/*
 * Reply pairing an item code with a message; CodItem starts empty, Mensagem null.
 */
namespace ralsaRa.Model
{
    public class AudienciaRetornoAC
    {
        public string CodItem { get; set; }
        public string Mensagem { get; set; }
        public AudienciaRetornoAC()
        {
            CodItem = "";
        }
    }
}
