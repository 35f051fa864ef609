/*
 * Cost record with two groups of properties. One group uses the lowercase _Valores suffix and
 * holds mostly text, such as data_Valores as a string and valor_Valores as a double?. The other
 * group uses PascalCase typed fields, such as Data as a DateTime? and Valor as a decimal?. Nothing
 * in the class links the two groups, so setting one does not change the other. IdCusta is the only
 * non-nullable number and defaults to 0.
 */
using System;
using System.Reflection.Emit;
using System.Web;

namespace ralsaRa.Model
{
    public class Custas
    {
        public int? id_Valores { get; set; }
        public string descricao_Valores { get; set; }
        public string data_Valores { get; set; }
        /// <summary>
        /// A double?, while Valor further down is a decimal?, so copying between them needs an
        /// explicit cast.
        /// </summary>
        public double? valor_Valores { get; set; }
        public string status_Valores { get; set; }
        public string obs_Valores { get; set; }
        public string tipo_Valores { get; set; }
        public string userCadastro_Valores { get; set; }
        public string statusCompPgto_Valores { get; set; }
        public string dtCompPgto_Valores { get; set; }
        public string numDocCP_Valores { get; set; }
        public string dtPgtoCP_Valores { get; set; }
        public string numDocCR_Valores { get; set; }
        public string dtPgtoCR_Valores { get; set; }
        public string bloqueioCR_Valores { get; set; }
        public string motivoBloqueio_Valores { get; set; }
        /// <summary>
        /// The only non-nullable integer here, so an unset IdCusta reads 0 rather than null.
        /// </summary>
        public int IdCusta { get; set; }
        public int? IDProc { get; set; }
        public DateTime? Data { get; set; }
        public string Descricao { get; set; }
        public int? IdDespesa { get; set; }
        public int? Pasta { get; set; }
        public DateTime? Dt_Libera { get; set; }
        public string UserLibera { get; set; }
        public string Obs { get; set; }
        public int? IdDiligencia { get; set; }
        public decimal? VlrRepasseCorresp { get; set; }
        public int? CodCorrespondente { get; set; }
        public string UserCadastro { get; set; }
        public string Status { get; set; }
        public string Tipo { get; set; }
        public decimal? Valor { get; set; }
        public string Origem { get; set; }
        public DateTime? DtPrevPagto { get; set; }
        public string NumProcessoCNJ { get; set; }
        public string NumGuia { get; set; }
        public int? CodAndamento { get; set; }
        public string NumLoteNFE { get; set; }



    }


}
