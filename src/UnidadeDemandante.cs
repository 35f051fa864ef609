using System.Web;

namespace ralsaRa.Model
{
    /// <summary>
    /// Links a demanding unit's own id and SAP id to its acronyms, organizational structure and
    /// user.
    /// </summary>
    public class UnidadeDemandante
    {
        public int IdUnidadeDemandante { get; set; }
        public int IdUnidadeDemandanteSAP { get; set; }
        public string Sigla { get; set; }
        public string SiglaCompleta { get; set; }
        public string EstruturaOrganizacional { get; set; }
        public int IdDaEstruturaOrganizacional { get; set; }
        public int IdUsuario { get; set; }
    }

    /// <summary>
    /// MAX id is returned as a string.
    /// </summary>
    public class UnidadeDemandanteResposta
    {
        public string Mensagem { get; set; }
        public string IdUnidadeDemandanteMAX { get; set; }
    }
}
