/*
 * Diligence authorization flags; DataLimite is non-nullable, defaulting to DateTime.MinValue.
 */
using System;
using System.Web;

namespace ralsaRa.Model
{
    public class DadosDiligencia
    {
        public bool AutorizadoLider { get; set; }
        public bool AutorizadoNelp { get; set; }
        public DateTime DataLimite { get; set; }
    }
}
