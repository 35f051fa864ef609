/*
 * Reads S3 credentials from the parameter table and stores, reads and deletes the file records of
 * TbArquivosProcesso with Dapper. CamposArquivo feeds both the INSERT column list and the SELECT,
 * so those two stay in the same order as the VALUES parameters; the UPDATE spells the same columns
 * out again on its own. Each method opens and disposes its own connection from BDConn's connection
 * string, so no state is kept between calls.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Dapper;

namespace ralsaRa.Model
{
    public partial class DAO
    {
        private const string CamposArquivo = @"IdProc, Pasta, IdConduta, IdAndamento, CodTipoAndamento, IdDiligencia, IdJustificativaPrazoProcesso,
                    NomeArquivo, NomeArquivoWeb, BucketName, NomeArquivoBucketS3, IdArquivosSistema, DtUpload, IdStatusGED, EnviarPortal";

        public DadosS3 GetDadosS3()
        {
            // Each value comes from a separate GetParametroByDesc lookup by its description.
            return new DadosS3
            {
                AccessKeyID = GetParametroByDesc("AccessKeyID"),
                SecretAccessKey = GetParametroByDesc("SecretAccessKey"),
                Region = GetParametroByDesc("Region")
            };
        }

        public int InserirArquivo(ArquivosProcesso arquivo)
        {
            using (SqlConnection con = new SqlConnection(new BDConn().conn.ConnectionString))
            {
                // The trailing SELECT of SCOPE_IDENTITY returns the new row's Id from the same
                // batch, and ExecuteScalar<int> reads it. Dapper fills the @names from the
                // same-named properties of arquivo.
                return con.ExecuteScalar<int>($@"INSERT INTO TbArquivosProcesso ({CamposArquivo})
                    VALUES (@IDProc, @Pasta, @IdConduta, @IdAndamento, @CodTipoAndamento, @IdDiligencia, @IdJustificativaPrazoProcesso,
                    @NomeArquivo, @NomeArquivoWeb, @BucketName, @NomeArquivoBucketS3, @IdArquivosSistema, @DtUpload, @IdStatusGED, @EnviarPortal);
                    SELECT CAST(SCOPE_IDENTITY() AS INT)", arquivo);
            }
        }

        public void AtualizarArquivo(ArquivosProcesso arquivo)
        {
            using (SqlConnection con = new SqlConnection(new BDConn().conn.ConnectionString))
            {
                // Every listed column is overwritten from arquivo, so a property left null becomes
                // NULL in the row. The row is chosen by arquivo.Id, and an Id that matches nothing
                // updates zero rows without error.
                con.Execute(@"UPDATE TbArquivosProcesso SET IdProc = @IDProc, Pasta = @Pasta, IdConduta = @IdConduta, IdAndamento = @IdAndamento,
                    CodTipoAndamento = @CodTipoAndamento, IdDiligencia = @IdDiligencia, IdJustificativaPrazoProcesso = @IdJustificativaPrazoProcesso,
                    NomeArquivo = @NomeArquivo, NomeArquivoWeb = @NomeArquivoWeb, BucketName = @BucketName, NomeArquivoBucketS3 = @NomeArquivoBucketS3,
                    IdArquivosSistema = @IdArquivosSistema, DtUpload = @DtUpload, IdStatusGED = @IdStatusGED, EnviarPortal = @EnviarPortal
                    WHERE Id = @Id", arquivo);
            }
        }

        public void RemoverArquivo(ArquivosProcesso arquivo)
        {
            using (SqlConnection con = new SqlConnection(new BDConn().conn.ConnectionString))
            {
                // Only Id is sent as a parameter, so the rest of arquivo may be empty.
                con.Execute("DELETE FROM TbArquivosProcesso WHERE Id = @Id", new { arquivo.Id });
            }
        }

        public ArquivosProcesso GetDadosArquivosDowload(int id)
        {
            using (SqlConnection con = new SqlConnection(new BDConn().conn.ConnectionString))
            {
                // Returns null when no row has this Id. The (nolock) hint reads without shared
                // locks, so it can see uncommitted data.
                return con.Query<ArquivosProcesso>($"SELECT Id, {CamposArquivo} FROM TbArquivosProcesso (nolock) WHERE Id = @id", new { id }).FirstOrDefault();
            }
        }
    }
}
