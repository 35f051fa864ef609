/*
 * Numbers the stages of a contract request, from assignment through approval to conclusion or
 * cancellation.
 */
namespace ralsaRa.Model
{
    public enum EStatusSolicitacao
    {
        //CONTRATOS
        AtribuirResponsavel = 1,
        EmAnalise = 2,
        Devolvida = 3,
        EmAprovacaoGerencia = 4,
        EmAprovacaoDiretoriaJuridica = 5,
        Aprovado = 6,
        Concluída = 7,
        Cancelada = 8,
        /// <summary>
        /// The numbering jumps from 8 to 16 here.
        /// </summary>
        RegistroCancelado = 16
    }
}
