/*
 * Holds the registration data for a correspondent: address, several phone, fax, mobile and email
 * slots, bank details, status flags and activity counts. The class has no behaviour or
 * constructor, so every reference and nullable property starts as null. The main code
 * CodCorrespondente is a short, so its range is −32768 to 32767. The related codes CodCorresp,
 * CodCorrespPadrao and CodCorrespondenteAsubstituir are int?, so a value stored there may not fit
 * back into CodCorrespondente.
 */
using System;

namespace ralsaRa.Model
{
    public class Correspondentes 
    {
        /// <summary>
        /// A short, which tops out at 32767, unlike the int? correspondent codes further down.
        /// </summary>
        public short CodCorrespondente { get; set; }
        public string NomeCorrespondente { get; set; }
        public string Endereco { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string UF { get; set; }
        public string CEP { get; set; }
        public string Tel { get; set; }
        public string Tel2 { get; set; }
        public string Tel3 { get; set; }
        public string Fax { get; set; }
        public string Fax2 { get; set; }
        public string Fax3 { get; set; }
        public string Cel { get; set; }
        public string Cel2 { get; set; }
        public string Cel3 { get; set; }
        public string AdvogadoResponsavel { get; set; }
        public string OAB { get; set; }
        public string Email { get; set; }
        public string Email2 { get; set; }
        public string Email3 { get; set; }
        public string Banco { get; set; }
        public string Agencia { get; set; }
        public string ContCorrente { get; set; }
        public string CPF { get; set; }
        public string RG { get; set; }
        public string Titular { get; set; }
        public string Status { get; set; }
        public string UserLogin { get; set; }
        public string SiglaEstado { get; set; }
        public int? IdCidade { get; set; }
        public int? IdEstado { get; set; }
        public int? CodCorresp { get; set; }
        /// <summary>
        /// These nullable bools have three states (true, false, null), so a null check must come
        /// before any test against true or false.
        /// </summary>
        public bool? StatusRegistro { get; set; }
        public bool? ClienteExterno { get; set; }
        public bool? EnviaCorrespAC { get; set; }
        public int? CodCorrespPadrao { get; set; }
        public string NomeArquivo { get; set; }
        public string NomeArquivoWeb { get; set; }
        public DateTime? DtUpload { get; set; }
        /// <summary>
        /// Unlike in ArquivosProcesso, these FTP values have public setters and can be assigned
        /// from outside the class.
        /// </summary>
        public string HostFTP { get; set; }
        public string SenhaFTP { get; set; }
        public string UsuarioFTP { get; set; }
        public string Caminho { get; set; }
        public int? CodCorrespondenteAsubstituir { get; set; }
        public int? IdMotivoInativacaoCorresp { get; set; }
        public string DescricaoMotivoInativacao { get; set; }
        public bool? NaoReativar { get; set; }
        /// <summary>
        /// Activity counts are nullable, so null means "not loaded" and is kept apart from a real
        /// count of 0.
        /// </summary>
        public int? Qtde_Diligencias_Ativas { get; set; }
        public int? Qtde_Comarcas_Ativas { get; set; }
        public int? Qtde_ComarcaRegional_Ativas { get; set; }
        public int? Qtde_ValorCorresp { get; set; }
        public string NomeArquivoBucketS3 { get; set; }
        public string BucketName { get; set; }
    }
}
