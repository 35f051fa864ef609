/*
 * Plain record with an int PastaContrato and string fields, both dates kept as text.
 */
namespace ralsaRa.Model
{
    public class OcorrenciasCobrancasCobMais
    {
        /// <summary>
        /// Not nullable, so it reads 0 when never set.
        /// </summary>
        public int PastaContrato { get; set; }
        public string TipoOcorrencia { get; set; }
        public string OrigemOcorrencia { get; set; }
        public string DescricaoOcorrencia { get; set; }
        public string DtOcorrencia { get; set; }

        public string DtProximaTarefa { get; set; }
    }
}
