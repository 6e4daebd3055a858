/*
 * Reads and writes subscription records through stored procedures called with Dapper, and one
 * class serves both as the row shape that results map onto and as the carrier of filter and input
 * values. Each method builds a DynamicParameters set from the current property values, calls an
 * inherited query or execute helper, and disposes the instance in its finally block. Select and
 * SelectKey call the same procedure, told apart by the funcao code. SelectCompleto also reads a
 * second result set of users and attaches them to their subscriptions. Save writes through a
 * separate procedure and reports its outcome in output parameters.
 */
using Dapper;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class Assinatura : EntidadeBase
    {
        public int cd_assinatura { get; set; }
        public int cd_usuario { get; set; }
        public int cd_usuario_titular { get; set; }
        public int cd_conta_corrente { get; set; }
        public Guid guid_assinatura { get; set; }
        public int cd_tabela_preco { get; set; }
        public string nm_usuario { get; set; }
        public string nm_login { get; set; }
        public string ds_email { get; set; }
        public string ds_email_valido { get; set; }
        public DateTime dt_validade { get; set; }
        public int cd_sistema { get; set; }
        public int cd_tipo_assinatura { get; set; }
        public string ds_tipo_assinatura { get; set; }
        public int cd_tipo_perfil { get; set; }
        public string ds_tipo_perfil { get; set; }
        public string fl_status { get; set; }
        public string motivo_status { get; set; }
        public int fl_utilizado { get; set; }
        public string fl_producao_esocial { get; set; }
        public string fl_liberar_comprovante { get; set; }
        public string fl_liberar_boleto { get; set; }
        public int? nr_vidas_cadastro { get; set; }
        public string cd_idioma { get; set; }
        public int? cd_user_manu { get; set; }
        public string nm_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public int cd_grupo_manter { get; set; }
        public int nr_funcionarios { get; set; }
        public string ds_ip { get; set; }
        public string ds_origem { get; set; }
        public string ds_meio { get; set; }
        public string ds_campanha { get; set; }
        public int cd_motivo_cancelamento { get; set; }
        public string ds_motivo_cancelamento { get; set; }
        public int cd_motivo_suspensao { get; set; }
        public string ds_motivo_suspensao { get; set; }
        public int? cd_user_cadm { get; set; }
        public DateTime ts_user_cadm { get; set; }
        public DateTime dt_edicao { get; set; }
        /// <summary>
        /// Only SelectCompleto sets this, by grouping its second result set on cd_assinatura; the
        /// other methods here never assign it.
        /// </summary>
        public List<Usuario> UsuariosResponsaveis { get; set; }
        public Usuario UsuarioRecorrencia { get; set; }
        public int nr_meses_periodo_recorrencia { get; set; }

        public string nm_pessoa { get; set; }
        public string nr_cpf { get; set; }
        public string nr_doc_faturamento { get; set; }

        public string ds_status { get; set; }

        public string ds_telefone { get; set; }
        public string nm_estado { get; set; }
        public string nm_cidade { get; set; }

        public string ds_tipo_assinatura_inicial { get; set; }

        public int nr_func_ativos { get; set; }

        public DateTime? dt_cancelamento { get; set; }
        public DateTime? dt_primeira_transacao { get; set; }
        public DateTime? dt_ultimo_acesso { get; set; }
        public DateTime? dt_primeiro_funcionario { get; set; }
        public DateTime? dt_primeiro_lote { get; set; }
        public int? nr_ultimo_nps { get; set; }

        public int nr_health_score { get; set; }

        public int qtd_usuarios { get; set; }
        public decimal valor_total_receita { get; set; }

        public string ds_periodo_teste { get; set; }
        public DateTime? dt_inicio { get; set; }
        public DateTime? dt_final { get; set; }

        public string nr_cpf_us { get; set; }

        public string ds_plano_primeira_transacao { get; set; }

        public decimal saldo { get; set; }

        public List<DAL.Assinatura> Select()
        {
            DynamicParameters param = new DynamicParameters();
            // When funcao is null or empty, the list code "S" is sent; SelectKey calls the same
            // procedure with "K".
            param.Add("funcao", (!String.IsNullOrEmpty(funcao)) ? funcao : "S", DbType.String);
            // tp_filtro is always sent, typed here as a 16-bit integer, whereas UnidadeMedidaRisco
            // sends its own as Int32.
            param.Add("tp_filtro", pa_tp_filtro, DbType.Int16);
            // Each filter below is added only when set: integers above zero and non-empty strings.
            // A value of 0 or "" leaves that parameter out of the call rather than filtering on
            // it.
            if (cd_assinatura > 0)
                param.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if(cd_tipo_assinatura > 0)
                param.Add("cd_tipo_assinatura", cd_tipo_assinatura, DbType.Int32);
            if (cd_sistema > 0)
                param.Add("cd_sistema", cd_sistema, DbType.Int32);
            if (!String.IsNullOrEmpty(nm_usuario))
                param.Add("nm_usuario", nm_usuario, DbType.String);
            if (!String.IsNullOrEmpty(fl_status))
                param.Add("fl_status", fl_status, DbType.String);
            if (!String.IsNullOrEmpty(ds_email))
                param.Add("ds_email", ds_email, DbType.String);
            if (!String.IsNullOrEmpty(nm_pessoa))
                param.Add("nm_pessoa", nm_pessoa, DbType.String);
            if (!String.IsNullOrEmpty(nr_cpf))
                param.Add("nr_cpf", nr_cpf, DbType.String);
            if (!String.IsNullOrEmpty(nr_doc_faturamento))
                param.Add("nr_doc_faturamento", nr_doc_faturamento, DbType.String);
            // dt_inicio is nullable, so a null value compares false against MinValue and is
            // skipped, and a value equal to DateTime.MinValue is skipped as well; dt_final follows
            // the same rule.
            if (dt_inicio > DateTime.MinValue)
                param.Add("dt_inicio", dt_inicio, DbType.DateTime);
            if (dt_final > DateTime.MinValue)
                param.Add("dt_final", dt_final, DbType.DateTime);

            try
            {
                // GetList runs s_aut_990w1 as a stored procedure and maps every returned row onto
                // a new Assinatura.
                return GetList<DAL.Assinatura>("s_aut_990w1", commandType: CommandType.StoredProcedure, param:param);
            }
            catch (Exception ex)
            {
                // On failure the instance is disposed before the exception is passed on to the
                // caller.
                this.Dispose();
                throw ex;
            }
            finally { this.Dispose(); }
        }

        public List<DAL.Assinatura> SelectCompleto()
        {
            DynamicParameters param = new DynamicParameters();
            // Same "S" fallback as Select, but only cd_assinatura and cd_idio can narrow this
            // call.
            param.Add("funcao", (!String.IsNullOrEmpty(funcao)) ? funcao : "S", DbType.String);
            if (cd_assinatura > 0)
                param.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (!String.IsNullOrEmpty(cd_idio))
                param.Add("cd_idio", cd_idio, DbType.String);

            try
            {
                // The two result sets of s_aut_990w2 are read in order, subscriptions first and
                // then users, so swapping function1 and function2 would map each set onto the
                // wrong type; buffered reads load each set fully before the next one is read.
                var result = GetMultiple<DAL.Assinatura, Usuario>("s_aut_990w2", commandType: CommandType.StoredProcedure, param: param,
                function1: gr => gr.Read<DAL.Assinatura>(buffered: true),
                function2: gr => gr.Read<Usuario>(buffered: true)
                );

                // An as cast yields null when the item is not a List. If there is no subscription
                // list the method returns null, and if there is no user list it returns the
                // subscriptions with UsuariosResponsaveis left unset.
                var assinaturas = result.Item1 as List<DAL.Assinatura>;
                var _usuarios = result.Item2 as List<Usuario>;
                if (assinaturas == null)
                    return null;
                else if (_usuarios == null)
                    return assinaturas;

                // Each subscription receives the users whose cd_assinatura matches its own. For
                // example, subscriptions 7 and 9 with users tagged 7, 7 and 9 give subscription 7
                // two users and subscription 9 one, and a subscription with no match gets an empty
                // list, not null.
                assinaturas.ForEach(s => {
                    s.UsuariosResponsaveis = _usuarios.Where(w => w.cd_assinatura == s.cd_assinatura).ToList();
                });
                return assinaturas;
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally { this.Dispose(); }
        }

        public DAL.Assinatura SelectKey()
        {
            DynamicParameters param = new DynamicParameters();
            // funcao defaults to "K" here, so this reads one record from the same procedure that
            // Select uses.
            param.Add("funcao", (!String.IsNullOrEmpty(funcao)) ? funcao : "K", DbType.String);
            // Both keys are sent unconditionally, so an unset cd_assinatura or cd_usuario goes out
            // as 0 rather than being omitted.
            param.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            param.Add("cd_usuario", cd_usuario, DbType.Int32);

            try
            {
                // Get maps a single row of the result onto one Assinatura.
                return Get<DAL.Assinatura>("s_aut_990w1", commandType: CommandType.StoredProcedure, param: param);
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally { this.Dispose(); }
        }

        public SqlExecutionRetn Save()
        {
            DynamicParameters param = new DynamicParameters();
            // Unlike the read methods, Save applies no default: funcao is passed exactly as set,
            // even when null or empty.
            param.Add("funcao", funcao, DbType.String);
            // Optional inputs follow the same rule as Select: they are sent only when they are
            // positive integers or non-empty strings.
            if (cd_usuario > 0)
                param.Add("cd_usuario", cd_usuario, DbType.Int32);
            if (cd_assinatura > 0)
                param.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (cd_tabela_preco > 0)
                param.Add("cd_tabela_preco", cd_tabela_preco, DbType.Int32);
            if (!String.IsNullOrEmpty(nm_usuario))
                param.Add("nm_usuario", nm_usuario, DbType.String);
            if (!String.IsNullOrEmpty(fl_status))
                param.Add("fl_status", fl_status, DbType.String);
            if (!String.IsNullOrEmpty(fl_producao_esocial))
                param.Add("fl_producao_esocial", fl_producao_esocial, DbType.String);
            if (!String.IsNullOrEmpty(cd_idio))
                param.Add("cd_idio", cd_idio, DbType.String);
            if (cd_motivo_cancelamento > 0)
                param.Add("cd_motivo_cancelamento", cd_motivo_cancelamento, DbType.Int32);
            if (cd_motivo_suspensao > 0)
                param.Add("cd_motivo_suspensao", cd_motivo_suspensao, DbType.Int32);
            // The maintenance user is always sent, as null when unset. ts_user_manu goes out under
            // the parameter name ts_manu_appl.
            param.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            param.Add("ts_manu_appl", ts_user_manu, DbType.String);
            // These three output parameters receive a status code, a message of up to 255
            // characters and an id, and they are read back after Execute.
            param.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            param.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            param.Add("return_id", null, DbType.Int32, ParameterDirection.Output);

            try
            {
                // Execute must finish before the outputs are read, because Dapper fills output
                // parameter values only after the command has run.
                Execute("s_aut_990m1", commandType: CommandType.StoredProcedure, param: param);
                // Outcome comes from the output parameters, not from the affected-row count that
                // Execute returns; Get<int> on an output the procedure left null can throw.
                return new SqlExecutionRetn { return_code = param.Get<int>("return_code"), return_msgm = param.Get<string>("return_msgm"), return_id = param.Get<int>("return_id") };
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally { this.Dispose(); }
        }
    }
}
