/*
 * Implements the service operations: user login checked against tbUsuarios with a JWT issued on
 * success, and the contract-request integration. The integration parses string inputs, resolves
 * lookups through Repository, and writes or reads solicitations, legal instruments and requesting
 * units. Validation failures come back as a message in the response object rather than as a fault.
 * A single Repository instance belongs to each service instance and is shared by all of its
 * operations.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using ralsaRa.Model;

namespace ralsaRa
{
    public class Service1 : IService1
    {
        private readonly Repository repositorio = new Repository();

        public RetornoDaAutenticaoUsuario AutenticarUsuario(Usuario usuario)
        {
            var retorno = new RetornoDaAutenticaoUsuario();
            // The login must contain non-whitespace text, while the password only has to be
            // non-empty, so a password made of spaces is still checked.
            if (usuario == null || string.IsNullOrWhiteSpace(usuario.Login) || string.IsNullOrEmpty(usuario.Senha))
                return retorno.InformarError("Informe o login e a senha.");
            try
            {
                using (SqlConnection conn = new SqlConnection(new BDConn().conn.ConnectionString))
                {
                    // The login is trimmed before the lookup. With no ORDER BY, TOP 1 takes any
                    // one row if several share the login.
                    var dados = conn.QueryFirstOrDefault("SELECT TOP 1 IdUsuario, PasswordHash, PasswordSalt FROM tbUsuarios WHERE Login = @Login", new { Login = usuario.Login.Trim() });
                    // An unknown login and a wrong password give the same message. The hash and
                    // salt are cast to byte[], so those columns must hold binary data.
                    if (dados == null || !new Criptografia().VerifyPasswordHash(usuario.Senha, (byte[])dados.PasswordHash, (byte[])dados.PasswordSalt))
                        return retorno.InformarError("Usuário ou senha inválidos.");
                    // The token is generated from the numeric user id alone.
                    return retorno.InformarSucesso("Usuário autenticado.", JwtGenerator.GenerateJwtToken((int)dados.IdUsuario));
                }
            }
            catch (Exception)
            {
                // Any exception, including database errors, becomes InformarError's default
                // message, and the exception detail is not returned.
                return retorno.InformarError();
            }
        }

        /// <summary>
        /// Returns an already completed Task, so all the work runs synchronously on the calling
        /// thread; EsperaTaskOperacao then unwraps the result.
        /// </summary>
        public Task<RecuperarStatusSolicitacaoContratoResponse> RecuperarStatusSolicitacaoContrato(string IdSolicitacao = "", string NContratoSAP = "")
        {
            int idSolicitacao;
            long nContratoSAP;
            // TryParse leaves 0 for empty or non-numeric text. For example, IdSolicitacao "abc"
            // with NContratoSAP "123" searches with id 0 and contract 123.
            int.TryParse(IdSolicitacao, out idSolicitacao);
            long.TryParse(NContratoSAP, out nContratoSAP);
            // Negative numbers also count as absent keys.
            if (idSolicitacao <= 0 && nContratoSAP <= 0)
                return Task.FromResult(new RecuperarStatusSolicitacaoContratoResponse { Mensagem = "Informe um IdSolicitacao ou NContratoSAP numérico." });

            RecuperarStatusSolicitacaoContratoResponse retorno = repositorio.RecuperarStatusSolicitacaoContrato(idSolicitacao, nContratoSAP);
            if (retorno == null)
                return Task.FromResult(new RecuperarStatusSolicitacaoContratoResponse { Mensagem = "Solicitação não encontrada." });

            // Re-parses the IdSolicitacao the repository returned as text. int.Parse throws if it
            // is not numeric, and that exception is not caught here.
            var arquivos = repositorio.RecuperarListaArquivosSolicitacaoByID(int.Parse(retorno.IdSolicitacao)) ?? new List<RecuperaArquivosAmazon>();
            if (arquivos.Any())
            {
                var s3 = new AmazonS3();
                // Builds one time-limited link per stored file, in repository order. With no
                // files, ArquivosManifestacao keeps whatever the repository set.
                retorno.ArquivosManifestacao = arquivos.Select(a => s3.GerarUrlPorTempo(a.NomeArquivoBucketS3, a.BucketName).URL).ToList();
            }
            return Task.FromResult(retorno);
        }

        public RetornoDaSolicitacaoContratoResposta CadastrarSolicitacaoContrato(SolicitacaoContrato contrato)
        {
            var retorno = new RetornoDaSolicitacaoContratoResposta();
            if (contrato == null)
                return retorno.InformarError("Informe a solicitação de contrato.");

            // Each lookup yields 0 when nothing matches, and the first 0 ends the request before
            // anything is written.
            int codEstrutura = repositorio.GetEstruturaOrganizacionalByDesc(contrato.EstruturaOrganizacional);
            if (codEstrutura == 0)
                return retorno.InformarError("Estrutura organizacional não encontrada.");

            // Tries the SAP code first, then the description-or-code lookup; the ?. operator turns
            // a null result into 0.
            int idUnidade = repositorio.GetUnidadeDemandanteByCodSAP(contrato.CodigoSAPUnidadeDemandante);
            if (idUnidade == 0)
                idUnidade = repositorio.GetUnidadeDemandanteByDescOrCodSAP(contrato.UnidadeDemandante)?.IdUnidadeDemandante ?? 0;
            if (idUnidade == 0)
                return retorno.InformarError("Unidade demandante não encontrada.");

            int idTipo = repositorio.GetTipoSolicitacaoByDesc(contrato.TipoSolicitacao);
            if (idTipo == 0)
                return retorno.InformarError("Tipo de solicitação não encontrado.");

            int prazo;
            if (!int.TryParse(contrato.Prazo, out prazo))
                return retorno.InformarError("Prazo inválido.");

            double valor;
            // Valor is read with pt-BR rules: "1.234,56" gives 1234.56. The dot counts as a
            // thousands separator, so "1500.25" yields 150025.
            if (!double.TryParse(contrato.Valor, NumberStyles.Number, new CultureInfo("pt-BR"), out valor))
                return retorno.InformarError("Valor inválido.");

            long nContratoSAP = 0;
            // An empty NContratoSAP is allowed and stays 0; non-empty text must parse as a long.
            if (!string.IsNullOrEmpty(contrato.NContratoSAP) && !long.TryParse(contrato.NContratoSAP, out nContratoSAP))
                return retorno.InformarError("NContratoSAP inválido.");

            // The new solicitation and its first progress entry are both attributed to the user
            // GetUserMigracao returns.
            int usuario = repositorio.GetUserMigracao();
            int idSolicitacao = repositorio.CadastrarSolicitacaoContratos(contrato, codEstrutura, idUnidade, idTipo, prazo, valor, usuario, nContratoSAP);
            if (idSolicitacao == 0)
                return retorno.InformarError("Não foi possível cadastrar a solicitação.");

            // The first progress entry uses local server time and the AtribuirResponsavel status.
            // The success reply follows whatever CadastrarAndamento returns.
            repositorio.CadastrarAndamento(idSolicitacao, usuario, DateTime.Now, null, null, null, (int)EStatusSolicitacao.AtribuirResponsavel, "Solicitação criada pela integração.");
            return retorno.InformarSucesso("Solicitação cadastrada com sucesso.", idSolicitacao.ToString());
        }

        public SolicitacaoContratoResposta CadastrarInstrumentoJuridico(InstrumentoJuridico instrumento)
        {
            // At least one key is required: a positive IdSolicitacao or a non-empty NContratoSAP.
            if (instrumento == null || (instrumento.IdSolicitacao <= 0 && string.IsNullOrEmpty(instrumento.NContratoSAP)))
                return new SolicitacaoContratoResposta { Mensagem = "Informe o IdSolicitacao ou o NContratoSAP." };

            int idSolicitacao;
            // Decision order: an existing positive id updates by id; with no positive id, an
            // existing contract number updates by contract; otherwise it inserts, by id when one
            // was given, else by contract. A positive id that is not in the database leads to an
            // insert even if the contract number exists.
            if (instrumento.IdSolicitacao > 0 && repositorio.GetIdSolicitacaoByIdSolicitacao(instrumento.IdSolicitacao) > 0)
                idSolicitacao = repositorio.UpdateInstrumentoJuridicoByIdSolicitacao(instrumento);
            else if (instrumento.IdSolicitacao <= 0 && repositorio.GetIdSolicitacaoByNumContrato(instrumento.NContratoSAP) > 0)
                idSolicitacao = repositorio.UpdateInstrumentoJuridicoByNContrato(instrumento);
            else
                idSolicitacao = instrumento.IdSolicitacao > 0 ? repositorio.InsertInstrumentoJuridico(instrumento) : repositorio.InsertInstrumentoJuridicoByNContrato(instrumento);

            // A 0 from whichever path ran is treated as failure.
            if (idSolicitacao == 0)
                return new SolicitacaoContratoResposta { Mensagem = "Não foi possível salvar o instrumento jurídico." };
            return new SolicitacaoContratoResposta { Mensagem = "Instrumento jurídico salvo com sucesso.", IdSolicitacao = idSolicitacao.ToString() };
        }

        public RegistrarContratoResponse RegistrarContrato(string IdSolicitacao = "", string NContratoSAP = "")
        {
            int idSolicitacao;
            long nContratoSAP;
            int.TryParse(IdSolicitacao, out idSolicitacao);
            long.TryParse(NContratoSAP, out nContratoSAP);
            if (idSolicitacao <= 0 && nContratoSAP <= 0)
                return new RegistrarContratoResponse { Mensagem = "Informe um IdSolicitacao ou NContratoSAP numérico." };

            // A null from the repository means no solicitation matched.
            return repositorio.RegistrarContrato(idSolicitacao, nContratoSAP) ?? new RegistrarContratoResponse { Mensagem = "Solicitação não encontrada." };
        }

        public List<UnidadeDemandanteResposta> CadastrarUnidadeDemandante(List<UnidadeDemandante> unidade)
        {
            var respostas = new List<UnidadeDemandanteResposta>();
            // A null list yields an empty reply. Otherwise there is one reply per item, in input
            // order.
            foreach (UnidadeDemandante item in unidade ?? new List<UnidadeDemandante>())
            {
                // Upsert keyed by IdUnidadeDemandante: a positive id from the lookup means the row
                // exists and is updated.
                int id = repositorio.GetUnidadeDemandanteByIdUnidadeDemandante(item.IdUnidadeDemandante);
                bool atualizar = id > 0;
                id = atualizar ? repositorio.UpdateUnidadeDemandante(item, id) : repositorio.CadastrarUnidadeDemandante(item);
                respostas.Add(new UnidadeDemandanteResposta
                {
                    Mensagem = id == 0 ? "Não foi possível salvar a unidade demandante." : atualizar ? "Unidade demandante atualizada." : "Unidade demandante cadastrada.",
                    IdUnidadeDemandanteMAX = id == 0 ? null : id.ToString()
                });
            }
            return respostas;
        }
    }
}
