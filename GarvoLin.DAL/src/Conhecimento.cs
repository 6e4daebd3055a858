/*
 * Maps knowledge-base records to and from stored procedures through Dapper. Save sends the
 * populated fields to s510m1 and reads back three output values. Select, SelectKey and
 * SelectComboCategoria all call s510w1 and differ only in the function code and filters they pass.
 * Callers set the properties, and optionally the inherited funcao, before calling a method,
 * because each method builds its parameters from the instance's current state. Every method calls
 * Dispose in its finally block, so Dispose runs after each call whether it succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dapper;

namespace GarvoLin.DAL
{
    public class Conhecimento : EntidadeBase
    {
        #region Propriedades
        public int cd_conhecimento { get; set; }
        public string ds_titulo { get; set; }
        public string slug { get; set; }
        public string ds_imagem { get; set; }
        public string ds_imagem_sec { get; set; }
        public string resumo { get; set; }
        public string texto { get; set; }
        /// <summary>
        /// busca is sent only by Select, as a search filter; Save never sends it.
        /// </summary>
        public string busca { get; set; }
        public string fl_status { get; set; }
        public string fl_exclusivo_premium { get; set; }
        /// <summary>
        /// ds_status, ds_conhecimento_categoria and the nm_user_* names are only filled when rows
        /// are read back; Save sends none of them.
        /// </summary>
        public string ds_status { get; set; }
        public int cd_conhecimento_categoria { get; set; }
        public string ds_conhecimento_categoria { get; set; }
        public string slug_conhecimento_categoria { get; set; }
        public string ds_conhecimento_ajuda { get; set; }

        public int contagemBusca { get; set; }
        public int nr_ordem { get; set; }

        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }

        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }

        #endregion

        /// <summary>
        /// Inserts or updates one record and returns the procedure's return_code, return_msgm and
        /// return_id. The function code defaults to "I" when funcao is null or empty.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "I", DbType.String);

            //CHAVE
            if (cd_conhecimento > 0) parameters.Add("cd_conhecimento", cd_conhecimento, DbType.Int32);

            // Numbers of zero or less and null or empty strings are left out of the parameter set
            // instead of being sent as blank values. For example, with nr_ordem 0 the procedure
            // receives no nr_ordem parameter at all.
            if (cd_conhecimento_categoria > 0) parameters.Add("cd_conhecimento_categoria", cd_conhecimento_categoria, DbType.Int32);
            if (nr_ordem > 0) parameters.Add("nr_ordem", nr_ordem, DbType.Int32);

            if (!string.IsNullOrEmpty(slug)) parameters.Add("slug", slug, DbType.String);
            if (!string.IsNullOrEmpty(ds_titulo)) parameters.Add("ds_titulo", ds_titulo, DbType.String);
            if (!string.IsNullOrEmpty(ds_imagem)) parameters.Add("ds_imagem", ds_imagem, DbType.String);
            if (!string.IsNullOrEmpty(ds_imagem_sec)) parameters.Add("ds_imagem_sec", ds_imagem_sec, DbType.String);
            if (!string.IsNullOrEmpty(resumo)) parameters.Add("resumo", resumo, DbType.String);
            if (!string.IsNullOrEmpty(texto)) parameters.Add("texto", texto, DbType.String);
            if (!string.IsNullOrEmpty(fl_status)) parameters.Add("fl_status", fl_status, DbType.String);
            if (!string.IsNullOrEmpty(fl_exclusivo_premium)) parameters.Add("fl_exclusivo_premium", fl_exclusivo_premium, DbType.String);

            // The audit user and timestamp are always sent, even when cd_user_manu is 0 or
            // ts_user_manu is null.
            parameters.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            parameters.Add("ts_user_manu", ts_user_manu, DbType.String);

            // These output parameters can be read with parameters.Get only after Execute has run.
            // return_msgm is limited to 255 characters.
            parameters.Add("return_code", dbType: DbType.Int32, direction: ParameterDirection.Output);
            parameters.Add("return_msgm", dbType: DbType.String, direction: ParameterDirection.Output, size: 255);
            parameters.Add("return_id", dbType: DbType.Int32, direction: ParameterDirection.Output);

            try
            {
                Execute("s510m1", CommandType.StoredProcedure, parameters);
                return new SqlExecutionRetn
                {
                    return_code = parameters.Get<int>("return_code"),
                    return_msgm = parameters.Get<string>("return_msgm"),
                    return_id = parameters.Get<int>("return_id")
                };
            }
            catch (System.Exception)
            {
                Dispose();
                throw;
            }
            finally
            {
                // Dispose runs on both success and failure. The catch above rethrows with a bare
                // throw, which keeps the original stack trace.
                Dispose();
            }
        }
        /// <summary>
        /// Lists the records that match whichever of key, category, search text, category slug and
        /// status are set. The function code is "S" unless funcao is given.
        /// </summary>
        public List<Conhecimento> Select()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String);

            if (cd_conhecimento > 0) parameters.Add("cd_conhecimento", cd_conhecimento, DbType.Int32);
            if (cd_conhecimento_categoria > 0) parameters.Add("cd_conhecimento_categoria", cd_conhecimento_categoria, DbType.Int32);
            if (!string.IsNullOrEmpty(busca)) parameters.Add("busca", busca, DbType.String);
            if (!string.IsNullOrEmpty(slug_conhecimento_categoria)) parameters.Add("slug_conhecimento_categoria", slug_conhecimento_categoria, DbType.String);
            if (!string.IsNullOrEmpty(fl_status)) parameters.Add("fl_status", fl_status, DbType.String);
            // Page size and page number are each sent only when positive. With both left at 0, no
            // paging parameters reach the procedure.
            if (this.pa_PageSize > 0) parameters.Add("PageSize", this.pa_PageSize, DbType.Int32);
            if (this.pa_PageNumber > 0) parameters.Add("PageNumber", this.pa_PageNumber, DbType.Int32);

            try
            {
                return GetList<Conhecimento>("s510w1", CommandType.StoredProcedure, parameters);
            }
            catch (System.Exception)
            {
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        /// <summary>
        /// Loads one record by cd_conhecimento with the fixed function code "K", ignoring funcao.
        /// The key is sent even when it is 0.
        /// </summary>
        public Conhecimento SelectKey()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", "K", DbType.String);
            parameters.Add("cd_conhecimento", cd_conhecimento, DbType.Int32);

            try
            {
                return Get<Conhecimento>("s510w1", CommandType.StoredProcedure, parameters);
            }
            catch (System.Exception)
            {
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        /// <summary>
        /// Uses function code "CC" by default, with fl_status as the only filter. The rows are
        /// mapped into Conhecimento objects through the same GetList call that Select uses.
        /// </summary>
        public List<Conhecimento> SelectComboCategoria()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "CC", DbType.String);
            if (!string.IsNullOrEmpty(fl_status)) parameters.Add("fl_status", fl_status, DbType.String);

            try
            {
                return GetList<Conhecimento>("s510w1", CommandType.StoredProcedure, parameters);
            }
            catch (System.Exception)
            {
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
        }

    }
}
