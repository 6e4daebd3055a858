/*
 * Reads and writes company unit records with Dapper through two stored procedures: s003w1 for
 * queries and s003m1 for changes. A caller fills the properties of a Unidade instance with filters
 * or values, then calls one method. Each method turns the set properties into named parameters and
 * skips ids that are zero and strings that are null or empty, so an unset property means the
 * parameter is not sent at all. The funcao parameter picks the operation inside the procedure.
 * Query rows are mapped back onto new Unidade objects, and writes return the procedure's output
 * values in a SqlExecutionRetn.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    /// <summary>
    /// Serves both as the row type that Dapper maps query results into and as the parameter source
    /// for its own calls. funcao, cd_idio, the pa_ paging fields, GetMultiple, Execute and Dispose
    /// are inherited from EntidadeBase.
    /// </summary>
    public class Unidade : EntidadeBase
    {
        /// <summary>
        /// Zero counts as unset: every method except SaveDadosEdificacao leaves this parameter out
        /// when it is not positive.
        /// </summary>
        public int cd_unidade { get; set; }
        public int cd_empresa { get; set; }
        public string nm_fantasia_empresa { get; set; }
        public string nr_cnpj_empresa { get; set; }
        public string nm_grupo { get; set; }
        public int cd_grupo { get; set; }
        public int cd_contrato { get; set; }
        public int cd_proposta { get; set; }
        public string ds_tipo_empresa { get; set; }
        public string nm_razao_social { get; set; }
        public string nm_fantasia { get; set; }
        public string nr_cnpj { get; set; }
        public string nr_cnpj_razao { get; set; }
        public string nr_cnpj_frm { get; set; }
        /// <summary>
        /// Save sends neither this field nor nr_grau_risco; it takes both from the Cnae object
        /// instead.
        /// </summary>
        public string cd_cnae { get; set; }
        public string ds_cnae { get; set; }
        public Int16 nr_grau_risco { get; set; }
        public string ds_logradouro { get; set; }
        public string ds_numero { get; set; }
        public string ds_complemento { get; set; }
        public string ds_bairro { get; set; }
        public string ds_cep { get; set; }
        public Int16 cd_estado { get; set; }
        public string sgl_estado { get; set; }
        public Int16 cd_cidade { get; set; }
        public string nm_cidade { get; set; }
        public Int16 nr_vidas { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string nm_gestor { get; set; }
        public string ds_email_gestor { get; set; }
        public string nr_telefone_gestor { get; set; }
        public string nr_cpf_responsavel { get; set; }

        /// <summary>
        /// None of the methods here reads these flat coordinator fields. Select and Save take
        /// coordinator values from the MedicoCoordenador object.
        /// </summary>
        public int cd_medico_coordenador_empresa { get; set; }
        public int cd_medico_coordenador { get; set; }
        public string nm_medico_coordenador { get; set; }
        public string nr_crm { get; set; }
        public string uf_crm { get; set; }
        public int cd_estado_medico { get; set; }
        public string nr_cpf_medico { get; set; }
        public bool fl_novo_medico_coordenador { get; set; }
        public string ds_telefone { get; set; }

        public int cd_assinatura { get; set; }
        public int cd_user_manu { get; set; }
        /// <summary>
        /// Sent to s003m1 under the parameter name ts_manu_appl, even when null.
        /// </summary>
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }
        /// <summary>
        /// Select sends the inherited pa_tp_filtro as tp_filtro; no method here reads this
        /// property.
        /// </summary>
        public Int16 tp_filtro { get; set; }
        public string cd_interno_unidade { get; set; }
        /// <summary>
        /// Nullable. In Save the lifted comparison null &gt; 0 is false, so a null value is left
        /// out just like zero.
        /// </summary>
        public int? cd_localAmb { get; set; }
        public string ds_localAmb { get; set; }
        public int? cd_tipo_inscricao { get; set; }
        public string ds_tipo_inscricao { get; set; }
        /// <summary>
        /// Building data, written only by SaveDadosEdificacao; a null or non-positive value is left
        /// out of that call.
        /// </summary>
        public int? nr_andares { get; set; }
        public decimal? nr_metro_quadrado { get; set; }
        public int? cd_tipo_edificacao { get; set; }
        public string ds_tipo_edificacao { get; set; }
        public int? cd_tipo_fechamento { get; set; }
        public string ds_tipo_fechamento { get; set; }
        public int? cd_tipo_piso { get; set; }
        public string ds_tipo_piso { get; set; }
        public int? cd_tipo_iluminacao { get; set; }
        public string ds_tipo_iluminacao { get; set; }
        public int? cd_tipo_ventilacao { get; set; }
        public string ds_tipo_ventilacao { get; set; }

        public int? cd_profissional_seguranca { get; set; }

        /// <summary>
        /// Optional. When it is null, neither Select nor Save sends any coordinator parameter.
        /// </summary>
        public MedicoCoordenador MedicoCoordenador { get; set; }
        /// <summary>
        /// Optional. When it is null, Save sends no CNAE code and no risk grade.
        /// </summary>
        public Cnae Cnae { get; set; }

        /// <summary>
        /// Lists the units that match the set filters through s003w1, with funcao S unless funcao
        /// is already set. Every filter is optional: with all ids zero and all strings empty, only
        /// funcao and tp_filtro are sent, plus paging and cd_idio when those are set.
        /// </summary>
        public List<Unidade> Select()
        {
            #region Parametros

            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("funcao", string.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String);
            dynamicParameters.Add("tp_filtro", pa_tp_filtro, DbType.Int32);
            // Because each id guard is > 0, an id of 0 cannot be used as a filter value; it reads
            // as "no filter".
            if (cd_unidade > 0) dynamicParameters.Add("cd_unidade", cd_unidade, DbType.Int32);
            if (cd_grupo > 0) dynamicParameters.Add("cd_grupo", cd_grupo, DbType.Int32);
            if (cd_empresa > 0) dynamicParameters.Add("cd_empresa", cd_empresa, DbType.Int32);
            if (!string.IsNullOrEmpty(fl_status)) dynamicParameters.Add("fl_status", fl_status, DbType.String);
            if (cd_cidade > 0) dynamicParameters.Add("cd_cidade", cd_cidade, DbType.Int32);
            if (cd_estado > 0) dynamicParameters.Add("cd_estado", cd_estado, DbType.Int32);
            if (cd_assinatura > 0) dynamicParameters.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (!string.IsNullOrEmpty(nr_cnpj)) dynamicParameters.Add("nr_cnpj", nr_cnpj, DbType.String);
            if (!string.IsNullOrEmpty(nm_fantasia)) dynamicParameters.Add("nm_fantasia", nm_fantasia, DbType.String);
            if (!string.IsNullOrEmpty(cd_interno_unidade)) dynamicParameters.Add("cd_interno_unidade", cd_interno_unidade, DbType.String);
            // Nullable guard: both null and zero skip this filter.
            if (cd_profissional_seguranca != null && cd_profissional_seguranca > 0) dynamicParameters.Add("cd_profissional_seguranca", cd_profissional_seguranca, DbType.Int32);
            // The coordinator filter comes from the nested object, not from the flat
            // cd_medico_coordenador property. A null object or an id of 0 adds nothing.
            if (this.MedicoCoordenador != null)
            {
                if (this.MedicoCoordenador.cd_medico_coordenador > 0)
                    dynamicParameters.Add("cd_medico_coordenador", this.MedicoCoordenador.cd_medico_coordenador, DbType.Int32);
            }


            // Each paging value is checked on its own. For example, PageSize 20 with PageNumber 0
            // sends PageSize only.
            if (pa_PageSize > 0) dynamicParameters.Add("PageSize", pa_PageSize, DbType.Int32);
            if (pa_PageNumber > 0) dynamicParameters.Add("PageNumber", pa_PageNumber, DbType.Int32);
            if (!string.IsNullOrEmpty(cd_idio)) dynamicParameters.Add("cd_idio", cd_idio, DbType.String);
            #endregion

            try
            {
                // GetMultiple runs the reader callback and returns a tuple. Item1 holds the rows
                // read as Unidade, which are materialized into a List.
                return GetMultiple("s003w1", CommandType.StoredProcedure, dynamicParameters, gr => gr.Read<Unidade>()).Item1.ToList();
            }
            catch (Exception)
            {
                Dispose();
                // throw without an operand rethrows the same exception and keeps its original
                // stack trace.
                throw;
            }
            finally
            {
                // Dispose is called after every query, whether it returns or throws.
                Dispose();
            }
        }

        /// <summary>
        /// Fetches one unit by whichever keys are set (cd_unidade, nr_cnpj, cd_interno_unidade),
        /// narrowed by cd_assinatura and cd_empresa when they are set. funcao defaults to K. Only
        /// these five fields are sent, so any other filter set on the instance is ignored here.
        /// </summary>
        public Unidade SelectKey()
        {
            #region Parametros

            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("funcao", string.IsNullOrEmpty(funcao) ? "K" : funcao, DbType.String);
            if (cd_unidade > 0) dynamicParameters.Add("cd_unidade", cd_unidade, DbType.Int32);
            if (!string.IsNullOrEmpty(nr_cnpj)) dynamicParameters.Add("nr_cnpj", nr_cnpj, DbType.String);
            if (!string.IsNullOrEmpty(cd_interno_unidade)) dynamicParameters.Add("cd_interno_unidade", cd_interno_unidade, DbType.String);
            if (cd_assinatura > 0) dynamicParameters.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (cd_empresa > 0) dynamicParameters.Add("cd_empresa", cd_empresa, DbType.Int32);
            #endregion

            try
            {
                // FirstOrDefault yields null when no row comes back, and any rows after the first
                // are dropped. Callers must check for null.
                return GetMultiple("s003w1", CommandType.StoredProcedure, dynamicParameters, gr => gr.Read<Unidade>()).Item1.FirstOrDefault();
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
        /// Follows the same pattern as Select on s003w1, with funcao C by default and a smaller
        /// filter set. Here cd_user_manu is an optional filter, while Save always sends it.
        /// </summary>
        public List<Unidade> SelectCombo()
        {
            #region Parametros

            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("funcao", string.IsNullOrEmpty(funcao) ? "C" : funcao, DbType.String);
            if (cd_empresa > 0) dynamicParameters.Add("cd_empresa", cd_empresa, DbType.Int32);
            if (cd_assinatura > 0) dynamicParameters.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (!string.IsNullOrEmpty(fl_status)) dynamicParameters.Add("fl_status", fl_status, DbType.String);
            if (!string.IsNullOrEmpty(cd_idio)) dynamicParameters.Add("cd_idio", cd_idio, DbType.String);
            if (cd_user_manu > 0) dynamicParameters.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            #endregion

            try
            {
                return GetMultiple("s003w1", CommandType.StoredProcedure, dynamicParameters, gr => gr.Read<Unidade>()).Item1.ToList();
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
        /// Sends the unit to s003m1 and returns its four output values. Unlike the query methods,
        /// it passes funcao as it is with no default, so the caller must set it. cd_empresa,
        /// fl_status, cd_user_manu and ts_manu_appl are always sent, even as zero or null; every
        /// other parameter follows the skip-if-unset rule.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            #region Parametros

            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("funcao", funcao, DbType.String);
            if (cd_unidade > 0) dynamicParameters.Add("cd_unidade", cd_unidade, DbType.Int32);
            if (cd_assinatura > 0) dynamicParameters.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (cd_tipo_inscricao != null && cd_tipo_inscricao > 0) dynamicParameters.Add("cd_tipo_inscricao", cd_tipo_inscricao, DbType.Int32);
            dynamicParameters.Add("cd_empresa", cd_empresa, DbType.Int32);
            if (!string.IsNullOrEmpty(cd_interno_unidade)) dynamicParameters.Add("cd_interno_unidade", cd_interno_unidade, DbType.String);
            if (!string.IsNullOrEmpty(nm_razao_social)) dynamicParameters.Add("nm_razao_social", nm_razao_social, DbType.String);
            if (!string.IsNullOrEmpty(nm_fantasia)) dynamicParameters.Add("nm_fantasia", nm_fantasia, DbType.String);
            if (!string.IsNullOrEmpty(nr_cnpj)) dynamicParameters.Add("nr_cnpj", nr_cnpj, DbType.String);
            // The CNAE code and risk grade come only from the Cnae object. A grade of 0 is left
            // out.
            if (this.Cnae != null)
            {
                if (!string.IsNullOrEmpty(this.Cnae.cd_cnae))
                    dynamicParameters.Add("cd_cnae", this.Cnae.cd_cnae, DbType.String);
                if (this.Cnae.nr_grau_risco > 0)
                    dynamicParameters.Add("nr_grau_risco", this.Cnae.nr_grau_risco, DbType.Int32);
            }
            if (!string.IsNullOrEmpty(ds_cep)) dynamicParameters.Add("ds_cep", ds_cep, DbType.String);
            if (!string.IsNullOrEmpty(ds_logradouro)) dynamicParameters.Add("ds_logradouro", ds_logradouro, DbType.String);
            if (!string.IsNullOrEmpty(ds_numero)) dynamicParameters.Add("ds_numero", ds_numero, DbType.String);
            if (!string.IsNullOrEmpty(ds_complemento)) dynamicParameters.Add("ds_complemento", ds_complemento, DbType.String);
            if (!string.IsNullOrEmpty(ds_bairro)) dynamicParameters.Add("ds_bairro", ds_bairro, DbType.String);
            if (cd_estado > 0) dynamicParameters.Add("cd_estado", cd_estado, DbType.Int32);
            if (cd_cidade > 0) dynamicParameters.Add("cd_cidade", cd_cidade, DbType.Int32);

            if (cd_localAmb > 0) dynamicParameters.Add("cd_localAmb", cd_localAmb, DbType.Int32);
            if (!string.IsNullOrEmpty(nm_gestor)) dynamicParameters.Add("nm_gestor", nm_gestor, DbType.String);
            if (!string.IsNullOrEmpty(ds_email_gestor)) dynamicParameters.Add("ds_email_gestor", ds_email_gestor, DbType.String);
            if (!string.IsNullOrEmpty(nr_telefone_gestor)) dynamicParameters.Add("nr_telefone_gestor", nr_telefone_gestor, DbType.String);
            if (!string.IsNullOrEmpty(nr_cpf_responsavel)) dynamicParameters.Add("nr_cpf_responsavel", nr_cpf_responsavel, DbType.String);

            // The coordinator block is sent only when a CRM is present. Without one, the name, CPF
            // and phone are dropped even if they are filled.
            if (this.MedicoCoordenador != null)
            {
                if (!string.IsNullOrEmpty(this.MedicoCoordenador.nr_crm))
                {
                    // Unlike the other ids, this test is >= 0, so an id of 0 is sent whenever a
                    // CRM is given. Only a negative id is left out.
                    if (this.MedicoCoordenador.cd_medico_coordenador >= 0)
                        dynamicParameters.Add("cd_medico_coordenador", this.MedicoCoordenador.cd_medico_coordenador, DbType.Int32);
                    // This cd_grupo is the coordinator's. The unit's own cd_grupo is never sent by
                    // Save.
                    if (this.MedicoCoordenador.cd_grupo > 0)
                        dynamicParameters.Add("cd_grupo", this.MedicoCoordenador.cd_grupo, DbType.Int32);
                    if (this.MedicoCoordenador.cd_estado_medico > 0)
                        dynamicParameters.Add("cd_estado_medico", this.MedicoCoordenador.cd_estado_medico, DbType.Int32);
                    if (!string.IsNullOrEmpty(this.MedicoCoordenador.nm_medico_coordenador))
                        dynamicParameters.Add("nm_medico_coordenador", this.MedicoCoordenador.nm_medico_coordenador, DbType.String);
                    if (!string.IsNullOrEmpty(this.MedicoCoordenador.nr_crm))
                        dynamicParameters.Add("nr_crm", this.MedicoCoordenador.nr_crm, DbType.String);
                    // The coordinator's nr_cpf goes out as nr_cpf_medico, separate from the unit's
                    // nr_cpf_responsavel.
                    if (!string.IsNullOrEmpty(this.MedicoCoordenador.nr_cpf))
                        dynamicParameters.Add("nr_cpf_medico", this.MedicoCoordenador.nr_cpf, DbType.String);
                    if (!string.IsNullOrEmpty(this.MedicoCoordenador.ds_telefone))
                        dynamicParameters.Add("ds_telefone", this.MedicoCoordenador.ds_telefone, DbType.String);
                }
            }

            // A value of 0 lives leaves the parameter out. The Int16 value is sent as Int32.
            if (nr_vidas > 0) dynamicParameters.Add("nr_vidas", nr_vidas, DbType.Int32);
            dynamicParameters.Add("fl_status", fl_status, DbType.String);
            dynamicParameters.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            dynamicParameters.Add("ts_manu_appl", ts_user_manu, DbType.String);


            // The procedure fills these output parameters. return_msgm is sized to 255 characters.
            dynamicParameters.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            dynamicParameters.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            dynamicParameters.Add("return_id", null, DbType.Int32, ParameterDirection.Output);
            dynamicParameters.Add("request_id", null, DbType.Guid, ParameterDirection.Output);
            if (!string.IsNullOrEmpty(cd_idio)) dynamicParameters.Add("cd_idio", cd_idio, DbType.String);
            #endregion

            try
            {
                // Output values can only be read after Execute returns, which is why the result
                // object is built after the call.
                Execute("s003m1", CommandType.StoredProcedure, dynamicParameters);
                var retorno = new SqlExecutionRetn
                {
                    return_code = dynamicParameters.Get<int>("return_code"),
                    return_msgm = dynamicParameters.Get<string>("return_msgm"),
                    return_id = dynamicParameters.Get<int>("return_id"),
                    request_id = dynamicParameters.Get<Guid>("request_id")
                };
                return retorno;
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
        /// Writes only the building data of a unit through the same s003m1 procedure. It forces
        /// funcao UE, whatever the funcao property holds. cd_unidade is always sent, even when
        /// zero, so it must be set. Each building attribute is sent only when positive: for
        /// example, nr_andares 3 with nr_metro_quadrado null sends nr_andares alone.
        /// </summary>
        public SqlExecutionRetn SaveDadosEdificacao()
        {
            #region Parametros

            var dynamicParameters = new DynamicParameters();
            dynamicParameters.Add("funcao", "UE", DbType.String);
            dynamicParameters.Add("cd_unidade", cd_unidade, DbType.Int32);
            if (nr_andares != null && nr_andares > 0) dynamicParameters.Add("nr_andares", nr_andares, DbType.Int32);
            // The area is sent as Decimal, so fractional square meters are kept.
            if (nr_metro_quadrado != null && nr_metro_quadrado > 0) dynamicParameters.Add("nr_metro_quadrado", nr_metro_quadrado, DbType.Decimal);
            if (cd_tipo_edificacao != null && cd_tipo_edificacao > 0) dynamicParameters.Add("cd_tipo_edificacao", cd_tipo_edificacao, DbType.Int32);
            if (cd_tipo_iluminacao != null && cd_tipo_iluminacao > 0) dynamicParameters.Add("cd_tipo_iluminacao", cd_tipo_iluminacao, DbType.Int32);
            if (cd_tipo_fechamento != null && cd_tipo_fechamento > 0) dynamicParameters.Add("cd_tipo_fechamento", cd_tipo_fechamento, DbType.Int32);
            if (cd_tipo_piso != null && cd_tipo_piso > 0) dynamicParameters.Add("cd_tipo_piso", cd_tipo_piso, DbType.Int32);
            if (cd_tipo_ventilacao != null && cd_tipo_ventilacao > 0) dynamicParameters.Add("cd_tipo_ventilacao", cd_tipo_ventilacao, DbType.Int32);
            dynamicParameters.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            // Unlike Save, this method sends no fl_status, so the call carries only the building
            // fields plus the audit user and timestamp.
            dynamicParameters.Add("ts_manu_appl", ts_user_manu, DbType.String);

            // There is no request_id output here, so request_id on the returned SqlExecutionRetn
            // is never assigned.
            dynamicParameters.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            dynamicParameters.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            dynamicParameters.Add("return_id", null, DbType.Int32, ParameterDirection.Output);
            if (!string.IsNullOrEmpty(cd_idio)) dynamicParameters.Add("cd_idio", cd_idio, DbType.String);
            #endregion

            try
            {
                Execute("s003m1", CommandType.StoredProcedure, dynamicParameters);
                // Built only after Execute has filled the output parameters, as in Save.
                var retorno = new SqlExecutionRetn
                {
                    return_code = dynamicParameters.Get<int>("return_code"),
                    return_msgm = dynamicParameters.Get<string>("return_msgm"),
                    return_id = dynamicParameters.Get<int>("return_id")
                };
                return retorno;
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
