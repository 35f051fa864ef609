/*
 * Three int properties only, an ID plus CodAcao and CodTipoPublicacao, each zero until set.
 */
namespace ralsaRa.Model
{
    public class TipoPublicacaoAcoes
    {
        public int ID { get; set; }
        public int CodAcao { get; set; }
        public int CodTipoPublicacao { get; set; }
    }
}
