/*
 * Lists the processing states of a request, numbered from one.
 */
namespace ralsaRa.Model.Cadastros
{
    #region Enums
    public enum StatusSolicitacaoEnum
    {
        Pendente = 1,
        EmProcessamento = 2,
        Finalizada = 3,
        FinalizadaComPendencia = 4
    }
    #endregion
}
