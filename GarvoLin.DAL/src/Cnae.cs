/*
 * Reads Cnae rows through the stored procedure s908w1, picking the operation with a "funcao" code:
 * SelectKey sends "K" to fetch one row by cd_cnae, and Select sends "S" to list rows. The optional
 * cd_idio filter is inherited and sent only when non-empty. Both methods read the procedure's
 * first result set buffered and call Dispose in a finally block.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class Cnae : EntidadeBase
    {

        public string cd_cnae { get; set; }
        public string ds_secao { get; set; }
        public string ds_cnae { get; set; }
        public Int16 nr_grau_risco { get; set; }
        public string fl_status { get; set; }

        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }

        /// <summary>
        /// Returns null when the procedure yields no row. With cd_cnae empty, the key parameter is
        /// left out entirely.
        /// </summary>
        public Cnae SelectKey()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", "K", DbType.String);

            if (!string.IsNullOrEmpty(this.cd_cnae))
                parametros.Add("cd_cnae", this.cd_cnae, DbType.String);

            if (!string.IsNullOrEmpty(this.cd_idio))
            {
                parametros.Add("cd_idio", this.cd_idio, DbType.String);
            }

            try
            {
                var retn = GetMultiple<Cnae>("s908w1", System.Data.CommandType.StoredProcedure, parametros, x => x.Read<Cnae>(true)).Item1.FirstOrDefault();

                return retn;
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Unlike Cbo.Select, funcao is fixed at "S" here, so a funcao set on the instance is
        /// ignored.
        /// </summary>
        public List<Cnae> Select()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", "S", DbType.String);


            if (!string.IsNullOrEmpty(this.cd_idio))
            {
                parametros.Add("cd_idio", this.cd_idio, DbType.String);
            }

            try
            {
                var retn = GetMultiple<Cnae>("s908w1", System.Data.CommandType.StoredProcedure, parametros, x => x.Read<Cnae>(true)).Item1.ToList();

                return retn;
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }
    }
}
