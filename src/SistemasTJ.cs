/*
 * An int id with UF and description strings.
 */
namespace ralsaRa.Model
{
    public class SistemasTJ
    {
        public int IdSistemaTJ { get; set; }
        public string UF { get; set; }
        public string Descricao { get; set; }
    }
}
