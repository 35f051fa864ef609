/*
 * Per-client setting for a deadline type: client code, type code and description, office position
 * and whether it is peremptory. Creation fields are required, while edit fields are nullable and
 * stay null for records never changed.
 */
using Dapper;
using System;
using System.Data.SqlClient;
using System.Web;
using ralsaRa.Model;

namespace ralsaRa.Model
{
    public class TiposPrazosCliente
    {
        public int Id { get; set; }
        public int CodCliente { get; set; }
        public int CodTipoPrazo { get; set; }
        public string DescTipoPrazo { get; set; }
        public string PosicaoEscritorio { get; set; }
        public int IdUserCadastra { get; set; }
        public string LoginUserCadastra { get; set; }
        public DateTime DtCadastra { get; set; }
        public int? IdUserEdita { get; set; }
        public string LoginUserEdita { get; set; }
        public DateTime? DtEdita { get; set; }
        public bool? Peremptorio { get; set; }
    }
}
