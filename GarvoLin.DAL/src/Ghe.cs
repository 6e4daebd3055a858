/*
 * Maps one GHE row and its related employee data to and from stored procedures through Dapper.
 * Writes go to s100m1 and reads go to s100w1 or s100w2, with the inherited funcao string telling
 * the procedure which operation to run. Each method follows the same steps: it fills a
 * DynamicParameters set from the current property values, sends it, reads the output parameters or
 * result sets, and calls Dispose in a finally block. The SelectCompleto methods also rebuild an
 * object graph. They join employees to their sector, function and status rows, then attach
 * employees and GheFuncaoDados rows to each GHE by cd_ghe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Dapper;

namespace GarvoLin.DAL
{
    /// <summary>
    /// Works as both a data row and a query object: callers set filter or key properties and the
    /// operation code on an instance, then call one method. funcao, Execute, GetMultiple and
    /// Dispose are not declared in this class, so they come from EntidadeBase.
    /// </summary>
    public class Ghe : EntidadeBase
    {
        /// <summary>
        /// Key of the GHE. Save sends it only when it is greater than zero, and SelectKey always
        /// sends it, even when it is 0.
        /// </summary>
        public int cd_ghe { get; set; }
        /// <summary>
        /// Used by SaveFuncionarioGhe to link an employee to this GHE, and by
        /// BuscaGhePorFuncionario as its lookup filter.
        /// </summary>
        public int cd_funcionario { get; set; }
        public string cd_interno_ghe { get; set; }
        /// <summary>
        /// Sent only by SaveFuncionarioGhe, and sent unconditionally, so an unset value reaches the
        /// procedure as DateTime.MinValue.
        /// </summary>
        public DateTime dt_inicio_exposicao { get; set; }
        /// <summary>
        /// Read only as an optional filter in Select, where it is sent only when it is greater than
        /// zero.
        /// </summary>
        public int cd_assinatura { get; set; }
        public int cd_empresa { get; set; }
        public int cd_unidade { get; set; }
        public string nm_unidade { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string nm_referencia { get; set; }
        public string ds_atividade { get; set; }
        public int nr_funcionario { get; set; }
        /// <summary>
        /// The nullable type codes here and below are left out of Save when they are null, because
        /// a lifted comparison such as null &gt; 0 is false; they are also left out when they are
        /// zero or negative.
        /// </summary>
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
        public int? cd_tipo_cobertura { get; set; }
        public string ds_tipo_cobertura { get; set; }
        /// <summary>
        /// Left out of Save when it is null or not positive; for example, 0.00 square metres is
        /// never sent.
        /// </summary>
        public decimal? nr_metro_quadrado { get; set; }
        public decimal? nr_altura_pe_direito { get; set; }
        public int cd_user_cadm { get; set; }
        /// <summary>
        /// Kept as a string rather than a DateTime, and Save passes it through as DbType.String.
        /// </summary>
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }

        /// <summary>
        /// Filled only by SelectCompleto and SelectCompletoPerigosRiscos, and holds the employees
        /// whose cd_ghe matches this GHE. The other methods leave it null.
        /// </summary>
        public List<Funcionario> Funcionarios { get; set; }
        /// <summary>
        /// Filled alongside Funcionarios by the same two methods, from the sixth result set of
        /// s100w2.
        /// </summary>
        public List<GheFuncaoDados> GheFuncoes { get; set; }

        /// <summary>
        /// Sends an insert or update to s100m1 and returns the procedure's code, message and
        /// generated id. funcao has no default here, so the caller must set it.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            var parametros = new DynamicParameters();

            // The operation code comes first and is always sent; an unset funcao passes null to
            // the procedure.
            parametros.Add("funcao", funcao, DbType.String, ParameterDirection.Input, null);

            // Each optional value is added only when it is positive or non-empty, so zero, null
            // and empty values reach the procedure as absent parameters rather than as explicit
            // values.
            if (cd_ghe > 0)
                parametros.Add("cd_ghe", cd_ghe, DbType.Int32, ParameterDirection.Input, null);

            if (cd_empresa > 0)
                parametros.Add("cd_empresa", cd_empresa, DbType.Int32, ParameterDirection.Input, null);

            if (cd_unidade > 0)
                parametros.Add("cd_unidade", cd_unidade, DbType.Int32, ParameterDirection.Input, null);

            if (cd_funcionario > 0)
                parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32, ParameterDirection.Input, null);

            if (!string.IsNullOrEmpty(fl_status))
                parametros.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input, null);

            if (!string.IsNullOrEmpty(cd_interno_ghe))
                parametros.Add("cd_interno_ghe", cd_interno_ghe, DbType.String, ParameterDirection.Input, null);

            if (!string.IsNullOrEmpty(nm_referencia))
                parametros.Add("nm_referencia", nm_referencia, DbType.String, ParameterDirection.Input, null);

            if (!string.IsNullOrEmpty(ds_atividade))
                parametros.Add("ds_atividade", ds_atividade, DbType.String, ParameterDirection.Input, null);

            if (nr_altura_pe_direito > 0)
                parametros.Add("nr_altura_pe_direito", nr_altura_pe_direito, DbType.Decimal, ParameterDirection.Input, null);

            if (nr_metro_quadrado > 0)
                parametros.Add("nr_metro_quadrado", nr_metro_quadrado, DbType.Decimal, ParameterDirection.Input, null);

            if (cd_tipo_edificacao > 0)
                parametros.Add("cd_tipo_edificacao", cd_tipo_edificacao, DbType.Int32, ParameterDirection.Input, null);

            if (cd_tipo_fechamento > 0)
                parametros.Add("cd_tipo_fechamento", cd_tipo_fechamento, DbType.Int32, ParameterDirection.Input, null);

            if (cd_tipo_piso > 0)
                parametros.Add("cd_tipo_piso", cd_tipo_piso, DbType.Int32, ParameterDirection.Input, null);

            if (cd_tipo_iluminacao > 0)
                parametros.Add("cd_tipo_iluminacao", cd_tipo_iluminacao, DbType.Int32, ParameterDirection.Input, null);

            if (cd_tipo_ventilacao > 0)
                parametros.Add("cd_tipo_ventilacao", cd_tipo_ventilacao, DbType.Int32, ParameterDirection.Input, null);

            if (cd_tipo_cobertura > 0)
                parametros.Add("cd_tipo_cobertura", cd_tipo_cobertura, DbType.Int32, ParameterDirection.Input, null);

            // The maintenance user and timestamp are sent unconditionally, so they must be set on
            // every call.
            parametros.Add("cd_user_manu", cd_user_manu, DbType.Int32, ParameterDirection.Input, null);
            parametros.Add("ts_user_manu", ts_user_manu, DbType.String, ParameterDirection.Input, null);

            // Output slots that the procedure fills; return_msgm is sized to 255 characters, so a
            // longer message would not fit the declared size.
            parametros.Add("return_code", null, DbType.Int32, ParameterDirection.Output, null);
            parametros.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            parametros.Add("return_id", null, DbType.Int32, ParameterDirection.Output, null);

            try
            {
                // The output parameters can be read only after this call has completed.
                Execute("s100m1", CommandType.StoredProcedure, parametros);

                // Get<int> reads the values the procedure wrote into the output parameters
                // declared above.
                var retorno = new SqlExecutionRetn
                {
                    return_code = parametros.Get<int>("return_code"),
                    return_msgm = parametros.Get<string>("return_msgm"),
                    return_id = parametros.Get<int>("return_id")
                };

                return retorno;
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace, so callers see the data-layer failure
                // unchanged.
                throw;
            }
            finally
            {
                // Runs on success and on failure alike.
                Dispose();
            }
        }

        /// <summary>
        /// Links cd_funcionario to cd_ghe with an exposure start date, through the same s100m1
        /// procedure as Save; the caller's funcao picks the operation. Unlike Save, it sends every
        /// input without checking it, so zero codes are sent as 0.
        /// </summary>
        public SqlExecutionRetn SaveFuncionarioGhe()
        {
            var parametros = new DynamicParameters();

            parametros.Add("funcao", funcao, DbType.String, ParameterDirection.Input, null);
            parametros.Add("cd_ghe", cd_ghe, DbType.Int32, ParameterDirection.Input, null);
            parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32, ParameterDirection.Input, null);
            parametros.Add("dt_inicio_exposicao", dt_inicio_exposicao, DbType.DateTime, ParameterDirection.Input, null);
            parametros.Add("cd_user_manu", cd_user_manu, DbType.Int32, ParameterDirection.Input, null);
            parametros.Add("ts_user_manu", ts_user_manu, DbType.String, ParameterDirection.Input, null);

            parametros.Add("return_code", null, DbType.Int32, ParameterDirection.Output, null);
            parametros.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            parametros.Add("return_id", null, DbType.Int32, ParameterDirection.Output, null);

            try
            {
                // Same procedure and output handling as Save; only the parameter set differs.
                Execute("s100m1", CommandType.StoredProcedure, parametros);

                var retorno = new SqlExecutionRetn
                {
                    return_code = parametros.Get<int>("return_code"),
                    return_msgm = parametros.Get<string>("return_msgm"),
                    return_id = parametros.Get<int>("return_id")
                };

                return retorno;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Busca uma lista de GHEs com as opções informadas
        /// </summary>
        /// <returns>List&lt;Ghe&gt;</returns>
        public List<Ghe> Select()
        {
            // Filters are added only when they are set, so an instance with every filter property
            // empty asks s100w1 for its unfiltered list.
            var parametros = new DynamicParameters();

            // An empty or null funcao falls back to "S", so a plain instance runs the default list
            // operation.
            parametros.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String, ParameterDirection.Input, null);

            if (cd_empresa > 0)
                parametros.Add("cd_empresa", cd_empresa, DbType.Int32, ParameterDirection.Input, null);

            if (cd_unidade > 0)
                parametros.Add("cd_unidade", cd_unidade, DbType.Int32, ParameterDirection.Input, null);

            if (!string.IsNullOrEmpty(nm_referencia))
                parametros.Add("nm_referencia", nm_referencia, DbType.String, ParameterDirection.Input, null);

            if (!string.IsNullOrEmpty(fl_status))
                parametros.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input, null);

            if (cd_assinatura > 0)
                parametros.Add("cd_assinatura", cd_assinatura, DbType.Int32, ParameterDirection.Input, null);

            try
            {
                // Reads only the first result set, buffered, and copies it into a new list.
                var retorno = GetMultiple<Ghe>("s100w1", CommandType.StoredProcedure, parametros,
                            gr => gr.Read<Ghe>(true)).Item1.ToList();

                return retorno;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Busca lista de GHE's com todos as propriedades e membros
        /// </summary>
        /// <returns></returns>
        public List<Ghe> SelectCompleto()
        {
            // Filters are added when they are set, including cd_ghe, which narrows the result to
            // one GHE.
            var parametros = new DynamicParameters();

            // Defaults to "SC" when funcao is empty, the same default used by
            // SelectCompletoPerigosRiscos.
            parametros.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "SC", DbType.String, ParameterDirection.Input, null);

            if (cd_ghe > 0)
                parametros.Add("cd_ghe", cd_ghe, DbType.Int32, ParameterDirection.Input, null);

            if (cd_empresa > 0)
                parametros.Add("cd_empresa", cd_empresa, DbType.Int32, ParameterDirection.Input, null);

            if (cd_unidade > 0)
                parametros.Add("cd_unidade", cd_unidade, DbType.Int32, ParameterDirection.Input, null);

            if (!string.IsNullOrEmpty(nm_referencia))
                parametros.Add("nm_referencia", nm_referencia, DbType.String, ParameterDirection.Input, null);

            if (!string.IsNullOrEmpty(fl_status))
                parametros.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input, null);

            try
            {
                // s100w2 must return six result sets in this exact order; each Read consumes the
                // next set, so reordering the lambdas or the procedure output maps rows to the
                // wrong types.
                var retorno = GetMultiple<Ghe, Funcionario, Setor, Funcao, StatusFuncionario, GheFuncaoDados>("s100w2", CommandType.StoredProcedure, parametros,
                                gr => gr.Read<Ghe>(true), gr => gr.Read<Funcionario>(true), gr => gr.Read<Setor>(true),
                                gr => gr.Read<Funcao>(true), gr => gr.Read<StatusFuncionario>(true), gr => gr.Read<GheFuncaoDados>(true));

                var _funcionarios = retorno.Item2.AsList();
                var _setores = retorno.Item3.AsList();
                var _funcoes = retorno.Item4.AsList();
                var _status = retorno.Item5.AsList();
                var _gheFuncoes = retorno.Item6.AsList();

                // Attaches lookup rows by key. SingleOrDefault gives null when no row matches and
                // throws when two rows share a key; for example, duplicate cd_setor rows in the
                // third set make the whole call fail.
                _funcionarios.ForEach(s =>
                {
                    s.Setor = _setores.SingleOrDefault(w => w.cd_setor == s.cd_setor);
                    s.Funcao = _funcoes.SingleOrDefault(w => w.cd_funcao == s.cd_funcao);
                    s.Status = _status.SingleOrDefault(w => w.fl_status == s.fl_status);
                });

                // The GHE rows are linked only after every employee has been completed, so each
                // attached employee already carries its Setor, Funcao and Status.
                var resultado = retorno.Item1.AsList();

                // Groups employees by cd_ghe. For example, with GHE 7 and employee rows whose
                // cd_ghe are 7, 7 and 9, GHE 7 gets two employees, and a GHE with none gets an
                // empty list rather than null.
                resultado.ForEach(s =>
                    {
                        s.Funcionarios = _funcionarios.Where(w => w.cd_ghe == s.cd_ghe).ToList();
                        s.GheFuncoes = _gheFuncoes.Where(w => w.cd_ghe == s.cd_ghe).ToList();
                    });

                return resultado;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Busca lista de GHE's com todos as propriedades e membros
        /// </summary>
        /// <returns></returns>
        public List<Ghe> SelectCompletoPerigosRiscos()
        {
            // Builds the same request as SelectCompleto, except that fl_status is never sent, so
            // GHEs of every status are returned.
            var parametros = new DynamicParameters();

            parametros.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "SC", DbType.String, ParameterDirection.Input, null);

            if (cd_ghe > 0)
                parametros.Add("cd_ghe", cd_ghe, DbType.Int32, ParameterDirection.Input, null);

            if (cd_empresa > 0)
                parametros.Add("cd_empresa", cd_empresa, DbType.Int32, ParameterDirection.Input, null);

            if (cd_unidade > 0)
                parametros.Add("cd_unidade", cd_unidade, DbType.Int32, ParameterDirection.Input, null);

            if (!string.IsNullOrEmpty(nm_referencia))
                parametros.Add("nm_referencia", nm_referencia, DbType.String, ParameterDirection.Input, null);

            try
            {
                // Uses the same procedure, result-set order and stitching as SelectCompleto, so a
                // change to s100w2's output affects both methods.
                var retorno = GetMultiple<Ghe, Funcionario, Setor, Funcao, StatusFuncionario, GheFuncaoDados>("s100w2", CommandType.StoredProcedure, parametros,
                                gr => gr.Read<Ghe>(true), gr => gr.Read<Funcionario>(true), gr => gr.Read<Setor>(true),
                                gr => gr.Read<Funcao>(true), gr => gr.Read<StatusFuncionario>(true), gr => gr.Read<GheFuncaoDados>(true));

                var _funcionarios = retorno.Item2.AsList();
                var _setores = retorno.Item3.AsList();
                var _funcoes = retorno.Item4.AsList();
                var _status = retorno.Item5.AsList();
                var _gheFuncoes = retorno.Item6.AsList();

                // The lookup joins repeat the ones in SelectCompleto, with the same
                // SingleOrDefault rule on duplicate keys.
                _funcionarios.ForEach(s =>
                {
                    s.Setor = _setores.SingleOrDefault(w => w.cd_setor == s.cd_setor);
                    s.Funcao = _funcoes.SingleOrDefault(w => w.cd_funcao == s.cd_funcao);
                    s.Status = _status.SingleOrDefault(w => w.fl_status == s.fl_status);
                });

                var resultado = retorno.Item1.AsList();

                // Attaches employees and function data per GHE; each GHE gets an empty list when
                // nothing matches.
                resultado.ForEach(s =>
                {
                    s.Funcionarios = _funcionarios.Where(w => w.cd_ghe == s.cd_ghe).ToList();
                    s.GheFuncoes = _gheFuncoes.Where(w => w.cd_ghe == s.cd_ghe).ToList();
                });

                return resultado;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Busca o GHE que o funcionário informado está relacionado
        /// </summary>
        /// <returns>Ghe</returns>
        public Ghe BuscaGhePorFuncionario()
        {
            // funcao is fixed at "SF" and ignores the instance property, so this query cannot be
            // redirected to another operation.
            var parametros = new DynamicParameters();

            parametros.Add("funcao", "SF", DbType.String, ParameterDirection.Input, null);

            // With cd_funcionario left at 0 no employee filter is sent, and the result is whatever
            // row s100w1 returns first for the remaining filters.
            if (cd_funcionario > 0)
                parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32, ParameterDirection.Input, null);

            if (cd_empresa > 0)
                parametros.Add("cd_empresa", cd_empresa, DbType.Int32, ParameterDirection.Input, null);

            if (cd_unidade > 0)
                parametros.Add("cd_unidade", cd_unidade, DbType.Int32, ParameterDirection.Input, null);

            try
            {
                // Returns the first GHE row, or null when the employee has none.
                var retorno = GetMultiple<Ghe>("s100w1", CommandType.StoredProcedure, parametros,
                            gr => gr.Read<Ghe>(true)).Item1.FirstOrDefault();

                return retorno;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Fetches a single GHE by key with operation "K". The key is sent even when it is 0, and
        /// the method returns null when no row comes back.
        /// </summary>
        public Ghe SelectKey()
        {
            var parametros = new DynamicParameters();

            parametros.Add("funcao", "K", DbType.String, ParameterDirection.Input, null);
            parametros.Add("cd_ghe", cd_ghe, DbType.Int32, ParameterDirection.Input, null);

            try
            {
                // FirstOrDefault takes only the first row, so any extra rows are ignored.
                var retorno = GetMultiple<Ghe>("s100w1", CommandType.StoredProcedure, parametros,
                                        gr => gr.Read<Ghe>(true)).Item1.FirstOrDefault();
                return retorno;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // The instance is disposed here as well, as in every other method.
                Dispose();
            }
        }
    }
}
