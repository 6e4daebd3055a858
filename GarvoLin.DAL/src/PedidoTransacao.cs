/*
 * Reads and writes transaction rows that carry order, subscription, card, gateway and refund data,
 * using two stored procedures. Select passes the optional account and subscription filters to
 * s035w1 and maps the first result set into a list. Save sends this instance's fields to s035m1
 * and returns the procedure's output code, message and id. Both methods take their operation code
 * from the inherited funcao, act on whatever was set on this instance beforehand, and call the
 * inherited Dispose when they finish.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{

    public class PedidoTransacao : EntidadeBase
    {

        public int cd_transacao { get; set; }

        public Guid guid_transacao { get; set; }
        public int cd_pedido { get; set; }
        public int cd_assinatura { get; set; }
        public int cd_forma_pagamento_pedido { get; set; }
        public int cd_conta_corrente { get; set; }
        public string id_pedido_gateway { get; set; }
        public string id_transacao_cartao { get; set; }
        /// <summary>
        /// These card fields start as empty strings, not null, so Save leaves them out unless a
        /// caller assigns a non-empty value.
        /// </summary>
        public string nsu_transacao_cartao { get; set; } = string.Empty;
        public string cd_autorizacao_cartao { get; set; } = string.Empty;
        public string bandeira_cartao { get; set; } = string.Empty;
        public string ultimos_digitos { get; set; } = string.Empty;
        public int cd_motivo_cancelamento { get; set; }
        public decimal valor { get; set; }
        public string fl_status { get; set; }
        public string fl_estorno { get; set; }
        public int cd_tipo_estorno { get; set; }
        public decimal valor_estorno { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }

        public List<PedidoTransacao> Select()
        {
            DynamicParameters pars = new DynamicParameters();
            // A null or empty funcao falls back to "S". Filters equal to 0 are not added, so a
            // fresh instance sends only funcao and no account or subscription filter.
            pars.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String);
            if (cd_conta_corrente > 0) pars.Add("cd_conta_corrente", cd_conta_corrente, DbType.Int32);
            if (cd_assinatura > 0) pars.Add("cd_assinatura", cd_assinatura, DbType.Int32);

            try
            {
                // The lambda maps the first grid of the reader into PedidoTransacao rows, and
                // Item1 of the returned tuple becomes the list.
                return GetMultiple<PedidoTransacao>("s035w1", CommandType.StoredProcedure, pars, gr => gr.Read<PedidoTransacao>()).Item1.ToList();
            }
            catch (Exception)
            {
                // throw; rethrows the caught exception with its original stack trace.
                Dispose();
                throw;
            }
            finally
            {
                // Runs after both a successful read and a rethrown failure.
                Dispose();
            }
        }

        public SqlExecutionRetn Save()
        {
            DynamicParameters pars = new DynamicParameters();

            // Unlike Select, funcao has no fallback here and is sent exactly as set, even when
            // null.
            pars.Add("funcao", funcao, DbType.String);
            // Each optional key, code and text below is added only when it is positive, non-empty
            // or a non-empty Guid. For example, with cd_transacao 0 and cd_pedido 42, only
            // cd_pedido reaches s035m1.
            if (cd_transacao > 0) pars.Add("cd_transacao", cd_transacao, DbType.Int32);
            if (cd_pedido > 0) pars.Add("cd_pedido", cd_pedido, DbType.Int32);
            if (cd_assinatura > 0) pars.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (guid_transacao != Guid.Empty) pars.Add("guid_transacao", guid_transacao, DbType.Guid);
            if (cd_conta_corrente > 0) pars.Add("cd_conta_corrente", cd_conta_corrente, DbType.Int32);
            if (!string.IsNullOrEmpty(id_pedido_gateway)) pars.Add("id_pedido_gateway", id_pedido_gateway, DbType.String);
            if (!string.IsNullOrEmpty(id_transacao_cartao)) pars.Add("id_transacao_cartao", id_transacao_cartao, DbType.String);
            if (!string.IsNullOrEmpty(cd_autorizacao_cartao)) pars.Add("cd_autorizacao_cartao", cd_autorizacao_cartao, DbType.String);
            if (!string.IsNullOrEmpty(nsu_transacao_cartao)) pars.Add("nsu_transacao_cartao", nsu_transacao_cartao, DbType.String);
            if (!string.IsNullOrEmpty(ultimos_digitos)) pars.Add("ultimos_digitos", ultimos_digitos, DbType.String);
            if (!string.IsNullOrEmpty(bandeira_cartao)) pars.Add("bandeira_cartao", bandeira_cartao, DbType.String);
            if (cd_motivo_cancelamento > 0) pars.Add("cd_motivo_cancelamento", cd_motivo_cancelamento, DbType.Int32);
            // fl_status, valor, cd_user_manu and the timestamp are always sent, so a valor of 0 or
            // a null fl_status still reaches the procedure.
            pars.Add("fl_status", fl_status, DbType.String);
            if (cd_forma_pagamento_pedido > 0) pars.Add("cd_forma_pagamento_pedido", cd_forma_pagamento_pedido, DbType.Int32);
            pars.Add("valor", valor, DbType.Decimal);
            if (!string.IsNullOrEmpty(fl_estorno)) pars.Add("fl_estorno", fl_estorno, DbType.String);
            if (cd_tipo_estorno > 0) pars.Add("cd_tipo_estorno", cd_tipo_estorno, DbType.Int32);
            // A zero refund amount is left out, unlike valor above, which is sent even when it is
            // 0.
            if (valor_estorno > 0) pars.Add("valor_estorno", valor_estorno, DbType.Decimal);
            pars.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            // The ts_user_manu property goes out under the parameter name ts_manu_appl.
            pars.Add("ts_manu_appl", ts_user_manu, DbType.String);

            if (!string.IsNullOrEmpty(cd_idio)) pars.Add("cd_idio", cd_idio, DbType.String);
            // s035m1 fills these three output parameters, and they are read back only after
            // Execute returns. return_msgm is sized to 255 characters.
            pars.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            pars.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            pars.Add("return_id", null, DbType.Int32, ParameterDirection.Output);

            try
            {
                Execute("s035m1", CommandType.StoredProcedure, pars);

                // If Execute throws, the catch below disposes and rethrows, and no
                // SqlExecutionRetn is built.
                return new SqlExecutionRetn
                {
                    return_code = pars.Get<int>("return_code"),
                    return_msgm = pars.Get<string>("return_msgm"),
                    return_id = pars.Get<int>("return_id")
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
    }
}
