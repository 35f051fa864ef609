/*
 * Describes a collections contract: the client, the debtor, the overdue days, the outstanding
 * balance, and lists of occurrences and addresses. The constructor fills every property, so a new
 * instance has no null members: strings are empty, numbers are 0 and both lists are empty. The
 * three date properties are the exception. They are set to DateTime.Now.ToString(), which uses the
 * current culture, so a new object holds the time it was built as text rather than an empty date.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;

namespace ralsaRa.Model
{
    public class CobrancasCobMais
    {
        public int PastaContrato { get; set; }
        public int CodContratoInterno { get; set; }
        public int CodClienteInterno { get; set; }
        public string NomeCliente { get; set; }
        public string DocumentoCliente { get; set; }
        public string NomeDevedor { get; set; }
        public string Carteira { get; set; }
        public string NumeroContrato { get; set; }
        public string StatusContrato { get; set; }
        public string DtUltimaAlteracaoContrato { get; set; }
        public string DtProximaTarefa { get; set; }
        public string DataInclusao { get; set; }
        public decimal DiasAtraso { get; set; }
        public decimal SaldoDevedor { get; set; }
        public string Mercadoria { get; set; }
        public string Segmentacao { get; set; }
        public string Operador { get; set; }
        public List<OcorrenciasCobrancasCobMais> ListaOcorrecias { get; set; }
        public List<EnderecosCobrancasCobMais> ListaEnderecos { get; set; }

        public CobrancasCobMais()
        {
            PastaContrato = 0;
            CodContratoInterno = 0;
            CodClienteInterno = 0;
            NomeCliente = "";
            DocumentoCliente = "";
            NomeDevedor = "";
            Carteira = "";
            NumeroContrato = "";
            StatusContrato = "";
            // These three dates hold the construction time formatted with the current culture, for
            // example "25/03/2024 14:05:00" under pt-BR, rather than an empty value.
            DtUltimaAlteracaoContrato = DateTime.Now.ToString();
            DtProximaTarefa = DateTime.Now.ToString();
            DataInclusao = DateTime.Now.ToString();
            DiasAtraso = 0;
            SaldoDevedor = 0;
            Mercadoria = "";
            Segmentacao = "";
            Operador = "";
            // Both lists start empty rather than null, so callers can add to them at once.
            ListaOcorrecias = new List<OcorrenciasCobrancasCobMais>() { };
            ListaEnderecos = new List<EnderecosCobrancasCobMais>() { };
        }
    }
}
