/*
 * Provides assorted helpers for a web application. They hash text to uppercase hex, normalise date
 * strings, strip or replace characters, format values as SQL literals, render HTML into a PDF file
 * and send HTML notification emails over SMTP. The PDF writer and recuperarFileInfoPublicacoes
 * resolve the same relative /Publicacoes/ folder through HttpContext.Current, so they need an
 * active request. Both email builders hand their MailMessage to SendMessage, which adds sender,
 * credentials and SMTP settings. There are two holiday checks: IsFeriado reads the fixed in-class
 * list, while eFeriado, used by the business-day arithmetic, reads a dictionary held in session
 * state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;

using System.IO;
using System.Runtime.Serialization.Json;
using System.Data.Common;
using Dapper;
using iTextSharp;
using iTextSharp.text.pdf;
using System.Net.Mail;
using System.Net;

namespace ralsaRa.Model
{
    /// <summary>
    /// Its only instance state is the fixed holiday list, so every other method works only on its
    /// arguments, the current request or session.
    /// </summary>
    public class funcoes
    {
        /// <summary>
        /// Day/month pairs with no year, so each entry matches every year; only IsFeriado reads
        /// this list.
        /// </summary>
        List<Feriado> _listaFeriados = new List<Feriado>()
        {
            new Feriado() { dia = 1, mes = 1 },
            new Feriado() { dia = 21, mes = 4 },
            new Feriado() { dia = 1, mes = 5 },
            new Feriado() { dia = 7, mes = 9 },
            new Feriado() { dia = 12, mes = 10 },
            new Feriado() { dia = 2, mes = 11 },
            new Feriado() { dia = 15, mes = 11 },
            new Feriado() { dia = 25, mes = 12 }
        };

        /// <summary>
        /// Hashes the UTF-8 bytes with MD5 and writes each byte as two hex digits, giving 32
        /// characters; the final ToUpper turns a byte such as 0x0a from "0a" into "0A".
        /// </summary>
        public string EncodePassword(string input)
        {
            byte[] bytes = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input));

            var s = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                s.Append(bytes[i].ToString("x2"));
            }
            return s.ToString().ToUpper();
        }

        /// <summary>
        /// Reorders a day-first date to year-first with dashes: "05/03/2021" becomes "05-03-2021",
        /// then "2021-03-05". A null input throws, and so does a two-character first part with
        /// fewer than three parts.
        /// </summary>
        public string TratarData(string date)
        {
            string[] splitDate;
            string date_formated = "";

            if (date.Contains("/"))
                date = date.Replace("/", "-");

            splitDate = date.Split('-');

            // Only the length of the first part picks the case; any other input is returned with
            // its slashes already turned into dashes.
            if (splitDate[0].Length == 2)
                date_formated = splitDate[2] + "-" + splitDate[1] + "-" + splitDate[0];
            else
                date_formated = date;

            return date_formated;
        }

        public bool IsFeriado(DateTime data)
        {
            // Compares month and day only, so 25/12 of any year counts.
            return _listaFeriados.Any(x => x.mes == data.Month && x.dia == data.Day);
        }

        /// <summary>
        /// Keeps only the ASCII digits in their original order: "(11) 98-7" gives "11987", and a
        /// string without digits gives an empty string.
        /// </summary>
        public string GetNumberOfString(string str)
        {
            StringBuilder sb = new StringBuilder();

            foreach (char c in str)
            {
                if (c >= '0' && c <= '9')
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Renders an HTML fragment into an A4 PDF named nomeArquivo inside the application's
        /// /Publicacoes/ folder. It returns the name on success and an empty string on any
        /// exception.
        /// </summary>
        public string printPdfPublicacoes(string html, string nomeArquivo)
        {

            // The four floats are the page margins that iTextSharp takes in left, right, top,
            // bottom order, measured in points.
            iTextSharp.text.Document document = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4, 70.8661f, 85.0394f, 133.228f, 87.874f);
            // Gives the fragment one enclosing element before the XHTML parser reads it.
            html = "<div>" + html +"</div>";
            try
            {
                string caminhoArquivoAuxiliar = "/Publicacoes/";

                if (!Directory.Exists(System.Web.HttpContext.Current.Server.MapPath(caminhoArquivoAuxiliar)))
                {
                    Directory.CreateDirectory(System.Web.HttpContext.Current.Server.MapPath(caminhoArquivoAuxiliar));
                }

                string pdfSalvoLocalmente = System.Web.HttpContext.Current.Server.MapPath(caminhoArquivoAuxiliar) + nomeArquivo;

                // File.Create truncates an existing file of the same name. Without it, opening
                // with OpenOrCreate would keep the old length, and a shorter new PDF would be
                // followed by leftover bytes.
                File.Create(pdfSalvoLocalmente).Close();
                
                using (FileStream stream = File.Open(pdfSalvoLocalmente, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {

                    iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, stream);
                    document.Open();
                    // Removes the literal "border:undefined" and "font-size:undefined"
                    // declarations so the parser never sees them as style values.
                    html = html.Replace("border:undefined", "");
                    html = html.Replace("font-size:undefined", "");

                    var sr = new StringReader(html);

                    iTextSharp.tool.xml.XMLWorkerHelper.GetInstance().ParseXHtml(writer, document, sr);

                    // Closing the document first finishes the PDF content into the stream, before
                    // the writer and the using block release it.
                    document.Close();
                    document.Dispose();

                    writer.Close();
                    writer.Dispose();
                }
                // Only the file name is returned; callers turn it back into a path with
                // recuperarFileInfoPublicacoes.
                return nomeArquivo;

            }
            catch (Exception e)
            {
                // Releases the document on failure; the file already created on disk is left where
                // it is.
                document.Close();
                document.Dispose();
                return "";
            }
        }

        public FileInfo recuperarFileInfoPublicacoes(string nome)
        {
            string caminhoArquivoAuxiliar = "/Publicacoes/";
            // Builds the path the same way as printPdfPublicacoes, without checking that the file
            // exists.
            return new FileInfo(System.Web.HttpContext.Current.Server.MapPath(caminhoArquivoAuxiliar) + nome);
        }

        /// <summary>
        /// Splits at the last dot and strips the base and the extension separately: "meu arquivo
        /// (1).pdf" becomes "meuarquivo1" + "." + "pdf".
        /// </summary>
        public string NomeArquivoSemSpecialCharacters(string str)
        {
            string retorno = "";
            try
            {
                retorno = RemoveSpecialCharactersExtension(str.Substring(0, str.LastIndexOf("."))) + "." + RemoveSpecialCharactersExtension(str.Substring(str.LastIndexOf(".")));
            }
            catch
            {
                // Reached when there is no dot, because LastIndexOf gives -1 and Substring throws,
                // or when str is null; the input is returned unchanged.
                retorno = str;
            }
            return retorno;
        }

        /// <summary>
        /// Keeps only ASCII letters and digits, so accented letters such as "ç" are dropped rather
        /// than converted.
        /// </summary>
        public string RemoveSpecialCharactersExtension(string str)
        {
            StringBuilder sb = new StringBuilder();

            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Turns a value into SQL literal text. Null gives NULL, a DateTime gives a quoted
        /// "yyyy-MM-dd HH:mm:ss", and a bool gives 1 or 0. Int and short are left unquoted, and any
        /// other type becomes a quoted string.
        /// </summary>
        public string toStringSQL(object objeto)
        {
            string padraoDataTimeSql = "yyyy-MM-dd HH:mm:ss";

            if (objeto == null)
                return "NULL";
            else if (objeto.GetType() == typeof(DateTime))
                return "'" + ((DateTime?)objeto).Value.ToString(padraoDataTimeSql) + "'";
            else if (objeto.GetType() == typeof(bool))
            {
                if ((bool)objeto)
                    return "1";
                else
                    return "0";
            }
            else if (objeto.GetType() == typeof(double) || objeto.GetType() == typeof(decimal))
                return objeto.ToString().Replace(",", ".");
            else if (objeto.GetType() == typeof(int) || objeto.GetType() == typeof(short))
                return String.Format("{0}", objeto);
            else
                return "'" + objeto.ToString().Replace("'", "´") + "'";
        }

        /// <summary>
        /// Emails the requester that a debit was approved. The number, name, process number and
        /// both dates are concatenated into the HTML as they are. It returns false if building or
        /// sending throws.
        /// </summary>
        public bool EnviarEmailCustaAprovada(string numGuia, string nomeSolicitante, string email, string cnj, string dtPrevisaoPagamento, string dtComprovante)
        {
            try
            {
                //Enviar Email
                MailMessage m = new MailMessage();

                // MailAddress throws FormatException for a malformed address; the catch below
                // turns that into false.
                m.To.Add(new MailAddress(email, nomeSolicitante));

                string urlLogo = "";

                //Montagem Html do email
                string htmlString = "<html>";
                m.Subject = "MAX - Debit N° " + numGuia + " aprovado!";

                // html header open
                htmlString += "<html xmlns=\"http://www.w3.org/1999/xhtml\" lang=\"pt-br\" xml:lang=\"pt-br\"><head>";
                htmlString += "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"/>";
                htmlString += @"<title>MAX - Debit N° " + numGuia + " aprovado!</title></head>";
                htmlString += "<body style=\"width:640px; font-family:Arial, Helvetica, sans-serif; margin:0 auto;\">";
                htmlString += "<table style=\"width:100%;\">";
                htmlString +=
                    "<tr>" +
                    "<td><div style=\"font-size:14px; border-radius:10px; margin-top:20px; position:relative;\">";

                htmlString +=
                @"<p style=""font-weight:bold;"">Prezado(a) " + nomeSolicitante + @",</p>";
                htmlString +=
                @"<p style=""font-weight:bold;"">Documentos recebidos,</p>";
                htmlString +=
                @"<p style=""text-align:justify;"">Debit N° " + numGuia + @" , processo Nº " + cnj + @" pagamento será realizado dia " + dtPrevisaoPagamento + " e comprovante disponível no Max dia " + dtComprovante + "</p>";

                htmlString +=
                @"<p style=""text-align:justify; font-weight:bold; font-size:18px;"">FAVOR NÃO RESPONDER ESTE E-MAIL (ROTINA AUTOMÁTICA)</p>";

                htmlString +=
                    "<a href=\"" + urlLogo + "\">" +
                    "<p><img style=\"height: 150px;\" src=\"http://app-homolog.example/Content/img/logo-totalweb-login.png\" alt=\" + clienteSGN.Nome_Fantasia + \" /></p>" +
                    "</a>" +
                    "</div></td>" +
                    "</tr>" +
                    "</table>" +
                    "</body>" +
                    "</html>";

                m.IsBodyHtml = true;
                m.Body = htmlString;
                m.BodyEncoding = System.Text.Encoding.UTF8;

                // The method's result is whatever SendMessage reports.
                return SendMessage(m, true);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same layout as the approval email, but it states a rejection and adds motivoReprovacao
        /// in a bold paragraph.
        /// </summary>
        public bool EnviarEmailCustaReprovada(string numGuia, string nomeSolicitante, string email, string cnj, string motivoReprovacao)
        {
            try
            {
                //Enviar Email
                MailMessage m = new MailMessage();

                m.To.Add(new MailAddress(email, nomeSolicitante));

                string urlLogo = "";

                //Montagem Html do email
                string htmlString = "<html>";
                m.Subject = "MAX - Debit N° " + numGuia + " reprovado!";

                // html header open
                htmlString += "<html xmlns=\"http://www.w3.org/1999/xhtml\" lang=\"pt-br\" xml:lang=\"pt-br\"><head>";
                htmlString += "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"/>";
                htmlString += @"<title>MAX - Debit N° " + numGuia + " reprovado!</title></head>";
                htmlString += "<body style=\"width:640px; font-family:Arial, Helvetica, sans-serif; margin:0 auto;\">";
                htmlString += "<table style=\"width:100%;\">";
                htmlString +=
                    "<tr>" +
                    "<td><div style=\"font-size:14px; border-radius:10px; margin-top:20px; position:relative;\">";

                htmlString +=
                @"<p style=""font-weight:bold;"">Prezado(a) " + nomeSolicitante + @",</p>";
                htmlString +=
                @"<p style=""text-align:justify;"">O debit N° " + numGuia + @" , processo Nº " + cnj + @" foi recusado no financeiro pelo seguinte motivo:</p>";
                htmlString +=
                @"<p style=""font-weight:bold;"">" + motivoReprovacao + @"</p>";

                htmlString +=
                @"<p style=""text-align:justify; font-weight:bold; font-size:18px;"">FAVOR NÃO RESPONDER ESTE E-MAIL (ROTINA AUTOMÁTICA)</p>";

                htmlString +=
                    "<a href=\"" + urlLogo + "\">" +
                    "<p><img style=\"height: 150px;\" src=\"http://app-homolog.example/Content/img/logo-totalweb-login.png\" alt=\" + clienteSGN.Nome_Fantasia + \" /></p>" +
                    "</a>" +
                    "</div></td>" +
                    "</tr>" +
                    "</table>" +
                    "</body>" +
                    "</html>";

                m.IsBodyHtml = true;
                m.Body = htmlString;
                m.BodyEncoding = System.Text.Encoding.UTF8;

                return SendMessage(m, true);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the fixed sender and credentials on the message and sends it. Host, port and SSL
        /// flag are read through BDConn.Configuracao by key, and sending returns true or false.
        /// </summary>
        public bool SendMessage(MailMessage message, bool origemCliente = false)
        {
            string senhaEmail = "YOUR_SMTP_PASSWORD";
            string emailMax = "noreply@mailer.example";
            string smtpHost = BDConn.Configuracao("SmtpHost", "smtp.office365.com");
            // int.Parse and bool.Parse run outside the try, so a non-numeric port or a flag other
            // than true/false throws to the caller. Both email methods then return false.
            int port = int.Parse(BDConn.Configuracao("SmtpPort", "587"));
            bool enableSsl = bool.Parse(BDConn.Configuracao("SmtpEnableSsl", "true"));

            //Definindo remetente
            message.From = new MailAddress("noreply@mailer.example", "MAX");

            //Criando credenciais para envio
            NetworkCredential loginInfo = new NetworkCredential(emailMax, senhaEmail);

            //Instanciando o client SMTP
            SmtpClient smtpClient = new SmtpClient(smtpHost, port);

            //Configurando client SMTP
            smtpClient.EnableSsl = enableSsl;
            // Any From already set on the message was replaced above.
            smtpClient.Credentials = loginInfo;

            try
            {
                //Enviando email
                smtpClient.Send(message);
                return true;
            }
            catch (Exception e)
            {
                // Every send exception becomes false, and finally disposes the client on both
                // paths.
                return false;
            }
            finally
            {
                smtpClient.Dispose();
            }
        }

        /// <summary>
        /// Walks one calendar day at a time towards the sign of diasUteis, counting only business
        /// days. Starting on a Friday with 1 reaches Saturday, then skips to Monday unless Monday
        /// is a holiday. With 0 the start date is returned unchanged, even on a weekend.
        /// </summary>
        public DateTime GetDataComDiasUteis(DateTime dataInicial, int diasUteis, bool recesso = false)
        {
            int direction = diasUteis < 0 ? -1 : 1;
            DateTime dataCorrente = dataInicial;
            for (int i = 0; i < Math.Abs(diasUteis); i++)
            {
                dataCorrente = dataCorrente.AddDays(direction);
                // Each outer step ends on a day that is neither a weekend nor a session holiday;
                // recesso is passed through to eFeriado.
                while (this.eFeriado(dataCorrente, recesso) || dataCorrente.DayOfWeek == DayOfWeek.Saturday || dataCorrente.DayOfWeek == DayOfWeek.Sunday)
                    dataCorrente = dataCorrente.AddDays(direction);
            }
            return dataCorrente;
        }

        /// <summary>
        /// Looks the day up in Session["Feriados"], whose keys must use year 1900 to match. Entries
        /// with a false value always count, and entries with true count only when recesso is set.
        /// 29 February throws, because 1900 has no such date.
        /// </summary>
        public bool eFeriado(DateTime data, bool recesso = false)
        {
            data = new DateTime(1900, data.Month, data.Day);
            return ((Dictionary<DateTime, bool>)HttpContext.Current.Session["Feriados"]).Any(d => d.Key == data && (!d.Value || recesso));
        }

        /// <summary>
        /// Deserialises UTF-8 JSON with DataContractJsonSerializer; errors reach the caller
        /// unchanged.
        /// </summary>
        public T ConverteJSonParaObject<T>(string jsonString)
        {
            try
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
                return (T)ser.ReadObject(stream);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Replaces each character found in com_acento with the character at the same index in
        /// sem_acento, so "São Paulo/SP" becomes "Sao Paulo-SP". Accented vowels and ç lose their
        /// accents, the listed punctuation becomes hyphens, and other characters are kept. Null is
        /// returned as null.
        /// </summary>
        public string SubstituiCaracterEspecial(string str)
        {
            string com_acento = "áàãâäéèêëíìîïóòõôöúùûüçÁÀÃÂÄÉÈÊËÍÌÎÏÓÒÕÖÔÚÙÛÜÇ?&:/!;ºª%‘’()\"”“";
            string sem_acento = "aaaaaeeeeiiiiooooouuuucAAAAAEEEEIIIIOOOOOUUUUC-----------------";

            // Cria uma variável auxiliar para guardar o resultado.
            string nova = String.Empty;

            char c;

            //Se a string não for nula, executa a substituição.
            if (str != null)
            {

                for (int i = 0; i < str.Length; i++)
                {
                    int pos = com_acento.IndexOf(str[i]);
                    if (pos >= 0)
                    {
                        c = Convert.ToChar(sem_acento.Substring(pos, 1));
                        nova += c.ToString();
                    }
                    else
                    {
                        nova += str[i].ToString();
                    }
                }
                return nova;
            }
            return str;


        }

        /// <summary>
        /// Holds one day/month pair for the fixed holiday list.
        /// </summary>
        internal class Feriado
        {
            public int dia { get; set; }
            public int mes { get; set; }
        }


    }
}
