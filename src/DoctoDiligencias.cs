/*
 * Data holder of three int ids, one string description and one bool flag that defaults to false.
 */
namespace ralsaRa.Model
{
    public class DoctoDiligencias
    {
        public int ID { get; set; }
        public int IdDiligencia { get; set; }
        public int IdTipoDoctoDiligencia { get; set; }
        public string DescTipoDocumento { get; set; }
        public bool Reincidencia { get; set; }
    }
}
