/*
 * Reads Cbo rows through the stored procedure s874w1, which both methods call with a "funcao"
 * switch: Select lists rows and SelectKey fetches one by nr_cbo. Inputs come from the instance's
 * own properties, including the inherited funcao and cd_idio, so callers set those before calling.
 * Each method calls Dispose in a finally block, after success or failure.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class Cbo : EntidadeBase
    {
        public int cd_cbo { get; set; }
        public int cd_familia_cbo { get; set; }
        public string nm_cbo { get; set; }
        public string nr_cbo { get; set; }
        public string nr_cbo_94 { get; set; }
        public string nr_ciuo { get; set; }
        public string sg_cbo { get; set; }
        public string fl_status { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }

        /// <summary>
        /// Falls back to funcao "S" when the inherited funcao is null or empty, and passes any
        /// other value through unchanged. The procedure's first result set is read buffered and
        /// returned as a list.
        /// </summary>
        public List<Cbo> Select()
        {
            #region [PARAMETROS]

            var par = new DynamicParameters();

            par.Add("funcao", string.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String);

            if (!string.IsNullOrEmpty(cd_idio))
                par.Add("cd_idio", cd_idio, DbType.String);

            #endregion

            #region [EXECUCAO]

            try
            {
                return GetMultiple<Cbo>("s874w1", System.Data.CommandType.StoredProcedure, par, x => x.Read<Cbo>(true)).Item1.AsList();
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

            #endregion
        }

        /// <summary>
        /// Always sends funcao "K". nr_cbo and cd_idio are added only when non-empty, so an empty
        /// nr_cbo calls the key lookup with no key. Returns null when no row comes back.
        /// </summary>
        public Cbo SelectKey()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", "K", DbType.String);

            if (!string.IsNullOrEmpty(this.nr_cbo))
                parametros.Add("nr_cbo", this.nr_cbo, DbType.String);

            if (!string.IsNullOrEmpty(this.cd_idio))
                parametros.Add("cd_idio", this.cd_idio, DbType.String);

            try
            {
                var retn = GetMultiple<Cbo>("s874w1", System.Data.CommandType.StoredProcedure, parametros, x => x.Read<Cbo>(true)).Item1.FirstOrDefault();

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
