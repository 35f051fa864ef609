/*
 * Record with two sets of similar fields: CodPublicacao, Pasta, DataPublicacao and TextoPublicacao
 * beside Id, Data and Texto, with nothing tying them together. DataPublicacao is a string while
 * Data is a DateTime?. Ints default to zero and the nullable fields to null.
 */
using System;

namespace ralsaRa.Model
{
    public class Publicacoes
    {
        public int CodPublicacao { get; set; }
        public string CNJ { get; set; }
        public string Pasta { get; set; }
        public string DataPublicacao { get; set; }
        public string TextoPublicacao { get; set; }
        public string Diario { get; set; }
        public string Mensagem { get; set; }
        public int IdProc { get; set; }
        public string TipoNucleo { get; set; }
        public int IdCliente { get; set; }
        public int CodMateria { get; set; }
        /// <summary>
        /// A short, so values above 32767 cannot be stored; the other codes in the class are int.
        /// </summary>
        public short CodCorrespondente { get; set; }
        public int CodTipoPublicacao { get; set; }
        public int IdNucleo { get; set; }
        public string NomeVinculo { get; set; }
        public string CodIntegracao { get; set; }
        public string PaginaInicial { get; set; }
        public string VaraDescricao { get; set; }
        public string CodPublicacaoInformador { get; set; }
        /// <summary>
        /// Nullable int, unlike Pasta, which is a string.
        /// </summary>
        public int? PastaMax { get; set; }
        public DateTime? DtBuscaPublicacaoWs { get; set; }
        public int Id { get; set; }
        public string Origem { get; set; }
        public DateTime? Data { get; set; }
        public string Processo { get; set; }
        public string Texto { get; set; }
        public string CodPublicacaoWebJur { get; set; }
        public int? StatusPublicacao { get; set; }
        public int? IdAdvogadoResponsavel { get; set; }
    }
}
