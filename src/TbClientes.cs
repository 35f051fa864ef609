/*
 * Int id, four strings and two nullable bools, so those flags can be unset rather than false.
 */
namespace ralsaRa.Model
{
    public class TbClientes
    {
        public int IdCliente { get; set; }
        public string Nome { get; set; }
        public string NomeInterno { get; set; }
        public string CNPJ { get; set; }
        public string CPF { get; set; }
        public bool? CobrancaAC { get; set; }
        public bool? ObrigarAvaliacaoPrepostoAC { get; set; }
    }
}
