/*
 * Stores and reads the outcome of a batch status query, with its list of batch-level occurrences
 * and per-event occurrences, through stored procedures s465m1 and s465w1. Save sends the header
 * fields as scalar parameters and both occurrence lists as table-valued parameters in one call.
 * Select and SelectKey read three result sets, headers, batch occurrences and event occurrences,
 * and attach the second and third to the headers. Callers set cd_lote_consulta or other filters
 * and an optional funcao mode before calling.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    /// <summary>
    /// One query result for a batch, with status, environment, receipt data, the raw response XML
    /// and its child occurrences.
    /// </summary>
    public class LoteConsulta : EntidadeBase
    {
        public Int32 cd_lote_consulta { get; set; }
        public Int32 cd_lote { get; set; }
        public Int32 cd_assinatura { get; set; }
        public Int32 cd_empresa { get; set; }
        public Int32 cdResposta { get; set; }
        public string descResposta { get; set; }
        public string obsResposta { get; set; }
        public DateTime? dhRecepcao { get; set; }
        public string versaoAplicativoRecp { get; set; }
        public string versaoAplicativoPro { get; set; }
        public string protocoloEnvio { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string fl_ambiente { get; set; }
        public string ds_ambiente { get; set; }

        public string xml_resposta { get; set; }
        /// <summary>
        /// Not sent by Save; Select sets it to the number of event occurrences attached to each
        /// header.
        /// </summary>
        public Int32 nr_ocorrencias_eventos { get; set; }

        public Int32 cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public Int32 cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }

        /// <summary>
        /// Child lists filled by Select and SelectKey and read by Save to build its table-valued
        /// parameters.
        /// </summary>
        public List<LoteConsultaOcorrencia> Ocorrencias { get; set; }
        public List<LoteConsultaEventoOcorrencia> OcorrenciasEventos { get; set; }

        /// <summary>
        /// Writes the header and both occurrence lists in one s465m1 call, defaulting funcao to "I"
        /// when none is given.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            DynamicParameters _dynamicParameters = new DynamicParameters();
            _dynamicParameters.Add("funcao", !String.IsNullOrEmpty(this.funcao) ? this.funcao : "I", DbType.String);
            if (cd_lote > 0)
                _dynamicParameters.Add("cd_lote", this.cd_lote, DbType.Int32);
            if (cd_lote_consulta > 0)
                _dynamicParameters.Add("cd_lote_consulta", this.cd_lote_consulta, DbType.Int32);
            if (cd_assinatura > 0)
                _dynamicParameters.Add("cd_assinatura", this.cd_assinatura, DbType.Int32);
            if (cd_empresa > 0)
                _dynamicParameters.Add("cd_empresa", this.cd_empresa, DbType.Int32);

            // A response code of 0 or below is not sent, so the procedure receives no cdResposta
            // in that case.
            if (cdResposta > 0)
                _dynamicParameters.Add("cdResposta", this.cdResposta, DbType.Int32);
            if (!string.IsNullOrEmpty(descResposta))
                _dynamicParameters.Add("descResposta", this.descResposta, DbType.String);
            // Null and DateTime.MinValue both count as no receipt time.
            if (dhRecepcao != null && dhRecepcao != DateTime.MinValue)
                _dynamicParameters.Add("dhRecepcao", this.dhRecepcao, DbType.DateTime);
            if (!string.IsNullOrEmpty(versaoAplicativoRecp))
                _dynamicParameters.Add("versaoAplicativoRecp", this.versaoAplicativoRecp, DbType.String);
            if (!string.IsNullOrEmpty(versaoAplicativoPro))
                _dynamicParameters.Add("versaoAplicativoPro", this.versaoAplicativoPro, DbType.String);
            if (!string.IsNullOrEmpty(protocoloEnvio))
                _dynamicParameters.Add("protocoloEnvio", this.protocoloEnvio, DbType.String);
            if (!string.IsNullOrEmpty(fl_status))
                _dynamicParameters.Add("fl_status", this.fl_status, DbType.String);
            if (!string.IsNullOrEmpty(fl_ambiente))
                _dynamicParameters.Add("fl_ambiente", this.fl_ambiente, DbType.String);
            if (!string.IsNullOrEmpty(xml_resposta))
                _dynamicParameters.Add("xml_resposta", this.xml_resposta, DbType.String);
            // Converts the batch occurrences into a DataTable through the base helper, passing the
            // obs_ocorrencia column name and a flag, so it can travel as a table-valued parameter.
            DataTable tabela_lote_consulta_ocorrencias = ToDataTable<LoteConsultaOcorrencia>(Ocorrencias, new[] { "obs_ocorrencia" }, true);
            _dynamicParameters.Add("tabela_lote_consulta_ocorrencias", tabela_lote_consulta_ocorrencias.AsTableValuedParameter());
            // The same conversion for event occurrences, with the id_evento and obs_ocorrencia
            // column names.
            DataTable tabela_lote_consulta_evento_ocorrencias = ToDataTable<LoteConsultaEventoOcorrencia>(OcorrenciasEventos, new[] { "id_evento", "obs_ocorrencia" }, true);
            _dynamicParameters.Add("tabela_lote_consulta_evento_ocorrencias", tabela_lote_consulta_evento_ocorrencias.AsTableValuedParameter());
            // Unlike the optional fields above, the maintenance user and timestamp are always
            // sent, even when 0 or null.
            _dynamicParameters.Add("cd_user_manu", this.cd_user_manu, DbType.Int32);
            _dynamicParameters.Add("ts_user_manu", this.ts_user_manu, DbType.String);
            _dynamicParameters.Add("return_code", dbType: DbType.Int32, direction: ParameterDirection.Output);
            _dynamicParameters.Add("return_msgm", dbType: DbType.String, direction: ParameterDirection.Output, size: 255);
            // No request_id output is declared here, so the returned SqlExecutionRetn leaves it
            // unset.
            _dynamicParameters.Add("return_id", dbType: DbType.Int32, direction: ParameterDirection.Output);
            try
            {
                Execute("s465m1", CommandType.StoredProcedure, _dynamicParameters);
                // Outputs are read only after Execute returns; a failing call throws before
                // reaching this.
                return new SqlExecutionRetn
                {
                    return_code = _dynamicParameters.Get<int>("return_code"),
                    return_msgm = _dynamicParameters.Get<string>("return_msgm"),
                    return_id = _dynamicParameters.Get<int>("return_id")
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

        /// <summary>
        /// Lists query results matching any positive key and non-empty status or environment
        /// filters, defaulting funcao to "S".
        /// </summary>
        public List<LoteConsulta> Select()
        {
            DynamicParameters _dynamicParameters = new DynamicParameters();
            _dynamicParameters.Add("funcao", !String.IsNullOrEmpty(this.funcao) ? this.funcao : "S", DbType.String);
            if (cd_lote > 0)
                _dynamicParameters.Add("cd_lote", this.cd_lote, DbType.Int32);
            if (cd_lote_consulta > 0)
                _dynamicParameters.Add("cd_lote_consulta", this.cd_lote_consulta, DbType.Int32);
            if (cd_assinatura > 0)
                _dynamicParameters.Add("cd_assinatura", this.cd_assinatura, DbType.Int32);
            if (cd_empresa > 0)
                _dynamicParameters.Add("cd_empresa", this.cd_empresa, DbType.Int32);
            if (!string.IsNullOrEmpty(fl_status))
                _dynamicParameters.Add("fl_status", this.fl_status, DbType.String);
            if (!string.IsNullOrEmpty(fl_ambiente))
                _dynamicParameters.Add("fl_ambiente", this.fl_ambiente, DbType.String);
            try
            {
                // The procedure returns three result sets in order: headers, batch occurrences,
                // event occurrences; each lambda maps one of them.
                var _mult = GetMultiple<LoteConsulta, LoteConsultaOcorrencia, LoteConsultaEventoOcorrencia>("s465w1", CommandType.StoredProcedure, _dynamicParameters, gr => gr.Read<LoteConsulta>(), gr => gr.Read<LoteConsultaOcorrencia>(), gr => gr.Read<LoteConsultaEventoOcorrencia>());
                var _retnLote = _mult.Item1.AsList<LoteConsulta>();
                var _ocorrenciasLote = _mult.Item2.AsList<LoteConsultaOcorrencia>();
                var _ocorrenciasEventos = _mult.Item3.AsList<LoteConsultaEventoOcorrencia>();
                // Children are grouped onto headers by cd_lote_consulta: with headers 7 and 9 and
                // three event rows for 7, header 7 gets those three and nr_ocorrencias_eventos 3,
                // header 9 gets an empty list and 0.
                _retnLote.ForEach(s =>
                {
                    s.Ocorrencias = _ocorrenciasLote.Where(w => w.cd_lote_consulta == s.cd_lote_consulta).ToList();
                    s.OcorrenciasEventos = _ocorrenciasEventos.Where(w => w.cd_lote_consulta == s.cd_lote_consulta).ToList();
                    s.nr_ocorrencias_eventos = s.OcorrenciasEventos.Count;
                });
                return _retnLote;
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

        /// <summary>
        /// Loads one query result by cd_lote_consulta; funcao is always "K" here, ignoring the
        /// instance value, and the key is sent even when 0.
        /// </summary>
        public LoteConsulta SelectKey()
        {
            DynamicParameters _dynamicParameters = new DynamicParameters();
            _dynamicParameters.Add("funcao", "K", DbType.String);
            _dynamicParameters.Add("cd_lote_consulta", this.cd_lote_consulta, DbType.Int32);
            try
            {
                var _mult = GetMultiple<LoteConsulta, LoteConsultaOcorrencia, LoteConsultaEventoOcorrencia>("s465w1", CommandType.StoredProcedure, _dynamicParameters, gr => gr.Read<LoteConsulta>(), gr => gr.Read<LoteConsultaOcorrencia>(), gr => gr.Read<LoteConsultaEventoOcorrencia>());
                var _retn = _mult.Item1.FirstOrDefault();
                // No header row means null, and the child result sets are ignored.
                if (_retn == null) return null;
                // Child rows are attached without filtering, so every row of the second and third
                // result sets belongs to the returned header.
                _retn.Ocorrencias = _mult.Item2.AsList<LoteConsultaOcorrencia>();
                _retn.OcorrenciasEventos = _mult.Item3.AsList<LoteConsultaEventoOcorrencia>();
                return _retn;
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                // Runs after both success and failure, so the instance disposes itself after each
                // call.
                this.Dispose();
            }
        }
    }
}
