/*
 * Mutable record of six int ids, three strings and one double amount; the ints default to zero and
 * the strings to null when unset.
 */
namespace ralsaRa.Model
{
    public class Diligencia
    {
        public int Id { get; set; }
        public int IdCorrespondente { get; set; }
        public int IdProc { get; set; }
        public string StatusWebJur { get; set; }
        public int IdDespesa { get; set; }
        public int IdCliente { get; set; }
        public string DescDespesa { get; set; }
        public double VlrContratado { get; set; }
        public string UserCadastro { get; set; }
    }
}
