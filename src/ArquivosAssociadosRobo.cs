/*
 * Links a robot type to one case and the cost, file, progress entry and DMI ids tied to it.
 */
using System.Web;

namespace ralsaRa.Model
{
    public class ArquivosAssociadosRobo
    {
        public int Id { get; set; }
        public string TipoRobo { get; set; }
        public int IdProc { get; set; }
        public int IdCusta { get; set; }
        public int IdArquivo { get; set; }
        public int IdAndamento { get; set; }
        public string Flag { get; set; }
        public int IdDMI { get; set; }
    }
}
