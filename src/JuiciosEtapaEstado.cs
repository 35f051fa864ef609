/*
 * Serializable list of JuicioEtapaEstado whose elements are written under that item name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ralsaRa.Model
{
    [CollectionDataContract(ItemName = "JuicioEtapaEstado")]
    public class JuiciosEtapaEstado : List<JuicioEtapaEstado>
    {

        public JuiciosEtapaEstado() { }

        /// <summary>
        /// Copies the given items into the new list.
        /// </summary>
        public JuiciosEtapaEstado(IEnumerable<JuicioEtapaEstado> collection) : base(collection) { }

    }
}
