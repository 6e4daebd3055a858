/*
 * Maps funcao records and reaches them only through two stored procedures. Every read sends s007w1
 * a mode string under the parameter funcao: S for lists, K for a key lookup, C for combo lists and
 * SN for an employee count. Save sends s007m1 whatever mode is set on the instance. Each method
 * builds its Dapper parameters from the instance's own properties, so a caller sets filters on a
 * Funcao, calls one method and gets new Funcao objects back, mapped by column name. Zero numbers
 * and null or empty strings are left out rather than sent, and every method calls Dispose on the
 * instance when it ends, whether it succeeds or throws.
 */
#pragma warning disable 1591

namespace GarvoLin.DAL
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Dapper;

    /// <summary>
    /// Properties serve both as filter input before a call and as mapped columns on the rows
    /// returned. Members such as funcao, cd_idio and the pa_ paging values are not declared here
    /// and come from EntidadeBase.
    /// </summary>
    public class Funcao : EntidadeBase
    {

        #region Propriedades

        public int cd_funcao { get; set; }

        public string nm_funcao { get; set; }

        public int cd_setor { get; set; }

        public string nm_setor { get; set; }

        public int cd_empresa { get; set; }

        public string nm_empresa { get; set; }

        public int cd_grupo { get; set; }

        public string nm_grupo { get; set; }

        public string nr_cnpj { get; set; }

        public int cd_unidade { get; set; }

        public int cd_lotacao { get; set; }

        public string cd_cbo { get; set; }

        public string ds_funcao { get; set; }

        public string cd_interno_funcao { get; set; }

        public string fl_status { get; set; }

        public string ds_status { get; set; }

        /// <summary>
        /// Carries the count that SelectNumFuncionarios takes from the first row returned in mode
        /// SN.
        /// </summary>
        public int nr_funcionario { get; set; }

        public int cd_user_cadm { get; set; }

        public string nm_user_cadm { get; set; }

        public string ts_user_cadm { get; set; }

        public int cd_user_manu { get; set; }

        public string nm_user_manu { get; set; }

        /// <summary>
        /// Save sends this value under the parameter name ts_manu_appl, not ts_user_manu.
        /// </summary>
        public string ts_user_manu { get; set; }
        
        public int cd_assinatura { get; set; }

        public int ano_referencia { get; set; }

        public DateTime dtInicio { get; set; }

        public DateTime dtFinal { get; set; }

        public DateTime dtInicioAnt { get; set; }

        public DateTime dtFinalAnt { get; set; }

        
        public Cbo Cbo { get; set; }
        #endregion

        #region List

        /// <summary>
        /// Select funcao
        /// </summary>
        /// <returns>lista</returns>
        public List<Funcao> Select()
        {

            // Mode defaults to S, but a funcao already set on the instance overrides it, so the
            // same list path can run another mode of s007w1.
            var dynamicParams = new DynamicParameters();
            dynamicParams.Add("funcao", string.IsNullOrEmpty(this.funcao) ? "S" : this.funcao, DbType.String);

            // Each filter is sent only when set: 0 or empty means no filter, so a value of 0 can't
            // be searched for. Example: cd_empresa 5 with nm_funcao empty sends just funcao S and
            // cd_empresa 5.
            if (this.cd_funcao > 0 ) dynamicParams.Add("cd_funcao", this.cd_funcao, DbType.Int32);
            if (this.cd_grupo > 0) dynamicParams.Add("cd_grupo", this.cd_grupo, DbType.Int32);
            if (this.cd_empresa > 0) dynamicParams.Add("cd_empresa", this.cd_empresa, DbType.Int32);
            if (!string.IsNullOrEmpty(this.nr_cnpj)) dynamicParams.Add("nr_cnpj", this.nr_cnpj, DbType.String);
            if (this.cd_unidade > 0) dynamicParams.Add("cd_unidade", this.cd_unidade, DbType.Int32);
            if (this.cd_setor > 0) dynamicParams.Add("cd_setor", this.cd_setor, DbType.Int32);
            if (this.cd_assinatura > 0) dynamicParams.Add("cd_assinatura", this.cd_assinatura, DbType.Int32);
            if (!string.IsNullOrEmpty(this.nm_funcao)) dynamicParams.Add("nm_funcao", this.nm_funcao, DbType.String);
            if (!string.IsNullOrEmpty(this.cd_interno_funcao)) dynamicParams.Add("cd_interno_funcao", this.cd_interno_funcao, DbType.String);
            if (!string.IsNullOrEmpty(this.fl_status)) dynamicParams.Add("fl_status", this.fl_status, DbType.String);
            // Paging is passed only when positive; with neither value set the procedure receives
            // no PageSize or PageNumber at all.
            if (this.pa_PageSize > 0) dynamicParams.Add("PageSize", this.pa_PageSize, DbType.Int32);
            if (this.pa_PageNumber > 0) dynamicParams.Add("PageNumber", this.pa_PageNumber, DbType.Int32);
            if (this.pa_tp_filtro > 0) dynamicParams.Add("tp_filtro", this.pa_tp_filtro, DbType.Int32);
            if (!string.IsNullOrEmpty(this.cd_idio)) dynamicParams.Add("cd_idio", this.cd_idio, DbType.String);

            List<Funcao> lst;
            try
            {
                // GetMultiple returns a tuple; only its first result set (Item1) is used,
                // materialized into a list here.
                lst = GetMultiple<Funcao>("s007w1", CommandType.StoredProcedure, dynamicParams, (gr) => gr.Read<Funcao>()).Item1.ToList();
            }
            catch (Exception)
            {
                // Dispose runs here before the rethrow and again in finally, so on failure it is
                // called twice and on success once.
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }

            return lst;
        }

        /// <summary>
        /// Select funcao pela chave primária
        /// </summary>
        /// <returns>lista</returns>
        public Funcao SelectKey()
        {

            var dynamicParams = new DynamicParameters();
            // Mode K is fixed, ignoring any funcao set on the instance; key parts left at 0 or
            // empty are omitted like the list filters.
            dynamicParams.Add("funcao", "K", DbType.String);

            if (this.cd_funcao > 0) dynamicParams.Add("cd_funcao", this.cd_funcao, DbType.Int32);
            if (!string.IsNullOrEmpty(this.cd_interno_funcao)) dynamicParams.Add("cd_interno_funcao", this.cd_interno_funcao, DbType.String);
            if (this.cd_empresa > 0) dynamicParams.Add("cd_empresa", this.cd_empresa, DbType.Int32);
            if (this.cd_assinatura > 0) dynamicParams.Add("cd_assinatura", this.cd_assinatura, DbType.Int32);


            Funcao retn;
            try
            {
                // Yields null when the procedure returns no row; if several rows come back only
                // the first is kept.
                retn = GetMultiple<Funcao>("s007w1", CommandType.StoredProcedure, dynamicParams, (gr) => gr.Read<Funcao>()).Item1.FirstOrDefault();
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

            return retn;
        }

        /// <summary>
        /// Select funcao em Combo
        /// </summary>
        /// <returns>lista</returns>
        public List<Funcao> SelectCombo()
        {

            var dynamicParams = new DynamicParameters();
            // Mode defaults to C, with fewer filters than Select: only code, company, status and
            // language are passed.
            dynamicParams.Add("funcao", string.IsNullOrEmpty(this.funcao) ? "C" : this.funcao, DbType.String);

            if (this.cd_funcao > 0) dynamicParams.Add("cd_funcao", this.cd_funcao, DbType.Int32);
            if (this.cd_empresa > 0) dynamicParams.Add("cd_empresa", this.cd_empresa, DbType.Int32);
            if (!string.IsNullOrEmpty(this.fl_status)) dynamicParams.Add("fl_status", this.fl_status, DbType.String);
            if (!string.IsNullOrEmpty(this.cd_idio)) dynamicParams.Add("cd_idio", this.cd_idio, DbType.String);

            List<Funcao> lst;
            try
            {
                lst = GetMultiple<Funcao>("s007w1", CommandType.StoredProcedure, dynamicParams, (gr) => gr.Read<Funcao>()).Item1.ToList();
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

            return lst;
        }

        /// <summary>
        /// Select funcao Num Funcionarios
        /// </summary>
        /// <param name="cdFuncao">Código do funcao</param>
        /// <param name="cdUnidade">Código da unidade</param>
        /// <returns>número de funcionários</returns>
        public int SelectNumFuncionarios(int cdFuncao, int cdUnidade)
        {

            var dynamicParams = new DynamicParameters();
            // Unlike the other reads, these values come from the arguments and are always sent,
            // even when 0.
            dynamicParams.Add("funcao", "SN", DbType.String);
            dynamicParams.Add("cd_funcao", cdFuncao, DbType.Int32);
            dynamicParams.Add("cd_unidade", cdUnidade, DbType.Int32);

            int retn;
            Funcao tmpFcn;
            try
            {
                // Result stays 0 when no row comes back, so no match and a zero count give the
                // same answer.
                retn = 0;
                tmpFcn = GetMultiple<Funcao>("s007w1", CommandType.StoredProcedure, dynamicParams, (gr) => gr.Read<Funcao>()).Item1.FirstOrDefault();
                if (tmpFcn != null) retn = tmpFcn.nr_funcionario;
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

            return retn;
        }

        #endregion List

        #region Commands

        /// <summary>
        /// Salva o funcao
        /// </summary>
        /// <returns>retorno da execução</returns>
        public SqlExecutionRetn Save()
        {
            var dynamicParams = new DynamicParameters();
            // Unlike the reads, there is no default mode; the value set on the instance is sent as
            // is, even when null.
            dynamicParams.Add("funcao", this.funcao, DbType.String);

            if (this.cd_funcao > 0) dynamicParams.Add("cd_funcao", this.cd_funcao, DbType.Int32);
            if (this.cd_empresa > 0) dynamicParams.Add("cd_empresa", this.cd_empresa, DbType.Int32);
            if (!string.IsNullOrEmpty(this.nm_funcao)) dynamicParams.Add("nm_funcao", this.nm_funcao, DbType.String);
            if (!string.IsNullOrEmpty(this.cd_cbo)) dynamicParams.Add("cd_cbo", this.cd_cbo, DbType.String);
            if (!string.IsNullOrEmpty(this.ds_funcao)) dynamicParams.Add("ds_funcao", this.ds_funcao, DbType.String);
            if (!string.IsNullOrEmpty(this.cd_interno_funcao)) dynamicParams.Add("cd_interno_funcao", this.cd_interno_funcao, DbType.String);
            if (!string.IsNullOrEmpty(this.fl_status)) dynamicParams.Add("fl_status", this.fl_status, DbType.String);
            if (this.cd_user_manu > 0) dynamicParams.Add("cd_user_manu", this.cd_user_manu, DbType.Int32);
            if (!string.IsNullOrEmpty(this.ts_user_manu)) dynamicParams.Add("ts_manu_appl", this.ts_user_manu, DbType.String);

            // Output parameters the procedure fills; return_msgm holds up to 255 characters.
            dynamicParams.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            dynamicParams.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            dynamicParams.Add("return_id", null, DbType.Int32, ParameterDirection.Output);
            dynamicParams.Add("request_id", null, DbType.Guid, ParameterDirection.Output);
            if (!string.IsNullOrEmpty(this.cd_idio)) dynamicParams.Add("cd_idio", this.cd_idio, DbType.String);

            try
            {
                Execute("s007m1", CommandType.StoredProcedure, dynamicParams);

                // Output values are read only after Execute returns, once Dapper has copied them
                // back into dynamicParams; Get<int> and Get<Guid> expect the procedure to have set
                // them.
                SqlExecutionRetn ser = new SqlExecutionRetn
                {
                    return_code = dynamicParams.Get<int>("return_code"),
                    return_msgm = dynamicParams.Get<string>("return_msgm"),
                    return_id = dynamicParams.Get<int>("return_id"),
                    request_id = dynamicParams.Get<Guid>("request_id")
                };
                return ser;

            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                // Runs after the result object has been built, since finally executes after the
                // return in try.
                this.Dispose();
            }
        }

        #endregion Commands

    }
}
#pragma warning restore 1591
