/*
 * Maps one schedule event and its employee links, and reads and writes them through Dapper
 * stored-procedure calls inherited from EntidadeBase. Save and SaveFuncionarioEventoCronograma
 * both run "s140m1" and return the procedure's output code, message and id. Select and SelectKey
 * run "s140w1", which returns two result sets, events first and employees second, and the
 * employees are attached to their events. Every method builds its parameters from the instance's
 * current property values, so callers set properties before calling. Each method disposes the
 * instance after the call, whether it succeeds or throws.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class EventoCronograma : EntidadeBase
    {
        /// <summary>
        /// Save and Select treat zero or less as unset and leave the parameter out, so a new event
        /// keeps the default 0.
        /// </summary>
        public int cd_evento_cronograma { get; set; }

        public int cd_empresa { get; set; }

        public int cd_unidade { get; set; }

        public string nm_referencia { get; set; }

        /// <summary>
        /// Only Select reads this, as a filter. A null value compares false with &gt; 0 and is
        /// never sent.
        /// </summary>
        public int? cd_plano_acao { get; set; }

        public string ds_plano_acao { get; set; }

        public int? cd_agente_risco { get; set; }

        public string ds_agente_risco { get; set; }

        /// <summary>
        /// Save always sends it. Select sends it only when it differs from DateTime.MinValue, the
        /// default for an unassigned DateTime.
        /// </summary>
        public DateTime dt_evento { get; set; }

        public string ds_descricao { get; set; }

        public string ds_local { get; set; }

        public string ds_link { get; set; }

        public string fl_mensageria { get; set; }

        public string ds_mensageria { get; set; }

        public string fl_status { get; set; }

        public string ds_status { get; set; }

        public string fl_acao { get; set; }

        public int cd_user_cadm { get; set; }

        public string ts_user_cadm { get; set; }

        public string nm_user_cadm { get; set; }

        public int cd_user_manu { get; set; }

        public string ts_user_manu { get; set; }

        public string nm_user_manu { get; set; }

        public string fl_pcmso { get; set; }

        public string ds_pcmso { get; set; }

        public string fl_pgr { get; set; }

        public string ds_pgr { get; set; }

        public string nm_responsavel { get; set; }

        public string fl_signatario_func { get; set; }

        public string nm_signatario_adicional { get; set; }

        /// <summary>
        /// Save sends it only when it is above zero. Null and 0 both fail the lifted &gt;
        /// comparison and are left out.
        /// </summary>
        public int? nr_carga_horaria { get; set; }

        public DateTime? dt_conclusao_evento { get; set; }

        public DateTime? dt_validade_treinamento { get; set; }

        public string ds_conteudo { get; set; }

        public string nm_unidade { get; set; }

        /// <summary>
        /// This and dt_evento_fim are used only by Select as range filters, and are skipped while
        /// they hold DateTime.MinValue.
        /// </summary>
        public DateTime dt_evento_inicio { get; set; }

        public DateTime dt_evento_fim { get; set; }

        /// <summary>
        /// This and fl_participou are used only by SaveFuncionarioEventoCronograma.
        /// </summary>
        public int cd_funcionario { get; set; }

        /// <summary>
        /// Select uses this as a filter only when it is above zero.
        /// </summary>
        public int cd_assinatura { get; set; }

        public string fl_participou { get; set; }

        public int nr_funcionario { get; set; }

        /// <summary>
        /// Filled by Select and SelectKey from the second result set. In Select it stays null when
        /// no employee rows come back.
        /// </summary>
        public List<Funcionario> Funcionarios { get; set; }
        /// <summary>
        /// Salvar
        /// </summary>
        /// <returns></returns>
        public SqlExecutionRetn Save()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", funcao, DbType.String);
            // When the key is 0 the parameter is not sent at all, rather than sent as zero.
            if (cd_evento_cronograma > 0) parameters.Add("cd_evento_cronograma", cd_evento_cronograma, DbType.Int32);
            if (cd_unidade > 0) parameters.Add("cd_unidade", cd_unidade, DbType.Int32);
            parameters.Add("dt_evento", dt_evento, DbType.DateTime);
            parameters.Add("fl_mensageria", fl_mensageria, DbType.String);
            parameters.Add("fl_status", fl_status, DbType.String);
            parameters.Add("nm_referencia", nm_referencia, DbType.String);            
            // The descriptive strings are always sent, even when null. The flag strings below are
            // left out when null or empty.
            parameters.Add("ds_descricao", ds_descricao, DbType.String);
            parameters.Add("ds_local", ds_local, DbType.String);
            parameters.Add("ds_link", ds_link, DbType.String);
            parameters.Add("nm_responsavel", nm_responsavel, DbType.String);
            parameters.Add("nm_signatario_adicional", nm_signatario_adicional, DbType.String);
            parameters.Add("ds_conteudo", ds_conteudo, DbType.String);
            if (nr_carga_horaria > 0) parameters.Add("nr_carga_horaria", nr_carga_horaria, DbType.Int32);
            if (dt_conclusao_evento != null) parameters.Add("dt_conclusao_evento", dt_conclusao_evento, DbType.DateTime);
            if (dt_validade_treinamento != null) parameters.Add("dt_validade_treinamento", dt_validade_treinamento, DbType.DateTime);
            if (!string.IsNullOrEmpty(fl_signatario_func)) parameters.Add("fl_signatario_func", fl_signatario_func, DbType.String);
            if (!string.IsNullOrEmpty(fl_pcmso)) parameters.Add("fl_pcmso", fl_pcmso, DbType.String);
            if (!string.IsNullOrEmpty(fl_pgr)) parameters.Add("fl_pgr", fl_pgr, DbType.String);            
            parameters.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            parameters.Add("ts_user_manu", ts_user_manu, DbType.String);
            // The procedure reports its outcome through these three output parameters, which are
            // read back after Execute.
            parameters.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            // A string output parameter needs an explicit size, here 255, to hold the returned
            // message.
            parameters.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            parameters.Add("return_id", null, DbType.Int32, ParameterDirection.Output);
            try
            {
                // Execute's own return value is discarded, and the result comes only from the
                // output parameters.
                Execute("s140m1", CommandType.StoredProcedure, parameters);
                return new SqlExecutionRetn()
                {
                    return_code = parameters.Get<int>("return_code"),
                    return_msgm = parameters.Get<string>("return_msgm"),
                    return_id = parameters.Get<int>("return_id")
                };
            }
            catch (Exception)
            {
                // Disposes before rethrowing. The finally block below also runs on this path.
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Runs the same "s140m1" procedure as Save, but passes only the event key, employee key,
        /// participation flag and audit fields. The inherited funcao value selects what the
        /// procedure does. All parameters are sent unconditionally, including zero keys.
        /// </summary>
        public SqlExecutionRetn SaveFuncionarioEventoCronograma()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", funcao, DbType.String);            
            parameters.Add("cd_evento_cronograma", cd_evento_cronograma, DbType.Int32);
            parameters.Add("cd_funcionario", cd_funcionario, DbType.Int32);
            parameters.Add("fl_participou", fl_participou, DbType.String);
            parameters.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            parameters.Add("ts_user_manu", ts_user_manu, DbType.String);
            parameters.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            parameters.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            parameters.Add("return_id", null, DbType.Int32, ParameterDirection.Output);
            try
            {
                Execute("s140m1", CommandType.StoredProcedure, parameters);
                return new SqlExecutionRetn()
                {
                    return_code = parameters.Get<int>("return_code"),
                    return_msgm = parameters.Get<string>("return_msgm"),
                    return_id = parameters.Get<int>("return_id")
                };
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

        public List<EventoCronograma> Select()
        {
            DynamicParameters parameters = new DynamicParameters();
            // Falls back to "S" when funcao is null or empty. For example, with cd_unidade = 3 and
            // everything else at its default, only funcao "S" and cd_unidade 3 are sent.
            parameters.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String);
            if (cd_evento_cronograma > 0) parameters.Add("cd_evento_cronograma", cd_evento_cronograma, DbType.Int32);
            // Compares a nullable int, so a null plan is skipped the same way as zero.
            if (cd_plano_acao > 0) parameters.Add("cd_plano_acao", cd_plano_acao, DbType.Int32);
            if (cd_unidade > 0) parameters.Add("cd_unidade", cd_unidade, DbType.Int32);
            if (cd_empresa > 0) parameters.Add("cd_empresa", cd_empresa, DbType.Int32);
            if (!string.IsNullOrEmpty(nm_referencia)) parameters.Add("nm_referencia", nm_referencia, DbType.String);
            if (!string.IsNullOrEmpty(fl_status)) parameters.Add("fl_status", fl_status, DbType.String);
            if (dt_evento != DateTime.MinValue) parameters.Add("dt_evento", dt_evento, DbType.DateTime);
            if (dt_evento_inicio != DateTime.MinValue) parameters.Add("dt_evento_inicio", dt_evento_inicio, DbType.DateTime);
            if (dt_evento_fim != DateTime.MinValue) parameters.Add("dt_evento_fim", dt_evento_fim, DbType.DateTime);
            if (cd_assinatura > 0) parameters.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            List<EventoCronograma> _result;
            try
            {
                // The two readers must stay in this order because the procedure returns the events
                // set before the employees set.
                var result = GetMultiple<EventoCronograma, Funcionario>("s140w1", CommandType.StoredProcedure, parameters,
                gr => gr.Read<EventoCronograma>(),
                gr => gr.Read<Funcionario>());

                List<EventoCronograma> _cronograma = result.Item1.AsList();
                List<Funcionario> _funcionarios = result.Item2.AsList();
                // Employees are attached only when at least one row exists. Otherwise each event's
                // Funcionarios keeps its current value.
                if (_funcionarios != null && _funcionarios.Count > 0)
                {
                    _cronograma.ForEach(s =>
                    {
                        // Matches employees to events by cd_evento_cronograma. For example, event
                        // 10 receives every employee row whose cd_evento_cronograma is 10, and
                        // rows matching no event are dropped.
                        s.Funcionarios = _funcionarios.Where(w => w.cd_evento_cronograma == s.cd_evento_cronograma).ToList();
                    });
                }                
                _result = _cronograma;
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
            return _result;
        }

        /// <summary>
        /// Always uses funcao "K" and sends the key even when it is 0. It returns null when no
        /// event row comes back.
        /// </summary>
        public EventoCronograma SelectKey()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", "K", DbType.String);
            parameters.Add("cd_evento_cronograma", cd_evento_cronograma, DbType.Int32);
            EventoCronograma _result;
            try
            {
                var result = GetMultiple<EventoCronograma, Funcionario>("s140w1", CommandType.StoredProcedure, parameters,
                gr => gr.Read<EventoCronograma>(),
                gr => gr.Read<Funcionario>());
                // SingleOrDefault throws if the procedure returns more than one event row for the
                // key.
                EventoCronograma _cronograma = result.Item1.SingleOrDefault();
                List<Funcionario> _funcionarios = result.Item2.AsList();
                // Unlike Select, this assigns the whole second result set, empty or not, without
                // filtering by event key.
                if (_cronograma != null) _cronograma.Funcionarios = _funcionarios;
                _result = _cronograma;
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
            return _result;
        }
    }
}
