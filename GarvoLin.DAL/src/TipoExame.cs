/*
 * Fetches the exam types for a selection list from s960w1, passing funcao (default "C") and an
 * optional cd_idio, then calls the inherited Dispose after the call.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;

namespace GarvoLin.DAL
{
    public class TipoExame : EntidadeBase
    {
        public int cd_tipo_exame { get; set; }
        public string ds_tipo_exame { get; set; }

        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }

        public List<TipoExame> SelectCombo()
        {
            DynamicParameters pars = new DynamicParameters();
            pars.Add("funcao", string.IsNullOrEmpty(funcao) ? "C" : funcao, DbType.String);
            // cd_idio is added only when it is non-empty, so a null or empty value leaves this
            // parameter out.
            if (!string.IsNullOrEmpty(cd_idio)) pars.Add("cd_idio", cd_idio, DbType.String);

            try
            {
                return GetList<TipoExame>("s960w1", CommandType.StoredProcedure, pars);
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
