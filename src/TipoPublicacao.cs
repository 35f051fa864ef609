/*
 * Int code, a description and two bool flags that default to false.
 */
namespace ralsaRa.Model
{
    public class TipoPublicacao
    {
        public int CodTipoPublicacao { get; set; }
        public string DescTipoPublicacao { get; set; }
        public bool Status { get; set; }
        public bool LancarPrazoLIA { get; set; }
    }
}
