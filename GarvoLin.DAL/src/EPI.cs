/*
 * Reads EPI records from the s920w1 stored procedure. Select lists them and SelectKey loads one.
 * Both go through GetMultiple with a single buffered result set, whose Item1 holds the mapped
 * rows. Dispose runs in the finally block after each call.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class EPI : EntidadeBase
    {
        #region Propriedades
        public int cd_epi { get; set; }
        public int cd_empresa { get; set; }
        public string ds_epi { get; set; }
        public int cd_tipo_epi { get; set; }
        public string ds_tipo_epi { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }

        #endregion
        /// <summary>
        /// The function code defaults to "S". cd_epi is always sent, even when it is 0, while
        /// ds_epi and fl_status are sent only when non-empty.
        /// </summary>
        public List<EPI> Select()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String);
            parameters.Add("cd_epi", cd_epi, DbType.Int32);
            if (!string.IsNullOrEmpty(ds_epi)) parameters.Add("ds_epi", ds_epi, DbType.String);
            if (!string.IsNullOrEmpty(fl_status)) parameters.Add("fl_status", fl_status, DbType.String);

            try
            {
                return GetMultiple<EPI>("s920w1", CommandType.StoredProcedure, parameters, gr => gr.Read<EPI>(true))
                                 .Item1.ToList();
            }
            catch (Exception e)
            {
                Dispose();
                throw e;
            }
            finally
            {
                Dispose();
            }
        }
        /// <summary>
        /// Uses the fixed function code "K" with cd_epi as the only parameter, so any funcao set on
        /// the instance is ignored.
        /// </summary>
        public EPI SelectKey()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", "K", DbType.String);
            parameters.Add("cd_epi", cd_epi, DbType.Int32);

            try
            {
                // FirstOrDefault returns null when the key matches no row, and keeps only the
                // first row if several come back.
                return GetMultiple<EPI>("s920w1", CommandType.StoredProcedure, parameters, gr => gr.Read<EPI>(true))
                                  .Item1.FirstOrDefault();
            }
            catch (Exception e)
            {
                Dispose();
                throw e;
            }
            finally
            {
                Dispose();
            }
        }
    }
}
