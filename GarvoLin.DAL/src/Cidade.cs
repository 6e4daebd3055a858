/*
 * Reads city rows through one stored procedure, s_aut_997w1, in two modes: Select returns a
 * filtered, optionally paged list and SelectKey returns one city. The filters come from the
 * instance's own properties plus inherited settings such as funcao, cd_idio and the paging values.
 * Dispose runs after every call.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;

namespace GarvoLin.DAL
{
    public class Cidade : EntidadeBase
    {
        #region propriedades

        public int cd_cidade { get; set; }
        public int cd_estado { get; set; }
        public string sgl_estado { get; set; }
        public string nm_estado { get; set; }
        public string nm_cidade { get; set; }
        public int cd_ibge { get; set; }
        public string fl_capital { get; set; }
        public int nr_vidas { get; set; }
        public int nr_prestadores_saude { get; set; }
        public int nr_prestadores_seguranca { get; set; }
        public Estado Estado { get; set; }
        #endregion

        #region metodo

        public List<Cidade> Select()
        {
            
            try
            {
                DynamicParameters parms = new DynamicParameters();

                // An empty inherited funcao falls back to "S" here and to "K" in SelectKey; a
                // funcao set by the caller overrides both defaults.
                parms.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String);
                // tp_filtro is always passed, even when zero, unlike the other filters, which are
                // dropped when unset.
                parms.Add("tp_filtro", pa_tp_filtro, DbType.Int32);
                // Zero counts as unset: with cd_estado = 0 the parameter is omitted, so the
                // procedure receives no state filter.
                if (cd_estado > 0) parms.Add("cd_estado", cd_estado, DbType.Int32);
                if (!string.IsNullOrEmpty(fl_capital)) parms.Add("fl_capital", fl_capital, DbType.String);
                if (!string.IsNullOrEmpty(sgl_estado)) parms.Add("sgl_estado", sgl_estado, DbType.String);
                // Paging values are sent only when positive, so leaving both at 0 sends no paging
                // parameters at all.
                if (pa_PageSize > 0) parms.Add("PageSize", pa_PageSize, DbType.Int32);
                if (pa_PageNumber > 0) parms.Add("PageNumber", pa_PageNumber, DbType.Int32);
                if (!string.IsNullOrEmpty(cd_idio)) parms.Add("cd_idio", cd_idio, DbType.String);

                return GetList<Cidade>("s_aut_997w1", System.Data.CommandType.StoredProcedure, parms);
            }
            catch (Exception)
            {
                // throw; rethrows the original exception with its stack trace after Dispose, and
                // the finally block then calls Dispose again.
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        public Cidade SelectKey()
        {

            try
            {
                DynamicParameters parms = new DynamicParameters();

                parms.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "K", DbType.String);
                // cd_cidade is sent even when 0, while cd_idio, the name and the state are extra
                // criteria added only when non-empty.
                parms.Add("cd_cidade", cd_cidade, DbType.Int32);
                if (!string.IsNullOrEmpty(cd_idio)) parms.Add("cd_idio", cd_idio, DbType.String);
                if (!string.IsNullOrEmpty(nm_cidade)) parms.Add("nm_cidade", nm_cidade, DbType.String);
                if (!string.IsNullOrEmpty(sgl_estado)) parms.Add("sgl_estado", sgl_estado, DbType.String);

                return Get<Cidade>("s_aut_997w1", System.Data.CommandType.StoredProcedure, parms);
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
        #endregion

    }
}
