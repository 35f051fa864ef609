/*
 * Plain record whose eleven members are all strings, so nothing is parsed or checked here.
 */
namespace ralsaRa.Model
{
    public class LogsAPPMAX
    {public string DescLog { get; set; }
         public string IdProc { get; set; }
         public string Pasta { get; set; }
         public string TipoLeituraQRCode { get; set; }
         public string DtLeitura { get; set; }
         public string UserLeitura { get; set; }
         public string AndamentoCriado { get; set; }
         public string DiligenciaCriada { get; set; }
         public string JustificativaCriada { get; set; }
         public string DiligenciaConcluida { get; set; }
         public string PrazoConcluido { get; set; }
    }
}
