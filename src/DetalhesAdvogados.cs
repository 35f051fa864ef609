/*
 * Plain data holder of four int properties, each zero until set.
 */
namespace ralsaRa.Model
{
    public class DetalhesAdvogados
    {
        public int MCodigoAdvogado { get; set; }
        public int MSomaPesoDia { get; set; }
        public int MQtdPrazosDia { get; set; }
        public int MCapacit { get; set; }
    }
}
