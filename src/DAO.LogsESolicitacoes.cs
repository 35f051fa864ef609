/*
 * Part of a data-access class that works on SQL Server through Dapper and plain ADO.NET. It
 * approves a cost record and fills in its document and external-registry fields, writes rows to
 * several API log tables, flags process files for the portal, and looks up ids by normalized
 * numbers or exact descriptions. Each method builds its own connection, either from a BDConn's
 * connection string (Dapper calls) or from BDConn's own conn (reader-based lookups), and closes it
 * before returning. No state is shared between methods. Every method catches exceptions and
 * returns false or 0 instead of throwing, so a caller cannot tell a database failure from "not
 * found" or "nothing updated".
 */
using Dapper;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;

namespace ralsaRa.Model
{
    public partial class DAO
    {
        /// <summary>
        /// Sets CodStatusCIGAM to 3 for the row, then writes each of the four optional fields only
        /// when its argument is non-empty, one UPDATE per field on its own connection. The
        /// statements are not wrapped in a transaction, so an exception midway leaves the earlier
        /// updates applied and still returns false. Example: idCusta=7, numDocCp="A1", the rest
        /// null, runs two UPDATEs and returns true. Affected-row counts are not checked, so a
        /// missing ID 7 also yields true.
        /// </summary>
        public bool AprovarCusta(int idCusta, string numDocCp, string numDocCr, string codRegistroExternoCP, string codRegistroExternoCR)
        {
            try
            {
                // A zero or negative id skips all database work and makes the method return false.
                if (idCusta > 0 )
                {
                   
                    #region Aprovar Custa

                    BDConn bd;
                    bd = new BDConn();

                    // The connection string is copied into the new SqlConnection before bd is
                    // disposed, so the query does not depend on bd afterwards. Dapper opens the
                    // closed connection for the call and closes it again.
                    using (SqlConnection conn = new SqlConnection(bd.conn.ConnectionString))
                    {
                        bd.Dispose();

                        string sql = "UPDATE TbCustasProcessuais SET CodStatusCIGAM = 3 WHERE ID = @ID";
                        var parametros = new DynamicParameters();
                        parametros.Add("@ID", idCusta);


                        conn.Execute(sql, parametros);

                    }
                    #endregion
                    #region Atualiza Doc CP, CR e Registro Externo

                    // A null or empty value leaves the existing column untouched, so this method
                    // cannot be used to clear a field.
                    if (!String.IsNullOrEmpty(numDocCp))
                    {
                        bd = new BDConn();

                        using (SqlConnection conn = new SqlConnection(bd.conn.ConnectionString))
                        {
                            bd.Dispose();

                            string sql = "UPDATE TbCustasProcessuais SET numDocCp =@numDocCp WHERE ID = @ID";
                            var parametros = new DynamicParameters();
                            parametros.Add("@NumDocCp", numDocCp);
                            parametros.Add("@ID", idCusta);

                            conn.Execute(sql, parametros);

                        }
                    }

                    if (!String.IsNullOrEmpty(numDocCr))
                    {
                        bd = new BDConn();

                        using (SqlConnection conn = new SqlConnection(bd.conn.ConnectionString))
                        {
                            bd.Dispose();

                            // The CR document number is stored in the column numDoc.
                            string sql = "UPDATE TbCustasProcessuais SET numDoc =@numDocCr WHERE ID = @ID";
                            var parametros = new DynamicParameters();
                            parametros.Add("@numDocCr", numDocCr);
                            parametros.Add("@ID", idCusta);

                            conn.Execute(sql, parametros);

                        }
                    }

                    if (!String.IsNullOrEmpty(codRegistroExternoCP))
                    {
                        bd = new BDConn();

                        using (SqlConnection conn = new SqlConnection(bd.conn.ConnectionString))
                        {
                            bd.Dispose();

                            string sql = "UPDATE TbCustasProcessuais SET CodRegistroExternoCP =@codRegistroExternoCP WHERE ID = @ID";
                            var parametros = new DynamicParameters();
                            parametros.Add("@codRegistroExternoCP", codRegistroExternoCP);
                            parametros.Add("@ID", idCusta);

                            conn.Execute(sql, parametros);

                        }
                    }

                    if (!String.IsNullOrEmpty(codRegistroExternoCR))
                    {
                        bd = new BDConn();

                        using (SqlConnection conn = new SqlConnection(bd.conn.ConnectionString))
                        {
                            bd.Dispose();

                            // The CR external code goes to CodRegistroExternoCr, paired with the
                            // CP code written just above.
                            string sql = "UPDATE TbCustasProcessuais SET CodRegistroExternoCr =@codRegistroExternoCR WHERE ID = @ID";
                            var parametros = new DynamicParameters();
                            parametros.Add("@codRegistroExternoCR", codRegistroExternoCR);
                            parametros.Add("@ID", idCusta);

                            conn.Execute(sql, parametros);

                        }
                    }

                    #endregion




                }
                else
                {
                    return false;

                }

                


                // Reached only when idCusta is positive and none of the statements threw.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Inserts one log row and returns its new identity, or 0 on any exception. Pasta, the
        /// timestamp and the status are written into the SQL text by string.Format. The four text
        /// values travel as Dapper parameters, with null replaced by an empty string, so those
        /// columns never receive NULL from here. DtLog is the server's local time formatted as
        /// yyyy-MM-dd HH:mm:ss.
        /// </summary>
        public int InsereLogCadastrosAPI(int pasta, string cnj, string tipoTransacao, string motivoErro, string jsonRequisicao, bool status)
        {
            try
            {
                funcoes Fn = new funcoes();

                BDConn bd;
                bd = new BDConn();

                using (SqlConnection conn = new SqlConnection(bd.conn.ConnectionString))
                {
                    bd.Dispose();

                    // SCOPE_IDENTITY() in the same batch returns the identity created by this
                    // INSERT. ExecuteScalar yields it as the first column of the first row, and
                    // Convert.ToInt32 narrows it to int. Example: if the new row gets identity
                    // 1052, the method returns 1052.
                    return Convert.ToInt32(conn.ExecuteScalar(string.Format(@"INSERT INTO dbo.tbLogsCadastrosAPI (Pasta, CNJ, TipoTransacao, DtLog, MotivoErro, JsonRequisicao, Status)
                        VALUES({0}, @cnj, @tipoTransacao, '{1}', @motivoErro, @jsonRequisicao, {2})
                        SELECT SCOPE_IDENTITY()", pasta, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), Fn.toStringSQL(status)),
                        new { cnj = cnj ?? "", tipoTransacao = tipoTransacao ?? "", motivoErro = motivoErro ?? "", jsonRequisicao = jsonRequisicao ?? "" }));
                }
            }
            catch (Exception)
            {
                // 0 is the only failure signal. Callers get no exception detail.
                return 0;
            }
        }

        /// <summary>
        /// Same pattern as the cadastros log, but for the diligence log table. It also stores
        /// IdDiligencia, which is formatted into the VALUES list inside quotes, and DescLog, which
        /// is passed as a parameter.
        /// </summary>
        public int InseretbLogsDiligenciaWebJurAPI(int pasta, int IdDiligencia, string tipoTransacao, string DescLog, string motivoErro, string jsonRequisicao, bool status)
        {
            try
            {
                funcoes Fn = new funcoes();

                BDConn bd;
                bd = new BDConn();

                using (SqlConnection conn = new SqlConnection(bd.conn.ConnectionString))
                {
                    bd.Dispose();

                    return Convert.ToInt32(conn.ExecuteScalar(string.Format(@"INSERT INTO dbo. tbLogsDiligenciaWebJurAPI (Pasta, IdDiligencia, TipoTransacao, DtLog, DescLog, MotivoErro, JsonRequisicao, Status)
                        VALUES({0}, '{1}', @tipoTransacao, '{2}', @DescLog,  @motivoErro, @jsonRequisicao, {3})
                        SELECT SCOPE_IDENTITY()", pasta , IdDiligencia , DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), Fn.toStringSQL(status)),
                        new { tipoTransacao = tipoTransacao ?? "", DescLog = DescLog ?? "", motivoErro = motivoErro ?? "", jsonRequisicao = jsonRequisicao ?? "" }));
                }


            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Marks every TbArquivosProcesso row with the given diligence and pasta: IdStatusGED and
        /// EnviarPortal set to 1, plus the current time and the user id. It returns the
        /// affected-row count from Execute. Example: three files under diligence 55 in pasta 1200
        /// give 3. A result of 0 means either no match or an exception.
        /// </summary>
        public int mudarEnviarPortalParaSim(int pasta, int IdDiligencia, int user)
        {
            try
            {

                BDConn bd;
                bd = new BDConn();

                using (SqlConnection conn = new SqlConnection(bd.conn.ConnectionString))
                {
                    bd.Dispose();

                    return conn.Execute(string.Format(@"update TbArquivosProcesso set IdStatusGED = 1,
							  EnviarPortal = 1,
							  DtEnviarPortal = '{0}',
							  IdUserEnviarPortal = {1}
					    where IdDiligencia = {2}
                        and Pasta = {3}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), user, IdDiligencia, pasta));
                }


            }
            catch (Exception)
            {
                return 0;
            }
        }



        /// <summary>
        /// Writes to the columns TipoTransacao, DtLog, DescLog, Motivo, JsonRequisicao and Status.
        /// motivoErro is stored in Motivo. The timestamp and status are concatenated into the SQL
        /// text, and the identity is returned the same way as in the other log inserts.
        /// </summary>
        public int InseretbLogsDiligenciaDisponibilizadaWebJurAPI(int pasta, int IdDiligencia, string tipoTransacao, string DescLog, string motivoErro, string jsonRequisicao, bool status)
        {
            try
            {
                funcoes Fn = new funcoes();

                BDConn bd;
                bd = new BDConn();

                using (SqlConnection conn = new SqlConnection(bd.conn.ConnectionString))
                {
                    bd.Dispose();

                     return Convert.ToInt32(conn.ExecuteScalar("INSERT INTO dbo.tbLogsDiligenciaDisponibilizadaWebJurAPI (TipoTransacao, DtLog, DescLog, Motivo, JsonRequisicao, Status)" +
                        "VALUES(@tipoTransacao, '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', @DescLog,  @motivoErro, @jsonRequisicao, " + Fn.toStringSQL(status) + ")" +
                        @"
                        SELECT SCOPE_IDENTITY()",
                        new { tipoTransacao = tipoTransacao ?? "", DescLog = DescLog ?? "", motivoErro = motivoErro ?? "", jsonRequisicao = jsonRequisicao ?? "" }));


                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Same column set and return rule as the disponibilizada log, written to the processos
        /// disponibilizados table.
        /// </summary>
        public int InseretbLogsProcessosDisponibilizadosAPI(int pasta, int IdDiligencia, string tipoTransacao, string DescLog, string motivoErro, string jsonRequisicao, bool status)
        {
            try
            {
                funcoes Fn = new funcoes();

                BDConn bd;
                bd = new BDConn();

                using (SqlConnection conn = new SqlConnection(bd.conn.ConnectionString))
                {
                    bd.Dispose();

                    return Convert.ToInt32(conn.ExecuteScalar("INSERT INTO dbo.tbLogsProcessosDisponibilizadosAPI (TipoTransacao, DtLog, DescLog, Motivo, JsonRequisicao, Status)" +
                       "VALUES(@tipoTransacao, '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', @DescLog,  @motivoErro, @jsonRequisicao, " + Fn.toStringSQL(status) + ")" +
                        @"
                        SELECT SCOPE_IDENTITY()",
                        new { tipoTransacao = tipoTransacao ?? "", DescLog = DescLog ?? "", motivoErro = motivoErro ?? "", jsonRequisicao = jsonRequisicao ?? "" }));


                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Same shape again, for the daily processes log table. It returns the new identity, or 0
        /// on any exception.
        /// </summary>
        public int InseretbLogsProcessosDiariosAPI(int pasta, int IdDiligencia, string tipoTransacao, string DescLog, string motivoErro, string jsonRequisicao, bool status)
        {
            try
            {
                funcoes Fn = new funcoes();

                BDConn bd;
                bd = new BDConn();

                using (SqlConnection conn = new SqlConnection(bd.conn.ConnectionString))
                {
                    bd.Dispose();

                    return Convert.ToInt32(conn.ExecuteScalar("INSERT INTO dbo.tbLogsProcessosDiariosAPI (TipoTransacao, DtLog, DescLog, Motivo, JsonRequisicao, Status)" +
                        "VALUES(@tipoTransacao, '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', @DescLog,  @motivoErro, @jsonRequisicao, " + Fn.toStringSQL(status) + ")" +
                       @"
                        SELECT SCOPE_IDENTITY()",
                        new { tipoTransacao = tipoTransacao ?? "", DescLog = DescLog ?? "", motivoErro = motivoErro ?? "", jsonRequisicao = jsonRequisicao ?? "" }));

                }
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Finds a solicitation code by NumeroDiverso, ignoring formatting. The SQL side trims the
        /// stored value and strips '-', '.' and '/', so a stored "12.34-5" becomes "12345" and
        /// matches a parameter of "12345". TOP 1 without ORDER BY means the query does not fix
        /// which row wins when several match. It returns 0 when nothing matches, the column is
        /// NULL, or anything throws.
        /// </summary>
        public int GetNumeroSolicitacaoByNumeroDiverso(string NumeroDiverso)
        {

            int nSol = 0;
            

            try
            {
                BDConn bd;
                // The BDConn is built around a connection from CriarConexaoEntity of a second
                // BDConn instance. This lookup opens and closes bd.conn itself, unlike the Dapper
                // methods above.
                bd = new BDConn(new BDConn().CriarConexaoEntity());

                funcoes Fn = new funcoes();

                try
                {
                    bd.conn.Open();
                    StringBuilder queryCampos = new StringBuilder();
                    // Trimming happens only for a non-null value. The cleaning function then runs
                    // again on the already-cleaned value when the parameter is built.
                    NumeroDiverso = Fn.RemoveSpecialCharactersExtension(NumeroDiverso != null ? NumeroDiverso.Trim() : NumeroDiverso);
                    queryCampos.Append("select TOP 1 CodSolicitacao from tbItensSolicitacoesCadastro where Replace(Replace(Replace(Trim(NumeroDiverso), '-', ''), '.', ''), '/', '') = @NumeroDiverso");
                    SqlCommand comando = new SqlCommand(queryCampos.ToString(), bd.conn)
                    {
                        Parameters = {
                                    new SqlParameter("@NumeroDiverso", Fn.RemoveSpecialCharactersExtension(NumeroDiverso)),
                                    }
                    };

                    SqlDataReader myReader1 = comando.ExecuteReader();

                    // Only one Read is issued, so just the first row is examined. A DBNull value
                    // leaves the result at 0.
                    if (myReader1.HasRows)
                    {

                        if (myReader1.Read())
                        {

                            if (myReader1["CodSolicitacao"] != DBNull.Value)

                                nSol = Convert.ToInt32(myReader1["CodSolicitacao"]);
                        }
                    }

                    // On success the reader, the command and the connection are closed in that
                    // order. The inner catch closes the connection and reports 0. The outer catch
                    // covers failures while creating the BDConn, before any connection exists.
                    myReader1.Close();

                    comando.Dispose();

                    bd.conn.Close();
                }
                catch (Exception)
                {
                    nSol = 0;
                    bd.conn.Close();
                }
            }
            catch (Exception)
            {
                nSol = 0;
            }

            return nSol;
        }


        /// <summary>
        /// Returns the Id of the TbNaturezaJuridica row whose Descricao equals desc exactly. The
        /// declared type is int?, but the value returned is the local int, so callers get 0, never
        /// null, for no match, a NULL Id, or an error. Example: a description stored once with Id 4
        /// returns 4.
        /// </summary>
        public int? GetIdNaturezaJuridicaByDesc(string desc)
        {

            int IdNaturezaJuridica = 0;
            

            try
            {
                BDConn bd;
                bd = new BDConn(new BDConn().CriarConexaoEntity());


                try
                {
                    bd.conn.Open();
                    StringBuilder queryCampos = new StringBuilder();
                   
                    // There is no TOP or ORDER BY. If several rows share a description, the single
                    // Read below takes whichever row the server returns first.
                    queryCampos.Append("SELECT Id from TbNaturezaJuridica where Descricao = @desc ");
                    SqlCommand comando = new SqlCommand(queryCampos.ToString(), bd.conn)
                    {
                        Parameters = {

                                    new SqlParameter("@desc", desc)
                                    }
                    };

                    SqlDataReader myReader1 = comando.ExecuteReader();

                    if (myReader1.HasRows)
                    {

                        if (myReader1.Read())
                        {

                            if (myReader1["Id"] != DBNull.Value)

                                IdNaturezaJuridica = Convert.ToInt32(myReader1["Id"]);
                        }
                    }

                    myReader1.Close();

                    comando.Dispose();

                    bd.conn.Close();
                }
                catch (Exception)
                {
                    // Errors after the BDConn exists are reported as 0, the same value as "not
                    // found", and the connection is closed.
                    IdNaturezaJuridica = 0;
                    bd.conn.Close();
                }
            }
            catch (Exception)
            {
                IdNaturezaJuridica = 0;
            }

            return IdNaturezaJuridica;
        }


        /// <summary>
        /// Looks up the link row between a client and a nucleus and returns its Id, or 0 when the
        /// pair is absent, the Id is NULL, or the query fails. A nonzero result therefore means the
        /// pair exists. Like the lookup above, it is declared int? but yields an int.
        /// </summary>
        public int? ChecaClienteNucleo(int codCLiente, int codNucleo)
        {

            int IdClienteNucleo = 0;


            try
            {
                BDConn bd;
                bd = new BDConn(new BDConn().CriarConexaoEntity());


                try
                {
                    bd.conn.Open();
                    StringBuilder queryCampos = new StringBuilder();

                    // Both ids are matched exactly. Only the first row read is used if the pair
                    // appears more than once.
                    queryCampos.Append("select Id from TbClientesNucleos where IdCliente = @CodCLiente AND IdNucleo = @IdNucleo ");
                    SqlCommand comando = new SqlCommand(queryCampos.ToString(), bd.conn)
                    {
                        Parameters = {

                                    new SqlParameter("@CodCLiente", codCLiente),
                                    new SqlParameter("@IdNucleo", codNucleo)
                                    }
                    };

                    SqlDataReader myReader1 = comando.ExecuteReader();

                    if (myReader1.HasRows)
                    {

                        if (myReader1.Read())
                        {

                            if (myReader1["Id"] != DBNull.Value)

                                IdClienteNucleo = Convert.ToInt32(myReader1["Id"]);
                        }
                    }

                    myReader1.Close();

                    comando.Dispose();

                    bd.conn.Close();
                }
                catch (Exception)
                {
                    // Any failure while querying is folded into 0 and the connection is closed.
                    IdClienteNucleo = 0;
                    bd.conn.Close();
                }
            }
            catch (Exception)
            {
                IdClienteNucleo = 0;
            }

            return IdClienteNucleo;
        }


        /// <summary>
        /// Same lookup as the NumeroDiverso search, but on NumProcessoCNJ. The stored value is
        /// trimmed and stripped of '-', '.' and '/' before comparison, so "1234-56.7" matches
        /// "1234567". It returns the first CodSolicitacao found, or 0.
        /// </summary>
        public int GetNumeroSolicitacaoByCNJ(string numProcessoCNJ)
        {

            int nSol = 0;
            

            try
            {
                BDConn bd;
                bd = new BDConn(new BDConn().CriarConexaoEntity());

                funcoes Fn = new funcoes();

                try
                {
                    bd.conn.Open();
                    StringBuilder queryCampos = new StringBuilder();
                    // Null input is passed through untrimmed. A non-null value is trimmed and then
                    // cleaned twice before it reaches the parameter.
                    numProcessoCNJ = Fn.RemoveSpecialCharactersExtension(numProcessoCNJ != null ? numProcessoCNJ.Trim() : numProcessoCNJ);
                    queryCampos.Append("select TOP 1 CodSolicitacao from tbItensSolicitacoesCadastro where Replace(Replace(Replace(Trim(NumProcessoCNJ), '-', ''), '.', ''), '/', '') = @NumProcessoCNJ");
                    SqlCommand comando = new SqlCommand(queryCampos.ToString(), bd.conn)
                    {
                        Parameters = {
                                    new SqlParameter("@NumProcessoCNJ", Fn.RemoveSpecialCharactersExtension(numProcessoCNJ)),
                                    }
                    };

                    SqlDataReader myReader1 = comando.ExecuteReader();

                    if (myReader1.HasRows)
                    {

                        if (myReader1.Read())
                        {

                            // A NULL CodSolicitacao leaves nSol at 0, the same result as no match.
                            if (myReader1["CodSolicitacao"] != DBNull.Value)

                                nSol = Convert.ToInt32(myReader1["CodSolicitacao"]);
                        }
                    }

                    myReader1.Close();

                    comando.Dispose();

                    bd.conn.Close();
                }
                catch (Exception)
                {
                    // The inner catch resets the result and closes the connection that was opened
                    // above.
                    nSol = 0;
                    bd.conn.Close();
                }
            }
            catch (Exception)
            {
                nSol = 0;
            }

            return nSol;
        }
    }
}
