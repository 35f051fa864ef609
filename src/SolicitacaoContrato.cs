/*
 * Types for a contract request flow: the request itself with demanding unit, contractor and value,
 * plus response shapes. RetornoDaSolicitacaoContratoResposta extends the generic return base and
 * builds fresh result objects carrying success, message and the request id. The other response
 * types add the contract number, proposal form, status and manifestation files returned by later
 * steps.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;

namespace ralsaRa.Model
{
    public class SolicitacaoContrato
    {
        public int IdSolicitacao { get; set; }
        public string EstruturaOrganizacional { get; set; }
        public string CodigoSAPUnidadeDemandante { get; set; }
        public string UnidadeDemandante { get; set; }
        public string TipoSolicitacao { get; set; }
        public string Descricao { get; set; }
        public string TipoPessoa { get; set; }
        public string Documento { get; set; }
        public string Contratado { get; set; }
        public string TipoPrazo { get; set; }
        public string Prazo { get; set; }
        public string Valor { get; set; }
        public string FormularioProposta { get; set; }
        public string NContratoSAP { get; set; }
        public string LinkInstrumento { get; set; }
    }
    public class SolicitacaoContratoResposta
    {
        public string Mensagem { get; set; }
        public string IdSolicitacao { get; set; }
    }

    /// <summary>
    /// Only members marked DataMember here, plus those from the base, take part in data contract
    /// serialization.
    /// </summary>
    [DataContract]
    public class RetornoDaSolicitacaoContratoResposta : RetornoDoWS<RetornoDaSolicitacaoContratoResposta>
    {
        /// <summary>
        /// With EmitDefaultValue false, a null id is left out of the serialized output instead of
        /// written as null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string IdSolicitacao { get; set; }

        /// <summary>
        /// Builds a new object instead of changing this one; a null or empty message becomes
        /// "ERROR_GERAL", so an error always carries text.
        /// </summary>
        public override RetornoDaSolicitacaoContratoResposta InformarError(string mensagem = null)
        {
            return new RetornoDaSolicitacaoContratoResposta
            {
                Sucesso = false,
                Mensagem = string.IsNullOrEmpty(mensagem) ? "ERROR_GERAL" : mensagem
            };
        }

        /// <summary>
        /// The message is passed through as given, even if null.
        /// </summary>
        public override RetornoDaSolicitacaoContratoResposta InformarSucesso(string mensagem)
        {
            return new RetornoDaSolicitacaoContratoResposta
            {
                Sucesso = true,
                Mensagem = mensagem
            };
        }

        /// <summary>
        /// Reuses the one-argument overload, then sets the id on that new object; e.g. ("ok", "15")
        /// yields Sucesso true, Mensagem "ok", IdSolicitacao "15".
        /// </summary>
        public RetornoDaSolicitacaoContratoResposta InformarSucesso(string mensagem, string idSolicitacao)
        {
            RetornoDaSolicitacaoContratoResposta ret = InformarSucesso(mensagem);
            ret.IdSolicitacao = idSolicitacao;

            return ret;
        }
    }
    
    public class RegistrarContratoResponse
    {
        public string Mensagem { get; set; }
        /// <summary>
        /// Defaults to an empty string, unlike the other responses whose id starts null.
        /// </summary>
        public string IdSolicitacao { get; set; } = "";
        public string NContratoSAP { get; set; }
        public string FormularioProposta { get; set; }
        public string NContratoMax { get; set; }
    }
    public class RecuperarStatusSolicitacaoContratoResponse
    {
        public string Mensagem { get; set; }
        public string NContratoSAP { get; set; }
        public string IdSolicitacao { get; set; }
        public string FormularioProposta { get; set; }
        public string Status { get; set; }
        public string ManifestacaoFavoravel { get; set; }
        /// <summary>
        /// Not initialized; null until a caller assigns a list.
        /// </summary>
        public List<string> ArquivosManifestacao { get; set; }
    }
}
