/*
 * Models one stored file attached to a legal case, and links it to related records through
 * nullable ids such as an andamento, diligencia, prazo, custa or subsidio. Each of its four
 * methods builds a fresh DAO and passes it either this whole instance or an id. Every DAO
 * exception is caught inside the method and turned into a plain result: 0, false or null. So no
 * exception reaches the caller, and its detail is lost. Several values come in raw and formatted
 * pairs, such as Tamanho and TamanhoFormatado, or DtUpload and DtUploadFormatada, and nothing in
 * the class keeps the two in step.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using ralsaRa.Model.Cadastros;

namespace ralsaRa.Model
{
    public class ArquivosProcesso
    {
        public int IDProc { get; set; }
        /// <summary>
        /// Nullable, so a file can be marked as a receipt, marked as not one, or left unset (null).
        /// </summary>
        public bool? Comprovante { get; set; }
        public string DescClassificacao { get; set; }
        public int? IdAndamento { get; set; }
        public int? IdDiligencia { get; set; }
        public int? IdPrazo { get; set; }
        public string NomeArquivo { get; set; }
        public string NomeArquivoWeb { get; set; }
        public int Pasta { get; set; }
        public string NumRastreamento { get; set; }
        public string Cliente { get; set; }
        public string Filial { get; set; }
        public string ClassificacaoAcao { get; set; }
        public DateTime DtUpload { get; set; }
        public string TipoAndamento { get; set; }
        public string UserInclui { get; set; }
        public DateTime? AuditadoEm { get; set; }
        public string NomeLFilial { get; set; }
        public string Status { get; set; }
        public int Id { get; set; }
        public int IdArquivoBusca { get; set; }
        public int Ano { get; set; }
        public int IdCusta { get; set; }
        /// <summary>
        /// Raw size as a double; the display text lives separately in TamanhoFormatado.
        /// </summary>
        public double Tamanho { get; set; }
        public string Caminho { get; set; }
        public int? IdTipoDoctoDiligencia { get; set; }
        public string ControleImportacao { get; set; }
        public int? CodTipoAndamento { get; set; }
        public int? IdConduta { get; set; }
        public string NomeCliente { get; set; }
        public int? IdJustificativaPrazoProcesso { get; set; }
        public int? CodArquivoAc { get; set; }
        public DateTime? DtProtocolo { get; set; }
        public DateTime? DtProtocoloCadastro { get; set; }
        public string UserCadastroDtProtocolo { get; set; }
        public bool? Peremptorio { get; set; }
        public string checkBox { get; set; }
        public string Botao { get; set; }
        public string DescricaResAndam { get; set; }
        public string DesctipoJustif { get; set; }
        /// <summary>
        /// These three FTP values have private setters, so only code inside this class can assign
        /// them; object initializers and code outside cannot.
        /// </summary>
        public string HostFTP { get; private set; }
        public string SenhaFTP { get; private set; }
        public string UsuarioFTP { get; private set; }
        public string DescTipoDiligencia { get; set; }
        public string TipoArquivo { get; set; }
        public int? IdSubsidiosProcessos { get; set; }
        public int? IdItensSubsidiosProcesso { get; set; }
        public string BucketName { get; set; }
        public string NomeArquivoBucketS3 { get; set; }
        public string ComprovanteFormatado { get; set; }
        public string AuditadoEmFormatado { get; set; }
        public string DescTipoDoctoDiligencia { get; set; }
        public string DescTipoAndamento { get; set; }
        public string TamanhoFormatado { get; set; }
        public string DtUploadFormatada { get; set; }
        public int IdArquivosSistema { get; set; }
        public bool? EnviarPortal { get; set; }
        public int? IdStatusGED { get; set; }
        public long? IdExterno { get; set; }
        /// <summary>
        /// Passes this instance to the DAO, which reads the properties set on it, and returns
        /// whatever int the DAO gives back. Any exception becomes 0 instead.
        /// </summary>
        public int InserirArquivo()
        {
            try
            {
                return new DAO().InserirArquivo(this);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns true only when the DAO update call completes without throwing; the method
        /// reports nothing else about the outcome.
        /// </summary>
        public bool AtualizarArquivo()
        {
            try
            {
                new DAO().AtualizarArquivo(this);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern as AtualizarArquivo: true if the DAO removal call returns normally, false
        /// on any exception.
        /// </summary>
        public bool RemoverArquivo()
        {
            try
            {
                new DAO().RemoverArquivo(this);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads none of this instance's properties and changes none of them; the result comes
        /// straight from the DAO lookup by id, or is null if the lookup throws.
        /// </summary>
        public ArquivosProcesso GetDadosArquivosDowload(int id)
        {
            try
            {
                return new DAO().GetDadosArquivosDowload(id);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
