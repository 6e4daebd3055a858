/*
 * Persists and reads ProfissionalSeguranca records through two stored procedures: Save writes
 * through s095m1 and returns its output codes, while Select and SelectKey read through s095w1. All
 * three build a Dapper parameter set from the instance's own properties. A caller fills the
 * properties, sets the inherited funcao where needed, then calls one method. Most optional values
 * are sent only when set, meaning a positive id, a non-empty string or a non-null nullable. Each
 * method calls Dispose in a finally block, on success and on failure.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;

namespace GarvoLin.DAL
{
    public class ProfissionalSeguranca : EntidadeBase
    {
        public int cd_profissional_seguranca { get; set; }

        public int cd_profissional_seguranca_unidade_hist { get; set; }

        public int cd_tipo_profissional { get; set; }

        public string ds_tipo_profissional { get; set; }

        public int cd_assinatura { get; set; }

        public string nm_grupo { get; set; }

        public string nm_unidade { get; set; }

        /// <summary>
        /// cd_unidade and ddd_nr are nullable, so Save tests HasValue instead of &gt; 0 and can
        /// send a 0 for them.
        /// </summary>
        public int? cd_unidade { get; set; }

        public string nm_profissional { get; set; }

        public Int32? ddd_nr { get; set; }

        public string nr_telefone { get; set; }

        public string nr_rg { get; set; }

        public string uf_rg { get; set; }

        public string nr_cpf { get; set; }

        public int cd_conselho_classe { get; set; }

        public string sgl_conselho_classe { get; set; }

        public string nr_conselho_classe { get; set; }

        public string uf_conselho_classe { get; set; }

        public string ds_email { get; set; }

        public string fl_status { get; set; }

        public string ds_status { get; set; }

        public string fl_padrao { get; set; }

        public string ds_padrao { get; set; }

        public int nr_unidades { get; set; }

        /// <summary>
        /// Used only as a filter in Select; Save does not send it.
        /// </summary>
        public int cd_funcionario { get; set; }

        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }


        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }

        public DateTime? dt_inicio_responsabilidade { get; set; }
        public DateTime? dt_fim_responsabilidade { get; set; }

        /// <summary>
        /// The operation is picked by the inherited funcao, passed as is with no default, unlike
        /// Select, which falls back to "S". Each id field goes in only when above zero and each
        /// string only when non-empty. A property left at 0 or empty is therefore omitted rather
        /// than sent as that value.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            var par = new DynamicParameters();

            par.Add("funcao", funcao, dbType: DbType.String);

            if (cd_profissional_seguranca > 0)
                par.Add("cd_profissional_seguranca", cd_profissional_seguranca, dbType: DbType.Int32);

            if (cd_profissional_seguranca_unidade_hist > 0)
                par.Add("cd_profissional_seguranca_unidade_hist", cd_profissional_seguranca_unidade_hist, dbType: DbType.Int32);

            if (cd_assinatura > 0)
                par.Add("cd_assinatura", cd_assinatura, dbType: DbType.Int32);

            if (cd_tipo_profissional > 0)
                par.Add("cd_tipo_profissional", cd_tipo_profissional, dbType: DbType.Int32);

            if (!string.IsNullOrEmpty(nm_profissional))
                par.Add("nm_profissional", nm_profissional, dbType: DbType.String);

            if (!string.IsNullOrEmpty(fl_status))
                par.Add("fl_status", fl_status, dbType: DbType.String);

            if (!string.IsNullOrEmpty(fl_padrao))
                par.Add("fl_padrao", fl_padrao, dbType: DbType.String);

            if (ddd_nr.HasValue)
                par.Add("ddd_nr", ddd_nr, dbType: DbType.Int32);

            if (!string.IsNullOrEmpty(nr_telefone))
                par.Add("nr_telefone", nr_telefone, dbType: DbType.String);

            if (!string.IsNullOrEmpty(nr_rg))
                par.Add("nr_rg", nr_rg, dbType: DbType.String);

            if (!string.IsNullOrEmpty(uf_rg))
                par.Add("uf_rg", uf_rg, dbType: DbType.String);

            if (!string.IsNullOrEmpty(nr_cpf))
                par.Add("nr_cpf", nr_cpf, dbType: DbType.String);

            if (cd_conselho_classe > 0)
                par.Add("cd_conselho_classe", cd_conselho_classe, dbType: DbType.Int32);

            if (!string.IsNullOrEmpty(nr_conselho_classe))
                par.Add("nr_conselho_classe", nr_conselho_classe, dbType: DbType.String);

            if (!string.IsNullOrEmpty(uf_conselho_classe))
                par.Add("uf_conselho_classe", uf_conselho_classe, dbType: DbType.String);

            if (!string.IsNullOrEmpty(ds_email))
                par.Add("ds_email", ds_email, dbType: DbType.String);

            if (cd_unidade.HasValue)
                par.Add("cd_unidade", cd_unidade, dbType: DbType.Int32);

            // A nullable DateTime compared with > yields false when null, so both null and
            // DateTime.MinValue leave the date out; for example, an unset
            // dt_inicio_responsabilidade sends nothing. The parameter names dt_inicio and dt_fim
            // differ from the property names.
            if (dt_inicio_responsabilidade > DateTime.MinValue)
                par.Add("dt_inicio", dt_inicio_responsabilidade, dbType: DbType.DateTime);

            if (dt_fim_responsabilidade > DateTime.MinValue)
                par.Add("dt_fim", dt_fim_responsabilidade, dbType: DbType.DateTime);

            //// ATRIBUTOS DE CONTROLE E HISTÓRICO
            par.Add("cd_user_manu", cd_user_manu, dbType: DbType.Int32);
            // ts_user_manu is sent under the procedure's name ts_manu_appl. cd_user_manu, added
            // just above, is sent even when 0.
            par.Add("ts_manu_appl", ts_user_manu, dbType: DbType.String);

            // OUTPUT
            par.Add("return_code", null, dbType: DbType.Int32, direction: ParameterDirection.Output, size: null);
            // The three output parameters are registered before execution so their values can be
            // read from par afterwards. The string output return_msgm is given an explicit size of
            // 255 characters.
            par.Add("return_msgm", null, dbType: DbType.String, direction: ParameterDirection.Output, size: 255);
            par.Add("return_id", null, dbType: DbType.Int32, direction: ParameterDirection.Output, size: null);

            try
            {
                this.Execute("s095m1", CommandType.StoredProcedure, par);

                // Reads the outputs into a SqlExecutionRetn once Execute returns. return_id is the
                // value the procedure set, and this method does not copy it back onto
                // cd_profissional_seguranca.
                return new SqlExecutionRetn { return_code = par.Get<int>("return_code"), return_msgm = par.Get<string>("return_msgm"), return_id = par.Get<int>("return_id") };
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
        /// Defaults funcao to "S" when empty, then narrows by cd_profissional_seguranca,
        /// cd_assinatura, cd_funcionario, nm_profissional and fl_status, each only when set. With
        /// none of these set, only funcao is sent. The rows come back through GetList.
        /// </summary>
        public List<ProfissionalSeguranca> Select()
        {
            #region [PARAMETROS]

            var par = new DynamicParameters();
            par.Add("funcao", string.IsNullOrEmpty(this.funcao) ? "S" : this.funcao, DbType.String);

            if (cd_profissional_seguranca > 0)
                par.Add("cd_profissional_seguranca", cd_profissional_seguranca, dbType: DbType.Int32);

            if (cd_assinatura > 0)
                par.Add("cd_assinatura", cd_assinatura, dbType: DbType.Int32);

            if (cd_funcionario > 0)
                par.Add("cd_funcionario", cd_funcionario, dbType: DbType.Int32);

            if (!string.IsNullOrEmpty(nm_profissional))
                par.Add("nm_profissional", nm_profissional, dbType: DbType.String);

            if (!string.IsNullOrEmpty(fl_status))
                par.Add("fl_status", fl_status, dbType: DbType.String);

            #endregion

            #region [EXECUCAO]

            try
            {
                return GetList<ProfissionalSeguranca>("s095w1", System.Data.CommandType.StoredProcedure, par);
            }
            catch (Exception)
            {
                this.Dispose(); throw;
            }
            finally
            {
                this.Dispose();
            }

            #endregion
        }

        /// <summary>
        /// Unlike the other methods, cd_profissional_seguranca is sent unconditionally, so a 0 goes
        /// to the procedure as is. The single row comes back through Get.
        /// </summary>
        public ProfissionalSeguranca SelectKey()
        {
            #region [PARAMETROS]

            var par = new DynamicParameters();
            par.Add("funcao", "K", DbType.String);
            par.Add("cd_profissional_seguranca", this.cd_profissional_seguranca, DbType.Int32);

            #endregion

            #region [EXECUCAO]

            try
            {
                return Get<ProfissionalSeguranca>("s095w1", System.Data.CommandType.StoredProcedure, par);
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
    }
}
