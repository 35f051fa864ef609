/*
 * Tests AmazonS3 and the file-record methods against the shared database fixture and the
 * configured object store. The tests cover uploads from a path and from a posted file, the three
 * download forms, time-limited links fetched over HTTPS, deletion, the region read from
 * tbParametro, a diligence's portal links, and the insert/update/read/delete cycle of
 * TbArquivosProcesso. The "banco" collection places them with the other database test classes, so
 * xUnit runs them one after another on the same BancoFixture.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using ralsaRa.Model;
using Xunit;

namespace ralsaRa.Tests
{
    [Collection("banco")]
    public class ArquivosS3Tests
    {
        private readonly BancoFixture banco;

        public ArquivosS3Tests(BancoFixture banco)
        {
            this.banco = banco;
        }

        /// <summary>
        /// Minimal posted file for UploadFile: it supplies only the stream and a PDF content type,
        /// and all other members keep their base behavior.
        /// </summary>
        private class ArquivoPostado : HttpPostedFileBase
        {
            private readonly Stream dados;
            public ArquivoPostado(byte[] bytes) { dados = new MemoryStream(bytes); }
            public override Stream InputStream => dados;
            public override string ContentType => "application/pdf";
        }

        private static byte[] Baixar(string url)
        {
            // Accepts any server certificate for the whole process, so the locally served HTTPS
            // links can be downloaded; the setting stays in effect for later tests too.
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => true;
            using (var web = new WebClient())
                return web.DownloadData(url);
        }

        [Fact]
        public async Task UploadDownloadLinkEDelete_DoArquivoLocal()
        {
            byte[] conteudo = new byte[70000];
            // The fixed seed 5 produces the same bytes on every run.
            new Random(5).NextBytes(conteudo);
            string caminho = Path.GetTempFileName();
            File.WriteAllBytes(caminho, conteudo);
            int idProc = banco.Inserir("INSERT INTO TbProcessos (Pasta, NumProcesso) VALUES (4410, '0001234-55.2024.8.26.0100')");

            var s3 = new AmazonS3();
            Assert.True(s3.UploadFileToPath(caminho, "4410/peticao.pdf", "max-docs", idProc));
            // Opening with FileShare.None fails if the upload still holds a handle, so this line
            // checks that the source file was released.
            new FileStream(caminho, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            // The object is stored as a plain file under PastaS3/bucket/key, with the key's
            // slashes becoming folders.
            Assert.Equal(conteudo, File.ReadAllBytes(Path.Combine(banco.PastaS3, "max-docs", "4410", "peticao.pdf")));
            Assert.Equal(conteudo, await s3.DownloadFile("4410/peticao.pdf", "max-docs"));
            Assert.Equal(Convert.ToBase64String(conteudo), await s3.DownloadFileBase64("4410/peticao.pdf", "max-docs"));
            using (var stream = s3.DownloadFileReturnStream("4410/peticao.pdf", "max-docs"))
                Assert.Equal(conteudo, AmazonS3.ConverteStreamToByteArray(stream));

            FileUrl link = s3.GerarUrlPorTempo("4410/peticao.pdf", "max-docs");
            // The signed link points at the local HTTPS endpoint, not the public service.
            Assert.StartsWith("https://127.0.0.1:", link.URL);
            Assert.Equal(conteudo, Baixar(link.URL));
            // The DAO link, given an explicit validity of 30, must download the same bytes.
            Assert.Equal(conteudo, Baixar(new DAO().GerarUrlPorTempoDeterminado("4410/peticao.pdf", "max-docs", 30).URL));

            Assert.True(s3.DeleteFile("4410/peticao.pdf", "max-docs"));
            Assert.False(File.Exists(Path.Combine(banco.PastaS3, "max-docs", "4410", "peticao.pdf")));
            // After deletion, both download forms return null instead of throwing.
            Assert.Null(await s3.DownloadFile("4410/peticao.pdf", "max-docs"));
            Assert.Null(s3.DownloadFileReturnStream("4410/peticao.pdf", "max-docs"));
        }

        [Fact]
        public async Task UploadPeloNomeDoArquivoEPostado()
        {
            string caminho = Path.Combine(Path.GetTempPath(), "guia-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(caminho, "guia de custas");
            var s3 = new AmazonS3();
            // This overload names the object after the file itself; the download by file name
            // below shows the third argument is not part of the key.
            Assert.True(s3.UploadFileToPath(caminho, "max-docs", "0001234-55.2024.8.26.0100"));
            new FileStream(caminho, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            Assert.Equal("guia de custas", Encoding.UTF8.GetString(await s3.DownloadFile(Path.GetFileName(caminho), "max-docs")));

            byte[] pdf = Encoding.ASCII.GetBytes("%PDF-1.4 postado");
            Assert.True(s3.UploadFile(new ArquivoPostado(pdf), "postados/a.pdf", "max-docs"));
            Assert.Equal(pdf, await s3.DownloadFile("postados/a.pdf", "max-docs"));
        }

        [Fact]
        public void RegiaoDoParametro_ValeParaOsLinks()
        {
            // os links assinados não vão à rede: sem o stand-in apontam para o S3 da região configurada
            string endpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3");
            // Changes Region in the shared parameter table and clears the endpoint override; the
            // finally block restores both because other tests read them.
            banco.Valor<int>("UPDATE tbParametro SET ValorParametro = 'SAEast1' WHERE DescParametro = 'Region'");
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", null);
            try
            {
                // The parameter value 'SAEast1' must turn into the sa-east-1 host in links from
                // both AmazonS3 and DAO.
                Assert.Contains(".s3.sa-east-1.amazonaws.com/", new AmazonS3().GerarUrlPorTempo("sa/guia.txt", "max-docs").URL);
                Assert.Contains(".s3.sa-east-1.amazonaws.com/", new DAO().GerarUrlPorTempoDeterminado("sa/guia.txt", "max-docs").URL);
            }
            finally
            {
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", endpoint);
                banco.Valor<int>("UPDATE tbParametro SET ValorParametro = 'USEast1' WHERE DescParametro = 'Region'");
            }
        }

        [Fact]
        public void LinksDaDiligencia_ApontamParaOPortalComONomeDoArquivo()
        {
            int idProc = banco.Inserir("INSERT INTO TbProcessos (Pasta) VALUES (4412)");
            // ata.pdf has Ordem 2 and rg.pdf has Ordem 1, so the expected rg-then-ata order shows
            // the links follow Ordem; rg has no IdArquivosSistema and shows up as 0.
            banco.Inserir("INSERT INTO TbArquivosProcesso (IdProc, IdDiligencia, NomeArquivo, BucketName, NomeArquivoBucketS3, IdArquivosSistema, Ordem) VALUES (@idProc, 77, 'ata.pdf', 'max-docs', '4412/ata.pdf', 5, 2)", new { idProc });
            banco.Inserir("INSERT INTO TbArquivosProcesso (IdProc, IdDiligencia, NomeArquivo, BucketName, NomeArquivoBucketS3, Ordem) VALUES (@idProc, 77, 'rg.pdf', 'max-docs', '4412/rg.pdf', 1)", new { idProc });
            // The portal links are built inside a simulated WCF request.
            using (ContextoWcf.Requisicao("http://127.0.0.1/WebJur.svc"))
            {
                var links = new DAO().Get_LinkBy_IdIdDiligencia("4412", "77");
                Assert.Equal(new[] {
                    "https://prod.docportal.example/SuperTotal/Documento/DownloadDocumentos/?NomeArquivo=rg.pdf&IdArquivosSistema=0",
                    "https://prod.docportal.example/SuperTotal/Documento/DownloadDocumentos/?NomeArquivo=ata.pdf&IdArquivosSistema=5" }, links);
            }
        }

        [Fact]
        public void ArquivosProcesso_InsereAtualizaLeERemove()
        {
            // IDProc and Pasta are arbitrary values; no TbProcessos row is created for them.
            var arquivo = new ArquivosProcesso { IDProc = 31, Pasta = 4411, NomeArquivo = "laudo.pdf", NomeArquivoWeb = "laudo_web.pdf", BucketName = "max-docs", NomeArquivoBucketS3 = "4411/laudo.pdf", DtUpload = new DateTime(2024, 3, 4, 10, 0, 0), IdDiligencia = 8 };
            int id = arquivo.InserirArquivo();
            Assert.True(id > 0);
            ArquivosProcesso lido = arquivo.GetDadosArquivosDowload(id);
            Assert.Equal("4411/laudo.pdf", lido.NomeArquivoBucketS3);
            Assert.Equal(new DateTime(2024, 3, 4, 10, 0, 0), lido.DtUpload);
            Assert.Equal(8, lido.IdDiligencia);

            lido.NomeArquivoWeb = "laudo_final.pdf";
            // Clearing IdDiligencia checks that the update writes NULL instead of keeping the old
            // value.
            lido.IdDiligencia = null;
            Assert.True(lido.AtualizarArquivo());
            ArquivosProcesso atualizado = arquivo.GetDadosArquivosDowload(id);
            Assert.Equal("laudo_final.pdf", atualizado.NomeArquivoWeb);
            Assert.Null(atualizado.IdDiligencia);

            Assert.True(atualizado.RemoverArquivo());
            Assert.Null(arquivo.GetDadosArquivosDowload(id));
        }
    }
}
