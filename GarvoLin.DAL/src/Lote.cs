/*
 * Moves a batch record and its child rows between objects and two stored procedures: s450m1 for
 * writing and s450w1 for reading, with the operation picked by the "funcao" code sent with every
 * call. Save sends only the scalar fields that hold non-default values, passes the event and
 * occurrence lists as table-valued parameters, and returns the procedure's three output values.
 * The read methods fetch several result sets at once and attach child rows to their parents in
 * memory by matching keys. Every database method calls the inherited Dispose on each exit path,
 * whether it succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Xml.Serialization;
using Dapper;

namespace GarvoLin.DAL
{
    /// <summary>
    /// Doubles as both the filter object for queries and the returned row; funcao, Execute,
    /// GetMultiple, ToDataTable and Dispose are inherited from EntidadeBase.
    /// </summary>
    public class Lote : EntidadeBase
    {
        public int cd_lote { get; set; }
        public int cd_assinatura { get; set; }
        public int cd_empresa { get; set; }
        public string nm_empresa { get; set; }
        public int cd_unidade { get; set; }        
        public int empTpInsc { get; set; }
        public string empNrInsc { get; set; }
        public int transTpInsc { get; set; }
        public string transNrInsc { get; set; }
        public int cdResposta { get; set; }
        public string descResposta { get; set; }
        public string obsResposta { get; set; }
        public int nr_eventos { get; set; }
        public DateTime? dhRecepcao { get; set; }
        public string versaoAplicativoRecp { get; set; }
        public string versaoAplicativoPro { get; set; }
        public string protocoloEnvio { get; set; }
        /// <summary>
        /// Not nullable, so Save treats DateTime.MinValue as "not set" and leaves it out.
        /// </summary>
        public DateTime dt_proxima_consulta { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string fl_ambiente { get; set; }
        public string ds_ambiente { get; set; }
        public DateTime dt_geracao_lote { get; set; }
        public string xml_lote { get; set; }
        public string xml_retorno_lote { get; set; }
        public string ds_email_responsavel { get; set; }

        /// <summary>
        /// In Select these form an optional date range sent when they have a value; Save sends them
        /// only when greater than MinValue, and a null compares as false there, so null is skipped
        /// too.
        /// </summary>
        public DateTime? dt_inicio { get; set; }
        public DateTime? dt_final { get; set; }

        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }
        

        /// <summary>
        /// Select and SelectKey fill Eventos; only SelectKey fills Ocorrencias and Consultas.
        /// </summary>
        public List<LoteEvento> Eventos { get; set; }
        public List<LoteOcorrencia> Ocorrencias { get; set; }
        public List<LoteConsulta> Consultas { get; set; }

        /// <summary>
        /// Writes the batch through s450m1 and returns the procedure's return_code, return_msgm and
        /// return_id.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            var p = new DynamicParameters();
            // With no funcao set, the call defaults to "I".
            p.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "I");
            // Keys of zero or below are not sent, so the procedure receives them as absent rather
            // than as 0.
            if (cd_lote > 0) p.Add("cd_lote", cd_lote);
            if (cd_assinatura > 0) p.Add("cd_assinatura", cd_assinatura);
            if (cd_empresa > 0) p.Add("cd_empresa", cd_empresa);
            
            if (empTpInsc > 0) p.Add("empTpInsc", empTpInsc);
            if (!string.IsNullOrEmpty(empNrInsc)) p.Add("empNrInsc", empNrInsc);
            if (transTpInsc > 0) p.Add("transTpInsc", transTpInsc);
            if (!string.IsNullOrEmpty(transNrInsc)) p.Add("transNrInsc", transNrInsc);
            // A response code of 0 is dropped by this check, so Save cannot pass 0 for cdResposta.
            if (cdResposta > 0) p.Add("cdResposta", cdResposta);
            if (nr_eventos > 0) p.Add("nr_eventos", nr_eventos);
            if (!string.IsNullOrEmpty(descResposta)) p.Add("descResposta", descResposta);
            // Skips both a null and a MinValue reception time.
            if (dhRecepcao != null && dhRecepcao != DateTime.MinValue) p.Add("dhRecepcao", dhRecepcao);
            if (!string.IsNullOrEmpty(versaoAplicativoRecp)) p.Add("versaoAplicativoRecp", versaoAplicativoRecp);
            if (!string.IsNullOrEmpty(versaoAplicativoPro)) p.Add("versaoAplicativoPro", versaoAplicativoPro);
            if (!string.IsNullOrEmpty(protocoloEnvio)) p.Add("protocoloEnvio", protocoloEnvio);
            if (dt_proxima_consulta != DateTime.MinValue) p.Add("dt_proxima_consulta", dt_proxima_consulta);
            if (!string.IsNullOrEmpty(fl_status)) p.Add("fl_status", fl_status);
            if (!string.IsNullOrEmpty(fl_ambiente)) p.Add("fl_ambiente", fl_ambiente);
            // Sent as DbType.Xml, so the procedure receives the text as an XML parameter.
            if (!string.IsNullOrEmpty(xml_lote)) p.Add("xml_lote", xml_lote, dbType: DbType.Xml);
            if (!string.IsNullOrEmpty(xml_retorno_lote)) p.Add("xml_retorno_lote", xml_retorno_lote, dbType: DbType.Xml);


            // Hands the events and a list of LoteEvento property names, including the nested
            // OcorrenciasEvento list, to ToDataTable; a table-valued parameter is matched to its
            // SQL table type by column order, so changing LoteEvento's properties may require
            // updating this list.
            var dt_eventos = ToDataTable<LoteEvento>(this.Eventos, new string[] { "ds_tipo_evento", "ds_motivo_evento", "cd_assinatura", "cd_funcionario", "nm_funcionario"
                                                            , "cd_grupo", "nm_grupo", "cd_empresa", "nm_empresa", "cd_unidade", "nm_unidade", "ds_status", "ds_status_validacao", "ds_erros"
                                                            , "dt_evento", "dt_geracao_lote", "nm_user_cadm", "nm_user_manu", "OcorrenciasEvento" });

            // Both tables are added on every call, even when the lists are empty.
            p.Add("tabela_lote_eventos", dt_eventos.AsTableValuedParameter());

            var dt = ToDataTable<LoteOcorrencia>(this.Ocorrencias, new string[] { "obs_ocorrencia" });

            p.Add("tabela_lote_ocorrencias", dt.AsTableValuedParameter());

            // Uses a lifted comparison, so a null date yields false and is not sent.
            if (dt_inicio > DateTime.MinValue) p.Add("dt_inicio", dt_inicio);
            if (dt_final > DateTime.MinValue) p.Add("dt_final", dt_final);

            // Unlike the other fields, these two are always sent, even when 0 or null.
            p.Add("cd_user_manu", cd_user_manu);
            p.Add("ts_user_manu", ts_user_manu);


            // These output values can only be read with p.Get after Execute has run; return_msgm
            // holds at most 255 characters.
            p.Add("return_code", null, dbType: DbType.Int32, direction: ParameterDirection.Output);
            p.Add("return_msgm", null, dbType: DbType.String, direction: ParameterDirection.Output, size: 255);
            p.Add("return_id", null, dbType: DbType.Int32, direction: ParameterDirection.Output);
            try
            {
                Execute("s450m1", System.Data.CommandType.StoredProcedure, p);
                return new SqlExecutionRetn
                {
                    return_code = p.Get<int>("return_code"),
                    return_msgm = p.Get<string>("return_msgm"),
                    return_id = p.Get<int>("return_id")
                };
            }
            catch (Exception)
            {
                // On failure Dispose runs here and again in finally, so it is called twice on that
                // path.
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }
        /// <summary>
        /// Lists batches that match the optional filters and attaches each batch's events. Example:
        /// batches 5 and 7 with events whose cd_lote is 5, 5 and 7 give batch 5 two events and
        /// batch 7 one; an event matching no returned batch is dropped.
        /// </summary>
        public List<Lote> Select()
        {
            var p = new DynamicParameters();

            p.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S");
            if (cd_lote > 0) p.Add("cd_lote", cd_lote);
            if (cd_assinatura > 0) p.Add("cd_assinatura", cd_assinatura);
            if (cd_empresa > 0) p.Add("cd_empresa", cd_empresa);
            if (!string.IsNullOrEmpty(fl_status)) p.Add("fl_status", fl_status);
            if (!string.IsNullOrEmpty(fl_ambiente)) p.Add("fl_ambiente", fl_ambiente);
            // Checks HasValue, so any supplied date is sent, including MinValue.
            if (dt_inicio.HasValue) p.Add("dt_inicio", dt_inicio);
            if (dt_final.HasValue) p.Add("dt_final", dt_final);
            

            try
            {
                // The first result set must be the batches and the second the events; Read(true)
                // buffers each set fully.
                var r = GetMultiple<Lote, LoteEvento>("s450w1", System.Data.CommandType.StoredProcedure, p, (gr) => gr.Read<Lote>(true), (gr) => gr.Read<LoteEvento>(true));
                var list = r.Item1.AsList();
                var eventosAll = r.Item2.AsList();
                // Each batch scans the whole event list, so the work grows with batches times
                // events.
                list.ForEach(s => { s.Eventos = eventosAll.Where(w => w.cd_lote == s.cd_lote).ToList(); });

                return list;                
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
        /// Loads one batch by key with all its children, or returns null when no row comes back.
        /// </summary>
        public Lote SelectKey()
        {
            var p = new DynamicParameters();

            // Always uses "K" and always sends cd_lote, even when it is 0, ignoring any funcao set
            // on the object.
            p.Add("funcao", "K");
            p.Add("cd_lote", cd_lote);

            try
            {
                // Expects five result sets in this order: batch, events, batch occurrences,
                // queries and query occurrences.
                var r = GetMultiple<Lote, LoteEvento, LoteOcorrencia, LoteConsulta, LoteConsultaOcorrencia>("s450w1", System.Data.CommandType.StoredProcedure, p, (gr) => gr.Read<Lote>(true), (gr) => gr.Read<LoteEvento>(true), (gr) => gr.Read<LoteOcorrencia>(true), (gr) => gr.Read<LoteConsulta>(true), (gr) => gr.Read<LoteConsultaOcorrencia>(true));
                // SingleOrDefault throws if the procedure returns more than one batch row.
                var row = r.Item1.SingleOrDefault();
                if (row == null)
                    return null;

                // Events and occurrences are attached without filtering, so they are taken as
                // belonging to this batch as returned.
                row.Eventos = r.Item2.AsList();
                row.Ocorrencias = r.Item3.AsList();
                var consultas = r.Item4.AsList();
                var ocorr = r.Item5.AsList();
                // Query occurrences are grouped under their query by cd_lote_consulta; an
                // occurrence whose key matches no query is dropped.
                consultas.ForEach(s => { s.Ocorrencias = ocorr.Where(w => w.cd_lote_consulta == s.cd_lote_consulta).ToList(); });
                row.Consultas = consultas;

                return row;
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
        /// Sends only the function code, "CS" by default, and returns the rows of a single result
        /// set with no filters applied.
        /// </summary>
        public List<Lote> SelectComboStatus()
        {
            var p = new DynamicParameters();

            p.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "CS");
                                                 
            try
            {
                var r = GetMultiple<Lote>("s450w1", System.Data.CommandType.StoredProcedure, p, (gr) => gr.Read<Lote>(true));
                var list = r.Item1.AsList();                

                return list;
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
        /// Fetches batches for function "SAP" by default, optionally narrowed to one environment.
        /// </summary>
        public List<Lote> SelectServicoAguardandoProcessamento()
        {
            var p = new DynamicParameters();

            p.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "SAP");
            if (!string.IsNullOrEmpty(fl_ambiente)) p.Add("fl_ambiente", fl_ambiente);

            try
            {
                var r = GetMultiple<Lote>("s450w1", System.Data.CommandType.StoredProcedure, p, (gr) => gr.Read<Lote>(true));
                var list = r.Item1.AsList();
                return list;
            }
            catch (Exception x)
            {
                this.Dispose();
                throw x;
            }
            finally
            {
                this.Dispose();
            }
        
        }

    }

    /// <summary>
    /// A plain row shape keyed to an event, a batch and a query at once, with the event identifier
    /// kept as text.
    /// </summary>
    public class LoteConsultaEventoOcorrencia
    {
        public int cd_consulta_evento_ocorrencia { get; set; }
        public int cd_evento { get; set; }
        public int cd_lote { get; set; }
        public int cd_lote_consulta { get; set; }
        public int codigo { get; set; }
        public string descricao { get; set; }
        public int tipo { get; set; }
        public string localizacao { get; set; }

        public string id_evento { get; set; }
        public string obs_ocorrencia { get; set; }
    }

    /// <summary>
    /// Occurrence rows for a single event; like LoteConsultaEventoOcorrencia it carries event,
    /// batch and query keys.
    /// </summary>
    public class LoteEventoOcorrencia: EntidadeBase
    {
        public int cd_evento_ocorrencia { get; set; }
        public int cd_evento { get; set; }
        public int cd_lote { get; set; }
        public int cd_lote_consulta { get; set; }
        public string Id { get; set; }
        public int codigo { get; set; }
        public string descricao { get; set; }
        public int tipo { get; set; }
        public string localizacao { get; set; }

        public string obs_ocorrencia { get; set; }        
    }

    /// <summary>
    /// Rows from SelectKey's fifth result set, attached to a LoteConsulta by cd_lote_consulta.
    /// </summary>
    public class LoteConsultaOcorrencia
    {
        public int cd_lote_consulta_ocorrencia { get; set; }
        public int cd_lote_consulta { get; set; }
        public int codigo { get; set; }
        public string descricao { get; set; }
        public int tipo { get; set; }
        public string localizacao { get; set; }

        public string obs_ocorrencia { get; set; }
    }

    /// <summary>
    /// Batch-level occurrence rows, read in SelectKey and sent by Save as tabela_lote_ocorrencias,
    /// where obs_ocorrencia is the one property name given to ToDataTable.
    /// </summary>
    public class LoteOcorrencia : EntidadeBase
    {
        public int cd_lote_ocorrencia { get; set; }
        public int cd_lote { get; set; }
        public int codigo { get; set; }
        public string descricao { get; set; }
        public int tipo { get; set; }
        public string localizacao { get; set; }

        public string obs_ocorrencia { get; set; }      
    }
}
