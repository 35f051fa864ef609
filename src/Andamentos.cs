/*
 * Two shapes for a case progress entry. Andamentos carries typed values: ids, dates, origin, robot
 * import status, audit of who added, edited or released it, and optional ids for automatic
 * release. AndamProcessual holds a flat, all-string form where dates, times and status are kept as
 * text.
 */
using System;
using System.Web;

namespace ralsaRa.Model
{
    public class Andamentos
    {
        public int IdAndamento { get; set; }
        public int IdProc { get; set; }
        public string Texto { get; set; }
        public int CodAndamento { get; set; }
        public DateTime Data { get; set; }
        public string Origem { get; set; }
        public int CodPublicacao { get; set; }
        public DateTime DataInclui { get; set; }
        public int IdUserInclui { get; set; }
        /// <summary>
        /// Time of inclusion is a separate DateTime from DataInclui.
        /// </summary>
        public DateTime HoraInclui { get; set; }
        public string UserCadastra { get; set; }
        public int RandomRobo { get; set; }
        public string TipoImportacao { get; set; }
        public string StatusRobo { get; set; }
        public string Status { get; set; }
        public string OrigemAndamento { get; set; }
        /// <summary>
        /// Edit fields are nullable, so an entry that was never changed has them null.
        /// </summary>
        public DateTime? DataAltera { get; set; }
        public int? IdUserAltera { get; set; }
        public string UserAltera { get; set; }
        public string Hon_Pendente { get; set; }
        public string UserLibera { get; set; }
        public int? LiberacaoAutomaticaCodAndamProcessual { get; set; }
        public int? LiberacaoAutomaticaIdPrazo { get; set; }
        public int? LiberacaoAutomaticaIdJustificativaPrazoProcesso { get; set; }
        public long? IdExterno { get; set; }
    }

    public class AndamProcessual
    {
        /// <summary>
        /// Ordem is the only non-string member of this type.
        /// </summary>
        public int? ordem_Andamentos { get; set; }
        public string data_Andamentos { get; set; }
        public string tipoAndamento_Andamentos { get; set; }
        public string texto_Andamentos { get; set; }
        public string userCadastra_Andamentos { get; set; }
        public string dataInclui_Andamentos { get; set; }
        public string horaInclui_Andamentos { get; set; }
        public string status_Andamentos { get; set; }
        public string dataAltera_Andamentos { get; set; }
        public string dtLibera_Andamentos { get; set; }
        public string userAltera_Andamentos { get; set; }
        public string enviadoNectar_Andamentos { get; set; }
    }
}
