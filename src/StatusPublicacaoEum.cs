/*
 * Numbers the states of a publication, starting at one.
 */
namespace ralsaRa.Model
{
    public enum StatusPublicacaoEum

    {
        Pendente = 1, EmProcessamento = 2, Classificada = 3, NaoClassificada = 4, NaoElegivel = 5
    }
}
