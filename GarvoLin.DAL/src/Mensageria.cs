/*
 * Builds and sends SendGrid emails from a stored email template, and records batches of send
 * entries. Both send paths first load the template through ModeloEmail using the argument's
 * cd_modelo_email. They then fill its placeholders from valorChave, insert or remove the opt-out
 * link in the HTML body, add attachments, tracking and reply-to, and raise
 * InvalidOperationException when SendGrid returns a non-success status. Enviar and
 * TaskEnviarModeloEmail build the same message; they differ only in blocking versus awaiting the
 * send. Every database call ends by disposing this instance in a finally block.
 */
using Dapper;
using Newtonsoft.Json;
using RestSharp;
using SendGrid;
using SendGrid.Helpers.Mail;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    /// <summary>
    /// Serves two roles: it describes a message passed to the send methods, and it runs the
    /// template lookup and Save through inherited helpers. The send methods read every message
    /// field from their mensageria argument, not from this instance.
    /// </summary>
    public class Mensageria : EntidadeBase
    {
        /// <summary>
        /// When null, the ApiSendGridKeyGarvoLin app setting is used instead; an empty string is
        /// not null and is passed to the client as is.
        /// </summary>
        public string apiKey { get; set; }
        public string de { get; set; }
        public string nomeDe { get; set; }
        /// <summary>
        /// Entries equal to the empty string are skipped, but whitespace-only entries are kept;
        /// when exactly one entry remains, its address is added to the opt-out key.
        /// </summary>
        public string[] para { get; set; }
        public string[] comCopia { get; set; }
        public string[] comCopiaOculta { get; set; }
        public string responderPara { get; set; }
        public string assunto { get; set; }
        public string mensagem { get; set; }
        public string mensagemTexto { get; set; }
        public bool apenasTexto { get; set; }
        /// <summary>
        /// One switch drives click tracking in both HTML and text bodies, and open tracking.
        /// </summary>
        public bool tracking { get; set; }
        /// <summary>
        /// Template key read by ModeloEmail; it is sent to the procedure typed as a string even
        /// though it is an int here.
        /// </summary>
        public int cd_modelo_email { get; set; }
        /// <summary>
        /// Pairs separated by '|', each split on ';' into placeholder and value, e.g.
        /// "[CIDADE];Recife|[PLANO];Ouro"; the same pairs are applied to the HTML and text bodies.
        /// </summary>
        public string valorChave { get; set; }
        /// <summary>
        /// Each file's bytes are base64-encoded on send, and its idtArquivo becomes the
        /// attachment's content id.
        /// </summary>
        public List<Anexo> anexos { get; set; }
        /// <summary>
        /// Only a value above zero adds the opt-out link; null or zero strips the [LINK_OPTOUT]
        /// marker from the HTML.
        /// </summary>
        public int? cd_fluxo_mensageria { get; set; }
        public int? cd_assinatura { get; set; }
        public int? cd_usuario { get; set; }
        public int? cd_funcionario { get; set; }
        public int? cd_unidade { get; set; }
        public string nm_mensageria { get; set; }
        public string ds_mensageria { get; set; }

        /// <summary>
        /// Blocks until SendGrid answers, and throws when it refuses the message;
        /// TaskEnviarModeloEmail is the awaitable twin and must be kept in step with this method.
        /// </summary>
        public void Enviar(Mensageria mensageria)
        {
            // The template is loaded before anything else, and ModeloEmail disposes this instance
            // before the message is built.
            ModeloEmail modeloEmail = ModeloEmail(mensageria);

            // Both settings are read on every call, so configuration changes take effect on the
            // next send.
            var apiKey = mensageria.apiKey ?? ConfigurationManager.AppSettings["ApiSendGridKeyGarvoLin"];
            var client = new SendGridClient(apiKey, ConfigurationManager.AppSettings["SendGridHost"]);
            List<EmailAddress> listaPara = new List<EmailAddress>();
            string HtmlFinal = "";
            string TextoFinal = "";

            if (mensageria.para != null)
            {
                listaPara.AddRange(mensageria.para.Where(destinatario => destinatario != string.Empty).Select(destinatario => new EmailAddress(destinatario, "")));
            }

            // Template sender address and name win; each falls back to the built-in default on its
            // own when null or empty.
            var remetente = new EmailAddress(!string.IsNullOrEmpty(modeloEmail.email_remetente) ? modeloEmail.email_remetente : "nao-responda@garvolin.com.br",
                                             !string.IsNullOrEmpty(modeloEmail.nome_remetente) ? modeloEmail.nome_remetente : "GarvoLin.com.br");

            // Subject precedence: the caller's assunto, then the template's ds_assunto, then the
            // fixed fallback text.
            var assuntoFinal = !string.IsNullOrEmpty(mensageria.assunto) ? mensageria.assunto : (!string.IsNullOrEmpty(modeloEmail.ds_assunto) ? modeloEmail.ds_assunto : "Sem assunto");

            if (!string.IsNullOrEmpty(modeloEmail.html))
            {
                string modeloHtmlFinal = modeloEmail.html;

                if (mensageria.valorChave != null)
                {
                    // Tracing "[CIDADE];Recife|[X]|" gives "[CIDADE]"→"Recife" and "[X]"→"" (no
                    // ';' means empty value). The trailing empty segment is skipped by the check
                    // below, and text after a second ';' is ignored. Replacements run in order on
                    // the growing result, so a later placeholder can match text an earlier value
                    // inserted.
                    var StringValorNo = mensageria.valorChave.Split('|');
                    foreach (var no in StringValorNo)
                    {
                        var chave = no.Split(';');
                        var nomeChave = chave[0];
                        var entradaChave = chave.Length > 1 ? chave[1] : string.Empty;
                        if (chave[0] != string.Empty)
                            modeloHtmlFinal = modeloHtmlFinal.Replace(nomeChave, entradaChave);
                    }
                }

                // Runs after the key substitutions, so a value containing [LINK_OPTOUT] is also
                // turned into the link.
                if (mensageria.cd_fluxo_mensageria.HasValue && mensageria.cd_fluxo_mensageria > 0)
                {
                    // For flow 7 and one recipient the key is "7&g=<new guid>&m=<encoded
                    // address>"; with two or more recipients the m part is left out. The key is
                    // not encoded again, so g and m reach the page as their own query parameters.
                    var key = $"{mensageria.cd_fluxo_mensageria}&g={Guid.NewGuid()}";
                    if (listaPara.Count == 1)
                        key += $"&m={System.Net.WebUtility.UrlEncode(listaPara.FirstOrDefault()?.Email)}";
                    var linkDescadastrar = "Se não deseja receber mais estes e-mails, <a href='https://www.garvolin.com.br/app/opt-out?k=" + key + "'>clique aqui</a>. ";
                    modeloHtmlFinal = modeloHtmlFinal.Replace("[LINK_OPTOUT]", linkDescadastrar);
                }
                else
                {
                    // Without a flow, the marker is removed so it does not show in the sent HTML.
                    modeloHtmlFinal = modeloHtmlFinal.Replace("[LINK_OPTOUT]", "");
                }

                HtmlFinal = modeloHtmlFinal;
            }

            // The text body gets only the valorChave pairs; [LINK_OPTOUT] handling applies to the
            // HTML alone.
            if (!string.IsNullOrEmpty(modeloEmail.texto))
            {
                string modeloTextoFinal = modeloEmail.texto;
                if (mensageria.valorChave != null)
                {
                    var StringValorNo = mensageria.valorChave.Split('|');
                    foreach (var no in StringValorNo)
                    {
                        var chave = no.Split(';');
                        var nomeChave = chave[0];
                        var entradaChave = chave.Length > 1 ? chave[1] : string.Empty;
                        if (chave[0] != string.Empty)
                            modeloTextoFinal = modeloTextoFinal.Replace(nomeChave, entradaChave);
                    }
                }
                TextoFinal = modeloTextoFinal;
            }

            // HtmlFinal or TextoFinal stays empty when the template has no such body.
            var msg = MailHelper.CreateSingleEmailToMultipleRecipients(remetente, listaPara, assuntoFinal, TextoFinal, HtmlFinal);

            if (mensageria.anexos != null)
            {
                foreach (var item in mensageria.anexos)
                {
                    // Disposition is fixed to "attachment"; a null byteArquivo makes
                    // Convert.ToBase64String throw before sending.
                    msg.AddAttachment(item.nomeArquivo,
                                      Convert.ToBase64String(item.byteArquivo),
                                      item.mimeType,
                                      "attachment",
                                      item.idtArquivo.ToString());
                }
            }

            var trackingSettings = new TrackingSettings
            {
                ClickTracking = new ClickTracking { Enable = mensageria.tracking, EnableText = mensageria.tracking },
                OpenTracking = new OpenTracking { Enable = mensageria.tracking }
            };

            msg.TrackingSettings = trackingSettings;

            if (!string.IsNullOrEmpty(mensageria.responderPara))
                msg.ReplyTo = new EmailAddress(mensageria.responderPara);

            // .Result blocks the calling thread; a fault inside the task reaches the caller
            // wrapped in AggregateException.
            var resposta = client.SendEmailAsync(msg).Result;
            // The error message carries the numeric status and the response body read from
            // SendGrid.
            if (!resposta.IsSuccessStatusCode)
                throw new InvalidOperationException("SendGrid recusou a mensagem: " + (int)resposta.StatusCode + " " + resposta.Body.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Builds the same message as Enviar step for step; the send and the error-body read are
        /// awaited, so the thread is not blocked and exceptions are not wrapped.
        /// </summary>
        public async System.Threading.Tasks.Task TaskEnviarModeloEmail(Mensageria mensageria)
        {
            ModeloEmail Modelo = ModeloEmail(mensageria);

            var apiKeyClient = mensageria.apiKey ?? ConfigurationManager.AppSettings["ApiSendGridKeyGarvoLin"];
            var client = new SendGridClient(apiKeyClient, ConfigurationManager.AppSettings["SendGridHost"]);
            List<EmailAddress> listaPara = new List<EmailAddress>();
            string HtmlFinal = "";
            string TextoFinal = "";

            if (mensageria.para != null)
            {
                listaPara.AddRange(mensageria.para.Where(destinatario => destinatario != string.Empty).Select(destinatario => new EmailAddress(destinatario, "")));
            }

            var remetente = new EmailAddress(!string.IsNullOrEmpty(Modelo.email_remetente) ? Modelo.email_remetente : "nao-responda@garvolin.com.br",
                                             !string.IsNullOrEmpty(Modelo.nome_remetente) ? Modelo.nome_remetente : "GarvoLin.com.br");

            var assuntoFinal = !string.IsNullOrEmpty(mensageria.assunto) ? mensageria.assunto : (!string.IsNullOrEmpty(Modelo.ds_assunto) ? Modelo.ds_assunto : "Sem assunto");

			if (!string.IsNullOrEmpty(Modelo.html))
			{
                string modeloHtmlFinal = Modelo.html;

                if (mensageria.valorChave != null)
                {
                    var StringValorNo = mensageria.valorChave.Split('|');
                    foreach (var no in StringValorNo)
                    {
                        var chave = no.Split(';');
                        var nomeChave = chave[0];
                        var entradaChave = chave.Length > 1 ? chave[1] : string.Empty;
                        if (chave[0] != string.Empty)
                            modeloHtmlFinal = modeloHtmlFinal.Replace(nomeChave, entradaChave);
                    }
                }

                if (mensageria.cd_fluxo_mensageria.HasValue && mensageria.cd_fluxo_mensageria > 0)
                {
					var key = $"{mensageria.cd_fluxo_mensageria}&g={Guid.NewGuid()}";
					if (listaPara.Count == 1)
						key += $"&m={System.Net.WebUtility.UrlEncode(listaPara.FirstOrDefault()?.Email)}";
					var linkDescadastrar = "Se não deseja receber mais estes e-mails, <a href='https://www.garvolin.com.br/app/opt-out?k=" + key + "'>clique aqui</a>. ";
                    modeloHtmlFinal = modeloHtmlFinal.Replace("[LINK_OPTOUT]", linkDescadastrar);
				}
                else
                {
                    modeloHtmlFinal = modeloHtmlFinal.Replace("[LINK_OPTOUT]", "");
                }
                
				HtmlFinal = modeloHtmlFinal;
			}

			if (!string.IsNullOrEmpty(Modelo.texto))
			{
                string modeloTextoFinal = Modelo.texto;
                if (mensageria.valorChave != null)
                {
                    var StringValorNo = mensageria.valorChave.Split('|');
                    foreach (var no in StringValorNo)
                    {
                        var chave = no.Split(';');
                        var nomeChave = chave[0];
                        var entradaChave = chave.Length > 1 ? chave[1] : string.Empty;
                        if (chave[0] != string.Empty)
                            modeloTextoFinal = modeloTextoFinal.Replace(nomeChave, entradaChave);
                    }
                }
                TextoFinal = modeloTextoFinal;
            }

            var msg = MailHelper.CreateSingleEmailToMultipleRecipients(remetente, listaPara, assuntoFinal, TextoFinal, HtmlFinal);

            if (mensageria.anexos != null)
            {
                foreach (var item in mensageria.anexos)
                {
                    msg.AddAttachment(item.nomeArquivo,
                                      Convert.ToBase64String(item.byteArquivo),
                                      item.mimeType,
                                      "attachment",
                                      item.idtArquivo.ToString());
                }
            }

            var trackingSettings = new TrackingSettings
            {
                ClickTracking = new ClickTracking { Enable = mensageria.tracking, EnableText = mensageria.tracking },
                OpenTracking = new OpenTracking { Enable = mensageria.tracking }
            };
            
            msg.TrackingSettings = trackingSettings;
            
            if (!string.IsNullOrEmpty(mensageria.responderPara))
                msg.ReplyTo = new EmailAddress(mensageria.responderPara);

            // Awaited here, so a send failure surfaces as its own exception type, not wrapped.
            var resposta = await client.SendEmailAsync(msg);
            if (!resposta.IsSuccessStatusCode)
                throw new InvalidOperationException("SendGrid recusou a mensagem: " + (int)resposta.StatusCode + " " + await resposta.Body.ReadAsStringAsync());
        }

        /// <summary>
        /// Calls the procedure with funcao "K", cd_sistema 2 and the template key, and maps the row
        /// to ModeloEmail. Dispose runs in finally on every exit, and `throw;` rethrows with the
        /// stack trace kept.
        /// </summary>
        public ModeloEmail ModeloEmail(Mensageria mensageria)
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", "K", DbType.String);
            parametros.Add("cd_sistema", 2, DbType.Int16);
            parametros.Add("cd_modelo_email", mensageria.cd_modelo_email, DbType.String);

            try
            {
                return Get<ModeloEmail>("s_aut_100w1", System.Data.CommandType.StoredProcedure, parametros);
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally { this.Dispose(); }
        }

        /// <summary>
        /// Sends the whole list in one call as a table-valued parameter with funcao "I", and
        /// returns the procedure's return_code.
        /// </summary>
        public int Save(List<MensageriaEnvio> mensageriaEnvios)
        {
            // The name and description columns are left out of the table: ToDataTable drops the
            // columns it is given.
            DataTable tabela_mensageria_envios = ToDataTable(mensageriaEnvios, new String[] { "nm_mensageria", "ds_mensageria"}, false);
            var parametros = new DynamicParameters();
            parametros.Add("funcao", "I", DbType.String);
            parametros.Add("cd_sistema", 2, DbType.Int16);
            // Dapper passes the DataTable as a table-valued parameter, so the column layout must
            // match the table type the procedure expects.
            parametros.Add("tabela_mensageria_envios", tabela_mensageria_envios.AsTableValuedParameter());
            parametros.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            parametros.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);

            try
            {
                Execute("s_aut_110m1", CommandType.StoredProcedure, parametros);
                // Output parameters are readable only after Execute has run; only return_code
                // reaches the caller.
                int retorno = parametros.Get<int>("return_code");
                return retorno;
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
