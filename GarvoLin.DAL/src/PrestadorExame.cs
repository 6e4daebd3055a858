/*
 * Holds exam-offering rows and reads or updates them through stored procedures. Each method builds
 * a Dapper parameter set from this instance's fields, adding a filter only when its value is set
 * (above zero or non-empty). Select and SelectKey call the same procedure with different default
 * function codes and filters; SaveExamesFaltantes calls a separate procedure and packs its output
 * parameters into SqlExecutionRetn. Each method ends by calling Dispose on this instance in
 * finally, whether or not it throws.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class PrestadorExame : EntidadeBase
    {
        public int cd_exame { get; set; }
        public int cd_exame_amb { get; set; }
        public int cd_exame_oferecido { get; set; }
        public int cd_unidade { get; set; }
        public int cd_prestador { get; set; }
        public string ds_exame { get; set; }
        public string cod_esocial { get; set; }
        public string ds_exame_esocial { get; set; }
        public string ds_apelido { get; set; }
        public string cid { get; set; }
        public string pipe_exames { get; set; }

        public string nm_prestador { get; set; }
        public int nr_dias_resultado { get; set; }
        public int cd_cidade { get; set; }
        public int cd_estado { get; set; }

        public string fl_status { get; set; }

        public string ds_preparativos { get; set; }
        public string nm_referencia { get; set; }

        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }

        public decimal valor_reajuste { get; set; }
        public decimal valor { get; set; }
        public decimal vl_ch { get; set; }
        public decimal nr_metro_filme { get; set; }

        /// <summary>
        /// Uses funcao "S" unless funcao is set, and returns every row of the first result set as a
        /// list.
        /// </summary>
        public List<PrestadorExame> Select()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", string.IsNullOrEmpty(this.funcao) ? "S" : this.funcao, DbType.String);
            // With cd_exame 0 and ds_exame "abc", only funcao and ds_exame are sent; zero and
            // empty filters are left out, not sent as 0 or "".
            if (this.pa_tp_filtro > 0)
                parametros.Add("tp_filtro", this.pa_tp_filtro, DbType.Int32);
            if (this.cd_exame > 0)
                parametros.Add("cd_exame", this.cd_exame, DbType.Int32);
            if (!string.IsNullOrEmpty(this.fl_status))
                parametros.Add("fl_status", this.fl_status, DbType.String);
            if (!string.IsNullOrEmpty(this.ds_exame))
                parametros.Add("ds_exame", this.ds_exame, DbType.String);
            if (this.pa_PageSize > 0)
                parametros.Add("PageSize", this.pa_PageSize, DbType.Int32);
            if (this.pa_PageNumber > 0)
                parametros.Add("PageNumber", this.pa_PageNumber, DbType.Int32);
            if (!string.IsNullOrEmpty(this.cd_idio))
                parametros.Add("cd_idio", this.cd_idio, DbType.String);

            try
            {
                // Reads only the first grid, buffered, and AsList turns it into a List.
                return GetMultiple<PrestadorExame>("s216w1", CommandType.StoredProcedure, parametros, gr => gr.Read<PrestadorExame>(true)).Item1.AsList();
            }
            catch (Exception) { this.Dispose(); throw; }
            finally { this.Dispose(); }
        }

        /// <summary>
        /// Looks up one row by offering id, exam id or eSocial code, whichever are set, with funcao
        /// "K" unless funcao is set; returns null when no row comes back.
        /// </summary>
        public PrestadorExame SelectKey()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", string.IsNullOrEmpty(this.funcao) ? "K" : this.funcao, DbType.String);
            if (this.cd_exame_oferecido > 0)
                parametros.Add("cd_exame_oferecido", this.cd_exame_oferecido, DbType.Int32);
            if (this.cd_exame > 0)
                parametros.Add("cd_exame", this.cd_exame, DbType.Int32);
            if (!string.IsNullOrEmpty(this.cod_esocial))
                parametros.Add("cod_esocial", this.cod_esocial, DbType.String);

            try
            {
                return GetMultiple<PrestadorExame>("s216w1", CommandType.StoredProcedure, parametros, gr => gr.Read<PrestadorExame>(true)).Item1.FirstOrDefault();
            }
            catch (Exception) { this.Dispose(); throw; }
            finally { this.Dispose(); }
        }

        /// <summary>
        /// Passes funcao as is, with no default, and sends the user and timestamp even when unset.
        /// </summary>
        public SqlExecutionRetn SaveExamesFaltantes()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", this.funcao, DbType.String);
            if (this.cd_exame > 0)
                parametros.Add("cd_exame", this.cd_exame, DbType.Int32);
            if (this.cd_cidade > 0)
                parametros.Add("cd_cidade", this.cd_cidade, DbType.Int32);

            parametros.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            // The ts_user_manu value goes to the procedure under the name ts_manu_appl.
            parametros.Add("ts_manu_appl", ts_user_manu, DbType.String);

            parametros.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            parametros.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            parametros.Add("return_id", null, DbType.Int32, ParameterDirection.Output);

            try
            {
                // The code, message and new id are read from output parameters only after Execute
                // returns.
                Execute("s217m1", CommandType.StoredProcedure, parametros);
                var retorno = new SqlExecutionRetn();
                retorno.return_code = parametros.Get<int>("return_code");
                retorno.return_msgm = parametros.Get<string>("return_msgm");
                retorno.return_id = parametros.Get<int>("return_id");

                return retorno;
            }
            catch (Exception) { this.Dispose(); throw; }
            finally { this.Dispose(); }
        }

    }
}
