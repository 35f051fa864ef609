/*
 * An order tied to a case, with category, subject, probable value, success chance and possible
 * award.
 */
using System.Web;

namespace ralsaRa.Model
{
    public class Pedido
    {
        /// <summary>
        /// Starts at 0 rather than null, so a new order carries 0 unless a caller sets null.
        /// </summary>
        public long? IdExterno { get; set; } = 0;
        public string DescCategoria { get; set; }
        public int? IdCategoria { get; set; }
        public string DescAssuntoPedido { get; set; }
        public int? CodAssuntoPedido { get; set; }
        /// <summary>
        /// Date, value and probability members are strings, so any parsing is left to callers.
        /// </summary>
        public string DtPedido { get; set; }
        public int? IdProc { get; set; }
        public string ValorProvavel { get; set; }
        public string NumProcesso { get; set; }
        public string UserInclui { get; set; }
        public int? IdUserInclui { get; set; }
        public string ProbExito { get; set; }
        public string PercentProbExito { get; set; }
        public string CondenacaoPossivel { get; set; }
        public int? CodSpProcessoPedidos { get; set; }
        public int? Ordem { get; set; }
    }
}
