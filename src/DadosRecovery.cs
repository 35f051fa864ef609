/*
 * Recovery query filters: client control and date range, all held as strings.
 */
using System.Web;

namespace ralsaRa.Model
{
    public class DadosRecovery
    {
        public string ControleCliente { get; set; }
        public string DataInicio { get; set; }
        public string DataFim { get; set; }
    }
}
