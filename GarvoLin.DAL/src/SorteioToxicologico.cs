/*
 * Maps a toxicology draw record, and the employees drawn in it, to stored procedure calls made
 * through Dapper and the base class helpers. Save sends the header fields to s520m1, with the
 * employee list as a table-valued parameter, and returns the procedure's output codes. Select and
 * SelectKey both call s520w1, which returns two result sets, headers first and then employees, and
 * attach the employees to their header. Each method builds its parameters from the instance's own
 * properties, so callers set those properties first, and each method calls Dispose when it
 * finishes.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

// Namespace de trabalho
namespace GarvoLin.DAL
{
    /// <summary>
    /// Entidade que mapeia a tabela [SorteioToxicologico]
    /// </summary>	
    public class SorteioToxicologico : EntidadeBase
    {
        public int cd_sorteio_toxicologico { get; set; }
        public int cd_assinatura { get; set; }
        public int cd_tipo_sorteio { get; set; }
        public string ds_tipo_sorteio { get; set; }
        public string nm_referencia { get; set; }
        public int cd_grupo { get; set; }
        public string nm_grupo { get; set; }
        public int cd_empresa { get; set; }
        public string nm_empresa { get; set; }
        public int cd_unidade { get; set; }
        public string nm_unidade { get; set; }
        /// <summary>
        /// This field is nullable, so Save's test cd_setor &gt; 0 is false for null, and both null
        /// and zero leave it out of the parameters.
        /// </summary>
        public int? cd_setor { get; set; }
        public string nm_setor { get; set; }
        public int? cd_funcao { get; set; }
        public string nm_funcao { get; set; }
        public byte[] arquivo { get; set; }
        public string ds_mimetype { get; set; }
        public DateTime dt_sorteio { get; set; }
        public DateTime? dt_realizacao { get; set; }
        public string cnpjLab { get; set; }
        public string codSeqExame { get; set; }
        public string nm_profissional_emitente { get; set; }
        public string nr_conselho_classe { get; set; }
        public string uf_conselho_classe { get; set; }
        /// <summary>
        /// dt_inicio and dt_fim are read only by Select, as a date range filter. Their default of
        /// DateTime.MinValue means that bound is not sent.
        /// </summary>
        public DateTime dt_inicio { get; set; }
        public DateTime dt_fim { get; set; }
        public int? cd_guia { get; set; }
        public int? cd_funcionario { get; set; }
        public string nm_funcionario { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string fl_status_esocial { get; set; }
        public int nr_funcionarios { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }
        /// <summary>
        /// Guid.Empty marks this key as unset, so SelectKey sends guid_sorteio_toxicologico only
        /// after a real value has been assigned.
        /// </summary>
        public Guid guid_sorteio_toxicologico { get; set; } = Guid.Empty;

        /// <summary>
        /// Select and SelectKey fill this list from the second result set, and Save sends it as a
        /// table-valued parameter.
        /// </summary>
        public List<SorteioToxicologicoFuncionario> FuncionariosSorteio { get; set; }

        /// <summary>
        /// Salvar [SorteioToxicologico].
        /// </summary>
        public SqlExecutionRetn Save()
        {
            DynamicParameters _params = new DynamicParameters();
            // The base class's funcao value picks the procedure's operation. When it is empty,
            // Save asks for "I", while Select uses "S" and SelectKey uses "K" against s520w1.
            _params.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "I", DbType.String, null, null);
            // Each optional field is added only when it holds a set value: a positive number, a
            // non-empty string or array, or a date after MinValue. An unset field is left out of
            // the call rather than sent as zero or empty.
            if (cd_sorteio_toxicologico > 0)
                _params.Add("cd_sorteio_toxicologico", cd_sorteio_toxicologico, DbType.Int32, null, null);
            if (cd_assinatura > 0)
                _params.Add("cd_assinatura", cd_assinatura, DbType.Int32, null, null);
            if (cd_tipo_sorteio > 0)
                _params.Add("cd_tipo_sorteio", cd_tipo_sorteio, DbType.Int32, null, null);
            if (!string.IsNullOrEmpty(nm_referencia))
                _params.Add("nm_referencia", nm_referencia, DbType.String, null, null);
            if (cd_grupo > 0)
                _params.Add("cd_grupo", cd_grupo, DbType.Int32, null, null);
            if (cd_empresa > 0)
                _params.Add("cd_empresa", cd_empresa, DbType.Int32, null, null);
            if (cd_unidade > 0)
                _params.Add("cd_unidade", cd_unidade, DbType.Int32, null, null);
            if (cd_setor > 0)
                _params.Add("cd_setor", cd_setor, DbType.Int32, null, null);
            if (cd_funcao > 0)
                _params.Add("cd_funcao", cd_funcao, DbType.Int32, null, null);
            if (arquivo != null && arquivo.Length > 0)
                _params.Add("arquivo", arquivo, DbType.Binary, null, null);
            if (!string.IsNullOrEmpty(ds_mimetype))
                _params.Add("ds_mimetype", ds_mimetype, DbType.String, null, null);
            // default(DateTime) equals DateTime.MinValue, so an unassigned dt_sorteio is not sent.
            if (dt_sorteio > DateTime.MinValue)
                _params.Add("dt_sorteio", dt_sorteio, DbType.DateTime, null, null);
            if (!string.IsNullOrEmpty(fl_status))
                _params.Add("fl_status", fl_status, DbType.String, null, null);

            // The employee list goes through the base class's ToDataTable and is passed as a
            // table-valued parameter. Unlike the optional fields above, it is added on every call.
            DataTable _funcionarios = ToDataTable<SorteioToxicologicoFuncionario>(FuncionariosSorteio);
            _params.Add("tabela_sorteio_toxicologico_funcionario", _funcionarios.AsTableValuedParameter());

            // The maintenance user and timestamp are sent on every call, even when they are zero
            // or null.
            _params.Add("cd_user_manu", cd_user_manu, DbType.Int32, null, null);
            _params.Add("ts_user_manu", ts_user_manu, DbType.String, null, null);
            // Four output parameters carry the procedure's result. return_msgm is given a size of
            // 255 so the string output has a buffer length.
            _params.Add("return_code", dbType: DbType.Int32, direction: ParameterDirection.Output);
            _params.Add("return_msgm", dbType: DbType.String, direction: ParameterDirection.Output, size: 255);
            _params.Add("return_id", dbType: DbType.Int32, direction: ParameterDirection.Output);
            _params.Add("request_id", dbType: DbType.Guid, direction: ParameterDirection.Output);

            try
            {
                Execute("s520m1", CommandType.StoredProcedure, _params);

                // The output values can be read through Get only after Execute has completed; they
                // become the SqlExecutionRetn returned to the caller.
                return new SqlExecutionRetn()
                {
                    return_code = _params.Get<int>("return_code"),
                    return_msgm = _params.Get<string>("return_msgm"),
                    return_id = _params.Get<int>("return_id"),
                    request_id = _params.Get<Guid>("request_id"),
                };
            }
            catch (Exception)
            {
                // The bare throw rethrows the original exception and keeps its stack trace after
                // Dispose has run.
                Dispose();
                throw;
            }
            finally { Dispose(); }
        }

        /// <summary>
        /// Selecionar [SorteioToxicologico].
        /// </summary>
        public List<SorteioToxicologico> Select()
        {
            DynamicParameters _params = new DynamicParameters();
            // Without an explicit funcao, Select asks s520w1 for a list, narrowed by whichever of
            // the filters below are set.
            _params.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String, null, null);
            if (cd_assinatura > 0)
                _params.Add("cd_assinatura", cd_assinatura, DbType.Int32, null, null);
            if (cd_empresa > 0)
                _params.Add("cd_empresa", cd_empresa, DbType.Int32, null, null);
            if (cd_unidade > 0)
                _params.Add("cd_unidade", cd_unidade, DbType.Int32, null, null);
            if (!string.IsNullOrEmpty(nm_referencia))
                _params.Add("nm_referencia", nm_referencia, DbType.String, null, null);
            if (!string.IsNullOrEmpty(fl_status))
                _params.Add("fl_status", fl_status, DbType.String, null, null);
            if (dt_inicio > DateTime.MinValue)
                _params.Add("dt_inicio", dt_inicio, DbType.DateTime, null, null);
            if (dt_fim > DateTime.MinValue)
                _params.Add("dt_fim", dt_fim, DbType.DateTime, null, null);

            try
            {
                // s520w1 returns two result sets, read in order: draw headers first, then the
                // employees of all those draws. The buffered reads (true) load each set fully
                // before the next one is read.
                var resultSet = GetMultiple<SorteioToxicologico, SorteioToxicologicoFuncionario>("s520w1", CommandType.StoredProcedure, _params, gr => gr.Read<SorteioToxicologico>(true), gr => gr.Read<SorteioToxicologicoFuncionario>(true));
                var _sorteios = resultSet.Item1.AsList();
                var _funcionarios = resultSet.Item2.AsList();

                _sorteios.ForEach(s =>
                {
                    // Each header gets the employees whose cd_sorteio_toxicologico matches its
                    // own. For example, headers 7 and 8 with employee rows tagged 7, 7 and 8 get
                    // lists of two and one. A header with no match gets an empty list, not null.
                    s.FuncionariosSorteio = _funcionarios.Where(w => w.cd_sorteio_toxicologico == s.cd_sorteio_toxicologico).ToList();
                });

                return _sorteios;
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
            finally { Dispose(); }
        }

        /// <summary>
        /// Selecionar registro de [SorteioToxicologico].
        /// </summary>
        public SorteioToxicologico SelectKey()
        {
            DynamicParameters _params = new DynamicParameters();
            // "K" asks s520w1 for a single draw, found by its numeric key, its guid or both, and
            // optionally narrowed by employee.
            _params.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "K", DbType.String, null, null);
            if (cd_sorteio_toxicologico > 0)
                _params.Add("cd_sorteio_toxicologico", cd_sorteio_toxicologico, DbType.Int32, null, null);
            if (guid_sorteio_toxicologico != Guid.Empty)
                _params.Add("guid_sorteio_toxicologico", guid_sorteio_toxicologico, DbType.Guid, null, null);
            if (cd_funcionario > 0)
                _params.Add("cd_funcionario", cd_funcionario, DbType.Int32, null, null);

            try
            {
                var resultSet = GetMultiple<SorteioToxicologico, SorteioToxicologicoFuncionario>("s520w1", CommandType.StoredProcedure, _params, gr => gr.Read<SorteioToxicologico>(true), gr => gr.Read<SorteioToxicologicoFuncionario>(true));
                // SingleOrDefault gives null when no row comes back and throws when more than one
                // row does.
                var _sorteio = resultSet.Item1.SingleOrDefault();
                if (_sorteio != null)
                    _sorteio.FuncionariosSorteio = resultSet.Item2.AsList();

                return _sorteio;
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
            finally { Dispose(); }
        }
    }
}
