/*
 * Reads publication records and related deadline, group, núcleo and lawyer settings from SQL
 * Server for the partial DAO class. Every method builds its own BDConn, runs one query through
 * SqlCommand and SqlDataReader, and closes the connection before returning, so no connection or
 * state is shared between calls. The only chaining is that ObterGrupoPrazo falls back to
 * ObterGrupoPrazoSemNucleo when its own lookup yields 0. Errors are mostly absorbed into ordinary
 * results. List readers return a one-item list whose Mensagem holds the exception text,
 * single-object readers return null, flags return false, codes and counts return 0 and strings
 * return empty. ObterGrupoPrazoSemNucleo instead lets a failed reopen or query escape to its
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Linq;

namespace ralsaRa.Model
{
    public partial class DAO
    {
        /// <summary>
        /// Returns unclassified publications linked to a process: Pendente rows whose Data lies in
        /// the inclusive range, plus every EmProcessamento row whatever its date. The returned list
        /// always has at least one item. Matched rows each get Mensagem "sucesso". A single item
        /// with Mensagem "NENHUM_REGISTRO_ENCONTRADO" is returned when nothing matched or the query
        /// was skipped. An item whose Mensagem is exception text is added when something fails.
        /// Callers must check Mensagem before using the other fields.
        /// </summary>
        public List<Publicacoes> GetPublicacoesByData(string dtInicio, string dtFim, bool enviaLia = true)
        {
            // The same list is returned from every path, so an error item can end up after rows
            // that were already read.
            List<Publicacoes> listPublicacoes = new List<Publicacoes>();

            try
            {
                // The outer try guards this construction; if it throws there is no connection to
                // close, so the outer catch only records the message. Any failure after this point
                // lands in the inner catch, which also closes the connection.
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    // Both bounds are parsed with the current culture and rewritten as yyyy-MM-dd
                    // for the SQL literal. An unparsable string throws FormatException before the
                    // connection opens and becomes the error item.
                    string dataInicio = Convert.ToDateTime(dtInicio).ToString("yyyy-MM-dd");
                    string dataFim = Convert.ToDateTime(dtFim).ToString("yyyy-MM-dd");

                    conexao.conn.Open();

                    StringBuilder consulta = new StringBuilder();
                    // BETWEEN is inclusive at both ends. The date condition is grouped with the
                    // Pendente status only, so the OR brings in EmProcessamento rows of any date.
                    // Both enum values are written into the text as their integer codes.
                    consulta.Append(string.Format(@"SELECT pu.Id, p.NumProcessoCNJ, p.Pasta, pu.Data, pu.Texto,pu.Diario FROM tbPublicacaoWS pu INNER JOIN TbProcessos p ON pu.IdProc = p.IdProc
                                                    WHERE pu.IdProc IS NOT NULL AND pu.Pasta IS NOT NULL AND pu.CodTipoPublicacao IS NULL AND ((pu.Data BETWEEN '{0}' AND '{1}' and StatusPublicacao = {2}) OR StatusPublicacao = {3}) ",
                                                 dataInicio, dataFim, Convert.ToInt32(StatusPublicacaoEum.Pendente), Convert.ToInt32(StatusPublicacaoEum.EmProcessamento)));
                    // The names returned here drive the Diario filter: with enviaLia true they are
                    // excluded, with enviaLia false only they are kept.
                    List<string> diarios = GetDiariosNaoEnviaLia();
                    if (diarios != null && diarios.Count > 0)
                    {
                        // Builds one placeholder per entry, numbered from zero, so the names
                        // travel as SqlParameters rather than as text. For three entries the list
                        // reads "@diario0, @diario1, @diario2". The numbering must match the loop
                        // that adds the parameters below.
                        string listaDiarios = "";
                        int indice = 0;
                        foreach (string diario in diarios)
                        {
                            if (listaDiarios != "")
                            {
                                listaDiarios = listaDiarios + ", ";
                            }
                            listaDiarios = listaDiarios + "@diario" + indice;
                            indice++;
                        }

                        // Chooses the operator by mode. Either way, publications with a null
                        // Diario stay in the result, because the appended clause ORs pu.Diario is
                        // null with the IN test. For enviaLia true and two entries the query gains
                        // " and (pu.Diario is null or pu.Diario  not in (@diario0, @diario1)) ".
                        string tipoBusca = enviaLia ? @" not in" : @"in";

                        consulta.Append(" and (pu.Diario is null or pu.Diario " + tipoBusca + " (" + listaDiarios + ")) ");
                    }

                    // With enviaLia false and no entries there would be no IN filter at all. In
                    // that case the query is skipped and the single no-records item is returned.
                    // With enviaLia true an empty list simply means no Diario filter.
                    if (enviaLia || (!enviaLia && diarios.Count() > 0))
                    {
                        SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                        if (diarios != null)
                        {
                            // Parameter names are rebuilt with the same zero-based index used for
                            // the placeholders; a null entry is sent as DBNull.
                            for (int i = 0; i < diarios.Count; i++)
                                comandoSQL.Parameters.AddWithValue("@diario" + i, (object)diarios[i] ?? DBNull.Value);
                        }
                        SqlDataReader reader = comandoSQL.ExecuteReader();

                        // HasRows separates the empty result, reported by one sentinel item, from
                        // the normal read loop.
                        if (reader.HasRows == true)
                        {
                            while (reader.Read())
                            {
                                // Each row becomes a new Publicacoes, and a null column leaves its
                                // property at the default. The direct casts require Id to be int
                                // and the text columns to be strings. Otherwise an
                                // InvalidCastException sends control to the catch, which appends
                                // an error item after the rows already added.
                                Publicacoes publicacao = new Publicacoes();
                                if (DBNull.Value != reader["Id"])
                                    publicacao.CodPublicacao = (int)reader["Id"];
                                if (DBNull.Value != reader["NumProcessoCNJ"])
                                    publicacao.CNJ = (string)reader["NumProcessoCNJ"];
                                // Pasta goes through an integer conversion before becoming text,
                                // so it is written as a plain integer. DataPublicacao is a short
                                // date string in the current culture and carries no time part.
                                if (DBNull.Value != reader["Pasta"])
                                    publicacao.Pasta = Convert.ToInt32(reader["Pasta"]).ToString();
                                if (DBNull.Value != reader["Data"])
                                    publicacao.DataPublicacao = Convert.ToDateTime(reader["Data"]).ToShortDateString();
                                if (DBNull.Value != reader["Texto"])
                                    publicacao.TextoPublicacao = (string)reader["Texto"];
                                if (DBNull.Value != reader["Diario"])
                                    publicacao.Diario = (string)reader["Diario"];
                                publicacao.Mensagem = "sucesso";
                                listPublicacoes.Add(publicacao);
                            }
                        }
                        else
                        {
                            Publicacoes publicacao = new Publicacoes();
                            publicacao.Mensagem = "NENHUM_REGISTRO_ENCONTRADO";
                            listPublicacoes.Add(publicacao);
                        }

                        // Reader and command are released here on the normal path, before the
                        // connection is closed at the end of the try.
                        reader.Close();
                        comandoSQL.Dispose();
                    }
                    else
                    {
                        Publicacoes publicacao = new Publicacoes();
                        publicacao.Mensagem = "NENHUM_REGISTRO_ENCONTRADO";
                        listPublicacoes.Add(publicacao);
                    }

                    conexao.conn.Close();
                }
                catch (Exception ex)
                {
                    Publicacoes publicacao = new Publicacoes();
                    // InnerException is used when present. ToString keeps the exception type,
                    // message and stack trace in Mensagem.
                    publicacao.Mensagem = (ex.InnerException ?? ex).ToString();
                    listPublicacoes.Add(publicacao);
                    conexao.conn.Close();
                }
            }
            catch (Exception ex)
            {
                // Reached only when building the connection fails, so there is no connection
                // object in scope to close.
                Publicacoes publicacao = new Publicacoes();
                publicacao.Mensagem = (ex.InnerException ?? ex).ToString();
                listPublicacoes.Add(publicacao);
            }

            return listPublicacoes;
        }

        /// <summary>
        /// Uses the same flow, Diario filter and result convention as GetPublicacoesByData, but
        /// with no date range. Every unclassified Pendente or EmProcessamento publication tied to a
        /// process is returned, and no date parsing can fail before the connection opens.
        /// </summary>
        public List<Publicacoes> GetPublicacoesPendentes(bool enviaLia = true)
        {
            List<Publicacoes> listPublicacoes = new List<Publicacoes>();

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();

                    StringBuilder consulta = new StringBuilder();
                    // Only the status pair limits the rows here. The IdProc, Pasta and
                    // CodTipoPublicacao checks are the same as in the dated query.
                    consulta.Append(string.Format(@"SELECT pu.Id, p.NumProcessoCNJ, p.Pasta, pu.Data, pu.Texto,pu.Diario FROM tbPublicacaoWS pu INNER JOIN TbProcessos p ON pu.IdProc = p.IdProc
                                                    WHERE pu.IdProc IS NOT NULL AND pu.Pasta IS NOT NULL AND pu.CodTipoPublicacao IS NULL AND (StatusPublicacao = {0} OR StatusPublicacao = {1}) ", Convert.ToInt32(StatusPublicacaoEum.Pendente), Convert.ToInt32(StatusPublicacaoEum.EmProcessamento)));

                    List<string> diarios = GetDiariosNaoEnviaLia();
                    if (diarios != null && diarios.Count > 0)
                    {
                        // Builds the same zero-based @diario placeholders as the dated query; the
                        // two copies must stay in step if either one changes.
                        string listaDiarios = "";
                        int indice = 0;
                        foreach (string diario in diarios)
                        {
                            if (listaDiarios != "")
                            {
                                listaDiarios = listaDiarios + ", ";
                            }
                            listaDiarios = listaDiarios + "@diario" + indice;
                            indice++;
                        }

                        string tipoBusca = enviaLia ? @" not in" : @"in";

                        consulta.Append(" and (pu.Diario is null or pu.Diario " + tipoBusca + " (" + listaDiarios + ")) ");
                    }

                    // With enviaLia false and no entries the query is skipped and the single
                    // no-records item is returned.
                    if (enviaLia || (!enviaLia && diarios.Count() > 0))
                    {
                        SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                        if (diarios != null)
                        {
                            for (int i = 0; i < diarios.Count; i++)
                                comandoSQL.Parameters.AddWithValue("@diario" + i, (object)diarios[i] ?? DBNull.Value);
                        }
                        SqlDataReader reader = comandoSQL.ExecuteReader();

                        if (reader.HasRows == true)
                        {
                            while (reader.Read())
                            {
                                // Field mapping and cast requirements mirror the dated query,
                                // including partial results followed by an error item when a cast
                                // fails.
                                Publicacoes publicacao = new Publicacoes();
                                if (DBNull.Value != reader["Id"])
                                    publicacao.CodPublicacao = (int)reader["Id"];
                                if (DBNull.Value != reader["NumProcessoCNJ"])
                                    publicacao.CNJ = (string)reader["NumProcessoCNJ"];
                                if (DBNull.Value != reader["Pasta"])
                                    publicacao.Pasta = Convert.ToInt32(reader["Pasta"]).ToString();
                                if (DBNull.Value != reader["Data"])
                                    publicacao.DataPublicacao = Convert.ToDateTime(reader["Data"]).ToShortDateString();
                                if (DBNull.Value != reader["Texto"])
                                    publicacao.TextoPublicacao = (string)reader["Texto"];
                                if (DBNull.Value != reader["Diario"])
                                    publicacao.Diario = (string)reader["Diario"];
                                publicacao.Mensagem = "sucesso";
                                listPublicacoes.Add(publicacao);
                            }
                        }
                        else
                        {
                            Publicacoes publicacao = new Publicacoes();
                            publicacao.Mensagem = "NENHUM_REGISTRO_ENCONTRADO";
                            listPublicacoes.Add(publicacao);
                        }

                        reader.Close();
                        comandoSQL.Dispose();
                    }
                    else
                    {
                        Publicacoes publicacao = new Publicacoes();
                        publicacao.Mensagem = "NENHUM_REGISTRO_ENCONTRADO";
                        listPublicacoes.Add(publicacao);
                    }

                    conexao.conn.Close();
                }
                catch (Exception ex)
                {
                    Publicacoes publicacao = new Publicacoes();
                    publicacao.Mensagem = (ex.InnerException ?? ex).ToString();
                    listPublicacoes.Add(publicacao);
                    conexao.conn.Close();
                }
            }
            catch (Exception ex)
            {
                Publicacoes publicacao = new Publicacoes();
                publicacao.Mensagem = (ex.InnerException ?? ex).ToString();
                listPublicacoes.Add(publicacao);
            }

            return listPublicacoes;
        }

        /// <summary>
        /// Loads one publication together with fields from its process and from the tbTipoNucleo
        /// row of that process. It returns null when no row matches, when construction of the
        /// connection fails, or when any read throws. Null alone therefore does not tell these
        /// cases apart. Unlike the list readers, Mensagem is never set here.
        /// </summary>
        public Publicacoes GetPublicacaoById(int codPublicacao)
        {
            Publicacoes publicacao = new Publicacoes();

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();

                    StringBuilder consulta = new StringBuilder();
                    // codPublicacao is formatted into the WHERE clause as an integer. Both joins
                    // are inner, so a publication whose process is missing, or whose process
                    // IdNucleo has no tbTipoNucleo row, yields no row and the method returns null.
                    consulta.Append(string.Format(@"SELECT pu.Id, p.NumProcessoCNJ, p.Pasta, pu.Data, pu.Texto, p.IdProc, t.Tipo, p.IdCliente, p.CodMateria, p.CodCorrespondente, pu.CodTipoPublicacao, p.IdNucleo FROM tbPublicacaoWS pu 
                                    INNER JOIN TbProcessos p ON pu.IdProc = p.IdProc 
                                    INNER JOIN tbTipoNucleo t ON t.Id = p.IdNucleo
                                    WHERE pu.Id = {0}",
                                                 codPublicacao));

                    SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                    SqlDataReader reader = comandoSQL.ExecuteReader();

                    if (reader.HasRows == true)
                    {
                        // If the joins produce more than one row, each read overwrites the same
                        // object and the last row wins.
                        while (reader.Read())
                        {
                            if (DBNull.Value != reader["Id"])
                                publicacao.CodPublicacao = (int)reader["Id"];
                            if (DBNull.Value != reader["NumProcessoCNJ"])
                                publicacao.CNJ = (string)reader["NumProcessoCNJ"];
                            if (DBNull.Value != reader["Pasta"])
                                publicacao.Pasta = Convert.ToInt32(reader["Pasta"]).ToString();
                            if (DBNull.Value != reader["Data"])
                                publicacao.DataPublicacao = Convert.ToDateTime(reader["Data"]).ToShortDateString();
                            if (DBNull.Value != reader["Texto"])
                                publicacao.TextoPublicacao = (string)reader["Texto"];
                            if (DBNull.Value != reader["IdProc"])
                                publicacao.IdProc = (int)reader["IdProc"];
                            if (DBNull.Value != reader["Tipo"])
                                publicacao.TipoNucleo = (string)reader["Tipo"];
                            if (DBNull.Value != reader["IdCliente"])
                                publicacao.IdCliente = (int)reader["IdCliente"];
                            if (DBNull.Value != reader["CodMateria"])
                                publicacao.CodMateria = (int)reader["CodMateria"];
                            // CodCorrespondente is unboxed as short, so the column must be
                            // smallint. Any other type throws, and the catch turns the result into
                            // null.
                            if (DBNull.Value != reader["CodCorrespondente"])
                                publicacao.CodCorrespondente = (short)reader["CodCorrespondente"];
                            if (DBNull.Value != reader["CodTipoPublicacao"])
                                publicacao.CodTipoPublicacao = (int)reader["CodTipoPublicacao"];
                            if (DBNull.Value != reader["IdNucleo"])
                                publicacao.IdNucleo = (int)reader["IdNucleo"];

                        }
                    }
                    else
                    {
                        // Null here means no matching row; the catches below return the same null
                        // for errors.
                        publicacao = null;
                    }

                    reader.Close();
                    comandoSQL.Dispose();
                    conexao.conn.Close();
                }
                catch (Exception)
                {
                    publicacao = null;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                publicacao = null;
            }

            return publicacao;
        }

        /// <summary>
        /// Looks up a publication type by exact description and returns it. It returns null when
        /// nothing matches, when the connection cannot be built or when a read fails.
        /// </summary>
        public TipoPublicacao GetTipoPublicacaoByDescricao(string descTipoPublicacao)
        {
            TipoPublicacao tipoPublicacao = new TipoPublicacao();

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();

                    StringBuilder consulta = new StringBuilder();
                    consulta.Append("SELECT CodTipoPublicacao, DescTipoPublicacao, Status,LancarPrazoLIA FROM TbTipoPublicacao where DescTipoPublicacao = @descTipoPublicacao");

                    SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                    // A null description is replaced by an empty string so the parameter always
                    // carries a value.
                    comandoSQL.Parameters.AddWithValue("@descTipoPublicacao", descTipoPublicacao ?? "");
                    SqlDataReader reader = comandoSQL.ExecuteReader();

                    if (reader.HasRows == true)
                    {
                        while (reader.Read())
                        {
                            // LancarPrazoLIA is set to true before the column is read, so a NULL
                            // in the database reads as true. The other fields are overwritten row
                            // by row, so with several matches the last row decides them.
                            tipoPublicacao.LancarPrazoLIA = true;
                            if (DBNull.Value != reader["CodTipoPublicacao"])
                                tipoPublicacao.CodTipoPublicacao = (int)reader["CodTipoPublicacao"];
                            if (DBNull.Value != reader["DescTipoPublicacao"])
                                tipoPublicacao.DescTipoPublicacao = (string)reader["DescTipoPublicacao"];
                            if (DBNull.Value != reader["Status"])
                                tipoPublicacao.Status = (Boolean)reader["Status"];
                            if (DBNull.Value != reader["LancarPrazoLIA"])
                                tipoPublicacao.LancarPrazoLIA = (Boolean)reader["LancarPrazoLIA"];
                        }
                    }
                    else
                    {
                        tipoPublicacao = null;
                    }

                    reader.Close();
                    comandoSQL.Dispose();
                    conexao.conn.Close();
                }
                catch (Exception)
                {
                    tipoPublicacao = null;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                tipoPublicacao = null;
            }

            return tipoPublicacao;
        }

        /// <summary>
        /// Reports whether the process already has a TbAndamProcessual entry with Status 'Válido'
        /// linked to the given publication. Any failure also yields false, so false means either no
        /// such entry or an error.
        /// </summary>
        public bool VerificaAndamentoDataPublicacao(int IdProc, int IdPublicacao)
        {
            bool andamentoLancado = false;

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();

                    // Monta a String para consulta do andamento do processo
                    StringBuilder consulta = new StringBuilder();
                    // The status literal must match the stored text exactly, accent included. Only
                    // existence is tested, through HasRows, not how many rows match.
                    consulta.Append(string.Format(@"select ID from TbAndamProcessual where IDProc = {0} and CodPublicacao = {1} and Status = 'Válido'", IdProc, IdPublicacao));

                    SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                    SqlDataReader reader = comandoSQL.ExecuteReader();

                    if (reader.HasRows == true)
                    {
                        andamentoLancado = true;
                    }

                    reader.Close();
                    comandoSQL.Dispose();
                    conexao.conn.Close();

                }
                catch (Exception)
                {
                    andamentoLancado = false;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                andamentoLancado = false;
            }

            return andamentoLancado;
        }

        /// <summary>
        /// Returns true when the publication row exists and already has a CodTipoPublicacao, the
        /// opposite of the CodTipoPublicacao IS NULL condition used by the list readers. A missing
        /// row and an error both give false.
        /// </summary>
        public bool VerificaClassificacaoPublicacao(int IdPublicacao)
        {
            bool publicacaoClassificada = false;

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();

                    StringBuilder consulta = new StringBuilder();
                    consulta.Append(string.Format(@"select ID from tbPublicacaoWS where ID = {0} and CodTipoPublicacao IS NOT NULL", IdPublicacao));

                    SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                    SqlDataReader reader = comandoSQL.ExecuteReader();

                    if (reader.HasRows == true)
                    {
                        publicacaoClassificada = true;
                    }

                    reader.Close();
                    comandoSQL.Dispose();
                    conexao.conn.Close();

                }
                catch (Exception)
                {
                    publicacaoClassificada = false;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                publicacaoClassificada = false;
            }

            return publicacaoClassificada;
        }


        /// <summary>
        /// Returns CodAcoes of the first TbAcoes row flagged GeraPrazoPublicacao = 1. It returns 0
        /// when there is no such row, when the value is null or when the query fails. With several
        /// flagged rows and no ORDER BY, the server decides which one comes first.
        /// </summary>
        public int GetTipoAcaoGeraPrazoPublicacao()
        {
            int codAcoes = 0;

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();

                    StringBuilder consulta = new StringBuilder();
                    consulta.Append("select CodAcoes from TbAcoes where GeraPrazoPublicacao = 1");

                    SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                    SqlDataReader reader = comandoSQL.ExecuteReader();

                    if (reader.HasRows == true)
                    {
                        if (reader.Read())
                        {
                            if (DBNull.Value != reader["CodAcoes"])
                            {
                                codAcoes = Convert.ToInt32(reader["CodAcoes"]);
                            }
                        }
                    }

                    reader.Close();
                    comandoSQL.Dispose();
                    conexao.conn.Close();

                }
                catch (Exception)
                {
                    codAcoes = 0;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                codAcoes = 0;
            }

            return codAcoes;
        }

        /// <summary>
        /// Resolves the weight of a deadline type through tbTipoPrazo.CodPeso into
        /// tbPesoTipoPrazo.Peso. The local named codAcoes holds that weight. It stays 0 for an
        /// unknown type, a type without a weight row, a null Peso or an error.
        /// </summary>
        public int GetPesoTipoPrazo(int codTipoPrazo)
        {
            int codAcoes = 0;

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();

                    StringBuilder consulta = new StringBuilder();
                    consulta.Append(string.Format(@"select tbPesoTipoPrazo.Peso from tbTipoPrazo
                                    inner join tbPesoTipoPrazo on(tbTipoPrazo.CodPeso = tbPesoTipoPrazo.Id)
                                    where tbTipoPrazo.CodTipoPrazo = {0}", codTipoPrazo));

                    SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                    SqlDataReader reader = comandoSQL.ExecuteReader();

                    if (reader.HasRows == true)
                    {
                        if (reader.Read())
                        {
                            if (DBNull.Value != reader["Peso"])
                            {
                                codAcoes = Convert.ToInt32(reader["Peso"]);
                            }
                        }
                    }

                    reader.Close();
                    comandoSQL.Dispose();
                    conexao.conn.Close();

                }
                catch (Exception)
                {
                    codAcoes = 0;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                codAcoes = 0;
            }

            return codAcoes;
        }

        /// <summary>
        /// Counts TbPrazos rows for the process and publication. COUNT always returns exactly one
        /// row, so 0 means either no deadlines or a failed query.
        /// </summary>
        public int GetQtdPrazosProcessoPublicacao(int idProc, int CodPublicacao)
        {
            int qtdPrazos = 0;

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();

                    StringBuilder consulta = new StringBuilder();
                    consulta.Append(string.Format(@"SELECT COUNT(ID) AS Qtd FROM TbPrazos WHERE  IDProc = {0} and CodPublicacao = {1}", idProc, CodPublicacao));

                    SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                    SqlDataReader reader = comandoSQL.ExecuteReader();

                    if (reader.HasRows == true)
                    {
                        if (reader.Read())
                        {
                            if (DBNull.Value != reader["Qtd"])
                            {
                                qtdPrazos = Convert.ToInt32(reader["Qtd"]);
                            }
                        }
                    }

                    reader.Close();
                    comandoSQL.Dispose();
                    conexao.conn.Close();

                }
                catch (Exception)
                {
                    qtdPrazos = 0;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                qtdPrazos = 0;
            }

            return qtdPrazos;
        }

        /// <summary>
        /// Same count restricted to one deadline type and an exact DtCompromisso match, with the
        /// same 0 on failure.
        /// </summary>
        public int GetQtdPrazosProcessoPublicacao(int idProc, int CodPublicacao, int codTipoPrazo, DateTime dtPrazo)
        {
            int qtdPrazos = 0;

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());
                // The text produced by toStringSQL is inserted as-is right after "DtCompromisso
                // =", so it has to form a complete SQL date literal on its own. The test is exact
                // equality, so any time part must match as well.
                funcoes f = new funcoes();

                try
                {
                    conexao.conn.Open();

                    StringBuilder consulta = new StringBuilder();
                    consulta.Append(string.Format(
                        @"SELECT COUNT(ID) AS Qtd FROM TbPrazos WHERE  IDProc = {0} and CodPublicacao = {1} and CodTipoPrazo = {2} and DtCompromisso = {3}",
                        idProc, CodPublicacao, codTipoPrazo, f.toStringSQL(dtPrazo)
                    ));

                    SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                    SqlDataReader reader = comandoSQL.ExecuteReader();

                    if (reader.HasRows == true)
                    {
                        if (reader.Read())
                        {
                            if (DBNull.Value != reader["Qtd"])
                            {
                                qtdPrazos = Convert.ToInt32(reader["Qtd"]);
                            }
                        }
                    }

                    reader.Close();
                    comandoSQL.Dispose();
                    conexao.conn.Close();

                }
                catch (Exception)
                {
                    qtdPrazos = 0;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                qtdPrazos = 0;
            }

            return qtdPrazos;
        }

        /// <summary>
        /// Returns the CodGrupo of the first tbTipoPrazoGrupo row for the deadline type, or 0 when
        /// there is none or on error. A codCliente of 0 or less drops the client filter, so a group
        /// belonging to any client can be returned.
        /// </summary>
        public int IdentificaGrupo(int codTipoPrazo, int codCliente)
        {
            int codGrupo = 0;

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();
                    StringBuilder consulta = new StringBuilder();
                    string clausula = "";
                    if (codCliente > 0) {
                        clausula += string.Format(" AND tbTipoPrazoGrupo.CodCliente = {0} ", codCliente);
                    }

                    // The inner join requires CodPrazo to exist in TbAcoes; the left joins only
                    // add columns and never remove rows. Every row shares one CodPrazo and so one
                    // DescAcoes, so the ORDER BY does not choose between several groups. Example:
                    // codTipoPrazo 7 and codCliente 4 give "where tbTipoPrazoGrupo.CodPrazo = 7
                    // AND tbTipoPrazoGrupo.CodCliente = 4".
                    consulta.Append(string.Format(@"select
                        tbTipoPrazoGrupo.Id, 
                        tbTipoPrazoGrupo.CodGrupo,  
                        tbTipoPrazoGrupo.CodPrazo, 
                        tbGrupoPrazo.DescGrupo, 
                        TbAcoes.DescAcoes, 
                        tbPesoTipoPrazo.Peso 
                        from tbTipoPrazoGrupo 
                        inner join TbAcoes on(tbTipoPrazoGrupo.CodPrazo = TbAcoes.CodAcoes)
                        left join tbPesoTipoPrazo on (TbAcoes.CodPeso = tbPesoTipoPrazo.Id)
                        left join tbGrupoPrazo on(tbTipoPrazoGrupo.CodGrupo = tbGrupoPrazo.CodGrupo) 
                        where tbTipoPrazoGrupo.CodPrazo = {0}  {1}
                        order by TbAcoes.DescAcoes", codTipoPrazo, clausula));

                    SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                    SqlDataReader reader = comandoSQL.ExecuteReader();

                    if (reader.HasRows == true)
                    {
                        if (reader.Read())
                        {
                            if (DBNull.Value != reader["CodGrupo"])
                            {
                                codGrupo = Convert.ToInt32(reader["CodGrupo"]);
                            }
                        }
                    }

                    reader.Close();
                    comandoSQL.Dispose();
                    conexao.conn.Close();

                }
                catch (Exception)
                {
                    codGrupo = 0;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                codGrupo = 0;
            }

            return codGrupo;
        }

        /// <summary>
        /// Reads the EnviaPrazoAdvTipoNucleo text of an action. An unknown action, a null value and
        /// an error all return an empty string. The direct string cast needs a character column.
        /// </summary>
        public string GetEnviaPrazoAdvTipoNucleoByCodAcao(int idAcao)
        {
            string enviaPrazoAdvNucleo = "";

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();

                    StringBuilder consulta = new StringBuilder();
                    consulta.Append(string.Format(@"SELECT EnviaPrazoAdvTipoNucleo from TbAcoes where CodAcoes = {0} ", idAcao));

                    SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                    SqlDataReader reader = comandoSQL.ExecuteReader();

                    if (reader.HasRows == true)
                    {
                        if (reader.Read())
                        {
                            if (DBNull.Value != reader["EnviaPrazoAdvTipoNucleo"])
                            {
                                enviaPrazoAdvNucleo = (string)reader["EnviaPrazoAdvTipoNucleo"];
                            }
                        }
                    }

                    reader.Close();
                    comandoSQL.Dispose();
                    conexao.conn.Close();

                }
                catch (Exception)
                {
                    enviaPrazoAdvNucleo = "";
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                enviaPrazoAdvNucleo = "";
            }

            return enviaPrazoAdvNucleo;
        }

        /// <summary>
        /// Returns the CodAdvogado of the process when the lawyer linked to it has Tipo 'Advogado',
        /// otherwise 0, and 0 on error. The left join to tbTipoNucleo never drops a row, and only
        /// CodAdvogado is read from the result.
        /// </summary>
        public int getIdentificaCodNucleoAdvP(int idProc)
        {
            int codNucleoAdvP = 0;

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();

                    StringBuilder consulta = new StringBuilder();
                    consulta.Append(string.Format(@"select
                                tbProcessos.CodAdvogado,
                                tbTipoNucleo.Tipo
                            from tbProcessos
                                inner join tbAdvogados on (tbProcessos.CodAdvogado = tbAdvogados.CodAdvogado)
                                left join tbTipoNucleo on (tbAdvogados.IdNucleo = tbTipoNucleo.Id)
                            where tbAdvogados.Tipo = 'Advogado' AND tbProcessos.IdProc = {0}", idProc));

                    SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                    SqlDataReader reader = comandoSQL.ExecuteReader();

                    if (reader.HasRows == true)
                    {
                        if (reader.Read())
                        {
                            if (DBNull.Value != reader["CodAdvogado"])
                            {
                                codNucleoAdvP = Convert.ToInt32(reader["CodAdvogado"]);
                            }
                        }
                    }

                    reader.Close();
                    comandoSQL.Dispose();
                    conexao.conn.Close();

                }
                catch (Exception)
                {
                    codNucleoAdvP = 0;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                codNucleoAdvP = 0;
            }

            return codNucleoAdvP;
        }

        /// <summary>
        /// Returns an IdNucleo for the process from lawyers who belong to a group linked to the
        /// deadline type, or 0 when none is found or on error.
        /// </summary>
        public int getIdentificaCodNucleoAdv(int IdProc, int CodTipoPrazo)
        {
            int codNucleoAdv = 0;

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();

                    StringBuilder consulta = new StringBuilder();

                    // The joins match the lawyer's IdNucleo and the process's IdNucleo to the same
                    // tbTipoNucleo.Id, and the subquery limits lawyers to groups listed for
                    // CodTipoPrazo. With several matching lawyers the first row read is used, and
                    // there is no ORDER BY.
                    consulta.Append(string.Format(@"select CASE WHEN tbAdvogados.IdNucleo = 13 THEN 13 ELSE tbprocessos.IdNucleo END as IdNucleo
                    from tbAdvogadoGrupo 
                    inner join tbAdvogados on (tbAdvogadoGrupo.CodAdvogado = tbAdvogados.CodAdvogado)
                    inner join tbTipoNucleo on (tbAdvogados.IdNucleo = tbTipoNucleo.Id) 
                    inner join tbprocessos on (tbprocessos.IdNucleo = tbTipoNucleo.Id)
                    where tbprocessos.idproc = {0} AND CodGrupo in (select CodGrupo from tbTipoPrazoGrupo where CodPrazo = {1})", IdProc, CodTipoPrazo));

                    SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                    SqlDataReader reader = comandoSQL.ExecuteReader();

                    if (reader.HasRows == true)
                    {
                        if (reader.Read())
                        {
                            if (DBNull.Value != reader["IdNucleo"])
                            {
                                codNucleoAdv = Convert.ToInt32(reader["IdNucleo"]);
                            }
                        }
                    }

                    reader.Close();
                    comandoSQL.Dispose();
                    conexao.conn.Close();

                }
                catch (Exception)
                {
                    codNucleoAdv = 0;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                codNucleoAdv = 0;
            }

            return codNucleoAdv;
        }

        /// <summary>
        /// Returns the tbTipoNucleo.Tipo text for the process's IdNucleo. It returns an empty
        /// string when the process is missing, has no matching row, has a null Tipo or the query
        /// fails.
        /// </summary>
        public string getIdentificaTipoNucleo(int IdProc)
        {
            string tipoNucleo = "";

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();

                    StringBuilder consulta = new StringBuilder();

                    consulta.Append(string.Format(@"select tbTipoNucleo.Tipo
                    from tbProcessos
                    inner join tbTipoNucleo on (tbProcessos.IdNucleo = tbTipoNucleo.Id)
                    where tbProcessos.IdProc = {0}", IdProc));

                    SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                    SqlDataReader reader = comandoSQL.ExecuteReader();

                    if (reader.HasRows == true)
                    {
                        if (reader.Read())
                        {
                            if (DBNull.Value != reader["Tipo"])
                            {
                                tipoNucleo = (string)reader["Tipo"];
                            }
                        }
                    }

                    reader.Close();
                    comandoSQL.Dispose();
                    conexao.conn.Close();

                }
                catch (Exception)
                {
                    tipoNucleo = "";
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                tipoNucleo = "";
            }

            return tipoNucleo;
        }

        /// <summary>
        /// Picks a group for a deadline type from rows with the given IdNucleo, or from rows with a
        /// null IdNucleo when it is 0. The search is limited to the client unless
        /// classificacaoTipoPrazo is "M" or codcliente is 0 or less, and groups listed in
        /// tbTipoPrazoGrupoInativos for the same type, client and IdNucleo are skipped. A result of
        /// 0, from no match or an error, triggers ObterGrupoPrazoSemNucleo, whose result may also
        /// be 0.
        /// </summary>
        public int ObterGrupoPrazo(int CodTipoPrazo, int codcliente = 0, string classificacaoTipoPrazo = "", int IdNucleo = 0)
        {
            int codGrupo = 0;

            try
            {
                BDConn conexao = new BDConn(new BDConn().CriarConexaoEntity());

                try
                {
                    conexao.conn.Open();
                    StringBuilder consulta = new StringBuilder();

                    string filtroNucleo = "";
                    if (IdNucleo != 0)
                    {
                        // The filter ends in a SQL line comment starting with "--", so it must
                        // stay last in the query text: anything appended after it would be
                        // commented out. The inactive-group subquery always compares CodCliente,
                        // even when the outer query has no client filter.
                        filtroNucleo = string.Format(" and IdNucleo = {0} AND CodGrupo not in (SELECT CodGrupo FROM tbTipoPrazoGrupoInativos WHERE CodPrazo = {1} AND CodCliente = {2} AND IdNucleo = {3}) --CLÁUSULA ADICIONADA PARA CONSULTA TEMPORÁRIA", IdNucleo, CodTipoPrazo, codcliente, IdNucleo);
                    }
                    else
                    {
                        // With IdNucleo 0 the outer query keeps rows whose IdNucleo is null, while
                        // the subquery still tests IdNucleo = 0. Only inactive entries stored with
                        // 0 are excluded.
                        filtroNucleo = string.Format(" and IdNucleo is null AND CodGrupo not in (SELECT CodGrupo FROM tbTipoPrazoGrupoInativos WHERE CodPrazo = {0} AND CodCliente = {1} AND IdNucleo = {2}) --CLÁUSULA ADICIONADA PARA CONSULTA TEMPORÁRIA ", CodTipoPrazo, codcliente, IdNucleo);
                    }
                    string selectGrupo = string.Format(@"select top 1 CodGrupo from tbTipoPrazoGrupo where CodPrazo = {0} {1}", CodTipoPrazo, filtroNucleo);
                    // Example: CodTipoPrazo 5, codcliente 12, classification "" and IdNucleo 3
                    // give "select top 1 CodGrupo from tbTipoPrazoGrupo where CodPrazo = 5 AND
                    // CodCliente = 12  and IdNucleo = 3 AND CodGrupo not in (...)". With
                    // classification "M" the CodCliente = 12 test leaves the outer query. TOP 1
                    // has no ORDER BY, so the server picks among several groups.
                    if (classificacaoTipoPrazo != "M" && codcliente > 0) {
                        selectGrupo = string.Format(@"select top 1 CodGrupo from tbTipoPrazoGrupo where CodPrazo = {0} AND CodCliente = {1} {2}", CodTipoPrazo, codcliente, filtroNucleo);
                    }
                    consulta.Append(selectGrupo);

                    SqlCommand comandoSQL = new SqlCommand(consulta.ToString(), conexao.conn);
                    SqlDataReader reader = comandoSQL.ExecuteReader();

                    if (reader.HasRows == true)
                    {
                        if (reader.Read())
                        {
                            if (DBNull.Value != reader["CodGrupo"])
                            {
                                codGrupo = Convert.ToInt32(reader["CodGrupo"]);
                            }
                        }
                    }

                    reader.Close();
                    comandoSQL.Dispose();
                    conexao.conn.Close();

                }
                catch (Exception)
                {
                    codGrupo = 0;
                    conexao.conn.Close();
                }
            }
            catch (Exception)
            {
                codGrupo = 0;
            }

            // The fallback runs outside both try blocks, so an exception thrown by
            // ObterGrupoPrazoSemNucleo reaches this method's caller.
            if (codGrupo == 0) {
                codGrupo = ObterGrupoPrazoSemNucleo(CodTipoPrazo, codcliente, classificacaoTipoPrazo, IdNucleo);
            }

            return codGrupo;
        }

        /// <summary>
        /// Looks for a group among tbTipoPrazoGrupo rows with a null IdNucleo, using the same
        /// client rule and inactive-group exclusion as ObterGrupoPrazo. Its connection handling
        /// differs from the other methods. It uses the parameterless BDConn, retries a failed open
        /// once, sets a command timeout and does not catch query errors.
        /// </summary>
        public int ObterGrupoPrazoSemNucleo(int CodTipoPrazo, int codcliente = 0, string classificacaoTipoPrazo = "", int IdNucleo = 0)
        {
            int codGrupo = 0;

            BDConn conn = new BDConn();
            // CodTipoPrazo fills both {0} and {1}, so the inactive-group subquery checks the same
            // deadline type as the outer query. As in ObterGrupoPrazo, the text ends in a "--"
            // comment that would swallow anything appended to it.
            string selectGrupo = string.Format(@"select top 1 CodGrupo from tbTipoPrazoGrupo where CodPrazo = {0}  AND IdNucleo IS NULL AND CodGrupo not in (SELECT CodGrupo FROM tbTipoPrazoGrupoInativos WHERE CodPrazo = {1} AND CodCliente = {2} AND IdNucleo = {3}) --CLÁUSULA ADICIONADA PARA CONSULTA TEMPORÁRIA", CodTipoPrazo, CodTipoPrazo, codcliente, IdNucleo);
            if (classificacaoTipoPrazo != "M" && codcliente > 0)
            {
                selectGrupo = string.Format(@"select top 1 CodGrupo from tbTipoPrazoGrupo where CodPrazo = {0} AND CodCliente = {1}  AND IdNucleo IS NULL AND CodGrupo not in (SELECT CodGrupo FROM tbTipoPrazoGrupoInativos WHERE CodPrazo = {2} AND CodCliente = {3} AND IdNucleo = {4}) --CLÁUSULA ADICIONADA PARA CONSULTA TEMPORÁRIA", CodTipoPrazo, codcliente, CodTipoPrazo, codcliente, IdNucleo);
            }

            try
            {
                // On a failed open, the pool for this connection string is cleared and the open is
                // tried once more. A second failure is not caught and leaves the method.
                conn.conn.Open();
            }
            catch
            {
                System.Data.SqlClient.SqlConnection.ClearPool(conn.conn);
                conn.conn.Close();
                conn.conn.Open ();
            }

            using (var command = new SqlCommand(selectGrupo, conn.conn))
            {
                // TimeoutSQL.t7 is converted to an int and used as the command timeout in seconds.
                command.CommandTimeout = Convert.ToInt32(TimeoutSQL.t7);
                try
                {
                    SqlDataReader oReader = command.ExecuteReader();

                    // TOP 1 limits the loop to at most one row. No DBNull check is made, so a null
                    // CodGrupo makes Convert.ToInt32 throw, and the exception leaves the method
                    // once the finally block has run.
                    while (oReader.Read())
                    {
                        codGrupo = Convert.ToInt32(oReader["CodGrupo"]);
                    }

                    oReader.Close();
                }
                finally
                {
                    // Runs whether or not the read succeeded. It clears the pool again, closes the
                    // connection and disposes the BDConn, so no connection from this call stays
                    // open.
                    System.Data.SqlClient.SqlConnection.ClearPool(conn.conn);
                    conn.conn.Close();
                    conn.Dispose();
                }
            }

            // Still 0 when the query returned no row.
            return codGrupo;
        }
    }
}
