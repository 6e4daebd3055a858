/*
 * Reads and writes suppression records through two stored procedures. Select sends optional
 * filters to s_aut_113w1 and reads one result set, and Save sends the set fields to s_aut_113m1
 * and returns its three output values. All key properties are nullable, and a parameter is added
 * only when its property holds a positive number or a non-empty string. cd_usuario,
 * cd_funcionario, cd_unidade, cd_prestador, cd_documento and ds_motivo_supressao are never sent by
 * either method. Both methods end with Dispose in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dapper;

namespace GarvoLin.DAL
{
    public class MensageriaSupressao : EntidadeBase
    {
        // Chaves Primárias
        public int? cd_mensageria_envio_supressao { get; set; }

        // Vínculos
        public int? cd_fluxo_mensageria { get; set; }
        public int? cd_assinatura { get; set; }

        // Público-Alvo
        public int? cd_usuario { get; set; }
        public int? cd_funcionario { get; set; }
        public int? cd_unidade { get; set; }
        public int? cd_prestador { get; set; }

        // Documento
        public int? cd_documento { get; set; }

        // Motivos
        public int? cd_motivo_supressao { get; set; }
        public string ds_motivo_supressao { get; set; }

        // Auditoria e Segurança
        public string email_removido { get; set; }
        public string ip_remocao { get; set; }
        public DateTime? data_remocao { get; set; }

        /// <summary>
        /// Lists suppressions, defaulting funcao to "S". Only four filters exist: the key,
        /// cd_assinatura, cd_fluxo_mensageria and email_removido; the other properties do not
        /// narrow the query.
        /// </summary>
        public List<MensageriaSupressao> Select()
        {
            var parametros = new DynamicParameters();

            parametros.Add("funcao", (!string.IsNullOrEmpty(funcao) ? funcao : "S"), DbType.String);

            if (cd_mensageria_envio_supressao > 0)
                parametros.Add("cd_mensageria_envio_supressao", cd_mensageria_envio_supressao, DbType.Int32);

            if (cd_assinatura > 0)
                parametros.Add("cd_assinatura", cd_assinatura, DbType.Int32);

            if (cd_fluxo_mensageria > 0)
                parametros.Add("cd_fluxo_mensageria", cd_fluxo_mensageria, DbType.Int32);

            if (!string.IsNullOrEmpty(email_removido))
                parametros.Add("email_removido", email_removido, DbType.String);

            try
            {
                // GetMultiple takes a reader delegate; this one reads a single set of
                // MensageriaSupressao rows, which comes back as Item1 and is turned into a List by
                // AsList.
                var ret = GetMultiple<MensageriaSupressao>("s_aut_113w1", CommandType.StoredProcedure, parametros,
                                    gr => gr.Read<MensageriaSupressao>()).Item1.AsList();
                return ret;
            }
            catch (Exception ex)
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
        /// Saves with the caller's funcao and no default. For example, with cd_assinatura 12,
        /// email_removido set and ip_remocao null, only funcao, cd_assinatura, email_removido and
        /// the three outputs are sent.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            var parametros = new DynamicParameters();

            parametros.Add("funcao", funcao, DbType.String);

            if (cd_mensageria_envio_supressao > 0)
                parametros.Add("cd_mensageria_envio_supressao", cd_mensageria_envio_supressao, DbType.Int32);

            if (cd_assinatura > 0)
                parametros.Add("cd_assinatura", cd_assinatura, DbType.Int32);

            if (cd_fluxo_mensageria > 0)
                parametros.Add("cd_fluxo_mensageria", cd_fluxo_mensageria, DbType.Int32);

            if (!string.IsNullOrEmpty(email_removido))
                parametros.Add("email_removido", email_removido, DbType.String);

            if (!string.IsNullOrEmpty(ip_remocao))
                parametros.Add("ip_remocao", ip_remocao, DbType.String);

            // data_remocao must be both present and later than MinValue to be sent.
            if (data_remocao != null && data_remocao != DateTime.MinValue)
                parametros.Add("data_remocao", data_remocao, DbType.DateTime);

            if (cd_motivo_supressao > 0)
                parametros.Add("cd_motivo_supressao", cd_motivo_supressao, DbType.Int32);
            
            // Outputs are registered before Execute and read after it inside try, so they are
            // taken before Dispose.
            parametros.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            parametros.Add("return_msgm", null, DbType.String, ParameterDirection.Output, size: 255);
            parametros.Add("return_id", null, DbType.Int32, ParameterDirection.Output);
            
            try
            {
                Execute("s_aut_113m1", CommandType.StoredProcedure, parametros);

                return new SqlExecutionRetn
                {
                    return_code = parametros.Get<int>("return_code"),
                    return_msgm = parametros.Get<string>("return_msgm"),
                    return_id = parametros.Get<int>("return_id")
                };
            }
            catch (Exception ex)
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
