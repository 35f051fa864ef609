/*
 * Plain mutable data holder with no behaviour, grouping a record id, an optional IdAdvogado, four
 * user audit trails, status flags and publication counts.
 */
using System;

namespace ralsaRa.Model
{
    public class PublicacoesResponsaveis
    {
        public int Id { get; set; }
        /// <summary>
        /// Nullable, so a record may carry no IdAdvogado, and callers must check HasValue.
        /// </summary>
        public int? IdAdvogado { get; set; }
        public string Advogado { get; set; }
        public string UserAdv { get; set; }
        public int IdUserCadastra { get; set; }
        /// <summary>
        /// Only the creation audit trio is non-nullable, and this date defaults to
        /// DateTime.MinValue when unset.
        /// </summary>
        public DateTime DtUserCadastra { get; set; }
        public string LoginUserCadastra { get; set; }
        /// <summary>
        /// The edit, inactivation and reactivation trios are all nullable, so each may stay empty.
        /// </summary>
        public int? IdUserEdita { get; set; }
        public DateTime? DtUserEdita { get; set; }
        public string LoginUserEdita { get; set; }
        public int? IdUserInativa { get; set; }
        public DateTime? DtUserInativa { get; set; }
        public string LoginUserInativa { get; set; }
        public int? IdUserReativa { get; set; }
        public DateTime? DtUserReativa { get; set; }
        public string LoginUserReativa { get; set; }
        /// <summary>
        /// A nullable bool gives three states: true, false or unset.
        /// </summary>
        public bool? Status { get; set; }
        public int QtdPublicacoes { get; set; }
        public int QtdPublicacoesPosEqualizacao { get; set; }
        public string PublicacoesEqualizar { get; set; }
        public string Nucleo { get; set; }
        public bool? ReceberNaoIdentificadas { get; set; }
        /// <summary>
        /// This date is a string, so its format and parsing are left to callers.
        /// </summary>
        public string DtPublicacaoMaisAntiga { get; set; }
    }
}
