/*
 * Maps one event row of a batch and reads or writes it through two stored procedures: s455m1 for
 * writes and s455w1 for reads. Each method builds Dapper parameters from the instance's own
 * properties, runs one procedure and disposes through the inherited Dispose in its finally block.
 * A "funcao" code tells the procedure which operation to run: each method has its own default, and
 * a non-empty inherited funcao replaces it. Writes return the procedure's output code, message and
 * id as a SqlExecutionRetn.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dapper;
using System.Linq;
using System.Dynamic;

namespace GarvoLin.DAL
{
    public class LoteEvento : EntidadeBase
    {
        /// <summary>
        /// Key of the event; SelectKey always sends it, while the other methods send it only when
        /// it is positive.
        /// </summary>
        public int cd_evento { get; set; }
        public string id_evento { get; set; }
        public int cd_origem { get; set; }
        /// <summary>
        /// Nullable; a null value compares false with "&gt; 0", so Save leaves it out just as it
        /// does zero.
        /// </summary>
        public Nullable<int> cd_evento_origem { get; set; }
        public int cd_lote { get; set; }
        public int cd_tipo_evento { get; set; }
        public int cdResposta { get; set; }
        public string descResposta { get; set; }
        public string nrRecibo { get; set; }
        public string fl_status { get; set; }
        public string xml_evento { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string ds_tipo_evento { get; set; }
        public string ds_motivo_evento { get; set; }
        /// <summary>
        /// Used only as a filter by Select, SelectKey and DeleteEvento; Save never sends it.
        /// </summary>
        public int cd_assinatura { get; set; }
        public int cd_funcionario { get; set; }
        public string nm_funcionario { get; set; }
        public int cd_grupo { get; set; }
        public string nm_grupo { get; set; }
        public int cd_empresa { get; set; }
        public string nm_empresa { get; set; }
        public int cd_unidade { get; set; }
        public string nm_unidade { get; set; }
        public string ds_status { get; set; }
        public string ds_status_validacao { get; set; }
        public string ds_erros { get; set; }
        public DateTime dt_evento { get; set; }
        public DateTime dt_geracao_lote { get; set; }
        public string nm_user_cadm { get; set; }
        public string nm_user_manu { get; set; }

        public List<LoteEventoOcorrencia> OcorrenciasEvento { get; set; }

        /// <summary>
        /// Writes through s455m1 and returns its outputs, so callers must read return_code for the
        /// outcome, not rely on an exception.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            DynamicParameters parameters = new DynamicParameters();
            // Defaults to "I"; any non-empty funcao on the instance replaces it, e.g. funcao = "A"
            // sends "A".
            parameters.Add("funcao", (!String.IsNullOrEmpty(funcao) ? funcao : "I"), DbType.String);
            // Zero or negative keys are omitted, so a new record with cd_evento = 0 reaches the
            // procedure without that parameter.
            if (cd_evento > 0)
                parameters.Add("cd_evento", cd_evento, DbType.Int32);
            if (cd_origem > 0)
                parameters.Add("cd_origem", cd_origem, DbType.Int32);
            if (cd_evento_origem > 0)
                parameters.Add("cd_evento_origem", cd_evento_origem, DbType.Int32);
            if (cd_lote > 0)
                parameters.Add("cd_lote", cd_lote, DbType.Int32);
            if (!String.IsNullOrEmpty(fl_status))
                parameters.Add("fl_status", fl_status, DbType.String);
            // The audit user and timestamp are sent unconditionally, even when zero or null.
            parameters.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            parameters.Add("ts_user_manu", ts_user_manu, DbType.String);
            // The three outputs must be declared before Execute so that parameters.Get can read
            // them afterwards; return_msgm is capped at 255 characters.
            parameters.Add("return_code", direction: ParameterDirection.Output, dbType: DbType.Int32);
            parameters.Add("return_msgm", direction: ParameterDirection.Output, dbType: DbType.String, size: 255);
            parameters.Add("return_id", direction: ParameterDirection.Output, dbType: DbType.Int32);

            try
            {
                Execute("s455m1", CommandType.StoredProcedure, parameters);
                // Get<int> is read after the procedure returns, so output values come from the
                // completed call.
                return new SqlExecutionRetn { return_code = parameters.Get<int>("return_code"), return_msgm = parameters.Get<String>("return_msgm"), return_id = parameters.Get<int>("return_id") };
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
            finally
            {
                // Runs on success and on failure, so the instance's resources are released after
                // every write.
                Dispose();
            }
        }

        /// <summary>
        /// Returns every row that s455w1 yields for the filters that are set; with no positive keys
        /// and no fl_status, only funcao is sent.
        /// </summary>
        public List<LoteEvento> Select()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", (!String.IsNullOrEmpty(funcao) ? funcao : "S"), DbType.String);
            if (cd_evento > 0)
                parameters.Add("cd_evento", cd_evento, DbType.Int32);
            if (cd_lote > 0)
                parameters.Add("cd_lote", cd_lote, DbType.Int32);
            if (cd_assinatura > 0)
                parameters.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (!String.IsNullOrEmpty(fl_status))
                parameters.Add("fl_status", fl_status, DbType.String);

            try
            {
                List<LoteEvento> retorno;
                // Reads the first result set as LoteEvento in buffered mode, so all rows are
                // loaded before the reader is released.
                var items = GetMultiple<LoteEvento>("s455w1", CommandType.StoredProcedure, parameters, gr => gr.Read<LoteEvento>(true));
                // Item1 holds the result of the read delegate, turned into a list.
                retorno = items.Item1.AsList<LoteEvento>();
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
        /// Loads one event by key through the same read procedure as Select, defaulting funcao to
        /// "K".
        /// </summary>
        public LoteEvento SelectKey()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", (!String.IsNullOrEmpty(funcao) ? funcao : "K"), DbType.String);
            // Unlike the other methods, cd_evento is sent even when it is zero.
            parameters.Add("cd_evento", cd_evento, DbType.Int32);
            if (cd_assinatura > 0)
                parameters.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            try
            {
                LoteEvento retorno;
                var items = GetMultiple<LoteEvento>("s455w1", CommandType.StoredProcedure, parameters, gr => gr.Read<LoteEvento>(true));
                // Returns null when the procedure yields no row; if several come back, only the
                // first is kept.
                retorno = items.Item1.FirstOrDefault<LoteEvento>();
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
        /// Deletes through the same write procedure as Save, defaulting funcao to "DL"; a non-empty
        /// funcao already on the instance replaces that default.
        /// </summary>
        public SqlExecutionRetn DeleteEvento()
        {
            DynamicParameters parameters = new DynamicParameters();
            // Any of cd_evento, cd_lote and cd_assinatura that are positive are sent as filters.
            parameters.Add("funcao", (!String.IsNullOrEmpty(funcao) ? funcao : "DL"), DbType.String);
            if (cd_evento > 0)
                parameters.Add("cd_evento", cd_evento, DbType.Int32);
            if (cd_lote > 0)
                parameters.Add("cd_lote", cd_lote, DbType.Int32);
            if (cd_assinatura > 0)
                parameters.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            parameters.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            parameters.Add("ts_user_manu", ts_user_manu, DbType.String);
            parameters.Add("return_code", direction: ParameterDirection.Output, dbType: DbType.Int32);
            parameters.Add("return_msgm", direction: ParameterDirection.Output, dbType: DbType.String, size: 255);
            parameters.Add("return_id", direction: ParameterDirection.Output, dbType: DbType.Int32);
            try
            {
                Execute("s455m1", CommandType.StoredProcedure, parameters);
                return new SqlExecutionRetn { return_code = parameters.Get<int>("return_code"), return_msgm = parameters.Get<String>("return_msgm"), return_id = parameters.Get<int>("return_id") };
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
