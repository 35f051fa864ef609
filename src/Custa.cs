/*
 * Describes a cost or expense entry for a case: amount, payment slip and barcode, the parties,
 * bank and payee details, payment and approval state, and attached documents. Dates and most codes
 * are held as strings. The constructor sets a known starting state: most strings are empty, Valor
 * is 0, Status is "A", BloqueioCR is "Não", Origem is "API.EB", Urgente is false and Documentos is
 * an empty list. Some properties are left out of the constructor and so start as null:
 * NomedaParteCliente, CnpjdaParteCliente, NumLote and CNPJRamoFaturamento. IdExterno starts at 0
 * through its initializer.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using ralsaRa.Model.Cadastros;

namespace ralsaRa.Model
{
    public class Custa
    {
        public int Id { get; set; }
        public string CobrancaDe { get; set; }
        public string Data { get; set; }
        /// <summary>
        /// Nullable, but the constructor sets it to 0, so it is null only if assigned null later.
        /// </summary>
        public decimal? Valor { get; set; }
        public string Reembolsavel { get; set; }
        public string Obs { get; set; }
        public string NumeroDocumento { get; set; }
        public string Tipo { get; set; }
        public string NumeroGuia { get; set; }
        public string Finalidade { get; set; }
        public string Especificacao { get; set; }
        public string FormaLiquidacao { get; set; }
        public string Cliente { get; set; }
        public string CnpjCliente { get; set; }
        public string NumeroCodBarras { get; set; }
        public string TipoDocumentoCusta { get; set; }
        public string RequerAprovacao { get; set; }
        public string NomeArquivo { get; set; }
        public string BucketName { get; set; }
        public string DescArquivo { get; set; }
        public string Comarca { get; set; }
        public string UFProcesso { get; set; }
        public string NumProcessoCNJ { get; set; }
        public string NomedaParteCliente { get; set; }
        public string CnpjdaParteCliente { get; set; }
        public string ParteContraria { get; set; }
        public string CnpjParteContraria { get; set; }
        public string AcaoAjuizada { get; set; }
        public string PoloCliente { get; set; }
        public string DtVencimento { get; set; }
        public string Carteira { get; set; }
        public string TipoContrato { get; set; }
        public string Contrato { get; set; }
        public string Nucleo { get; set; }
        public string PrestacaoContas { get; set; }
        public string AgenciaParteContraria { get; set; }
        public string ContaParteContraria { get; set; }
        public string NumeroDocumentoCP { get; set; }
        public string NumeroDocumentoCR { get; set; }
        public string DataPagamentoCR { get; set; }
        public string DataPagamentoCP { get; set; }
        public string LinkDocumento { get; set; }
        public string CodRegistroExternoCP { get; set; }
        public string CodRegistroExternoCR { get; set; }
        public string MotivoCancelamento { get; set; }
        public string MotivoReprovacao { get; set; }
        public string Pasta { get; set; }
        public string UserCadastro { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// A plain bool, so it is always true or false; the constructor sets it to false.
        /// </summary>
        public bool Urgente { get; set; }
        public string DtLibera { get; set; }
        public string UserLibera { get; set; }
        public string BloqueioCR { get; set; }
        public string MotivoBloqueio { get; set; }
        public string UserBloqueio { get; set; }
        public string DtBloqueio { get; set; }
        public string UserCancela { get; set; }
        public string DtCancela { get; set; }
        public string Origem { get; set; }
        public string DebitDeposito { get; set; }
        public string Banco { get; set; }
        public string Agencia { get; set; }
        public string Conta { get; set; }
        public string ContaPoupanca { get; set; }
        public string Favorecido { get; set; }
        public string FavorecidoDoc { get; set; }
        public string Competencia { get; set; }
        /// <summary>
        /// The property initializer runs before the constructor body, so IdExterno is 0, not null,
        /// on every new instance.
        /// </summary>
        public long? IdExterno { get; set; } = 0;
        /// <summary>
        /// Filled with an empty list by the constructor, so it can be added to or looped over at
        /// once.
        /// </summary>
        public List<Documento> Documentos { get; set; }
        public string CnpjEnvolvido { get; set; }
        public string NumLote { get; set; }
        public string CNPJRamoFaturamento { get; set; }
        /// <summary>
        /// Sets every property except the four named in the file comment, so a default Custa
        /// carries empty strings rather than nulls in almost every text field.
        /// </summary>
        public Custa()
        {
            Id = 0;
            CobrancaDe = "";
            Data = ""; 
            Valor = 0;
            Reembolsavel = "";
            Obs = "";
            NumeroDocumento = "";
            Tipo = "";
            NumeroGuia = "";
            Finalidade = "";
            Especificacao = "";
            FormaLiquidacao = "";
            Cliente = "";
            CnpjCliente = "";
            NumeroCodBarras = "";
            TipoDocumentoCusta = "";
            RequerAprovacao = "";
            NomeArquivo = "";
            BucketName = "";
            DescArquivo = "";
            UFProcesso = "";
            NumProcessoCNJ = "";
            ParteContraria = "";
            CnpjParteContraria = "";
            AcaoAjuizada = "";
            PoloCliente = "";
            DtVencimento = "";
            Carteira = "";
            TipoContrato = "";
            Nucleo = "";
            PrestacaoContas = "";
            AgenciaParteContraria = "";
            ContaParteContraria = "";
            NumeroDocumentoCP = "";
            NumeroDocumentoCR = "";
            DataPagamentoCR = "";
            DataPagamentoCP = "";
            LinkDocumento = "";
            CodRegistroExternoCP = "";
            CodRegistroExternoCR = "";
            MotivoCancelamento = "";
            MotivoReprovacao = "";
            Pasta = "";
            UserCadastro = "";
            Urgente = false;
            // New entries start with status "A"; code that filters on Status will see this value
            // unless it is replaced.
            Status = "A";
            DtLibera = "";
            UserLibera = "";
            // Starts with the literal "Não" rather than an empty string or a bool, so a check for
            // a blocked entry must compare against text.
            BloqueioCR = "Não";
            MotivoBloqueio = "";
            UserBloqueio = "";
            DtBloqueio = "";
            UserCancela = "";
            DtCancela = "";
            // Every instance built through this constructor is tagged with the origin "API.EB"
            // until it is overwritten.
            Origem = "API.EB";
            Documentos = new List<Documento>();
            DebitDeposito = "";
            Banco = "";
            Agencia = "";
            Conta = "";
            ContaPoupanca = "";
            Favorecido = "";
            FavorecidoDoc = "";
            Contrato= "";
            Competencia = "";
            Comarca= "";
            CnpjEnvolvido = "";

        }


    }
}
