/*
 * A data holder describing an action type and its settings: deadline length and type, weight,
 * linked expense, alerts, automatic scheduling and hearing types. Most flags are nullable bools,
 * so an unset value stays null rather than false.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace ralsaRa.Model
{
    public class Acoes
    {
        public int CodAcoes { get; set; }
        public string DescAcoes { get; set; }
        public int? PrazoParaConclusao { get; set; }
        public bool? AnexarDocumento { get; set; }
        public Int16? IdTipoPrazoTotal { get; set; }
        public int? CodPeso { get; set; }
        public int? DespesaVinculada { get; set; }
        public bool? AplicavelConduta { get; set; }
        public string Alerta { get; set; }
        public string TipoAgendaAutomatica { get; set; }
        public int? Peso { get; set; }
        public string Tipo { get; set; }
        public bool? Peremptorio { get; set; }
        public string Peremptoriostring { get; set; }
        /// <summary>
        /// EtapaRelacionadaVinculada and LiberacaoAtoCobravel are plain bools, so they read false
        /// when not set.
        /// </summary>
        public bool EtapaRelacionadaVinculada { get; set; }

        public string Despesa { get; set; }
        public int? IdDespesa { get; set; }
        public int? IdPrazosAtaAC { get; set; }
        /// <summary>
        /// No initializer, so this list is null until assigned; callers must check before adding
        /// codes.
        /// </summary>
        public List<int> CodTipoAudiencia { get; set; }
        public bool? GeraPrazoPublicacao { get; set; }
        public string EnviaPrazoAdvTipoNucleo { get; set; }
        public bool? AnexarAudCheck { get; set; }
        public bool LiberacaoAtoCobravel { get; set; }
        public bool? ContagemAutomaticaDiasPrazo { get; set; }
        public string DescGruposTipoPrazo { get; set; }

        public bool? Status { get; set; }
        public bool? Reincidente { get; set; }
        public string TipoAudiencia { get; set; }
    }
}
