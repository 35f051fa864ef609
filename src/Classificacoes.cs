/*
 * Publication classification record with lowercase snake-case fields; prazo is an optional number,
 * while data and hora stay as unparsed text.
 */
using System.Reflection.Emit;

namespace ralsaRa.Model
{
    public class Classificacoes
    {
        public string tipo_publicacao { get; set; }
        public double? prazo { get; set; }
        public string parte_intimada { get; set; }
        public string data { get; set; }
        public string hora { get; set; }
        public string local { get; set; }
        public string tipo { get; set; }

        

    }
}
