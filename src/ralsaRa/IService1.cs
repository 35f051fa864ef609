/*
 * Declares the service contract, exposed as JSON over HTTP, for authenticating a user, creating
 * and querying contract requests, saving a legal instrument, registering a contract and creating
 * requesting units. Each operation is bound to a fixed URI template. POST operations read their
 * argument from the JSON request body, and GET operations take theirs from URL path segments. An
 * implementing class supplies the behaviour.
 */
using ralsaRa.Model;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;
using System.Web.Services;

namespace ralsaRa
{
    #region EndPointContrato

    [ServiceContract]
    public interface IService1
    {
        [OperationContract]
        [WebMethod(Description = "Método para validar acesso do usuário")]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "AutenticarUsuario")]
        RetornoDaAutenticaoUsuario AutenticarUsuario(Usuario usuario);

        /// <summary>
        /// Both values come from the path segments of the GET URL. The C# defaults apply only to
        /// callers that use the interface directly. The result is a Task, so the implementation may
        /// complete asynchronously.
        /// </summary>
        [OperationContract]
        [WebMethod(Description = "Recuperar o status de uma solicitação de contrato")]
        [WebInvoke(Method = "GET", ResponseFormat = WebMessageFormat.Json, UriTemplate = "RecuperarStatusSolicitacaoContrato/{IdSolicitacao}/{NContratoSAP}")]
        Task<RecuperarStatusSolicitacaoContratoResponse> RecuperarStatusSolicitacaoContrato(string IdSolicitacao = "", string NContratoSAP = "");

        /// <summary>
        /// Clients post to CriarSolicitacaoContrato, not to the method name, because the route and
        /// the method name differ.
        /// </summary>
        [OperationContract]
        [WebMethod(Description = "Método para cadastrar uma solicitação de contrato")]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "CriarSolicitacaoContrato")]
        RetornoDaSolicitacaoContratoResposta CadastrarSolicitacaoContrato(SolicitacaoContrato contrato);

        /// <summary>
        /// The route SalvarInstrumentoJuridicoContrato is also unlike the method name. The return
        /// type differs from the one used for request creation.
        /// </summary>
        [OperationContract]
        [WebMethod(Description = "Método para cadastrar um instrumento juridico")]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "SalvarInstrumentoJuridicoContrato")]
        SolicitacaoContratoResposta CadastrarInstrumentoJuridico(InstrumentoJuridico instrumento);

        /// <summary>
        /// Unlike the other write operations, this one is exposed as GET, so its inputs travel in
        /// the URL path, as in the status query.
        /// </summary>
        [OperationContract]
        [WebMethod(Description = "Método para registrar o contrato")]
        [WebInvoke(Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "RegistrarContrato/{IdSolicitacao}/{NContratoSAP}")]
        RegistrarContratoResponse RegistrarContrato(string IdSolicitacao = "", string NContratoSAP = "");

        /// <summary>
        /// Accepts many units in a single JSON body and returns a list of responses.
        /// </summary>
        [OperationContract]
        [WebMethod(Description = "Método para cadastrar uma unidade demandante")]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "CadastrarUnidadeDemandante")]
        List<UnidadeDemandanteResposta> CadastrarUnidadeDemandante(List<UnidadeDemandante> unidade);
    }

    #endregion
}
