/*
 * Writes and reads log entries for one order-service item through two stored procedures. Save
 * always calls s038m3 with funcao "I" and returns its code, message and id from output parameters.
 * Select and SelectKey both call s038w3, with funcao "S" for a filtered and optionally paged list,
 * or "K" for one entry by cd_pedido_os_servico_log. Callers set the properties first, because each
 * method builds its parameters from them. Each call ends with the inherited Dispose.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;

namespace GarvoLin.DAL
{
    public class OrdemServicoItemHistorico : EntidadeBase
    {
        public int cd_pedido_os_servico_log { get; set; }
        public int cd_pedido_os_servico { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string ds_observacao { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }

        /// <summary>
        /// The funcao value is fixed at "I" for every call, even when a positive
        /// cd_pedido_os_servico_log is set. Each optional field is bound only when it is positive
        /// or non-empty.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            DynamicParameters parametros = new DynamicParameters();
            try
            {
                parametros.Add("funcao", "I", DbType.String, ParameterDirection.Input);
                // A zero key is not sent at all. For example, when cd_pedido_os_servico_log is 0,
                // the procedure receives no such parameter rather than a 0.
                if (cd_pedido_os_servico_log > 0) parametros.Add("cd_pedido_os_servico_log", cd_pedido_os_servico_log, DbType.Int32, ParameterDirection.Input);
                if (cd_pedido_os_servico > 0) parametros.Add("cd_pedido_os_servico", cd_pedido_os_servico, DbType.Int32, ParameterDirection.Input);
                if (!string.IsNullOrEmpty(fl_status)) parametros.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input);
                if (!string.IsNullOrEmpty(ds_observacao)) parametros.Add("ds_observacao", ds_observacao, DbType.String, ParameterDirection.Input);
                // The user fields are always bound, so an unset cd_user_manu goes out as 0 and an
                // unset ts_user_manu as null.
                parametros.Add("cd_user_manu", cd_user_manu, DbType.Int32, ParameterDirection.Input);
                // The property ts_user_manu is bound under the name ts_manu_appl, so renaming
                // either side breaks this binding.
                parametros.Add("ts_manu_appl", ts_user_manu, DbType.String, ParameterDirection.Input);
                parametros.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
                // The string output needs an explicit size, and 255 is the largest message it can
                // carry back.
                parametros.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
                parametros.Add("return_id", null, DbType.Int32, ParameterDirection.Output);

                Execute("s038m3", CommandType.StoredProcedure, parametros);

                // The output values can only be read after Execute has run the procedure.
                return new SqlExecutionRetn()
                {
                    return_code = parametros.Get<int>("return_code"),
                    return_msgm = parametros.Get<string>("return_msgm"),
                    return_id = parametros.Get<int>("return_id")
                };
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
            finally
            {
                // Dispose runs whether the call succeeds or throws.
                Dispose();
            }
        }

        /// <summary>
        /// Only cd_pedido_os_servico, fl_status and the inherited paging values filter the list.
        /// When pa_PageSize or pa_PageNumber is 0 or negative, that paging parameter is left out.
        /// </summary>
        public List<OrdemServicoItemHistorico> Select()
        {
            DynamicParameters parametros = new DynamicParameters();
            try
            {
                parametros.Add("funcao", "S", DbType.String, ParameterDirection.Input);
                if (cd_pedido_os_servico > 0) parametros.Add("cd_pedido_os_servico", cd_pedido_os_servico, DbType.Int32, ParameterDirection.Input);
                if (!string.IsNullOrEmpty(fl_status)) parametros.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input);
                if (pa_PageSize > 0) parametros.Add("PageSize", pa_PageSize, DbType.Int32, ParameterDirection.Input);
                if (pa_PageNumber > 0) parametros.Add("PageNumber", pa_PageNumber, DbType.Int32, ParameterDirection.Input);

                return GetList<OrdemServicoItemHistorico>("s038w3", CommandType.StoredProcedure, parametros);
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        public OrdemServicoItemHistorico SelectKey()
        {
            DynamicParameters parametros = new DynamicParameters();
            try
            {
                parametros.Add("funcao", "K", DbType.String, ParameterDirection.Input);
                // The key is sent without a positivity check, so a 0 key still goes to the
                // procedure.
                parametros.Add("cd_pedido_os_servico_log", cd_pedido_os_servico_log, DbType.Int32, ParameterDirection.Input);

                return Get<OrdemServicoItemHistorico>("s038w3", CommandType.StoredProcedure, parametros);
            }
            catch (Exception)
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
