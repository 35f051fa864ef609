/*
 * Flat record of nine string properties, all null until assigned; Numero and CEP are strings, so
 * they keep leading zeros and any non-digit characters given.
 */
namespace ralsaRa.Model
{
    public class EnderecosCobrancasCobMais
    {
        public string NomeDevedor { get; set; }
        public string DocumentoDevedor { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Bairro { get; set; }
        public string Complemento { get; set; }
        public string Cidade { get; set; }
        public string CEP { get; set; }
        public string UF { get; set; }
    }
}
