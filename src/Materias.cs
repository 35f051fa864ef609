/*
 * Request with client name and CNPJ, plus a subject code/description pair.
 */
using System.Web;

namespace ralsaRa.Model
{
    public class MateriaRequest
    {
        public string NomeCliente { get; set; }
        public string CNPJCliente { get; set; }
    }
    public class Materias
    {
        public int CodMateria { get; set; }
        public string DescMateria { get; set; }
    }
}
