/*
 * Empresa holds a company record and also reads and writes it through the data-access members it
 * inherits from EntidadeBase. Each query method builds a Dapper DynamicParameters set from only
 * the properties that hold a value, then calls stored procedure s002w1 with a function code: "S"
 * or "C" unless funcao overrides it, and always "K" for SelectKey. Save sends the record to s002m1
 * and turns the procedure's output parameters into a SqlExecutionRetn. Every method calls Dispose
 * in its finally block, and on an exception also in its catch block before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;

namespace GarvoLin.DAL
{
    /// <summary>
    /// Properties are mapped by name to the columns returned by s002w1, which is why they keep the
    /// database's snake_case names.
    /// </summary>
    public class Empresa : EntidadeBase
    {
        /// <summary>
        /// Zero means unset: no method here sends cd_empresa unless it is positive, so an instance
        /// with cd_empresa 0 is not filtered by company.
        /// </summary>
        public int cd_empresa { get; set; }
        public int cd_grupo { get; set; }
        public string nm_grupo { get; set; }
        public string nm_razao_social { get; set; }
        public string ds_nome_logo { get; set; }
        public int    cd_logo        { get; set; }
        public byte[] logo           { get; set; }
        public string nm_fantasia { get; set; }
        public string nr_cnpj { get; set; }
        public string nr_cnpj_razao { get; set; }
        public string nr_cnpj_frm { get; set; }
        /// <summary>
        /// Save treats DateTime.MinValue, the default of an unassigned DateTime, as no value and
        /// leaves the parameter out.
        /// </summary>
        public DateTime dt_fundacao { get; set; }
        public DateTime dt_relacionamento_inil { get; set; }
        /// <summary>
        /// Save does not send cd_cnae or nr_grau_risco from these properties; it reads both from
        /// the Cnae object instead.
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
        public Int16 cd_status_empresa { get; set; }
        public string ds_website { get; set; }
        public string fl_matriz { get; set; }
        public string fl_pendencia_financeira { get; set; }

        /// <summary>
        /// These flat doctor fields are filled when reading; Save takes the doctor's data from the
        /// MedicoCoordenador object, not from these properties.
        /// </summary>
        public int cd_medico_coordenador { get; set; }
        public bool fl_novo_medico_coordenador { get ; set; }
        public string nm_medico_coordenador { get; set; }
        public string nr_crm { get; set; }
        public string uf_crm { get; set; }
        public int cd_estado_medico { get; set; }
        public string sgl_estado_medico { get; set; }
        public string nr_cpf_medico { get; set; }
        public string ds_telefone { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public bool fl_regra_padrao_pcmso { get; set; }
        public string fl_acao { get; set; }
        public int cd_assinatura { get; set; }
        public int cd_usuario { get; set; }
        public int cd_certificado { get; set; }
        /// <summary>
        /// Nullable so a missing value can be told apart from a real one; in Save, a null compared
        /// with "&gt; 0" is false, so null is never sent.
        /// </summary>
        public int? cd_tipo_inscricao { get; set; }
        public string ds_tipo_inscricao { get; set; }
        public int cd_grupo_esocial { get; set; }
        public string ds_grupo_esocial { get; set; }
        public string nm_user_manu { get; set; }
        public int cd_user_manu { get; set; }
        /// <summary>
        /// Save sends this value under the parameter name ts_manu_appl, not ts_user_manu.
        /// </summary>
        public string ts_user_manu { get; set; }
        /// <summary>
        /// Select does not read this property; it sends the inherited pa_tp_filtro under the name
        /// tp_filtro.
        /// </summary>
        public Int16 tp_filtro { get; set; }

        public DateTime dt_agendamento { get; set; }

        /// <summary>
        /// Save sends the doctor parameters only when this object is set and has a non-empty
        /// nr_crm.
        /// </summary>
        public MedicoCoordenador MedicoCoordenador { get; set; }
        public Cnae Cnae { get; set; }

        /// <summary>
        /// Returns every row of the first result set; an empty result gives an empty list, not
        /// null.
        /// </summary>
        public List<Empresa> Select()
        {
            DynamicParameters parametros = new DynamicParameters();
            
            // A caller can set funcao to run a different s002w1 function through this method; "S"
            // is used only when funcao is null or empty.
            parametros.Add("funcao"           , string.IsNullOrEmpty(this.funcao) ? "S" : this.funcao, DbType.String);
            // Unlike the optional filters below, tp_filtro is always sent, even when it is zero.
            parametros.Add("tp_filtro"        , this.pa_tp_filtro, DbType.Int32);
            
            if (this.cd_grupo > 0)
                parametros.Add("cd_grupo"     , this.cd_grupo, DbType.Int32);

            if (this.cd_empresa > 0)
                parametros.Add("cd_empresa"     , this.cd_empresa, DbType.Int32);

            if (this.cd_cidade > 0)
                parametros.Add("cd_cidade"        , this.cd_cidade,      DbType.Int32);

            if (!string.IsNullOrEmpty(this.fl_status))
                parametros.Add("fl_status"     , this.fl_status, DbType.String);

            if (!string.IsNullOrEmpty(this.nr_cnpj))
                parametros.Add("nr_cnpj"     , this.nr_cnpj, DbType.String);

            if (!string.IsNullOrEmpty(this.nm_fantasia))
                parametros.Add("nm_fantasia"     , this.nm_fantasia, DbType.String);

            if (!string.IsNullOrEmpty(this.nm_razao_social))
                parametros.Add("nm_razao_social"     , this.nm_razao_social, DbType.String);

            if (this.cd_assinatura > 0)
                parametros.Add("cd_assinatura"     , this.cd_assinatura, DbType.Int32);

            if (this.cd_usuario > 0)
                parametros.Add("cd_usuario"     , this.cd_usuario, DbType.Int32);

            // Paging is sent only when positive, so with PageSize 0 or PageNumber 0 the procedure
            // gets no value for that parameter.
            if (this.pa_PageSize > 0)
                parametros.Add("PageSize", this.pa_PageSize, DbType.Int32);

            if (this.pa_PageNumber > 0)
                parametros.Add("PageNumber", this.pa_PageNumber, DbType.Int32);

            if (!string.IsNullOrEmpty(this.cd_idio))
                parametros.Add("cd_idio"           , this.cd_idio,        DbType.String);

            try
            {
                // Read<Empresa>(true) buffers the rows, so the list stays usable after Dispose
                // closes the connection; Item1 is the first result set.
                List<Empresa> retorno = this.GetMultiple<Empresa>("s002w1", CommandType.StoredProcedure, parametros, gr => gr.Read<Empresa>(true)).Item1.AsList();
                return retorno;
            }
            catch
            {
                // Dispose runs here and again in finally, then the original exception is rethrown.
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Looks up one company by any mix of cd_empresa, nr_cnpj and cd_assinatura; the function
        /// code is always "K" and ignores funcao. If none of the three is set, only funcao is sent.
        /// </summary>
        public Empresa SelectKey()
        {
            DynamicParameters parametros = new DynamicParameters();

            parametros.Add("funcao", "K", DbType.String);

            if (this.cd_empresa > 0)
                parametros.Add("cd_empresa", this.cd_empresa, DbType.Int32);

            if (!string.IsNullOrEmpty(this.nr_cnpj))
                parametros.Add("nr_cnpj"   , this.nr_cnpj, DbType.String);

            if (this.cd_assinatura > 0)
                parametros.Add("cd_assinatura"     , this.cd_assinatura, DbType.Int32);

            try
            {
                // FirstOrDefault returns null when no row matches, so callers must check for null.
                Empresa retorno = this.GetMultiple<Empresa>("s002w1", CommandType.StoredProcedure, parametros, gr => gr.Read<Empresa>(true)).Item1.FirstOrDefault();
                return retorno;
            }
            catch(Exception)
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
        /// Same call pattern as Select, but with default function "C" and fewer filters, and with
        /// no paging or tp_filtro.
        /// </summary>
        public List<Empresa> SelectCombo()
        {
            DynamicParameters parametros = new DynamicParameters();

            parametros.Add("funcao", string.IsNullOrEmpty(this.funcao) ? "C" : this.funcao, DbType.String);

            if (this.cd_grupo > 0)
                parametros.Add("cd_grupo", this.cd_grupo, DbType.Int32);

            if (!string.IsNullOrEmpty(this.nr_cnpj))
                parametros.Add("nr_cnpj", this.nr_cnpj, DbType.String);

            if (!string.IsNullOrEmpty(this.nm_fantasia))
                parametros.Add("nm_fantasia", this.nm_fantasia, DbType.String);

            if (!string.IsNullOrEmpty(this.fl_status))
                parametros.Add("fl_status", this.fl_status, DbType.String);

            if (!string.IsNullOrEmpty(this.cd_idio))
                parametros.Add("cd_idio"           , this.cd_idio,        DbType.String);

            if (this.cd_assinatura > 0)
                parametros.Add("cd_assinatura"     , this.cd_assinatura, DbType.Int32);

            try
            {
                List<Empresa> retorno = this.GetMultiple<Empresa>("s002w1", CommandType.StoredProcedure, parametros, gr => gr.Read<Empresa>(true)).Item1.AsList();
                return retorno;
            }
            catch(Exception)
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
        /// Inserts or updates through s002m1; unlike the query methods, funcao is sent as it is,
        /// with no default, and cd_grupo is always sent, even when it is zero.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            DynamicParameters parametros = new DynamicParameters();

            parametros.Add("funcao"           , this.funcao, DbType.String);
            parametros.Add("cd_grupo"         , this.cd_grupo, DbType.Int32);

            if( this.cd_assinatura > 0 )
                parametros.Add("cd_assinatura"    , this.cd_assinatura, DbType.Int32);

            if (this.cd_empresa > 0)
                parametros.Add("cd_empresa"     , this.cd_empresa, DbType.Int32);

            // cd_tipo_inscricao is nullable; with a value of 3 the test is true and 3 is sent,
            // while null makes the test false.
            if (this.cd_tipo_inscricao > 0)
                parametros.Add("cd_tipo_inscricao", this.cd_tipo_inscricao, DbType.Int32);

            if (this.cd_grupo_esocial > 0)
                parametros.Add("cd_grupo_esocial" , this.cd_grupo_esocial, DbType.Int32);
            
            if (!string.IsNullOrEmpty(this.nm_fantasia))
                parametros.Add("nm_fantasia"      , this.nm_fantasia, DbType.String);

            if (!string.IsNullOrEmpty(this.ds_cep))
                parametros.Add("ds_cep"           , this.ds_cep, DbType.String);

            if (!string.IsNullOrEmpty(this.fl_matriz))
                parametros.Add("fl_matriz"        , this.fl_matriz, DbType.String);

            if (!string.IsNullOrEmpty(this.fl_status))
                parametros.Add("fl_status"        , this.fl_status, DbType.String);

            // Always sent, so false is written as false rather than left out.
            parametros.Add("fl_regra_padrao_pcmso", this.fl_regra_padrao_pcmso, DbType.Boolean);
            parametros.Add("cd_user_manu", this.cd_user_manu, DbType.Int32);
            parametros.Add("ts_manu_appl", this.ts_user_manu, DbType.String);
            // The four output parameters are filled by s002m1 and read back after Execute;
            // return_msgm is limited to 255 characters.
            parametros.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            parametros.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            parametros.Add("return_id"  , null, DbType.Int32, ParameterDirection.Output);
            parametros.Add("request_id" , null, DbType.Guid, ParameterDirection.Output);
            
            if (!string.IsNullOrEmpty(this.nm_razao_social))
                parametros.Add("nm_razao_social", this.nm_razao_social, DbType.String);
            if (!string.IsNullOrEmpty(this.nr_cnpj))
                parametros.Add("nr_cnpj", this.nr_cnpj, DbType.String);
            // Both CNAE parameters need a non-null Cnae; if Cnae is null, neither cd_cnae nor
            // nr_grau_risco is sent.
            if (this.Cnae != null && !string.IsNullOrEmpty(this.Cnae.cd_cnae))
                parametros.Add("cd_cnae", this.Cnae.cd_cnae, DbType.String);
            if (this.Cnae != null && this.Cnae.nr_grau_risco > 0)
                parametros.Add("nr_grau_risco", this.Cnae.nr_grau_risco, DbType.Int32);
            if (!string.IsNullOrEmpty(this.ds_logradouro))
                parametros.Add("ds_logradouro", this.ds_logradouro, DbType.String);
            if (!string.IsNullOrEmpty(this.ds_numero))
                parametros.Add("ds_numero", this.ds_numero, DbType.String);
            if (!string.IsNullOrEmpty(this.ds_complemento))
                parametros.Add("ds_complemento", this.ds_complemento, DbType.String);
            if (!string.IsNullOrEmpty(this.ds_bairro))
                parametros.Add("ds_bairro", this.ds_bairro, DbType.String);
            if (this.cd_estado > 0)
                parametros.Add("cd_estado", this.cd_estado, DbType.Int32);
            if (this.cd_cidade > 0)
                parametros.Add("cd_cidade", this.cd_cidade, DbType.Int32);
            if (!string.IsNullOrEmpty(this.ds_website))
                parametros.Add("ds_website", this.ds_website, DbType.String);

            // nr_crm gates the whole block: a doctor object with a name but no CRM sends none of
            // its fields.
            if (this.MedicoCoordenador != null && !string.IsNullOrEmpty(this.MedicoCoordenador.nr_crm))
            {
                // The test is ">= 0", so an id of 0 is sent as 0, unlike the "> 0" tests used for
                // the other ids; a negative id is left out.
                if (this.MedicoCoordenador.cd_medico_coordenador >= 0)
                    parametros.Add("cd_medico_coordenador", this.MedicoCoordenador.cd_medico_coordenador, DbType.Int32);
                if (this.MedicoCoordenador.cd_estado_medico > 0)
                    parametros.Add("cd_estado_medico", this.MedicoCoordenador.cd_estado_medico, DbType.Int32);
                if (!string.IsNullOrEmpty(this.MedicoCoordenador.nm_medico_coordenador))
                    parametros.Add("nm_medico_coordenador", this.MedicoCoordenador.nm_medico_coordenador, DbType.String);
                if (!string.IsNullOrEmpty(this.MedicoCoordenador.nr_crm))
                    parametros.Add("nr_crm", this.MedicoCoordenador.nr_crm, DbType.String);
                if (!string.IsNullOrEmpty(this.MedicoCoordenador.nr_cpf))
                    parametros.Add("nr_cpf_medico", this.MedicoCoordenador.nr_cpf, DbType.String);
                if (!string.IsNullOrEmpty(this.MedicoCoordenador.ds_telefone))
                    parametros.Add("ds_telefone", this.MedicoCoordenador.ds_telefone, DbType.String);
            }

            // An unassigned date is DateTime.MinValue, so without this test Save would send that
            // minimum date instead of leaving the parameter out.
            if (this.dt_fundacao != DateTime.MinValue)
                parametros.Add("dt_fundacao", this.dt_fundacao, DbType.DateTime);

            if (this.dt_relacionamento_inil != DateTime.MinValue)
                parametros.Add("dt_relacionamento_inil", this.dt_relacionamento_inil, DbType.DateTime);

            if (!string.IsNullOrEmpty(this.fl_pendencia_financeira))
                parametros.Add("fl_pendencia_financeira", this.fl_pendencia_financeira, DbType.String);

            if (!string.IsNullOrEmpty(this.cd_idio))
                parametros.Add("cd_idio", this.cd_idio, DbType.String);

            try
            {
                // Output values exist only after Execute returns, so the Get calls must come after
                // it; Get<int> and Get<Guid> read the values s002m1 set.
                this.Execute("s002m1", CommandType.StoredProcedure, parametros); 
                var retorno = new SqlExecutionRetn()
                {
                    return_code = parametros.Get<int>("return_code"),
                    return_msgm = parametros.Get<string>("return_msgm"),
                    return_id   = parametros.Get<int>("return_id"),
                    request_id  = parametros.Get<Guid>("request_id"),
                };
                return retorno;
            }
            catch
            {
                // On failure the exception is rethrown, so no SqlExecutionRetn is built, and
                // finally calls Dispose again.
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
