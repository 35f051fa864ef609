// Stand-in for iTextSharp.tool.xml.XMLWorkerHelper of the itextsharp.xmlworker add-on (iTextSharp 5.x), which no
// registry here serves. It hands the HTML on to iTextSharp.LGPLv2.Core's HtmlWorker, so the document gets its content.
using System.IO;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;

namespace iTextSharp.tool.xml
{
    public class XMLWorkerHelper
    {
        public static XMLWorkerHelper GetInstance()
        {
            return new XMLWorkerHelper();
        }

        public void ParseXHtml(PdfWriter writer, Document doc, TextReader inp)
        {
            foreach (IElement element in HtmlWorker.ParseToList(inp, null))
                doc.Add(element);
        }
    }
}
