/*
 * Maps one record keyed by cd_pedido_os_servico and wraps the stored procedures that read and
 * write it, together with an attached file. Each public method packs this instance's current
 * property values into Dapper DynamicParameters and picks an operation code through the funcao
 * parameter. It then runs one stored procedure through helpers inherited from EntidadeBase: s038m1
 * and s038m2 for writes, s038w1 and s038w2 for reads. Callers set the relevant properties first
 * and then call one method. Writes return the procedure's code, message and id in a
 * SqlExecutionRetn, and reads return new instances built from the result rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;

namespace GarvoLin.DAL {
    /// <summary>
    /// Instances serve both as the input or filter object and as result rows, since Dapper fills
    /// these same properties. The read methods return fresh instances and leave this one unchanged.
    /// </summary>
    public class OrdemServicoItem : EntidadeBase {
        /// <summary>
        /// Key of the record. Most methods treat a value above zero as present and leave it out
        /// otherwise.
        /// </summary>
        public int cd_pedido_os_servico { get; set; }
        public int cd_os { get; set; }
        public int cd_assinatura { get; set; }
        public System.Guid guid_os { get; set; }
        public int cd_pedido { get; set; }
        public decimal valor { get; set; }
        public decimal valor_tarifa { get; set; }
        public decimal valor_reembolsado { get; set; }
        public int cd_prestador_unidade { get; set; }
        public string nm_prestador_unidade { get; set; }
        public int cd_produto_servico { get; set; }
        public string nm_produto_servico { get; set; }
        public int? cd_produto_unidade { get; set; }
        public int cd_prestador { get; set; }
        public int cd_unidade {  get; set; }
        public string nm_unidade { get; set; }
        public string email_unidade { get; set; }
        public string endereco_unidade { get; set; }
        public string tel_unidade { get; set; }
        public int cd_empresa { get; set; }
        public string nm_empresa { get; set; }
        public int cd_grupo { get; set; }
        public string nm_grupo { get; set; }
        public int nr_vidas { get; set; }
        public int nr_grau_risco { get; set; }
        public string cd_cnae { get; set; }
        public int cd_cidade { get; set; }
        public string nm_cidade { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string fl_status_servico_faturamento { get; set; }
        public string ds_status_servico_faturamento { get; set; }
        public string fl_status_pedido {  get; set; }
        public DateTime? dt_previsao { get; set; }
        public DateTime? dt_realizacao { get; set; }
        public int? cd_profissional { get; set; }
        public string nm_profissional { get; set; }
        public int? cd_motivo_cancelamento { get; set; }
        public string ds_motivo_cancelamento { get; set; }
        public string ds_observacao { get; set; }
        public string ds_email_responsavel { get; set; }
        public string nr_telefone_responsavel { get; set; }
        public string ds_forma_pagamento_pedido { get; set; }
        public string ds_forma_pagamento_ultima_transacao_credito { get; set; }
        public decimal? valor_ultima_transacao_credito { get; set; }
        public DateTime? dt_ultima_transacao_credito { get; set; }
        public string nm_pessoa_faturamento { get; set; }
        public string nr_cpf_cnpj_faturamento { get; set; }
        public string nr_cpf_responsavel { get; set; }
        public int? cd_arquivo { get; set; }
        public string nm_arquivo { get; set; }
        public string ds_mimetype { get; set; }
        public int nr_tamanho { get; set; }
        public byte[] arquivo { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }
        /// <summary>
        /// Date range used only by Select. DateTime.MinValue means no bound, so a range is sent
        /// only after the caller assigns a later date.
        /// </summary>
        public DateTime dt_inicio = DateTime.MinValue;
        public DateTime dt_final = DateTime.MinValue;

        /// <summary>
        /// Sends funcao exactly as the caller set it, so that value decides the operation the
        /// procedure performs. Optional values are passed only when they look set: keys and valor
        /// above zero, strings non-empty, and dates later than MinValue. A null nullable compares
        /// false, so a null cd_produto_unidade or dt_previsao is left out as well. As a result Save
        /// never sends zero, an empty string or a null date for these columns; for example, valor =
        /// 0 is omitted rather than passed.
        /// </summary>
        public SqlExecutionRetn Save() {
            var p = new DynamicParameters();
            p.Add("funcao", funcao, DbType.String);
            if (cd_pedido_os_servico > 0)
                p.Add("cd_pedido_os_servico", cd_pedido_os_servico, DbType.Int32);
            if (cd_os > 0)
                p.Add("cd_os", cd_os, DbType.Int32);
            if (cd_produto_servico > 0)
                p.Add("cd_produto_servico", cd_produto_servico, DbType.Int32);
            if (cd_produto_unidade > 0)
                p.Add("cd_produto_unidade", cd_produto_unidade, DbType.Int32);
            if (cd_unidade > 0)
                p.Add("cd_unidade", cd_unidade, DbType.Int32);
            if (valor > 0)
                p.Add("valor", valor, DbType.Decimal);
            if (!String.IsNullOrEmpty(fl_status))
                p.Add("fl_status", fl_status, DbType.String);
            if (!String.IsNullOrEmpty(fl_status_pedido))
                p.Add("fl_status_pedido", fl_status_pedido, DbType.String);
            if (!String.IsNullOrEmpty(fl_status_servico_faturamento))
                p.Add("fl_status_servico_faturamento", fl_status_servico_faturamento, DbType.String);
            if (dt_previsao > DateTime.MinValue)
                p.Add("dt_previsao", dt_previsao, DbType.DateTime);
            if (dt_realizacao > DateTime.MinValue)
                p.Add("dt_realizacao", dt_realizacao, DbType.DateTime);
            if (cd_profissional > 0)
                p.Add("cd_profissional", cd_profissional, DbType.Int32);
            if (!String.IsNullOrEmpty(nm_profissional))
                p.Add("nm_profissional", nm_profissional, DbType.String);
            if (cd_motivo_cancelamento > 0)
                p.Add("cd_motivo_cancelamento", cd_motivo_cancelamento, DbType.Int32);
            if (!String.IsNullOrEmpty(ds_motivo_cancelamento))
                p.Add("ds_motivo_cancelamento", ds_motivo_cancelamento, DbType.String);
            if (!String.IsNullOrEmpty(ds_observacao))
                p.Add("ds_observacao", ds_observacao, DbType.String);
            // The user id and timestamp are always sent, even when zero or null. The timestamp
            // goes out under the name ts_manu_appl, not ts_user_manu.
            p.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            p.Add("ts_manu_appl", ts_user_manu, DbType.String);
            // Output slots filled by the procedure. return_msgm is sized to 255 characters, and
            // all three are read back only after Execute returns.
            p.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            p.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            p.Add("return_id", null, DbType.Int32, ParameterDirection.Output);
            try {
                Execute("s038m1", CommandType.StoredProcedure, p);
                return new SqlExecutionRetn() { return_code = p.Get<int>("return_code"), return_msgm = p.Get<string>("return_msgm"), return_id = p.Get<int>("return_id") };
            }
            catch (Exception) {
                Dispose();
                // Dispose runs before the rethrow, and throw; keeps the original stack trace. The
                // finally block then calls Dispose again, on the success path and on this failure
                // path alike.
                throw;
            }
            finally {
                Dispose();
            }
        }

        /// <summary>
        /// Uses operation code CS with a fixed parameter set. Unlike Save, the key and the
        /// cancellation reason are sent unconditionally, so a zero key or a null reason reaches the
        /// procedure as it is.
        /// </summary>
        public SqlExecutionRetn CancelarServico() {
            var p = new DynamicParameters();
            p.Add("funcao", "CS", DbType.String);
            p.Add("cd_pedido_os_servico", cd_pedido_os_servico, DbType.Int32);
            p.Add("cd_motivo_cancelamento", cd_motivo_cancelamento, DbType.Int32);
            p.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            p.Add("ts_manu_appl", ts_user_manu, DbType.String);
            p.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            p.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            p.Add("return_id", null, DbType.Int32, ParameterDirection.Output);
            try {
                Execute("s038m1", CommandType.StoredProcedure, p);
                return new SqlExecutionRetn() { return_code = p.Get<int>("return_code"), return_msgm = p.Get<string>("return_msgm"), return_id = p.Get<int>("return_id") };
            }
            catch (Exception) {
                Dispose();
                throw;
            }
            finally {
                Dispose();
            }
        }

        public List<OrdemServicoItem> Select() {
            var p = new DynamicParameters();
            // An empty or null funcao falls back to S, so an instance with only filters set lists
            // rows. Other codes let the same procedure serve other queries.
            p.Add("funcao", String.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String);
            if (cd_assinatura > 0)
                p.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (cd_pedido > 0)
                p.Add("cd_pedido", cd_pedido, DbType.Int32);
            if (cd_os > 0)
                p.Add("cd_os", cd_os, DbType.Int32);
            if (cd_pedido_os_servico > 0)
                p.Add("cd_pedido_os_servico", cd_pedido_os_servico, DbType.Int32);
            if (cd_prestador_unidade > 0)
                p.Add("cd_prestador_unidade", cd_prestador_unidade, DbType.Int32);
            if (cd_produto_servico > 0)
                p.Add("cd_produto_servico", cd_produto_servico, DbType.Int32);
            if (!String.IsNullOrEmpty(fl_status))
                p.Add("fl_status", fl_status, DbType.String);
            if (!String.IsNullOrEmpty(nr_cpf_responsavel))
                p.Add("nr_cpf_responsavel", nr_cpf_responsavel, DbType.String);
            if (dt_inicio > DateTime.MinValue)
                p.Add("dt_inicio", dt_inicio, DbType.DateTime);
            if (dt_final > DateTime.MinValue)
                p.Add("dt_final", dt_final, DbType.DateTime);
            // Paging is opt-in: a page size or page number of zero leaves that parameter out. For
            // example, pa_PageSize 20 with pa_PageNumber 0 sends only PageSize.
            if (pa_PageSize > 0)
                p.Add("PageSize", pa_PageSize, DbType.Int32);
            if (pa_PageNumber > 0)
                p.Add("PageNumber", pa_PageNumber, DbType.Int32);
            try {
                // The reader delegate consumes only the first result set, and Item1 is that
                // sequence. ToList copies it, so the caller gets an empty list when no row
                // matched.
                return GetMultiple(
                        "s038w1",
                        CommandType.StoredProcedure,
                        p,
                        gr => gr.Read<OrdemServicoItem>()
                    )
                .Item1
                .ToList();
            }
            catch (Exception) {
                Dispose();
                throw;
            }
            finally {
                Dispose();
            }
        }

        /// <summary>
        /// Operation K fetches by cd_pedido_os_servico alone, sent even when zero, and ignores any
        /// other filters on this instance. FirstOrDefault gives null when no row comes back.
        /// </summary>
        public OrdemServicoItem SelectKey() {
            var p = new DynamicParameters();
            p.Add("funcao", "K", DbType.String);
            p.Add("cd_pedido_os_servico", cd_pedido_os_servico, DbType.Int32);
            try {
                return GetMultiple(
                        "s038w1",
                        CommandType.StoredProcedure,
                        p,
                        gr => gr.Read<OrdemServicoItem>()
                    )
                .Item1
                .FirstOrDefault();
            }
            catch (Exception) {
                Dispose();
                throw;
            }
            finally {
                Dispose();
            }
        }

        /// <summary>
        /// Operation BA on s038w2 looks up file data by either key. A null or non-positive
        /// cd_arquivo is left out, and the single-row Get helper builds the result.
        /// </summary>
        public OrdemServicoItem SelectKeyArquivo() {
            var p = new DynamicParameters();
            p.Add("funcao", "BA", DbType.String);
            if (cd_pedido_os_servico > 0)
                p.Add("cd_pedido_os_servico", cd_pedido_os_servico, DbType.Int32);
            if (cd_arquivo > 0)
                p.Add("cd_arquivo", cd_arquivo, DbType.Int32);
            try {
                return Get<OrdemServicoItem>("s038w2", CommandType.StoredProcedure, p);
            }
            catch (Exception) {
                Dispose();
                throw;
            }
            finally {
                Dispose();
            }
        }

        /// <summary>
        /// Stores file content under operation ID. arquivo must be non-null, because LongLength is
        /// read before the try block, so a null array throws there without reaching Dispose. An
        /// empty array leaves the content parameter out, and unlike Save no timestamp is sent.
        /// </summary>
        public SqlExecutionRetn SaveArquivo() {
            var p = new DynamicParameters();
            p.Add("funcao", "ID", DbType.String);
            if (cd_pedido_os_servico > 0)
                p.Add("cd_pedido_os_servico", cd_pedido_os_servico, DbType.Int32);
            if (cd_arquivo > 0)
                p.Add("cd_arquivo", cd_arquivo, DbType.Int32);
            if (!String.IsNullOrEmpty(nm_arquivo))
                p.Add("nm_arquivo", nm_arquivo, DbType.String);
            if (!String.IsNullOrEmpty(ds_mimetype))
                p.Add("ds_mimetype", ds_mimetype, DbType.String);
            if (nr_tamanho > 0)
                p.Add("nr_tamanho", nr_tamanho, DbType.Int32);
            if (arquivo.LongLength > 0)
                p.Add("arquivo", arquivo, DbType.Binary);
            p.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            p.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            p.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            p.Add("return_id", null, DbType.Int32, ParameterDirection.Output);
            try {
                Execute("s038m2", CommandType.StoredProcedure, p);
                return new SqlExecutionRetn() { return_code = p.Get<int>("return_code"), return_msgm = p.Get<string>("return_msgm"), return_id = p.Get<int>("return_id") };
            }
            catch (Exception) {
                Dispose();
                throw;
            }
            finally {
                Dispose();
            }
        }

        /// <summary>
        /// Operation DD on s038m2 identifies the file only by cd_pedido_os_servico. cd_arquivo is
        /// not passed, and no user id is sent.
        /// </summary>
        public SqlExecutionRetn DeleteArquivo() {
            var p = new DynamicParameters();
            p.Add("funcao", "DD", DbType.String);
            p.Add("cd_pedido_os_servico", cd_pedido_os_servico, DbType.Int32);
            p.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            p.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            p.Add("return_id", null, DbType.Int32, ParameterDirection.Output);
            try {
                Execute("s038m2", CommandType.StoredProcedure, p);
                return new SqlExecutionRetn() { return_code = p.Get<int>("return_code"), return_msgm = p.Get<string>("return_msgm"), return_id = p.Get<int>("return_id") };
            }
            catch (Exception) {
                Dispose();
                throw;
            }
            finally {
                Dispose();
            }
        }
    }
}
