/*
 * Record of one int code, a nullable long id and thirteen strings covering name, document, address
 * and contact fields.
 */
namespace ralsaRa.Model
{
    public class Parte
    {
        public int CodParte { get; set; }
        public string NomeParte { get; set; }
        public string DocParte { get; set; }
        /// <summary>
        /// Stored as text, so no date format is enforced here.
        /// </summary>
        public string DtNascimento { get; set; }
        public string Filiacao { get; set; }
        public string Endereco { get; set; }
        public string NumEndereco { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string UFCidade { get; set; }
        public string CEP { get; set; }
        public string Email { get; set; }
        public string Telefone { get; set; }
        /// <summary>
        /// Nullable long, so an unset id is null and can be told apart from a real zero.
        /// </summary>
        public long? IdExterno { get; set; }
    }
}
