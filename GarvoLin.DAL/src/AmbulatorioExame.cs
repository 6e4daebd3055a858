/*
 * Maps an exam row linked to an ambulatorio to and from stored procedures. Select and SelectKey
 * both call s429w1, and Save calls s429m1. Each method builds Dapper parameters from the
 * properties currently set on the instance, so a caller fills the filter or data properties first
 * and then calls one method. Most properties left at 0 or empty are not sent at all. Every method
 * calls Dispose on the way out, on both success and failure.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;

namespace GarvoLin.DAL
{
    public class AmbulatorioExame : EntidadeBase
    {
        public int cd_exame { get; set; }
        public int cd_exame_amb { get; set; }
        /// <summary>
        /// Sent by SelectKey and Save only; Select never filters on it.
        /// </summary>
        public int cd_exame_oferecido { get; set; }
        public int cd_ambulatorio { get; set; }
        public string nm_referencia { get; set; }
        public int cd_assinatura { get; set; }
        public string ds_exame { get; set; }
        public string ds_exame_esocial { get; set; }
        public string ds_apelido { get; set; }
        public string cid { get; set; }
        /// <summary>
        /// Read only by Select, which forwards it as a string filter when it is non-empty.
        /// </summary>
        public string pipe_exames { get; set; }
        public string cd_todos_exames { get; set; }
        public int nr_dias_resultado { get; set; }
        public int cd_cidade { get; set; }
        public int cd_estado { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string ds_preparativos { get; set; }
        public int cd_user_manu { get; set; }
        /// <summary>
        /// Save sends this value under the parameter name ts_manu_appl, not ts_user_manu.
        /// </summary>
        public string ts_user_manu { get; set; }

        public decimal valor_reajuste { get; set; }
        public decimal valor { get; set; }

        public decimal vl_ch { get; set; }
        public decimal nr_metro_filme { get; set; }

        #region SelectList
        public List<AmbulatorioExame> Select()
        {
            var parameters = new DynamicParameters();
            // Falls back to the code "S" when funcao is null or empty. SelectKey uses the same
            // procedure with "K", so the code is what tells the two calls apart.
            parameters.Add("funcao", (!string.IsNullOrEmpty(this.funcao) ? this.funcao : "S"), DbType.String);
            // Each filter below is added only when set. For example, cd_ambulatorio = 0 omits the
            // parameter entirely rather than sending 0.
            if (this.cd_ambulatorio > 0)
                parameters.Add("cd_ambulatorio", cd_ambulatorio, DbType.Int32);
            if (this.cd_exame > 0)
                parameters.Add("cd_exame", cd_exame, DbType.Int32);
            if (!(string.IsNullOrEmpty(this.pipe_exames)))
                parameters.Add("pipe_exames", pipe_exames, DbType.String);
            if (!(string.IsNullOrEmpty(this.fl_status)))
                parameters.Add("fl_status", fl_status, DbType.String);
            if (!(string.IsNullOrEmpty(this.ds_exame)))
                parameters.Add("ds_exame", ds_exame, DbType.String);

            try
            {
                // GetList returns a list for the procedure's rows, while SelectKey uses Get on the
                // same s429w1 to return a single object.
                var retorno = this.GetList<AmbulatorioExame>("s429w1", commandType: CommandType.StoredProcedure, parameters: parameters);
                return retorno;
            }
            catch (System.Exception)
            {
                // Dispose runs here and again in finally, then throw; rethrows the exception with
                // its original stack trace.
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        public AmbulatorioExame SelectKey()
        {
            var parameters = new DynamicParameters();
            // Defaults to "K" and filters on cd_exame_oferecido, cd_ambulatorio and cd_exame, each
            // only when it is positive.
            parameters.Add("funcao", (!string.IsNullOrEmpty(this.funcao) ? this.funcao : "K"), DbType.String);
            if (this.cd_exame_oferecido > 0)
                parameters.Add("cd_exame_oferecido", cd_exame_oferecido, DbType.Int32);
            if (this.cd_ambulatorio > 0)
                parameters.Add("cd_ambulatorio", cd_ambulatorio, DbType.Int32);
            if (this.cd_exame > 0)
                parameters.Add("cd_exame", cd_exame, DbType.Int32);

            try
            {
                var retorno = this.Get<AmbulatorioExame>("s429w1", commandType: CommandType.StoredProcedure, parameters: parameters);
                return retorno;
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
        #endregion

        #region Save        
        public SqlExecutionRetn Save()
        {
            var parameters = new DynamicParameters();

            // funcao is sent as is, with no default, so the caller must set the operation code
            // before calling Save.
            parameters.Add("funcao", this.funcao, DbType.String);

            if (this.cd_ambulatorio > 0)
                parameters.Add("cd_ambulatorio", this.cd_ambulatorio, DbType.Int32);
            // Uses >= 0, so zero days is still sent and only negative values are dropped. For
            // example, 0 is passed and -1 is omitted.
            if (this.nr_dias_resultado >= 0)
                parameters.Add("nr_dias_resultado", this.nr_dias_resultado, DbType.Int32);

            if (this.cd_exame_oferecido > 0)
                parameters.Add("cd_exame_oferecido", this.cd_exame_oferecido, DbType.Int32);
            if (this.cd_exame > 0)
                parameters.Add("cd_exame", this.cd_exame, DbType.Int32);

            // Only a positive valor is sent; 0 or a negative amount leaves the parameter out.
            if (this.valor > 0)
                parameters.Add("valor", this.valor, DbType.Decimal);
        
            if (!string.IsNullOrEmpty(this.ds_preparativos))
                parameters.Add("ds_preparativos", this.ds_preparativos, DbType.String);
            if (!string.IsNullOrEmpty(this.fl_status))
                parameters.Add("fl_status", fl_status, DbType.String);

            // The user stamp is always sent, even when it is 0 or null.
            parameters.Add("cd_user_manu", this.cd_user_manu, DbType.Int32);
            parameters.Add("ts_manu_appl", this.ts_user_manu, DbType.String);

            // The three output parameters carry the procedure's status back; return_msgm is capped
            // at 255 characters.
            parameters.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            parameters.Add("return_msgm", null, DbType.String, ParameterDirection.Output, size: 255);
            parameters.Add("return_id", null, DbType.Int32, ParameterDirection.Output);

            try
            {
                this.Execute("s429m1", commandType: CommandType.StoredProcedure, parameters: parameters);
                // Outputs are read only after Execute completes. Dapper's Get<int> throws if an
                // int output comes back as DB null.
                return new SqlExecutionRetn()
                {
                    return_code = parameters.Get<int>("return_code")
                    , return_msgm = parameters.Get<string>("return_msgm")
                    , return_id = parameters.Get<int>("return_id")
                };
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
        #endregion
    }
}
