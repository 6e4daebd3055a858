/*
 * Maps toxicology exam draws to stored procedures through Dapper. Save writes the draw itself, and
 * SaveFuncionarioExameToxicologicoSorteio writes one employee link to it; both use s344m1 with
 * different parameter sets. Select and SelectKey read through s344w1, whose two result sets are
 * draws and then employees, and attach the employees to the draws on Funcionarios. Inputs come
 * from the object's properties, so callers assign them before calling.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class ExameToxicologicoSorteio : EntidadeBase
    {
        public int cd_sorteio_exame_toxicologico { get; set; }
        public int cd_empresa { get; set; }
        public string nm_empresa { get; set; }
        public int cd_unidade { get; set; }
        public string nm_unidade { get; set; }
        public DateTime dt_sorteio { get; set; }
        public string ds_descricao { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }

        /// <summary>
        /// Supplies the employee key that SaveFuncionarioExameToxicologicoSorteio sends along with
        /// the draw key.
        /// </summary>
        public int cd_funcionario { get; set; }
        public int nr_funcionario { get; set; }
        /// <summary>
        /// Filled by Select and SelectKey from the second result set; stays null when Select gets
        /// no employee rows at all.
        /// </summary>
        public List<Funcionario> Funcionarios { get; set; }


        /// <summary>
        /// Only the draw key and cd_unidade are optional. Date, status, description and audit
        /// fields are sent every time, so an unset dt_sorteio goes out as DateTime.MinValue and
        /// unset strings go out as null.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            DynamicParameters _parms = new DynamicParameters();
            _parms.Add("funcao", funcao, DbType.String, ParameterDirection.Input);

            if (cd_sorteio_exame_toxicologico > 0)
                _parms.Add("cd_sorteio_exame_toxicologico", cd_sorteio_exame_toxicologico, DbType.Int32, ParameterDirection.Input);

            if (cd_unidade > 0)
                _parms.Add("cd_unidade", cd_unidade, DbType.Int32, ParameterDirection.Input);

            _parms.Add("dt_sorteio", dt_sorteio, DbType.DateTime, ParameterDirection.Input);
            _parms.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input);
            _parms.Add("ds_descricao", ds_descricao, DbType.String, ParameterDirection.Input);

            _parms.Add("cd_user_manu", cd_user_manu, DbType.Int32, ParameterDirection.Input);
            _parms.Add("ts_user_manu", ts_user_manu, DbType.String, ParameterDirection.Input);
        
            // The procedure fills these outputs, and they are read back into the result inside
            // try.
            _parms.Add("return_code", null, DbType.Int32, ParameterDirection.Output, null);
            _parms.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            _parms.Add("return_id", null, DbType.Int32, ParameterDirection.Output, null);

            try
            {
                Execute("s344m1", System.Data.CommandType.StoredProcedure, _parms);

                return new SqlExecutionRetn
                {
                    return_code = _parms.Get<int>("return_code"),
                    return_msgm = _parms.Get<string>("return_msgm"),
                    return_id = _parms.Get<int>("return_id")
                };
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
        /// Calls the same s344m1 as Save but sends only funcao, the draw key, cd_funcionario and
        /// the audit fields. All of them are sent unconditionally, so even a zero key is passed,
        /// and the caller's funcao is sent without a default.
        /// </summary>
        public SqlExecutionRetn SaveFuncionarioExameToxicologicoSorteio()
        {
            DynamicParameters _parms = new DynamicParameters();
            _parms.Add("funcao", funcao, DbType.String, ParameterDirection.Input);
            _parms.Add("cd_sorteio_exame_toxicologico", cd_sorteio_exame_toxicologico, DbType.Int32, ParameterDirection.Input);
            _parms.Add("cd_funcionario", cd_funcionario, DbType.Int32, ParameterDirection.Input);

            _parms.Add("cd_user_manu", cd_user_manu, DbType.Int32, ParameterDirection.Input);
            _parms.Add("ts_user_manu", ts_user_manu, DbType.String, ParameterDirection.Input);

            _parms.Add("return_code", null, DbType.Int32, ParameterDirection.Output, null);
            _parms.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            _parms.Add("return_id", null, DbType.Int32, ParameterDirection.Output, null);

            try
            {
                Execute("s344m1", System.Data.CommandType.StoredProcedure, _parms);

                return new SqlExecutionRetn
                {
                    return_code = _parms.Get<int>("return_code"),
                    return_msgm = _parms.Get<string>("return_msgm"),
                    return_id = _parms.Get<int>("return_id")
                };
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

        public List<ExameToxicologicoSorteio> Select()
        {
            var _parms = new DynamicParameters();
            // Defaults funcao to "S" when the caller left it empty.
            _parms.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String, ParameterDirection.Input);

            if (cd_sorteio_exame_toxicologico > 0)
                _parms.Add("cd_sorteio_exame_toxicologico", cd_sorteio_exame_toxicologico, DbType.Int32, ParameterDirection.Input);

            if (cd_unidade > 0)
                _parms.Add("cd_unidade", cd_unidade, DbType.Int32, ParameterDirection.Input);

            if (cd_empresa > 0)
                _parms.Add("cd_empresa", cd_empresa, DbType.Int32, ParameterDirection.Input);

            if (!string.IsNullOrEmpty(fl_status))
                _parms.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input);

            // DateTime.MinValue is the unset value, so the date filter is sent only when assigned.
            if (dt_sorteio != DateTime.MinValue)
                _parms.Add("dt_sorteio", dt_sorteio, DbType.DateTime, ParameterDirection.Input);


            try
            {
                // Reader order must follow the procedure's result sets: draws first, then
                // employees.
                var retorno = GetMultiple("s344w1", System.Data.CommandType.StoredProcedure, _parms,
                        gr => gr.Read<ExameToxicologicoSorteio>(),
                        gr => gr.Read<Funcionario>());

                var lista = retorno.Item1.AsList<ExameToxicologicoSorteio>();

                List<Funcionario> _funcionarios = retorno.Item2.AsList<Funcionario>();
                // With no employee rows, Funcionarios is left null on every draw rather than set
                // to an empty list.
                if (_funcionarios != null && _funcionarios.Count > 0)
                {
                    // Each draw gets the employees whose cd_sorteio_exame_toxicologico equals its
                    // own. For example, draws 3 and 5 with two employee rows for draw 3 give draw
                    // 3 a list of two and draw 5 an empty list.
                    lista.ForEach(s => s.Funcionarios = _funcionarios.Where(w => w.cd_sorteio_exame_toxicologico == s.cd_sorteio_exame_toxicologico).ToList());
                }

                return lista;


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

        public ExameToxicologicoSorteio SelectKey()
        {
            var _parms = new DynamicParameters();
            // funcao is fixed at "K", ignoring any value set by the caller.
            _parms.Add("funcao", "K", DbType.String, ParameterDirection.Input);
            _parms.Add("cd_sorteio_exame_toxicologico", cd_sorteio_exame_toxicologico, DbType.Int32, ParameterDirection.Input);


            try
            {
                var retorno = GetMultiple("s344w1", System.Data.CommandType.StoredProcedure, _parms,
                        gr => gr.Read<ExameToxicologicoSorteio>(),
                        gr => gr.Read<Funcionario>());



                // Returns null when there is no row and throws if the key yields more than one
                // draw row.
                var sorteio = retorno.Item1.SingleOrDefault();

                // All employee rows are attached as they arrive, without filtering by the draw
                // key, so the procedure's second result set must already be limited to this draw.
                List<Funcionario> _funcionarios = retorno.Item2.AsList<Funcionario>();

                // When no draw is found, the employee rows are discarded and null is returned.
                if (sorteio != null)
                    sorteio.Funcionarios = _funcionarios;

                return sorteio;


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
