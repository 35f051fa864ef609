/*
 * Plain data holder linking two nullable codes, with creator and editor stamps and no logic or
 * validation.
 */
using System;

namespace ralsaRa.Model
{
    public class ItemTipoPrazoPrincipal
    {
        public int Id { get; set; }
        public int? CodPrazoPai { get; set; }
        public int? CodTipoPrazo { get; set; }
        public int? IdUserCria { get; set; }
        public DateTime? DataCria { get; set; }
        public int? IdUserEdita { get; set; }
        public DateTime? DataEdita { get; set; }
        /// <summary>
        /// Not nullable, so it reads 0 when never set.
        /// </summary>
        public int PrazoParaConclusao { get; set; }
    }
}
