/*
 * Plain record: an int Id, a description and a non-nullable status flag.
 */
namespace ralsaRa.Model
{
    public class LocalAudiencia
    {
        public int Id { get; set; }

        public string Descricao { get; set; }

        public bool Status { get; set; }
    }
}
