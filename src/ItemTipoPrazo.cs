/*
 * Plain data holder with an int Id and nullable settings and creator stamps; it has no logic,
 * defaults or validation.
 */
using System;

namespace ralsaRa.Model
{
    public class ItemTipoPrazo
    {
        public int Id { get; set; }
        public int? CodTipo { get; set; }
        public int? Dias { get; set; }
        public int? CodTipoPrazo { get; set; }
        /// <summary>
        /// Nullable bools allow three states: true, false or unset.
        /// </summary>
        public bool? PeremptorioAuto { get; set; }
        public bool? FlagTipoDispensa { get; set; }
        public bool? FlagGerarDtCadastro { get; set; }
        public string Alerta { get; set; }
        public int? IdUserCria { get; set; }
        public DateTime? DataCria { get; set; }
    }
}
