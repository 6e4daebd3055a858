/*
 * Maps exam records to stored procedures through Dapper. Save writes one exam through s340m1.
 * Select and SelectKey read through s340w1, which returns two result sets: exams, then draws. The
 * readers join each exam to its draw through cd_sorteio_exame_toxicologico and expose it on
 * Sorteio. Every method reads its inputs from the object's properties, so callers set filters or
 * values first and then call.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class ExameToxicologico : EntidadeBase
    {
        public int cd_exame_toxicologico { get; set; }
        public int cd_funcionario { get; set; }
        public int cd_empresa { get; set; }
        public int cd_unidade { get; set; }
        public int? cd_sorteio_exame_toxicologico { get; set; }
        public DateTime? dt_realizacao { get; set; }
        public DateTime dt_inicio { get; set; }
        public DateTime dt_fim { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string fl_status_esocial { get; set; }
        public string ds_status_esocial { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }

        /// <summary>
        /// Filled by Select or SelectKey from the second result set; null when no matching draw row
        /// came back.
        /// </summary>
        public ExameToxicologicoSorteio Sorteio { get; set; }

        /// <summary>
        /// Keys, date and status are sent only when set, while the audit fields cd_user_manu and
        /// ts_user_manu are always sent, even as zero or null.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            DynamicParameters _parms = new DynamicParameters();
            _parms.Add("funcao", funcao, DbType.String, ParameterDirection.Input);

            if (cd_exame_toxicologico > 0)
                _parms.Add("cd_exame_toxicologico", cd_exame_toxicologico, DbType.Int32, ParameterDirection.Input);

            if (cd_funcionario > 0)
                _parms.Add("cd_funcionario", cd_funcionario, DbType.Int32, ParameterDirection.Input);         
         
            // Sent only when the nullable date holds a value.
            if(dt_realizacao.HasValue)
                _parms.Add("dt_realizacao", dt_realizacao, DbType.DateTime, ParameterDirection.Input);

            if (!string.IsNullOrEmpty(fl_status))
                _parms.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input);

            _parms.Add("cd_user_manu", cd_user_manu, DbType.Int32, ParameterDirection.Input);
            _parms.Add("ts_user_manu", ts_user_manu, DbType.String, ParameterDirection.Input);

            // The procedure fills these three outputs, and they are copied into the result before
            // finally runs.
            _parms.Add("return_code", null, DbType.Int32, ParameterDirection.Output, null);
            _parms.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            _parms.Add("return_id", null, DbType.Int32, ParameterDirection.Output, null);

            try
            {
                Execute("s340m1", System.Data.CommandType.StoredProcedure, _parms);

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

        public List<ExameToxicologico> Select()
        {
            var _parms = new DynamicParameters();
            // Defaults funcao to "S" when the caller left it empty.
            _parms.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String, ParameterDirection.Input);

            if (cd_exame_toxicologico > 0)
                _parms.Add("cd_exame_toxicologico", cd_exame_toxicologico, DbType.Int32, ParameterDirection.Input);

            if (cd_unidade > 0)
                _parms.Add("cd_unidade", cd_unidade, DbType.Int32, ParameterDirection.Input);

             if (cd_empresa > 0)
                _parms.Add("cd_empresa", cd_empresa, DbType.Int32, ParameterDirection.Input);


            if (!string.IsNullOrEmpty(fl_status))
                _parms.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input);

            if (dt_realizacao != DateTime.MinValue)
                _parms.Add("dt_realizacao", dt_realizacao, DbType.DateTime, ParameterDirection.Input);

            // An unset DateTime equals DateTime.MinValue, so a fresh object sends no date range
            // and the procedure gets only the filters actually assigned.
            if (dt_inicio != DateTime.MinValue)
                _parms.Add("dt_inicio", dt_inicio, DbType.DateTime, ParameterDirection.Input);

            if (dt_fim != DateTime.MinValue)
                _parms.Add("dt_fim", dt_fim, DbType.DateTime, ParameterDirection.Input);

            try
            {
                // The two readers consume the result sets in order, exams first and then draws, so
                // their order must match the procedure's output.
                var retorno = GetMultiple("s340w1", System.Data.CommandType.StoredProcedure, _parms,
                        gr => gr.Read<ExameToxicologico>(),
                        gr => gr.Read<ExameToxicologicoSorteio>());

                var lista = retorno.Item1.AsList<ExameToxicologico>();

                List<ExameToxicologicoSorteio> _sorteio = retorno.Item2.AsList<ExameToxicologicoSorteio>();
                // With no draw rows, Sorteio is left at its default of null on every exam.
                if (_sorteio != null && _sorteio.Count > 0)
                {
                    // Convert.ToInt32 turns a null cd_sorteio_exame_toxicologico into 0, so an
                    // exam without a draw can match only a draw with id 0. For example, an exam
                    // with key 7 gets the first draw whose id is 7, or null if there is none.
                    lista.ForEach(s => s.Sorteio = _sorteio.FirstOrDefault(w => w.cd_sorteio_exame_toxicologico == Convert.ToInt32(s.cd_sorteio_exame_toxicologico)));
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

        public ExameToxicologico SelectKey()
        {
            var _parms = new DynamicParameters();
            // funcao is fixed at "K" here, so unlike in Select a funcao set by the caller is
            // ignored.
            _parms.Add("funcao", "K", DbType.String, ParameterDirection.Input);
            _parms.Add("cd_exame_toxicologico", cd_exame_toxicologico, DbType.Int32, ParameterDirection.Input);


            try
            {
                var retorno = GetMultiple("s340w1", System.Data.CommandType.StoredProcedure, _parms,
                        gr => gr.Read<ExameToxicologico>(),
                        gr => gr.Read<ExameToxicologicoSorteio>());

                // SingleOrDefault returns null on no rows and throws on more than one, so the key
                // must select at most one exam and at most one draw.
                var exame = retorno.Item1.SingleOrDefault();

                ExameToxicologicoSorteio sorteio = retorno.Item2.SingleOrDefault();

                // The draw is attached without checking its id against the exam's
                // cd_sorteio_exame_toxicologico.
                if (exame != null)
                    exame.Sorteio = sorteio;

                return exame;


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
