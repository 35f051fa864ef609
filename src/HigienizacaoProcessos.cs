/*
 * Seven string properties around one int Pasta; here Pasta is an int, while Documento and
 * Publicacoes hold Pasta as a string.
 */
namespace ralsaRa.Model
{
    public class HigienizacaoProcessos
    {
        public string NumProcessoCNJ { get; set; }
        public string NumProcesso { get; set; }
        public int Pasta { get; set; }
        public string Vinculados { get; set; }
        public string ParteCliente { get; set; }
        public string ParteContraria { get; set; }
        public string Cliente { get; set; }
        public string UF { get; set; }
    }
}
