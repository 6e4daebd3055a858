/*
 * Maps one EPI withdrawal record to stored procedures through the inherited base helpers. Save
 * sends the writable fields to s442m1 and reads back three output values, Select sends optional
 * filters to s442w1, and SelectKey calls the same read procedure in key mode. Each method builds
 * its own DynamicParameters from the current property values, so callers set properties first and
 * then call. Zero, empty string, DateTime.MinValue and null mean "not set" and keep the matching
 * parameter out of the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dapper;

namespace GarvoLin.DAL
{
    public class EpiControle : EntidadeBase
    {
        public int cd_epi_controle { get; set; }
        public int cd_epi_almoxarifado { get; set; }
        public string ds_epi { get; set; }
        public int cd_funcionario { get; set; }
        public string nm_funcionario { get; set; }
        public int cd_unidade { get; set; }
        public string nm_unidade { get; set; }
        /// <summary>
        /// Save treats DateTime.MinValue as "no withdrawal date" and leaves the parameter out.
        /// </summary>
        public DateTime dt_retirada { get; set; }
        public DateTime? dt_entrega { get; set; }
        public int qtd_retirada { get; set; }
        public string ca_item { get; set; }
        public string fl_status { get; set; }
        /// <summary>
        /// ds_status and the nm_/ds_ name fields are never sent by any method here; they are only
        /// filled on objects returned from s442w1.
        /// </summary>
        public string ds_status { get; set; }

        // Campos de Auditoria
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }

        // Campos de Filtro (usados onde há data_inicio/data_final)
        public DateTime? dt_inicio { get; set; }
        public DateTime? dt_final { get; set; }

        /// <summary>
        /// Nullable so that "no biometric record" can be told apart from a number; Save sends it
        /// only when it holds a value above zero.
        /// </summary>
        public int? cd_registro_biometrico { get; set; }

        // Flag para processamento em lote (não é persistida diretamente na SP s442m1)
        public bool fl_selecionado { get; set; }

        /// <summary>
        /// Writes the record through s442m1, using the inherited funcao as the operation code.
        /// Optional fields go only when set, so qtd_retirada 0 or ca_item "" reach the procedure as
        /// absent parameters. cd_epi_controle, fl_status and the cd_user_manu/ts_user_manu audit
        /// pair are always sent, even as 0 or null. cd_unidade is never sent.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            var parametros = new DynamicParameters();

            // funcao is passed as is, with no default, unlike Select.
            parametros.Add("funcao", funcao, DbType.String);
            parametros.Add("cd_epi_controle", cd_epi_controle, DbType.Int32);

            if (cd_epi_almoxarifado > 0)
                parametros.Add("cd_epi_almoxarifado", cd_epi_almoxarifado, DbType.Int32);

            if (cd_funcionario > 0)
                parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);

            if (dt_retirada != DateTime.MinValue)
                parametros.Add("dt_retirada", dt_retirada, DbType.DateTime);

            if (dt_entrega != null)
                parametros.Add("dt_entrega", dt_entrega, DbType.DateTime);

            if (qtd_retirada > 0)
                parametros.Add("qtd_retirada", qtd_retirada, DbType.Int32);

            if (!string.IsNullOrEmpty(ca_item))
                parametros.Add("ca_item", ca_item, DbType.String);

            // cd_registro_biometrico: compara contra nulo antes (mesmo padrão Nullable<int>).
            if (cd_registro_biometrico != null && cd_registro_biometrico > 0)
                parametros.Add("cd_registro_biometrico", cd_registro_biometrico, DbType.Int32);

            parametros.Add("fl_status", fl_status, DbType.String);

            // Auditoria
            parametros.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            parametros.Add("ts_user_manu", ts_user_manu, DbType.String);
            // The three output parameters must be registered before Execute so their values can be
            // read after it; the string output return_msgm needs an explicit size.
            parametros.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            parametros.Add("return_msgm", null, DbType.String, ParameterDirection.Output, size: 255);
            parametros.Add("return_id", null, DbType.Int32, ParameterDirection.Output);

            try
            {
                Execute("s442m1", CommandType.StoredProcedure, parametros);

                // The outputs are read inside try, so they are taken before the finally block's
                // Dispose runs.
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

        /// <summary>
        /// Lists records from s442w1, defaulting funcao to "S" when empty. Each key or status
        /// filter is added only when set, so an object with all defaults sends just funcao. A date
        /// bound needs a value later than MinValue; with dt_inicio set and dt_final null, only the
        /// start bound is sent.
        /// </summary>
        public List<EpiControle> Select()
        {
            var parametros = new DynamicParameters();

            parametros.Add("funcao", (!string.IsNullOrEmpty(funcao) ? funcao : "S"), DbType.String);

            if (cd_epi_almoxarifado > 0) parametros.Add("cd_epi_almoxarifado", cd_epi_almoxarifado, DbType.Int32);
            if (cd_epi_controle > 0) parametros.Add("cd_epi_controle", cd_epi_controle, DbType.Int32);
            if (cd_funcionario > 0) parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);
            if (cd_unidade > 0) parametros.Add("cd_unidade", cd_unidade, DbType.Int32);
            if (!string.IsNullOrEmpty(fl_status)) parametros.Add("fl_status", fl_status, DbType.String);

            if (dt_inicio != null && dt_inicio > DateTime.MinValue) parametros.Add("dt_inicio", dt_inicio, DbType.DateTime);
            if (dt_final != null && dt_final > DateTime.MinValue) parametros.Add("dt_final", dt_final, DbType.DateTime);

            try
            {
                // Rows come back as new EpiControle objects; this instance only supplies the
                // filters.
                return GetList<EpiControle>("s442w1", CommandType.StoredProcedure, parametros);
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
        /// Fetches one record through the "K" mode of s442w1. cd_epi_controle is sent even when 0,
        /// and no other property is used.
        /// </summary>
        public EpiControle SelectKey()
        {
            var parametros = new DynamicParameters();

            parametros.Add("funcao", "K", DbType.String);
            parametros.Add("cd_epi_controle", cd_epi_controle, DbType.Int32);

            try
            {
                return Get<EpiControle>("s442w1", CommandType.StoredProcedure, parametros);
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
