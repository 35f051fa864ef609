/*
 * Plain data holder that pairs an integer id with a description string.
 */
namespace ralsaRa.Model
{
    public class NaturezaJuridica
    {
        public int IdNaturezaJuridica { get; set; }
        public string DescNaturezaJuridica { get; set; }
    }
}
