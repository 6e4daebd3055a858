/*
 * Holds one user record and reads or writes it through stored procedures called with Dapper. Every
 * method follows the same path: it builds a DynamicParameters set from this object's own fields,
 * adding most of them only when they hold a value, runs one procedure through the base class's
 * Execute or GetMultiple, and calls Dispose in a finally block. Save, SaveImagem and
 * SolicitaRecuperarSenha write, then hand back the procedure's output code, message and id in a
 * new SqlExecutionRetn. Select, SelectSimples, SelectKey and Login read rows into new Usuario
 * objects, so the calling object supplies criteria rather than receiving results. The inherited
 * funcao string picks the operation inside a procedure, and every method except Save falls back to
 * its own default when funcao is empty.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Dynamic;
using Dapper;

namespace GarvoLin.DAL
{
    /// <summary>UCDM_USUARIO</summary>
    public class Usuario : EntidadeBase
    {


        #region Atributos
        /// <summary>
        /// Property names match the column and parameter names used with the procedures. Dapper
        /// fills the objects from Read&lt;Usuario&gt; by matching column names to these properties,
        /// so renaming one stops it from being filled. cd_usuario is sent by every method except
        /// SolicitaRecuperarSenha, and Select also uses it to attach each user's subscription.
        /// </summary>
        public int cd_usuario { get; set; }
        /// <summary>
        /// Sent only by Save, and only when it is not Guid.Empty.
        /// </summary>
        public Guid cd_guid_confirma { get; set; }
        /// <summary>
        /// Acts as a second way to find a user: Save, SolicitaRecuperarSenha, Select, SelectSimples
        /// and SelectKey send it when it is not Guid.Empty, while Login and SaveImagem leave it
        /// out.
        /// </summary>
        public Guid cd_guid { get; set; }
        public string nm_usuario { get; set; }
        public string ds_profissao_usuario { get; set; }
        public string nm_empresa_usuario { get; set; }
        public int cd_grupo_principal { get; set; }
        public int cd_empresa_principal { get; set; }
        public int cd_unidade_prestador_principal { get; set; }
        public string nm_login { get; set; }
        /// <summary>
        /// Save and Login send this when it is non-empty, exactly as it is stored here; neither
        /// method transforms it.
        /// </summary>
        public string cd_senha { get; set; }
        /// <summary>
        /// Only Save sends this, and its check is separate from the one for cd_senha, so either one
        /// can be sent without the other.
        /// </summary>
        public string cd_senha_atual { get; set; }
        public string cd_senha_aberta { get; set; }
        /// <summary>
        /// Only Save sends this value.
        /// </summary>
        public string cd_salt { get; set; }
        public string nr_cpf { get; set; }
        /// <summary>
        /// Sent by Save, SolicitaRecuperarSenha, Select and SelectSimples when non-empty; SelectKey
        /// and Login do not use it.
        /// </summary>
        public string ds_email { get; set; }
        public string ds_telefone { get; set; }
        public DateTime dt_senha_validade { get; set; }
        public short qt_senha_errada { get; set; }
        public DateTime ts_senha_errada { get; set; }
        public string fl_troca_pass { get; set; }
        public int cd_recuperacao_senha { get; set; }
        public int cd_usuario_convite { get; set; }
        /// <summary>
        /// Sent only by Save, SolicitaRecuperarSenha and Login; the select methods never filter on
        /// it.
        /// </summary>
        public int cd_sistema { get; set; }
        public int cd_assinatura { get; set; }
        public int cd_tipo_assinatura { get; set; }
        public string ds_tipo_assinatura { get; set; }
        public string fl_status_assinatura { get; set; }
        public DateTime dt_validade_assinatura { get; set; }
        public int cd_prestador { get; set; }
        public string fl_status { get; set; }
        public string fl_log_acesso { get; set; }
        public string fl_acesso_api { get; set; }
        public string fl_alteracao_email { get; set; }
        public bool fl_email_valido { get; set; }
        public string fl_principal { get; set; }
        public string fl_perfil_medico { get; set; }
        public string fl_cliente { get; set; }
        public string fl_god { get; set; }
        public string fl_teste { get; set; }
        public string fl_convertido { get; set; }
        /// <summary>
        /// Sent only by Select and SelectSimples, and only when non-empty.
        /// </summary>
        public string cd_idioma { get; set; }
        /// <summary>
        /// Being nullable, it can stay null. Save and SolicitaRecuperarSenha add it even then, and
        /// Dapper passes a null value to the procedure as a database null.
        /// </summary>
        public int? cd_user_manu { get; set; }
        /// <summary>
        /// Held as a string, so the procedures receive whatever text the caller puts here, with no
        /// date conversion in this class.
        /// </summary>
        public string ts_user_manu { get; set; }
        public int cd_perfil { get; set; }
        public string ds_perfil { get; set; }
        public string pipe_permissoes { get; set; }
        /// <summary>
        /// Sent by Save, SolicitaRecuperarSenha and Login when non-empty.
        /// </summary>
        public string ds_ip { get; set; }
        public string ds_page_ref { get; set; }
        /// <summary>
        /// nm_browser and nm_os are sent only by Login.
        /// </summary>
        public string nm_browser { get; set; }
        public string nm_os { get; set; }
        public string ds_origem { get; set; }
        public string ds_meio { get; set; }
        public string ds_campanha { get; set; }
        public int cd_passo_cadastro { get; set; }
        public int cd_controle_acao { get; set; }
        public int cd_nivel_acesso { get; set; }
        public string fcm_id { get; set; }
        public string fl_status_prestador { get; set; }
        public int cd_usuario_titular_assinatura { get; set; }
        public int? cd_user_cadm { get; set; }
        public DateTime ts_user_cadm { get; set; }
        public DateTime dt_aviso_renovacao { get; set; }
        public int num_dias { get; set; }
        /// <summary>
        /// Read only by SaveImagem, which sends it under the parameter name imagem; Save never
        /// includes it.
        /// </summary>
        public byte[] imagem_perfil { get; set; }
        #endregion

        #region Propriedades de Retorno
        /// <summary>
        /// The write methods return a new SqlExecutionRetn and do not set these three properties.
        /// They change only when a caller assigns them, or when Dapper reads a row with columns of
        /// the same names.
        /// </summary>
        public int return_code { get; set; }
        public string return_msgm { get; set; }
        public int return_id { get; set; }
        /// <summary>
        /// Select sets this on each user it returns, matched by cd_usuario. Save, Select and
        /// SelectSimples read its fl_status as an input value. SelectSimples, SelectKey and Login
        /// do not attach it to the users they return.
        /// </summary>
        public Assinatura Assinatura { get; set; }
        public DadosCartao DadosCartao { get; set; }

        #endregion

        /// <summary>Gravar UCDM_USUARIO</summary>
        public SqlExecutionRetn Save()
        {
            // Only values that are set are sent: numbers above zero, non-empty strings, non-empty
            // Guids and dates later than DateTime.MinValue. A field cannot be cleared to zero or
            // empty through this method, because such a value is simply left out and the procedure
            // gets no parameter for it.
            DynamicParameters parameters = new DynamicParameters();
            // funcao is always sent and has no default here, unlike the other methods. The caller
            // must set it to pick the operation in s_aut_002m1.
            parameters.Add("funcao", funcao, DbType.String, ParameterDirection.Input, null);
            // Dapper matches each name given to Add to a parameter of the stored procedure by
            // name, so each name must stay spelled as s_aut_002m1 declares it.
            if (this.cd_sistema > 0) parameters.Add("cd_sistema", cd_sistema, DbType.Int32, ParameterDirection.Input, null);
            if (this.cd_assinatura > 0) parameters.Add("cd_assinatura", cd_assinatura, DbType.Int32, ParameterDirection.Input, null);
            if (this.cd_usuario > 0) parameters.Add("cd_usuario", cd_usuario, DbType.Int32, ParameterDirection.Input, null);
            if (this.cd_tipo_assinatura > 0) parameters.Add("cd_tipo_assinatura", cd_tipo_assinatura, DbType.Int32, ParameterDirection.Input, null);
            // A DateTime left at its default equals DateTime.MinValue, so an unset expiry date is
            // never sent.
            if (this.dt_validade_assinatura > DateTime.MinValue) parameters.Add("dt_validade_assinatura", dt_validade_assinatura, DbType.DateTime, ParameterDirection.Input, null);
            // The password, the salt and the current password are checked one by one, so any mix
            // of them can reach the procedure, and none of them is changed here.
            if (!string.IsNullOrEmpty(this.cd_senha)) parameters.Add("cd_senha", cd_senha, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.cd_salt)) parameters.Add("cd_salt", cd_salt, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.cd_senha_atual)) parameters.Add("cd_senha_atual", cd_senha_atual, DbType.String, ParameterDirection.Input, null);
            if (this.cd_perfil > 0) parameters.Add("cd_perfil", cd_perfil, DbType.Int32, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.nm_usuario)) parameters.Add("nm_usuario", nm_usuario, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.nr_cpf)) parameters.Add("nr_cpf", nr_cpf, DbType.String, ParameterDirection.Input, null);
            // An unset Guid equals Guid.Empty, so the procedure gets cd_guid only when a real
            // value was assigned.
            if (this.cd_guid != Guid.Empty) parameters.Add("cd_guid", cd_guid, DbType.Guid, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.nm_login)) parameters.Add("nm_login", nm_login, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.ds_email)) parameters.Add("ds_email", ds_email, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.ds_telefone)) parameters.Add("ds_telefone", ds_telefone, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.ds_perfil)) parameters.Add("ds_perfil", ds_perfil, DbType.String, ParameterDirection.Input, null);
            // fl_status is this user's own status. The subscription status sent just after it
            // comes from a different object.
            if (!string.IsNullOrEmpty(this.fl_status)) parameters.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input, null);
            // The subscription status comes from the attached Assinatura, not from this object's
            // own fl_status_assinatura. It is skipped when Assinatura is null or its status is
            // empty.
            if ((this.Assinatura != null) && !string.IsNullOrEmpty(this.Assinatura.fl_status)) parameters.Add("fl_status_assinatura", this.Assinatura.fl_status, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.ds_ip)) parameters.Add("ds_ip", ds_ip, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.fcm_id)) parameters.Add("fcm_id", fcm_id, DbType.String, ParameterDirection.Input, null);
            if (this.cd_passo_cadastro > 0) parameters.Add("cd_passo_cadastro", cd_passo_cadastro, DbType.Int32, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.fl_acesso_api)) parameters.Add("fl_acesso_api", fl_acesso_api, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.ds_profissao_usuario)) parameters.Add("ds_profissao_usuario", ds_profissao_usuario, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.nm_empresa_usuario)) parameters.Add("nm_empresa_usuario", nm_empresa_usuario, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.fl_alteracao_email)) parameters.Add("fl_alteracao_email", fl_alteracao_email, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.fl_convertido)) parameters.Add("fl_convertido", fl_convertido, DbType.String, ParameterDirection.Input, null);
            if (this.cd_guid_confirma != Guid.Empty) parameters.Add("cd_guid_confirma", cd_guid_confirma, DbType.Guid, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.ds_origem)) parameters.Add("ds_origem", ds_origem, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.ds_meio)) parameters.Add("ds_meio", ds_meio, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.ds_campanha)) parameters.Add("ds_campanha", ds_campanha, DbType.String, ParameterDirection.Input, null);
            if (this.cd_grupo_principal > 0) parameters.Add("cd_grupo_principal", cd_grupo_principal, DbType.Int32, ParameterDirection.Input, null);
            if (this.cd_empresa_principal > 0) parameters.Add("cd_empresa_principal", cd_empresa_principal, DbType.Int32, ParameterDirection.Input, null);
            if (this.cd_prestador > 0) parameters.Add("cd_prestador", cd_prestador, DbType.Int32, ParameterDirection.Input, null);
            if (this.cd_unidade_prestador_principal > 0) parameters.Add("cd_unidade_prestador_principal", cd_unidade_prestador_principal, DbType.Int32, ParameterDirection.Input, null);
            // cd_user_manu and ts_manu_appl are always added, even when null. The property
            // ts_user_manu is sent under the name ts_manu_appl.
            parameters.Add("cd_user_manu", cd_user_manu, DbType.Int32, ParameterDirection.Input, null);
            // DbType.String matches the string property, so the text goes to the procedure exactly
            // as the caller formatted it.
            parameters.Add("ts_manu_appl", ts_user_manu, DbType.String, ParameterDirection.Input, null);



            // The three output parameters are read back after Execute. return_msgm is sized to 255
            // characters, so a longer message from the procedure does not fit.
            parameters.Add("return_code", null, DbType.Int32, ParameterDirection.Output, null);
            parameters.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            parameters.Add("return_id", null, DbType.Int32, ParameterDirection.Output, null);
            // Execute and the reading of the outputs share one try block, so a failure in either
            // reaches the caller only after the finally block has run Dispose.
            try
            {
                // The affected-row count is not used. The result is reported only through the
                // output parameters.
                Execute("s_aut_002m1", CommandType.StoredProcedure, parameters);
                // Output values can be read only after Execute has returned. If the procedure
                // leaves return_code or return_id null, Get<int> throws, because Dapper does not
                // cast a database null to a non-nullable int.
                var ret = new SqlExecutionRetn
                {
                    return_code = parameters.Get<int>("return_code"),
                    return_msgm = parameters.Get<string>("return_msgm"),
                    return_id = parameters.Get<int>("return_id"),
                };
                return ret;
            }
            catch (Exception ex)
            {
                // The caught exception is thrown again as the same object, and the finally block
                // still runs before it reaches the caller.
                throw ex;
            }
            finally
            {
                // Dispose runs on every exit, whether the call returns or throws.
                Dispose();
            }
        }

        /// <summary>Gravar UCDM_USUARIO</summary>
        public SqlExecutionRetn SaveImagem()
        {
            // Only funcao, cd_usuario, the image and the three outputs are sent. cd_user_manu and
            // ts_user_manu, which Save always adds, are not part of this call.
            DynamicParameters parameters = new DynamicParameters();
            // When funcao is empty it defaults to "IA".
            parameters.Add("funcao", string.IsNullOrEmpty(this.funcao) ? "IA" : this.funcao, DbType.String, ParameterDirection.Input, null);
            // A cd_usuario of zero or less is left out, so in that case the procedure gets no user
            // key from this object.
            if (this.cd_usuario > 0) parameters.Add("cd_usuario", cd_usuario, DbType.Int32, ParameterDirection.Input, null);
            // The image is sent only when it has at least one byte. imagem_perfil is read without
            // a null check, so it must be assigned before this call.
            if (this.imagem_perfil.Length>0) parameters.Add("imagem", imagem_perfil, DbType.Binary, ParameterDirection.Input, null);
            // These outputs are declared the same way as in Save, so the same 255-character limit
            // applies to return_msgm.
            parameters.Add("return_code", null, DbType.Int32, ParameterDirection.Output, null);
            parameters.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            parameters.Add("return_id", null, DbType.Int32, ParameterDirection.Output, null);
            try
            {
                // Profile images go through their own procedure, s_aut_002m2, not the one used by
                // Save.
                Execute("s_aut_002m2", CommandType.StoredProcedure, parameters);
                // The result is built only after Execute returns. When Execute throws, no
                // SqlExecutionRetn is created and the exception passes through the catch block.
                var ret = new SqlExecutionRetn
                {
                    return_code = parameters.Get<int>("return_code"),
                    return_msgm = parameters.Get<string>("return_msgm"),
                    return_id = parameters.Get<int>("return_id"),
                };
                return ret;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                Dispose();
            }
        }
            /// <summary>Gravar Solicita Rencuperação de Senha</summary>
        public SqlExecutionRetn SolicitaRecuperarSenha()
        {
            DynamicParameters parameters = new DynamicParameters();
            // Defaults to "E". This method calls s_aut_002m1, the same procedure as Save, so
            // funcao is what separates a recovery request from a save.
            parameters.Add("funcao", string.IsNullOrEmpty(funcao) ? "E" : funcao, DbType.String, ParameterDirection.Input, null);
            // cd_usuario is never added in this method, even when it is set on the object.
            if (this.cd_sistema > 0) parameters.Add("cd_sistema", cd_sistema, DbType.Int32, ParameterDirection.Input, null);
            if (this.cd_guid != Guid.Empty) parameters.Add("cd_guid", cd_guid, DbType.Guid, ParameterDirection.Input, null);
            // The user can be identified by cd_guid, by ds_email, or by both. Each one is sent
            // only when it is set.
            if (!string.IsNullOrEmpty(this.ds_email)) parameters.Add("ds_email", ds_email, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.ds_ip)) parameters.Add("ds_ip", ds_ip, DbType.String, ParameterDirection.Input, null);
            // As in Save, both audit values are added on every call, even when they are null.
            parameters.Add("cd_user_manu", cd_user_manu, DbType.Int32, ParameterDirection.Input, null);
            parameters.Add("ts_manu_appl", ts_user_manu, DbType.String, ParameterDirection.Input, null);
            // The caller learns the outcome only from these outputs. This method copies them into
            // the result without inspecting them.
            parameters.Add("return_code", null, DbType.Int32, ParameterDirection.Output, null);
            parameters.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            parameters.Add("return_id", null, DbType.Int32, ParameterDirection.Output, null);
            try
            {
                // The affected-row count returned by Execute is not kept here either.
                Execute("s_aut_002m1", CommandType.StoredProcedure, parameters);
                var ret = new SqlExecutionRetn
                {
                    return_code = parameters.Get<int>("return_code"),
                    return_msgm = parameters.Get<string>("return_msgm"),
                    return_id = parameters.Get<int>("return_id"),
                };
                return ret;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>Select UCDM_USUARIO</summary>
        public List<Usuario> Select()
        {
            // The calling object acts as a filter. Each criterion below is sent only when it is
            // set, so a field left at zero or empty adds no condition to the query.
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", string.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String, ParameterDirection.Input, null);
            // Taken from the inherited pa_tp_filtro, sent as Int16, and only when above zero.
            if (this.pa_tp_filtro > 0) parameters.Add("tp_filtro", pa_tp_filtro, DbType.Int16, ParameterDirection.Input, null);
            if (this.cd_assinatura > 0) parameters.Add("cd_assinatura", cd_assinatura, DbType.Int32, ParameterDirection.Input, null);
            if (this.cd_usuario > 0) parameters.Add("cd_usuario", cd_usuario, DbType.Int32, ParameterDirection.Input, null);
            if (this.cd_perfil > 0) parameters.Add("cd_perfil", cd_perfil, DbType.Int32, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.nm_usuario)) parameters.Add("nm_usuario", nm_usuario, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.nr_cpf)) parameters.Add("nr_cpf", nr_cpf, DbType.String, ParameterDirection.Input, null);
            if (this.cd_guid != Guid.Empty) parameters.Add("cd_guid", cd_guid, DbType.Guid, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.nm_login)) parameters.Add("nm_login", nm_login, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.ds_email)) parameters.Add("ds_email", ds_email, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.ds_perfil)) parameters.Add("ds_perfil", ds_perfil, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.fl_status)) parameters.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input, null);
            // This filter reads Assinatura.fl_status from the calling object. The Assinatura
            // values attached to the results further down are separate objects read from the
            // second result set.
            if ((this.Assinatura != null) && !string.IsNullOrEmpty(this.Assinatura.fl_status)) parameters.Add("fl_status_assinatura", this.Assinatura.fl_status, DbType.String, ParameterDirection.Input, null);
            // PageSize and PageNumber are passed as Int16, so values above 32767 do not fit.
            if (this.pa_PageSize > 0) parameters.Add("PageSize", pa_PageSize, DbType.Int16, ParameterDirection.Input, null);
            if (this.pa_PageNumber > 0) parameters.Add("PageNumber", pa_PageNumber, DbType.Int16, ParameterDirection.Input, null);
            // The language code is sent only when it is non-empty; none of the write methods sends
            // it.
            if (!string.IsNullOrEmpty(this.cd_idioma)) parameters.Add("cd_idioma", cd_idioma, DbType.String, ParameterDirection.Input, null);

            try
            {
                // s_aut_002w1 must return its result sets in this order: users, then
                // subscriptions, then subscription types. The readers consume them in sequence.
                var resultSet = GetMultiple<Usuario, Assinatura, TipoAssinatura>("s_aut_002w1", CommandType.StoredProcedure, parameters,
                    gr => gr.Read<Usuario>(),
                    gr => gr.Read<Assinatura>(),
                    gr => gr.Read<TipoAssinatura>());

                // AsList gives the List<Usuario> that ForEach needs, and Dapper returns the same
                // list when the sequence already is one.
                var _users = resultSet.Item1.AsList();
                // Each user's lookup scans this whole list. For example, 50 users and 50
                // subscription rows take 2,500 comparisons, so the cost grows with the product of
                // the two counts.
                var assinaturas = resultSet.Item2.AsList();


                // SingleOrDefault leaves Assinatura null when a user has no subscription row. It
                // throws when a user has more than one, and that exception ends the whole call.
                _users.ForEach(s => s.Assinatura = assinaturas.Where(w=> w.cd_usuario == s.cd_usuario).SingleOrDefault());


                return _users;
            }
            catch (Exception)
            {
                // Dispose runs here before rethrowing, and the finally block runs it again.
                Dispose();
                // A bare throw keeps the original stack trace.
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>Select UCDM_USUARIO</summary>
        public List<Usuario> SelectSimples()
        {
            // Builds the same criteria as Select and calls the same procedure, but keeps only the
            // first result set, so the users it returns carry no Assinatura.
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", string.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String, ParameterDirection.Input, null);
            if (this.pa_tp_filtro > 0) parameters.Add("tp_filtro", pa_tp_filtro, DbType.Int16, ParameterDirection.Input, null);
            if (this.cd_assinatura > 0) parameters.Add("cd_assinatura", cd_assinatura, DbType.Int32, ParameterDirection.Input, null);
            if (this.cd_usuario > 0) parameters.Add("cd_usuario", cd_usuario, DbType.Int32, ParameterDirection.Input, null);
            if (this.cd_perfil > 0) parameters.Add("cd_perfil", cd_perfil, DbType.Int32, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.nm_usuario)) parameters.Add("nm_usuario", nm_usuario, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.nr_cpf)) parameters.Add("nr_cpf", nr_cpf, DbType.String, ParameterDirection.Input, null);
            if (this.cd_guid != Guid.Empty) parameters.Add("cd_guid", cd_guid, DbType.Guid, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.nm_login)) parameters.Add("nm_login", nm_login, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.ds_email)) parameters.Add("ds_email", ds_email, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.ds_perfil)) parameters.Add("ds_perfil", ds_perfil, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.fl_status)) parameters.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input, null);
            if ((this.Assinatura != null) && !string.IsNullOrEmpty(this.Assinatura.fl_status)) parameters.Add("fl_status_assinatura", this.Assinatura.fl_status, DbType.String, ParameterDirection.Input, null);
            if (this.pa_PageSize > 0) parameters.Add("PageSize", pa_PageSize, DbType.Int16, ParameterDirection.Input, null);
            if (this.pa_PageNumber > 0) parameters.Add("PageNumber", pa_PageNumber, DbType.Int16, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.cd_idioma)) parameters.Add("cd_idioma", cd_idioma, DbType.String, ParameterDirection.Input, null);

            try
            {
                // Only the user result set is read through the grid reader; nothing from any later
                // result set is mapped.
                var users = GetMultiple<Usuario>("s_aut_002w1", CommandType.StoredProcedure, parameters,
                    gr => gr.Read<Usuario>()).Item1.AsList();
                return users;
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

        /// <summary>Obter UCDM_USUARIO</summary>
        public Usuario SelectKey()
        {
            // Only funcao, cd_usuario and cd_guid are sent, so other fields set on the object do
            // not narrow this lookup.
            DynamicParameters parameters = new DynamicParameters();
            // funcao defaults to "K" here, where the list methods default to "S".
            parameters.Add("funcao", string.IsNullOrEmpty(funcao) ? "K" : funcao, DbType.String, ParameterDirection.Input, null);
            // Unlike the other methods, a cd_usuario of zero is still sent. The parameter is left
            // out only when the value is int.MinValue.
            if (this.cd_usuario != int.MinValue) parameters.Add("cd_usuario", cd_usuario, DbType.Int32, ParameterDirection.Input, null);
            // Example: with cd_usuario left at 0 and cd_guid set, the procedure receives
            // cd_usuario = 0 together with the Guid.
            if (this.cd_guid != Guid.Empty) parameters.Add("cd_guid", cd_guid, DbType.Guid, ParameterDirection.Input, null);
            try
            {
                // FirstOrDefault returns null when no row comes back, and it ignores every row
                // after the first.
                Usuario ret = GetMultiple<Usuario>("s_aut_002w1", CommandType.StoredProcedure, parameters,
                        gr => gr.Read<Usuario>()).Item1.FirstOrDefault();
                return ret;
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
        /// Logs a user in through s_aut_002w0. It returns the first row the procedure gives, or
        /// null when none comes back. Any check of the login and password happens in the procedure.
        /// </summary>
        public Usuario Login()
        {
            // The query goes to s_aut_002w0, which is a different procedure from s_aut_002w1 used
            // by the select methods.
            DynamicParameters parameters = new DynamicParameters();
            // funcao defaults to "S".
            parameters.Add("funcao", string.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String, ParameterDirection.Input, null);
            // cd_usuario and cd_sistema are optional here, like the text fields, and each is sent
            // only when above zero.
            if (this.cd_usuario > 0) parameters.Add("cd_usuario", cd_usuario, DbType.Int32, ParameterDirection.Input, null);
            if (this.cd_sistema > 0) parameters.Add("cd_sistema", cd_sistema, DbType.Int32, ParameterDirection.Input, null);
            // The login is sent only when non-empty, so a call that sets only cd_usuario does not
            // send any login name.
            if (!string.IsNullOrEmpty(this.nm_login)) parameters.Add("nm_login", nm_login, DbType.String, ParameterDirection.Input, null);
            // cd_senha is passed as given. This method does not send cd_salt, so whatever form the
            // procedure expects must already be in cd_senha.
            if (!string.IsNullOrEmpty(this.cd_senha)) parameters.Add("cd_senha", cd_senha, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.ds_ip)) parameters.Add("ds_ip", ds_ip, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.nm_browser)) parameters.Add("nm_browser", nm_browser, DbType.String, ParameterDirection.Input, null);
            if (!string.IsNullOrEmpty(this.nm_os)) parameters.Add("nm_os", nm_os, DbType.String, ParameterDirection.Input, null);
            // fl_log_acesso, together with the browser, OS and IP values, is sent only when it is
            // non-empty.
            if (!string.IsNullOrEmpty(this.fl_log_acesso)) parameters.Add("fl_log_acesso", fl_log_acesso, DbType.String, ParameterDirection.Input, null);
            
            try
            {
                // Only the first result set is read and only its first row is kept. This method
                // does not attach an Assinatura to the user it returns.
                Usuario ret = GetMultiple<Usuario>("s_aut_002w0", CommandType.StoredProcedure, parameters,
                        gr => gr.Read<Usuario>()).Item1.FirstOrDefault();
                return ret;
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
