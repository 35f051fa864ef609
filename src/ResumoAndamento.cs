/*
 * An int code paired with a bool flag that defaults to false.
 */
namespace ralsaRa.Model
{
    public class ResumoAndamento
    {
        public int CodResumo { get; set; }
        public bool RequerComprovante { get; set; }
    }
}
