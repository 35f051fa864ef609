/*
 * An int Pasta plus three string fields, a smaller shape than Processo.
 */
namespace ralsaRa.Model
{
    public class MinProcesso
    {
        public int Pasta { get; set; }
        public string NumProcesso { get; set; }
        public string NumProcessoCNJ { get; set; }
        public string Nucleo { get; set; }
    }
}
