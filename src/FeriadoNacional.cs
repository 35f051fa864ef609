/*
 * Two int fields, a description string and two bool flags; it sits in DataBaseLayer.Classes rather
 * than ralsaRa.Model.
 */
namespace DataBaseLayer.Classes
{
    public class FeriadoNacional
    {
        public int Dia { get; set; }
        public int Mes { get; set; }
        public string Descricao { get; set; }
        public bool Status { get; set; }
        public bool Recesso { get; set; }
    }
}
