/*
 * Result type that adds a Token to the shared Sucesso and Mensagem pair and builds fresh instances
 * through factory methods instead of changing the object they are called on.
 */
using System.Runtime.Serialization;

namespace ralsaRa.Model
{
    [DataContract]
    public class RetornoDaAutenticaoUsuario : RetornoDoWS<RetornoDaAutenticaoUsuario>
    {
        /// <summary>
        /// With EmitDefaultValue = false, a null Token is left out of the serialized output.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string Token { get; set; }

        /// <summary>
        /// A null or empty message falls back to ERROR_GERAL.
        /// </summary>
        public override RetornoDaAutenticaoUsuario InformarError(string mensagem = null)
        {
            return new RetornoDaAutenticaoUsuario
            {
                Sucesso = false,
                Mensagem = string.IsNullOrEmpty(mensagem) ? "ERROR_GERAL" : mensagem
            };
        }

        public override RetornoDaAutenticaoUsuario InformarSucesso(string mensagem)
        {
            return new RetornoDaAutenticaoUsuario
            {
                Sucesso = true,
                Mensagem = mensagem
            };
        }

        /// <summary>
        /// Reuses the one-argument overload, then sets Token on the new object.
        /// </summary>
        public RetornoDaAutenticaoUsuario InformarSucesso(string mensagem, string token)
        {
            RetornoDaAutenticaoUsuario ret = InformarSucesso(mensagem);
            ret.Token = token;

            return ret;
        }
    }
}
