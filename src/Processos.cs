/*
 * Broad record of fields suffixed _Processos, plus a Mensagem string and four lists of child
 * records. Money amounts are nullable doubles, so an unknown amount is null rather than zero,
 * while dates stay strings. The four lists are not created here and remain null until assigned, so
 * code that adds to them must first create each list.
 */
using System.Collections.Generic;

namespace ralsaRa.Model
{
    public class Processos
    {
        /// <summary>
        /// One of four non-nullable ints here, with idCliente_Processos, idNucleo_Processos and
        /// codMateria_Processos; each reads zero when unset.
        /// </summary>
        public int idProc_Processos { get; set; }
        public string cliente_Processos { get; set; }
        public string comarca_Processos { get; set; }
        /// <summary>
        /// Pasta is a string here, though HigienizacaoProcessos and MinProcesso hold it as an int.
        /// </summary>
        public string pasta_Processos { get; set; }
        public string numprocesso_Processos { get; set; }
        public string tipoProcesso_Processos { get; set; }
        public string dtAjuizamento_Processos { get; set; }
        public string numprocessoNovo_Processos { get; set; }
        /// <summary>
        /// vara_Processos is a nullable int, while Processo keeps Vara as a string.
        /// </summary>
        public int? vara_Processos { get; set; }
        /// <summary>
        /// Amounts are double?, so null must be handled before arithmetic, and sums in double can
        /// carry binary rounding such as 0.1 + 0.2 giving 0.30000000000000004.
        /// </summary>
        public double? vlrCustas_Processos { get; set; }
        public double? vlrCausa_Processos { get; set; }
        public double? vlrDepositoJudicial_Processos { get; set; }
        public double? vlrDebito_Processos { get; set; }
        public double? vlrCheque_Processos { get; set; }
        public double? despesaCartorio_Processos { get; set; }
        public double? vlrHonorarios_Processos { get; set; }
        public string dtAcordo_Processos { get; set; }
        public double? vlrAcordo_Processos { get; set; }
        public string situacaoAcordo_Processos { get; set; }
        public string obs_Processos { get; set; }
        /// <summary>
        /// Both counts here are int?, so arithmetic on them yields null when either operand is
        /// null, as C# lifted operators do.
        /// </summary>
        public int? numParcelas_Processos { get; set; }
        public string formaPagto_Processos { get; set; }
        public int? numParcelasPagas_Processos { get; set; }
        public double? vlrRecebido_Processos { get; set; }
        public double? vlrRepassado_Processos { get; set; }
        /// <summary>
        /// honorarios_Processos is a string, separate from the double? vlrHonorarios_Processos.
        /// </summary>
        public string honorarios_Processos { get; set; }
        public string assunto_Processos { get; set; }
        public string nomeAdvogado_Processos { get; set; }
        public string nucleoAdv_Processos { get; set; }
        public string motivoEncerramento_Processos { get; set; }
        public string competencia_Processos { get; set; }
        public string ultAndamento_Processos { get; set; }
        public string controleCliente_Processos { get; set; }
        public string statusProcesso_Processos { get; set; }
        public string faseAtual_Processos { get; set; }
        public string filial_Processos { get; set; }
        public string nomeCorrespondente_Processos { get; set; }
        public string dtCadastro_Processos { get; set; }
        public string dtEncerramento_Processos { get; set; }
        public string classificAcao_Processos { get; set; }
        public string rito_Processos { get; set; }
        public string resumoProcesso_Processos { get; set; }
        public string placa_Processos { get; set; }
        public string opiniaoExito_Processos { get; set; }
        public string estrategico_Processos { get; set; }
        public string segmento_Processos { get; set; }
        public string statusRejeicao_Processos { get; set; }
        public string descRejeicao_Processos { get; set; }
        public int? idMotEstrategico_Processos { get; set; }
        public string dtRecupJudicial_Processos { get; set; }
        public double? vlrProvisionado_Processos { get; set; }
        public string nContrato_Processos { get; set; }
        /// <summary>
        /// Flag-like fields such as this one and those around it are strings, not bools, so the
        /// accepted values are set by whoever fills them.
        /// </summary>
        public string docRecebidoZR_Processos { get; set; }
        public string sentencaFav_Processos { get; set; }
        public string acordaoFav_Processos { get; set; }
        public string dtArquivamento_Processos { get; set; }
        public string penhoras_Processos { get; set; }
        public string possuiLiminar_Processos { get; set; }
        public string dtTerceirizacao_Processos { get; set; }
        public string tipoContrato_Processos { get; set; }
        public string rating_Processos { get; set; }
        public string faseImpulsaoProc_Processos { get; set; }
        public string descrImpulsaoProc_Processos { get; set; }
        public string posicaoFC_Processos { get; set; }
        public string citacao_Processos { get; set; }
        public string dtCitacao_Processos { get; set; }
        public string penhora_Processos { get; set; }
        public string bensPenhora_Processos { get; set; }
        public int idCliente_Processos { get; set; }
        public string tipoNucleo_Processos { get; set; }
        public int idNucleo_Processos { get; set; }
        public int codMateria_Processos { get; set; }
        public string numProcessoCNJ_Processos { get; set; }
        /// <summary>
        /// Mensagem is plain text carried beside the data, with no Sucesso flag as RetornoDoWS has.
        /// </summary>
        public string Mensagem { get; set; }
        public List<Partes> ListaPartes { get; set; }
        public List<AndamProcessual> ListaAndamentos { get; set; }
        public List<Prazos> ListaPrazos { get; set; }
        public List<Custas> ListaCustas { get; set; }
    }
}
