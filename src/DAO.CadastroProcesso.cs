/*
 * Writes new processes, parties, process-party links and opposing parties to SQL Server, and looks
 * up parties, opposing parties, client parties and lawyers by name, document or id. Each method
 * builds its own BDConn, runs one parameterized SqlCommand and closes the connection, so the
 * methods share no state. Insert methods return the identity from SELECT SCOPE_IDENTITY(), or -1
 * after failure. Lookups return 0, or an empty Parte, when nothing matches or an error occurs.
 * InserePartesProcesso needs a process id and a party id, so the inserts or lookups that yield
 * them must run first.
 */
using Dapper;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using ralsaRa.Model;
using ralsaRa.Model.Cadastros;

namespace ralsaRa.Model
{
    public partial class DAO
    {
        /// <summary>
        /// Inserts one TbProcessos row and returns its identity, retrying the whole attempt after
        /// any exception until ten attempts have failed. On the tenth failure it writes the
        /// exception to a dated log file and returns -1. Optional ids that are null, 0 or negative
        /// are stored as NULL.
        /// </summary>
        public int InsereProcesso(Processo novoProcesso, int? codAdvogado, 
            int? codCorrespondente, int? codJurisdicao, int? codTipoSegmento, 
            int? idCliente, int? idComarca, int? idMotEstrategico, int? idNucleo, 
            int? idTipoProcesso, string userCadastro, int? codSolicitacao, string poloEscritorio = "", int? codNaturezaJuridica = null)
        {
            // ret stays 0 until ExecuteScalar succeeds or the tenth failure sets it to -1.
            int ret = 0;
            // sair ends the do-while loop and contTry counts failed attempts. Only success or the
            // tenth failure sets sair.
            bool sair = false;
            int contTry = 0;
            do
            {
                // A new connection wrapper is built on every pass, so a retry never reuses the
                // connection object from a failed attempt.
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    funcoes fn = new funcoes();

                    // If the first Open throws, the pool is cleared and Open is tried once more. A
                    // second failure falls to the outer catch and counts as one attempt.
                    try
                    {
                        conexao.conn.Open();
                    }
                    catch
                    {
                        SqlConnection.ClearPool(conexao.conn);
                        conexao.conn.Close();
                        conexao.conn.Open();
                    }

                    // The INSERT and SELECT SCOPE_IDENTITY() run as one batch on this connection,
                    // so the value read is the identity created in this scope. @Polo feeds the
                    // PosicaoFC column and @idnaturezajuridica feeds idnaturezajuridica.
                    using (SqlCommand cmdTarefa = new SqlCommand($@"INSERT INTO [dbo].[TbProcessos] (ResumoProcesso, CodAdvogado, CodCitacao, CodCorrespondente, CodJurisdicao, CodTipoSegmento, ControleCliente, DtAjuizamento, DtCadastro, DtTerceirizacao, Estrategico, IdCliente, IdComarca, IdMotEstrategico, IdNucleo, IdTipoProcesso, NumProcesso,NumProcessoCNJ, NumProcessoNovo, Obs, ProcEletronico, Status, UserCadastro, Vara, VlrCausa, CodSolicitacao,CodMateria,IdSistemaTJ, PosicaoFC, idnaturezajuridica, DtCitacao, IdExterno)
                                                VALUES (@ResumoProcesso, @CodAdvogado, @CodCitacao, @CodCorrespondente, @CodJurisdicao, @CodTipoSegmento, @ControleCliente, @DtAjuizamento, @DtCadastro, @DtTerceirizacao, @Estrategico, @IdCliente, @IdComarca, @IdMotEstrategico, @IdNucleo, @IdTipoProcesso, @NumProcesso,@NumProcessoCNJ, @NumProcessoNovo, @Obs, @ProcEletronico, @Status, @UserCadastro, @Vara, @VlrCausa, @CodSolicitacao,@CodMateria,@IdSistemaTJ,@Polo,@idnaturezajuridica,@DtCitacao,@IdExterno) SELECT SCOPE_IDENTITY()", conexao.conn))
                    {
                        cmdTarefa.Parameters.Add(new SqlParameter("@Citacao", novoProcesso.Citacao));
                        cmdTarefa.Parameters.Add(new SqlParameter("@ResumoProcesso", novoProcesso.ResumoProcesso));
                        // DtCitacao is a string. When it has text it is parsed with the current
                        // culture and sent as "yyyy-MM-dd HH:mm:ss" text. Otherwise it is null,
                        // which the loop below turns into NULL.
                        cmdTarefa.Parameters.Add(new SqlParameter("@DtCitacao", (!string.IsNullOrEmpty(novoProcesso.DtCitacao) ? Convert.ToDateTime(novoProcesso.DtCitacao).ToString("yyyy-MM-dd HH:mm:ss") : null)));
                        // CodMateria stays a string. Convert.ToInt32 is only used to test that it
                        // is positive, so "0" or "-3" becomes NULL. A non-numeric value throws and
                        // counts as a failed attempt.
                        cmdTarefa.Parameters.Add(new SqlParameter("@CodMateria", (!string.IsNullOrEmpty(novoProcesso.CodMateria) && Convert.ToInt32(novoProcesso.CodMateria) > 0 ? novoProcesso.CodMateria : null)));
                        // CodCitacao depends only on whether Citacao has text: any non-empty value
                        // gives 2, while null or "" gives 1.
                        cmdTarefa.Parameters.Add(new SqlParameter("@CodCitacao", (!string.IsNullOrEmpty(novoProcesso.Citacao) ? 2 : 1)));
                        // A lifted comparison on int? is false for null, so null, 0 and negatives
                        // all map to null here. For example, codAdvogado = 0 becomes null, then
                        // DBNull.Value, then a NULL column. The same rule applies to every
                        // optional id below.
                        cmdTarefa.Parameters.Add(new SqlParameter("@CodAdvogado", (codAdvogado > 0 ? codAdvogado : null)));
                        cmdTarefa.Parameters.Add(new SqlParameter("@CodCorrespondente", (codCorrespondente > 0 ? codCorrespondente : null)));
                        cmdTarefa.Parameters.Add(new SqlParameter("@CodJurisdicao", (codJurisdicao > 0 ? codJurisdicao : null)));
                        cmdTarefa.Parameters.Add(new SqlParameter("@CodTipoSegmento", (codTipoSegmento > 0 ? codTipoSegmento : null)));
                        // ControleCliente and the three process numbers below are sent as given. A
                        // null among them becomes NULL through the loop.
                        cmdTarefa.Parameters.Add(new SqlParameter("@ControleCliente", novoProcesso.ControleCliente));
                        cmdTarefa.Parameters.Add(new SqlParameter("@DtAjuizamento", Convert.ToDateTime(novoProcesso.DtDistribuicao).ToString("yyyy-MM-dd HH:mm:ss")));
                        // DtCadastro keeps only the date part, while DtAjuizamento above keeps the
                        // time of day.
                        cmdTarefa.Parameters.Add(new SqlParameter("@DtCadastro", Convert.ToDateTime(novoProcesso.DtCadastro).ToString("yyyy-MM-dd")));
                        cmdTarefa.Parameters.Add(new SqlParameter("@DtTerceirizacao", (!string.IsNullOrEmpty(novoProcesso.DtTerceirizacao) ? Convert.ToDateTime(novoProcesso.DtTerceirizacao).ToString("yyyy-MM-dd") : null)));
                        // Only the exact string "Sim" is kept. "sim", "SIM", null or anything else
                        // is stored as "Nao".
                        cmdTarefa.Parameters.Add(new SqlParameter("@Estrategico", (novoProcesso.ProcEstrategico == "Sim" ? "Sim" : "Nao")));
                        cmdTarefa.Parameters.Add(new SqlParameter("@IdCliente", (idCliente > 0 ? idCliente : null)));
                        cmdTarefa.Parameters.Add(new SqlParameter("@IdComarca", (idComarca > 0 ? idComarca : null)));
                        cmdTarefa.Parameters.Add(new SqlParameter("@IdMotEstrategico", (idMotEstrategico > 0 ? idMotEstrategico : null)));
                        cmdTarefa.Parameters.Add(new SqlParameter("@IdNucleo", (idNucleo > 0 ? idNucleo : null)));
                        cmdTarefa.Parameters.Add(new SqlParameter("@IdTipoProcesso", (idTipoProcesso > 0 ? idTipoProcesso : null)));
                        cmdTarefa.Parameters.Add(new SqlParameter("@NumProcesso", novoProcesso.NumProcesso));
                        cmdTarefa.Parameters.Add(new SqlParameter("@NumProcessoCNJ", novoProcesso.NumProcessoCNJ));
                        cmdTarefa.Parameters.Add(new SqlParameter("@NumProcessoNovo", novoProcesso.NumProcessoNovo));
                        cmdTarefa.Parameters.Add(new SqlParameter("@Obs", novoProcesso.Observacao));
                        // Same exact-match rule as Estrategico: anything but "Sim" is stored as
                        // "Nao".
                        cmdTarefa.Parameters.Add(new SqlParameter("@ProcEletronico", (novoProcesso.ProcEletronico == "Sim" ? "Sim" : "Nao")));
                        // Every process inserted here starts with Status 1.
                        cmdTarefa.Parameters.Add(new SqlParameter("@Status", 1));
                        cmdTarefa.Parameters.Add(new SqlParameter("@UserCadastro", userCadastro));
                        // Vara becomes NULL when it is empty or holds the text "null" in any
                        // casing. Any other value goes through RemoveSpecialCharactersExtension
                        // before it is stored.
                        cmdTarefa.Parameters.Add(new SqlParameter("@Vara", (!string.IsNullOrEmpty(novoProcesso.Vara) && novoProcesso.Vara.ToLower() != "null" ? fn.RemoveSpecialCharactersExtension(novoProcesso.Vara) : null)));
                        // The (int?) cast gives the conditional a nullable type so null can be one
                        // branch. A zero or negative IdSistemaTJ becomes NULL.
                        cmdTarefa.Parameters.Add(new SqlParameter("@IdSistemaTJ", novoProcesso.IdSistemaTJ <= 0 ? null : (int?)novoProcesso.IdSistemaTJ));
                        // The default poloEscritorio of "" is stored as an empty string, not NULL.
                        // Only a null argument becomes NULL.
                        cmdTarefa.Parameters.Add(new SqlParameter("@Polo", poloEscritorio));
                        cmdTarefa.Parameters.Add(new SqlParameter("@IdExterno", novoProcesso.IdExterno));
                        // An explicit codNaturezaJuridica takes precedence over the model's
                        // IdNaturezaJuridica. When both are null, DBNull.Value is sent directly.
                        cmdTarefa.Parameters.Add(new SqlParameter("@idnaturezajuridica", codNaturezaJuridica ?? novoProcesso.IdNaturezaJuridica ?? (object)DBNull.Value));

                        // ValorCausa is rewritten on the caller's Processo object, so the comma
                        // form stays on it after the call. A retry finds no dots left to replace.
                        if (!string.IsNullOrEmpty(novoProcesso.ValorCausa))
                        {
                            novoProcesso.ValorCausa = novoProcesso.ValorCausa.Replace(".", ",");
                        }

                        double VlrCausa = Convert.ToDouble(novoProcesso.ValorCausa);

                        cmdTarefa.Parameters.Add(new SqlParameter("@VlrCausa", VlrCausa));
                        cmdTarefa.Parameters.Add(new SqlParameter("@CodSolicitacao", codSolicitacao));

                        // ADO.NET treats a parameter whose Value is null as not supplied, and the
                        // command fails. Each null is therefore replaced with DBNull.Value, which
                        // sends SQL NULL.
                        foreach (var sqlParameter in cmdTarefa.Parameters)
                        {
                            if (((SqlParameter)sqlParameter).Value == null)
                            {
                                ((SqlParameter)sqlParameter).Value = DBNull.Value;
                            }
                        }

                        cmdTarefa.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                        // ExecuteScalar reads the single value from SELECT SCOPE_IDENTITY(), a
                        // decimal, which Convert.ToInt32 turns into the new row's id.
                        ret = Convert.ToInt32(cmdTarefa.ExecuteScalar());
                    }

                    // Clearing the pool before Close makes the connection get discarded rather
                    // than returned to the pool.
                    SqlConnection.ClearPool(conexao.conn);
                    conexao.conn.Close();
                    // sair is set only after the insert and Close succeed. An exception from
                    // ClearPool or Close therefore also counts as a failed attempt and runs the
                    // INSERT again.
                    sair = true;
                }

                catch (Exception ex)
                {
                    // Close does nothing on a connection that never opened, so this runs safely
                    // whichever step threw.
                    conexao.conn.Close();
                    contTry += 1;
                    // Earlier failures loop straight back with no delay. Only the tenth one stops
                    // the loop.
                    if (contTry == 10)
                    {
                        sair = true;
                        try
                        {
                            // The log path is
                            // ~/Content/LogsPayLoad/<dd-MM-yyyy>/erro_cadastro_processo/detalheErro.txt,
                            // resolved through HttpContext.Current. Outside a web request the
                            // resulting exception is swallowed by the empty catch.
                            DateTime dtHoje = DateTime.Now;
                            if (!System.IO.Directory.Exists(System.Web.HttpContext.Current.Server.MapPath(@"~/Content/LogsPayLoad/" + dtHoje.ToString("dd-MM-yyyy") + "/erro_cadastro_processo")))
                            {
                                System.IO.Directory.CreateDirectory(System.Web.HttpContext.Current.Server.MapPath(@"~/Content/LogsPayLoad/" + dtHoje.ToString("dd-MM-yyyy") + "/erro_cadastro_processo"));
                            }
                            string diretorioArq = @"~/Content/LogsPayLoad/" + dtHoje.ToString("dd-MM-yyyy") + "/erro_cadastro_processo/detalheErro.txt";
                            if (!System.IO.File.Exists(System.Web.HttpContext.Current.Server.MapPath(diretorioArq)))
                                System.IO.File.Create(System.Web.HttpContext.Current.Server.MapPath(diretorioArq)).Dispose();
                            string textoErro = "Ex:" + ex.ToString() + ". Messagem:" + (ex.Message != null ? ex.Message : "Não informado");
                            // WriteAllText overwrites the file, so it holds only the latest logged
                            // failure for that day.
                            System.IO.File.WriteAllText(System.Web.HttpContext.Current.Server.MapPath(diretorioArq), textoErro);
                        }
                        catch { }
                        // -1 is set after the logging block, so it is returned even when logging
                        // itself failed.
                        ret = -1;
                    }
                }

            } while (!sair);

            return ret;
        }
        /// <summary>
        /// Links a party to a process in tbPartesProcessos and returns the new row's identity. It
        /// makes a single attempt: any exception, including a null tipoParte, yields -1.
        /// </summary>
        public int InserePartesProcesso(int idProc, int idParte, string tipoParte, bool cliente, int? codParteContraria, bool parteContrariaPrincipal)
        {
            int ret = 0;

            BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());
            try
            {
                // Same reopen pattern as InsereProcesso: one pool clear and a second Open, after
                // which an error goes to the catch.
                try
                {
                    conexao.conn.Open();
                }
                catch
                {
                    SqlConnection.ClearPool(conexao.conn);
                    conexao.conn.Close();
                    conexao.conn.Open();
                }

                using (SqlCommand cmdTarefa = new SqlCommand(@"INSERT INTO [dbo].[tbPartesProcessos] (IdProc, IdParte, Status, Cliente, CodParteContraria,ParteContrariaPrincipal)
                                    VALUES (@IdProc, @IdParte, @Status, @Cliente, @CodParteContraria,@ParteContrariaPrincipal) SELECT SCOPE_IDENTITY()", conexao.conn))
                {
                    cmdTarefa.Parameters.Add(new SqlParameter("@IdProc", idProc));
                    cmdTarefa.Parameters.Add(new SqlParameter("@IdParte", idParte));
                    // The Status column receives tipoParte upper-cased, so "x" is stored as "X".
                    cmdTarefa.Parameters.Add(new SqlParameter("@Status", tipoParte.ToUpper()));
                    cmdTarefa.Parameters.Add(new SqlParameter("@Cliente", cliente));
                    cmdTarefa.Parameters.Add(new SqlParameter("@ParteContrariaPrincipal", parteContrariaPrincipal));
                    // A null, 0 or negative codParteContraria becomes NULL after the loop below.
                    cmdTarefa.Parameters.Add(new SqlParameter("@CodParteContraria", (codParteContraria > 0 ? codParteContraria : null)));

                    // Replaces null values with DBNull.Value so ADO.NET sends NULL instead of
                    // reporting the parameter as missing.
                    foreach (var sqlParameter in cmdTarefa.Parameters)
                    {
                        if (((SqlParameter)sqlParameter).Value == null)
                        {
                            ((SqlParameter)sqlParameter).Value = DBNull.Value;
                        }
                    }

                    cmdTarefa.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    ret = Convert.ToInt32(cmdTarefa.ExecuteScalar());
                }

                SqlConnection.ClearPool(conexao.conn);
                conexao.conn.Close();
            }

            catch (Exception ex)
            {
                conexao.conn.Close();
                ret = -1;
            }

            return ret;
        }

        /// <summary>
        /// Inserts a party into tbPartes with codUserCadastro and today's date, returning the new
        /// identity. Any exception, such as a null NomeParte reaching Trim, returns -1.
        /// </summary>
        public int InsereParte(Parte novaParte, int codUserCadastro)
        {
            int ret = 0;

            BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());
            try
            {
                funcoes fn = new funcoes();
                try
                {
                    conexao.conn.Open();
                }
                catch
                {
                    SqlConnection.ClearPool(conexao.conn);
                    conexao.conn.Close();
                    conexao.conn.Open();
                }

                using (SqlCommand cmdTarefa = new SqlCommand(@"INSERT INTO [dbo].[tbPartes] (NomeParte, Doc, TipoDev, DtNasc, Filiacao, Endereco, Num_Res, Compl_Res, Bairro, Cidade, UF, CEP, Email, Fone1, IdUserCadastra, DtCadastra, StatusRegistro, IdExterno)
                                    VALUES (@NomeParte, @Doc, @TipoDev, @DtNasc, @Filiacao, @Endereco, @Num_Res, @Compl_Res, @Bairro, @Cidade, @UF, @CEP, @Email, @Fone1, @IdUserCadastra, @DtCadastra, @StatusRegistro, @IdExterno) SELECT SCOPE_IDENTITY()", conexao.conn))
                {
                    cmdTarefa.Parameters.Add(new SqlParameter("@NomeParte", novaParte.NomeParte.Trim()));

                    // The document is cleaned once here. The cleaned value is both stored and used
                    // to choose TipoDev.
                    string docParte = !string.IsNullOrEmpty(novaParte.DocParte) ? fn.RemoveSpecialCharactersExtension(novaParte.DocParte) : null;
                    cmdTarefa.Parameters.Add(new SqlParameter("@Doc", docParte));
                    // TipoDev is "F" when the cleaned document has 1 to 11 characters and "J"
                    // otherwise, including when there is no document. For example, 11 characters
                    // gives "F" and 14 gives "J".
                    cmdTarefa.Parameters.Add(new SqlParameter("@TipoDev", (!string.IsNullOrEmpty(docParte) && docParte.Length <= 11 ? "F" : "J")));
                    // A null birth date is added as a null value and becomes NULL in the loop. Any
                    // other value is parsed and sent as "yyyy-MM-dd" text on a DateTime-typed
                    // parameter, which drops the time.
                    if (novaParte.DtNascimento == null)
                    {
                        cmdTarefa.Parameters.Add(new SqlParameter("@DtNasc", novaParte.DtNascimento));
                    }
                    else
                    {
                        SqlParameter parameter = new SqlParameter("@DtNasc", System.Data.SqlDbType.DateTime);
                        parameter.Value = Convert.ToDateTime(novaParte.DtNascimento).ToString("yyyy-MM-dd");
                        cmdTarefa.Parameters.Add(parameter);
                    }

                    cmdTarefa.Parameters.Add(new SqlParameter("@Filiacao", novaParte.Filiacao));
                    cmdTarefa.Parameters.Add(new SqlParameter("@Endereco", novaParte.Endereco));
                    cmdTarefa.Parameters.Add(new SqlParameter("@Num_Res", novaParte.NumEndereco));
                    cmdTarefa.Parameters.Add(new SqlParameter("@Compl_Res", novaParte.Complemento));
                    cmdTarefa.Parameters.Add(new SqlParameter("@Bairro", novaParte.Bairro));
                    cmdTarefa.Parameters.Add(new SqlParameter("@Cidade", novaParte.Cidade));
                    cmdTarefa.Parameters.Add(new SqlParameter("@UF", novaParte.UFCidade));
                    cmdTarefa.Parameters.Add(new SqlParameter("@CEP", novaParte.CEP));
                    cmdTarefa.Parameters.Add(new SqlParameter("@Email", novaParte.Email));
                    cmdTarefa.Parameters.Add(new SqlParameter("@Fone1", novaParte.Telefone));
                    cmdTarefa.Parameters.Add(new SqlParameter("@IdUserCadastra", codUserCadastro));
                    // DtCadastra is today's date sent as "yyyy-MM-dd" text on a DateTime
                    // parameter, so it is stored at midnight.
                    SqlParameter parameter2 = new SqlParameter("@DtCadastra", System.Data.SqlDbType.DateTime);
                    parameter2.Value = DateTime.Now.ToString("yyyy-MM-dd");
                    cmdTarefa.Parameters.Add(parameter2);
                    // Parties inserted here always start with StatusRegistro true.
                    cmdTarefa.Parameters.Add(new SqlParameter("@StatusRegistro", true));
                    cmdTarefa.Parameters.Add(new SqlParameter("@IdExterno", novaParte.IdExterno));

                    foreach (var sqlParameter in cmdTarefa.Parameters)
                    {
                        if (((SqlParameter)sqlParameter).Value == null)
                        {
                            ((SqlParameter)sqlParameter).Value = DBNull.Value;
                        }
                    }

                    cmdTarefa.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    // The identity from SELECT SCOPE_IDENTITY() comes back as a decimal and is
                    // converted to int.
                    ret = Convert.ToInt32(cmdTarefa.ExecuteScalar());
                }

                SqlConnection.ClearPool(conexao.conn);
                conexao.conn.Close();
            }

            catch (Exception ex)
            {
                conexao.conn.Close();
                ret = -1;
            }

            return ret;
        }

        /// <summary>
        /// Inserts an opposing party with its name trimmed and returns the new identity. Any
        /// exception, such as a null name, returns -1.
        /// </summary>
        public int InsereParteContraria(string nomeParteContraria, string oabParteContraria, int codUserCadastro)
        {
            int ret = 0;

            BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());
            try
            {
                try
                {
                    conexao.conn.Open();
                }
                catch
                {
                    SqlConnection.ClearPool(conexao.conn);
                    conexao.conn.Close();
                    conexao.conn.Open();
                }

                using (SqlCommand cmdTarefa = new SqlCommand(@"INSERT INTO [dbo].[tbParteContraria] (DescParteContraria, OAB, IdUserCadastra, DtCadastra)
                                    VALUES (@DescParteContraria, @OAB, @IdUserCadastra, @DtCadastra) SELECT SCOPE_IDENTITY()", conexao.conn))
                {
                    cmdTarefa.Parameters.Add(new SqlParameter("@DescParteContraria", nomeParteContraria.Trim()));
                    cmdTarefa.Parameters.Add(new SqlParameter("@OAB", oabParteContraria));
                    cmdTarefa.Parameters.Add(new SqlParameter("@IdUserCadastra", codUserCadastro));
                    // Unlike InsereParte, DtCadastra here keeps the full current date and time.
                    cmdTarefa.Parameters.Add(new SqlParameter("@DtCadastra", DateTime.Now));

                    foreach (var sqlParameter in cmdTarefa.Parameters)
                    {
                        if (((SqlParameter)sqlParameter).Value == null)
                        {
                            ((SqlParameter)sqlParameter).Value = DBNull.Value;
                        }
                    }

                    cmdTarefa.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                    ret = Convert.ToInt32(cmdTarefa.ExecuteScalar());
                }

                SqlConnection.ClearPool(conexao.conn);
                conexao.conn.Close();
            }

            catch (Exception ex)
            {
                conexao.conn.Close();
                ret = -1;
            }

            return ret;
        }

        /// <summary>
        /// Finds a tbPartes id by exact name, narrowed by document when one is given. Returns 0
        /// when nothing matches or on any error.
        /// </summary>
        public int GetParteByNomeAndDoc(string nomeParte, string docParte)
        {
            int ret = 0;

            // The outer try also covers building BDConn, so a failure to create the connection
            // also returns 0.
            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());
                funcoes fn = new funcoes();

                try
                {
                    conexao.conn.Open();

                    var docFormatado = "";

                    StringBuilder query = new StringBuilder();
                    // TOP 1 without ORDER BY returns one row when several match, with no fixed
                    // choice among them.
                    query.Append("select TOP 1 IdParte from tbPartes where NomeParte = @nomeParte");
                    // The document clause accepts either the raw text or the cleaned form, so a
                    // row stored with or without punctuation still matches. Without a document the
                    // search uses the name alone.
                    if (!string.IsNullOrEmpty(docParte))
                    {
                        docFormatado = fn.RemoveSpecialCharactersExtension(docParte);
                        query.Append(" and (DOC = @docParte OR DOC = @docFormatado)");
                    }

                    SqlCommand cmd = new SqlCommand(query.ToString(), conexao.conn);

                    cmd.Parameters.Add(new SqlParameter("@nomeParte", nomeParte));
                    // These parameters are added only under the same condition that appended the
                    // clause using them, keeping placeholders and parameters in step.
                    if (!string.IsNullOrEmpty(docParte))
                    {
                        cmd.Parameters.Add(new SqlParameter("@docParte", docParte));
                    }
                    if (!string.IsNullOrEmpty(docParte))
                    {
                        cmd.Parameters.Add(new SqlParameter("@docFormatado", docFormatado));
                    }

                    var reader = cmd.ExecuteReader();

                    // Read returns false when no row matched, leaving ret at 0.
                    if (reader.HasRows && reader.Read())
                    {
                        if (DBNull.Value != reader["IdParte"]) { ret = Convert.ToInt32(reader["IdParte"]); }
                    }

                    reader.Close();
                    cmd.Dispose();
                    conexao.conn.Close();
                }
                catch (Exception ex)
                {
                    conexao.conn.Close();
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Returns the given IdParte when that row exists in tbPartes and 0 otherwise, so it acts
        /// as an existence check. For example, 42 present gives 42 and 42 missing gives 0.
        /// </summary>
        public int GetParteByIdParte(int IdParte)
        {
            int ret = 0;

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());
                try
                {
                    conexao.conn.Open();

                    StringBuilder query = new StringBuilder();
                    query.Append("select TOP 1 IdParte from tbPartes where IdParte = @IdParte");

                    SqlCommand cmd = new SqlCommand(query.ToString(), conexao.conn);

                    cmd.Parameters.Add(new SqlParameter("@IdParte", IdParte));

                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows && reader.Read())
                    {
                        if (DBNull.Value != reader["IdParte"]) { ret = Convert.ToInt32(reader["IdParte"]); }
                    }

                    reader.Close();
                    cmd.Dispose();
                    conexao.conn.Close();
                }
                catch (Exception ex)
                {
                    conexao.conn.Close();
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }
        /// <summary>
        /// Returns the first party with a client link (Cliente = 1) in tbPartesProcessos whose name
        /// matches, filling only CodParte, NomeParte and DocParte. When nothing matches or an error
        /// occurs, the empty Parte created here is returned, never null.
        /// </summary>
        public Parte GetParteClienteByNome(string nomeParte)
        {
            Parte ret = new Parte();

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());
                try
                {
                    conexao.conn.Open();

                    StringBuilder query = new StringBuilder();
                    // Latin1_General_CI_AI ignores case and accents, so "jose" matches "José".
                    // LIKE applies only wildcards the caller puts in nomeParte; without % the
                    // whole name must match. The join can repeat a party with several client
                    // links, but TOP 1 keeps one row.
                    query.Append(@"select top 1 p.IdParte, p.NomeParte, p.Doc  from tbPartes p inner join tbpartesprocessos pp on p.idparte = pp.idparte
                                    where p.NomeParte COLLATE Latin1_General_CI_AI LIKE @nomeParte and pp.Cliente = 1");

                    SqlCommand cmd = new SqlCommand(query.ToString(), conexao.conn);

                    cmd.Parameters.Add(new SqlParameter("@nomeParte", nomeParte));

                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows && reader.Read())
                    {
                        // Each column is copied only when not NULL, so a NULL Doc leaves DocParte
                        // at its default.
                        if (DBNull.Value != reader["IdParte"]) { ret.CodParte = Convert.ToInt32(reader["IdParte"]); }
                        if (DBNull.Value != reader["NomeParte"]) { ret.NomeParte = (string)reader["NomeParte"]; }
                        if (DBNull.Value != reader["Doc"]) { ret.DocParte = (string)reader["Doc"]; }
                    }

                    reader.Close();
                    cmd.Dispose();
                    conexao.conn.Close();
                }
                catch (Exception ex)
                {
                    conexao.conn.Close();
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }
        /// <summary>
        /// Same lookup pattern as GetParteByNomeAndDoc, run on tbParteContraria with docParte
        /// compared to the OAB column in raw or cleaned form. Returns CodParteContraria, or 0 on no
        /// match or error.
        /// </summary>
        public int GetParteContrariaByNomeAndDoc(string nomeParte, string docParte)
        {
            int ret = 0;

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());
                funcoes fn = new funcoes();

                try
                {
                    conexao.conn.Open();

                    var docFormatado = "";

                    StringBuilder query = new StringBuilder();
                    query.Append("select TOP 1 CodParteContraria from tbParteContraria where DescParteContraria = @nomeParte");
                    if (!string.IsNullOrEmpty(docParte))
                    {
                        docFormatado = fn.RemoveSpecialCharactersExtension(docParte);
                        query.Append(" and (OAB = @docParte OR OAB = @docFormatado)");
                    }

                    SqlCommand cmd = new SqlCommand(query.ToString(), conexao.conn);

                    cmd.Parameters.Add(new SqlParameter("@nomeParte", nomeParte));
                    if (!string.IsNullOrEmpty(docParte))
                    {
                        cmd.Parameters.Add(new SqlParameter("@docParte", docParte));
                    }
                    if (!string.IsNullOrEmpty(docParte))
                    {
                        cmd.Parameters.Add(new SqlParameter("@docFormatado", docFormatado));
                    }

                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows && reader.Read())
                    {
                        if (DBNull.Value != reader["CodParteContraria"]) { ret = Convert.ToInt32(reader["CodParteContraria"]); }
                    }

                    reader.Close();
                    cmd.Dispose();
                    conexao.conn.Close();
                }
                catch (Exception ex)
                {
                    conexao.conn.Close();
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Finds a lawyer's CodAdvogado by exact name, adding OAB and Seccional filters only when
        /// those arguments are non-empty. Returns 0 when none matches or on any error.
        /// </summary>
        public int GetAdvogadoByNome(string advogadoResponsavel, string oabAdvogadoResponsavel, string ufOABAdvogadoResponsavel)
        {
            int ret = 0;

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();

                    StringBuilder query = new StringBuilder();
                    query.Append("select TOP 1 CodAdvogado from tbAdvogados where NomeAdvogado = @NomeAdvogado");
                    if (!string.IsNullOrEmpty(oabAdvogadoResponsavel))
                    {
                        // Unlike the party lookups, the OAB value is compared only as given, with
                        // no cleaned variant.
                        query.Append(" and OAB = @oabAdvogadoResponsavel");
                    }
                    if (!string.IsNullOrEmpty(ufOABAdvogadoResponsavel))
                    {
                        query.Append(" and Seccional = @ufOABAdvogadoResponsavel");
                    }

                    SqlCommand cmd = new SqlCommand(query.ToString(), conexao.conn);

                    cmd.Parameters.Add(new SqlParameter("@NomeAdvogado", advogadoResponsavel));
                    // Each optional parameter is added under the same condition as its clause, so
                    // the query never references a missing parameter.
                    if (!string.IsNullOrEmpty(oabAdvogadoResponsavel))
                    {
                        cmd.Parameters.Add(new SqlParameter("@oabAdvogadoResponsavel", oabAdvogadoResponsavel));
                    }
                    if (!string.IsNullOrEmpty(ufOABAdvogadoResponsavel))
                    {
                        cmd.Parameters.Add(new SqlParameter("@ufOABAdvogadoResponsavel", ufOABAdvogadoResponsavel));
                    }

                    var reader = cmd.ExecuteReader();

                    if (reader.HasRows && reader.Read())
                    {
                        if (DBNull.Value != reader["CodAdvogado"]) { ret = Convert.ToInt32(reader["CodAdvogado"]); }
                    }

                    reader.Close();
                    cmd.Dispose();
                    conexao.conn.Close();
                }
                catch (Exception ex)
                {
                    conexao.conn.Close();
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

    }
}
