/*
 * Reads and writes one card record through stored procedures using Dapper. SelectKey looks the
 * record up by subscription and user. Save sends whichever fields are set and returns the
 * procedure's code, message and id. Both methods build their DynamicParameters from the object's
 * own properties, so callers fill those properties first and then call the method.
 */
using Dapper;
using System;
using System.Data;

namespace GarvoLin.DAL
{
    public class DadosCartao : EntidadeBase
    {
        public int cd_dados_cartao { get; set; }
        public int cd_usuario { get; set; }
        public int cd_assinatura {get; set; }
        public string cd_cartao { get; set; }
        public string cd_cliente { get; set; }
        public string nr_documento {get; set; }
        public bool fl_recorrencia { get; set; }
        public string fl_status { get; set; }

        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }

        public DadosCartao SelectKey()
        {
            var _param = new DynamicParameters();
            // An empty or null funcao falls back to "K"; a funcao set by the caller is passed
            // through unchanged.
            _param.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "K", DbType.String, ParameterDirection.Input);
            // Both keys are always sent, even when zero, unlike Save, which omits unset values.
            _param.Add("cd_assinatura", cd_assinatura, DbType.Int32, ParameterDirection.Input);
            _param.Add("cd_usuario", cd_usuario, DbType.Int32, ParameterDirection.Input);

            try
            {
                return Get<DadosCartao>("s_aut_700w1", System.Data.CommandType.StoredProcedure, _param);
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


        /// <summary>
        /// Optional inputs are added only when set (numbers above zero, non-empty strings), so the
        /// procedure sees the parameter as absent rather than receiving zero or null. funcao is
        /// sent as-is, with no default.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            var _param = new DynamicParameters();

            _param.Add("funcao", funcao, DbType.String, ParameterDirection.Input);

            if (cd_dados_cartao > 0)
                _param.Add("cd_dados_cartao", cd_dados_cartao, DbType.Int32, ParameterDirection.Input);

            if (cd_assinatura > 0)
                _param.Add("cd_assinatura", cd_assinatura, DbType.Int32, ParameterDirection.Input);

            if (!string.IsNullOrEmpty(cd_cartao))
                _param.Add("cd_cartao", cd_cartao, DbType.String, ParameterDirection.Input);

            if (!string.IsNullOrEmpty(cd_cliente))
                _param.Add("cd_cliente", cd_cliente, DbType.String, ParameterDirection.Input);

            if (!string.IsNullOrEmpty(nr_documento))
                _param.Add("nr_documento", nr_documento, DbType.String, ParameterDirection.Input);

             // Sent on every call because a bool has no unset state; false goes out when the
             // caller never set it.
             _param.Add("fl_recorrencia", fl_recorrencia, DbType.Boolean, ParameterDirection.Input);

            if (!string.IsNullOrEmpty(fl_status))
                _param.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input);

            if (cd_user_manu > 0)
                _param.Add("cd_user_manu", cd_user_manu, DbType.Int32, ParameterDirection.Input);

            // The property ts_user_manu goes out under the parameter name ts_manu_appl.
            if (!string.IsNullOrEmpty(ts_user_manu))
                _param.Add("ts_manu_appl", ts_user_manu, DbType.String, ParameterDirection.Input);

            // The procedure fills these output parameters; return_msgm is sized at 255 characters,
            // and all three are read back only after Execute returns.
            _param.Add("return_code", null, DbType.Int32, ParameterDirection.Output, null);
            _param.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            _param.Add("return_id", null, DbType.Int32, ParameterDirection.Output, null);

         
            try
            {
                Execute("s_aut_700m1", System.Data.CommandType.StoredProcedure, _param);

                return new SqlExecutionRetn
                {
                    return_code = _param.Get<int>("return_code"),
                    return_msgm = _param.Get<string>("return_msgm"),
                    return_id = _param.Get<int>("return_id")
                };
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
