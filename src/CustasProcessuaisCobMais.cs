/*
 * Court-cost record where every value, IdCusta, Pasta and Valor included, travels as text and is
 * not parsed here.
 */
using System.Web;

namespace ralsaRa.Model
{
    public class CustasProcessuaisCobMais
    {
        public string IdCusta { get; set; }
        public string Pasta { get; set; }
        public string Origem { get; set; }
        public string Descricao { get; set; }
        public string Despesa { get; set; }
        public string Valor { get; set; }
        public string UsuarioCadastro { get; set; }
        public string Obs { get; set; }
        public string UsuarioCancela { get; set; }
        public string MotivoCancelamento { get; set; }
    }
}
