/*
 * Record mixing text and numbers: dates, flags and the cause value are strings, while IdSistemaTJ
 * is an int that defaults to zero, and IdExterno and IdNaturezaJuridica are nullable.
 */
namespace ralsaRa.Model
{
    public class Processo
    {
        public string Citacao { get; set; }
        public string ResumoProcesso { get; set; }
        public string DtCitacao { get; set; }
        public string CodMateria { get; set; }
        public string ControleCliente { get; set; }
        public string DtDistribuicao { get; set; }
        public string DtCadastro { get; set; }
        public string DtTerceirizacao { get; set; }
        public string ProcEstrategico { get; set; }
        public string NumProcesso { get; set; }
        public string NumProcessoCNJ { get; set; }
        public string NumProcessoNovo { get; set; }
        public string Observacao { get; set; }
        public string ProcEletronico { get; set; }
        public string Vara { get; set; }
        public int IdSistemaTJ { get; set; }
        public long? IdExterno { get; set; }
        public int? IdNaturezaJuridica { get; set; }
        /// <summary>
        /// Held as a string, so parsing and number format are left to the code that reads it.
        /// </summary>
        public string ValorCausa { get; set; }
    }
}
