/*
 * Download confirmation: a registration code with its status text.
 */
using System.Runtime.Remoting;

namespace ralsaRa.Model
{
    public class ConfirmacaoDownload
    {
        public int codRegistro { get; set; }
        public string status { get; set; }
    }
}
