/*
 * Data contract record whose six members are all strings, the date-like ones included, so
 * serialization never parses dates.
 */
using System.Runtime.Serialization;

namespace ralsaRa.Model
{
    [DataContract]
    public class JuicioEtapaEstado
    {
        /// <summary>
        /// Order fixes each member's position in the serialized output.
        /// </summary>
        [DataMember(Order = 1)]
        public string IdJuicioSIR { get; set; }
        [DataMember(Order = 2)]
        public string Sentido { get; set; }
        [DataMember(Order = 3)]
        public string IdEtapa { get; set; }
        [DataMember(Order = 4)]
        public string FechaEtapa { get; set; }
        [DataMember(Order = 5)]
        public string Observaciones { get; set; }
        [DataMember(Order = 6)]
        public string FechaModificacion { get; set; }
    }
}
