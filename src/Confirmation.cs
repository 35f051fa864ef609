/*
 * Result message with a registration code; both lists start null until assigned.
 */
using System.Collections.Generic;

namespace ralsaRa.Model
{
    public class Confirmation
    {
        public string Mensagem { get; set; }
        public int CodRegistro { get; set; }
        public List<string> CamposNaoEncontrados { get; set; }
        public List<string> Erros { get; set; }

      
  }
}
