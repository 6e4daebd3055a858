/*
 * Looks up states through the s_aut_998w1 procedure. Select returns a filtered, optionally paged
 * list using funcao "S", and SelectKey returns a single state using funcao "K". Unlike Biometria,
 * neither method honours the funcao property; each hard-codes its own code. Filters left at zero
 * or empty are not sent, and Dispose runs in each finally block.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;

namespace GarvoLin.DAL
{
    public class Estado : EntidadeBase
    {
        /// <summary>
        /// cd_estado
        /// </summary>
        public int cd_estado { get; set; }

        /// <summary>
        /// cd_pais
        /// </summary>
        public int cd_pais { get; set; }

        /// <summary>
        /// nm_estado
        /// </summary>
        public string nm_estado { get; set; }

        /// <summary>
        /// sgl_estado
        /// </summary>
        public string sgl_estado { get; set; }

        /// <summary>
        /// cd_ibge
        /// </summary>
        public int cd_ibge { get; set; }
        
        /// <summary>
        /// Paging values are sent only when positive. For example, pa_PageSize 20 with
        /// pa_PageNumber 0 sends PageSize alone, and the procedure applies its own page number.
        /// </summary>
        public List<Estado> Select()
        {
            var parameters = new DynamicParameters();
            parameters.Add("funcao", "S", dbType: DbType.String, direction: ParameterDirection.Input);
            // tp_filtro is always sent and is typed as Int32 here, unlike the Int16 used in
            // Biometria.Select.
            parameters.Add("tp_filtro", pa_tp_filtro, dbType: DbType.Int32, direction: ParameterDirection.Input);

            if (cd_pais > 0)
                parameters.Add("cd_pais", cd_pais, dbType: DbType.Int32, direction: ParameterDirection.Input);

            if (!string.IsNullOrEmpty(nm_estado))
                parameters.Add("nm_estado", nm_estado, dbType: DbType.String, direction: ParameterDirection.Input);

            if (pa_PageSize > 0)
                parameters.Add("PageSize", pa_PageSize, dbType: DbType.Int32, direction: ParameterDirection.Input);

            if (pa_PageNumber > 0)
                parameters.Add("PageNumber", pa_PageNumber, dbType: DbType.Int32, direction: ParameterDirection.Input);

            // cd_idio is passed through when set, the same way in both reads.
            if (!string.IsNullOrEmpty(cd_idio))
                parameters.Add("cd_idio", cd_idio, dbType: DbType.String, direction: ParameterDirection.Input);

            try
            {
                return GetList<Estado>("s_aut_998w1", CommandType.StoredProcedure, parameters);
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
        /// cd_estado and sgl_estado are each optional, so a state can be looked up by code, by
        /// abbreviation or by both. With neither set, only funcao and possibly cd_idio reach the
        /// procedure, and the row returned depends on how the procedure handles that.
        /// </summary>
        public Estado SelectKey()
        {
            var parameters = new DynamicParameters();
            parameters.Add("funcao", "K", dbType: DbType.String, direction: ParameterDirection.Input);

            if (cd_estado > 0)
                parameters.Add("cd_estado", cd_estado, dbType: DbType.Int32, direction: ParameterDirection.Input);

            if (!String.IsNullOrEmpty(sgl_estado))
                parameters.Add("sgl_estado", sgl_estado, dbType: DbType.String, direction: ParameterDirection.Input);

            if (!string.IsNullOrEmpty(cd_idio))
                parameters.Add("cd_idio", cd_idio, dbType: DbType.String, direction: ParameterDirection.Input);

            try
            {
                // On failure Dispose runs in the catch block and again in finally before the
                // exception is rethrown.
                return Get<Estado>("s_aut_998w1", CommandType.StoredProcedure, parameters);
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
