/*
 * Looks up countries through s806w1: Select returns filtered, optionally paged lists and SelectKey
 * returns one row in "K" mode, both adding cd_idio when it is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dapper;

namespace GarvoLin.DAL
{
    public class Pais : EntidadeBase
    {
        public short cd_pais { get; set; }

        public string nm_pais { get; set; }


        /// <summary>
        /// Always uses "S", ignoring the inherited funcao. tp_filtro is always sent, even as 0,
        /// while cd_pais, nm_pais, cd_idio and each paging value are sent only when set or above
        /// zero.
        /// </summary>
        public List<Pais> Select()
        {
            var parametros = new DynamicParameters();

            parametros.Add("funcao", "S", DbType.String);

            parametros.Add("tp_filtro", pa_tp_filtro, DbType.Int32);

            // cd_pais is a short but is sent as Int32, which widens without loss.
            if (cd_pais > 0)
                parametros.Add("cd_pais", cd_pais, DbType.Int32);

            if (!string.IsNullOrEmpty(nm_pais))
                parametros.Add("nm_pais", nm_pais, DbType.String);

            if (pa_PageSize > 0)
                parametros.Add("PageSize", pa_PageSize, DbType.Int32);

            if (pa_PageNumber > 0)
                parametros.Add("PageNumber", pa_PageNumber, DbType.Int32);

            if (!string.IsNullOrEmpty(cd_idio))
                parametros.Add("cd_idio", cd_idio, DbType.String);

            try
            {
                return this.GetList<Pais>("s806w1", CommandType.StoredProcedure, parametros);
            }
            catch (Exception ex)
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
        /// Sends cd_pais only when above zero, so with cd_pais 0 the "K" call carries no key at
        /// all.
        /// </summary>
        public Pais SelectKey()
        {
            var parametros = new DynamicParameters();

            parametros.Add("funcao", "K", DbType.String);

            if (cd_pais > 0)
                parametros.Add("cd_pais", cd_pais, DbType.Int32);

            if (!string.IsNullOrEmpty(cd_idio))
                parametros.Add("cd_idio", cd_idio, DbType.String);


            try
            {
                return this.Get<Pais>("s806w1", CommandType.StoredProcedure, parametros);
            }
            catch (Exception ex)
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
