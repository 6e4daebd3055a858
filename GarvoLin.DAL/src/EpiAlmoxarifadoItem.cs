/*
 * Maps items that belong to an EPI almoxarifado record to procedure s445m1 for writes and s445w1
 * for reads. Save passes the caller's funcao unchanged. Select defaults funcao to "S", and
 * SelectKey always sends "K". Optional values are added only when they pass the checks on each
 * line. Every method calls Dispose in its finally block after the call.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace GarvoLin.DAL
{
    public class EpiAlmoxarifadoItem : EntidadeBase
    {
        public int cd_epi_almoxarifado { get; set; }
        public int cd_epi_almoxarifado_item { get; set; }
        public string ds_item { get; set; }
        public int qtd_item { get; set; }
        public string fl_status { get; set; }
        /// <summary>
        /// This date is nullable, so the checks below have to handle both null and MinValue.
        /// </summary>
        public DateTime? dt_validade { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }

        public SqlExecutionRetn Save()
        {
            var dyParam = new Dapper.DynamicParameters();
            // Unlike the read methods, Save has no fallback, so the caller must set funcao. A null
            // funcao is passed through as null.
            dyParam.Add("funcao",                        funcao,                        DbType.String,   ParameterDirection.Input);
            // The parent key is always sent, even when it is 0.
            dyParam.Add("cd_epi_almoxarifado",           cd_epi_almoxarifado,           DbType.Int32,    ParameterDirection.Input);

            if (cd_epi_almoxarifado_item > 0) dyParam.Add("cd_epi_almoxarifado_item", cd_epi_almoxarifado_item, DbType.Int32,    ParameterDirection.Input);
            if (!string.IsNullOrEmpty(ds_item)) dyParam.Add("ds_item", ds_item,                 DbType.String,   ParameterDirection.Input);
            // A quantity of 0 or less is not sent. For example, qtd_item = 0 leaves the parameter
            // out.
            if (qtd_item > 0) dyParam.Add("qtd_item", qtd_item,                   DbType.Int32,    ParameterDirection.Input);
            // The date is sent only when it has a value later than DateTime.MinValue.
            if (dt_validade != null && dt_validade > DateTime.MinValue) dyParam.Add("dt_validade", dt_validade,           DbType.DateTime, ParameterDirection.Input);
            // The status is always sent, even when it is null or empty.
            dyParam.Add("fl_status", fl_status,           DbType.String,   ParameterDirection.Input);

            dyParam.Add("cd_user_manu",     cd_user_manu,    DbType.Int32,    ParameterDirection.Input);
            dyParam.Add("ts_user_manu",     ts_user_manu,    DbType.String,   ParameterDirection.Input);
            dyParam.Add("return_code",                    null,            DbType.Int32,    ParameterDirection.Output);
            dyParam.Add("return_msgm",                    null,            DbType.String,   ParameterDirection.Output, 255);
            dyParam.Add("return_id",                      null,            DbType.Int32,    ParameterDirection.Output);

            try
            {
                Execute("s445m1", CommandType.StoredProcedure, dyParam);
                return new SqlExecutionRetn
                {
                    return_code = dyParam.Get<int>("return_code"),
                    return_msgm = dyParam.Get<string>("return_msgm"),
                    return_id   = dyParam.Get<int>("return_id")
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

        public List<EpiAlmoxarifadoItem> Select()
        {
            var dyParam = new Dapper.DynamicParameters();
            dyParam.Add("funcao",                        !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String, ParameterDirection.Input);
            if (cd_epi_almoxarifado > 0) dyParam.Add("cd_epi_almoxarifado", cd_epi_almoxarifado,         DbType.Int32,    ParameterDirection.Input);
            if (cd_epi_almoxarifado_item > 0) dyParam.Add("cd_epi_almoxarifado_item", cd_epi_almoxarifado_item, DbType.Int32,    ParameterDirection.Input);
            if (!string.IsNullOrEmpty(ds_item)) dyParam.Add("ds_item", ds_item,                       DbType.String,   ParameterDirection.Input);
            // A null dt_validade is not equal to DateTime.MinValue, so this check still adds the
            // parameter, carrying a null value.
            if (dt_validade != DateTime.MinValue) dyParam.Add("dt_validade", dt_validade,                       DbType.DateTime, ParameterDirection.Input);
            if (!string.IsNullOrEmpty(fl_status)) dyParam.Add("fl_status", fl_status,                       DbType.String,   ParameterDirection.Input);

            try
            {
                // Reads a flat list through GetList, whereas the certificate class reads a tuple
                // through GetMultiple.
                return GetList<EpiAlmoxarifadoItem>("s445w1", CommandType.StoredProcedure, dyParam);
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

        public EpiAlmoxarifadoItem SelectKey()
        {
            var dyParam = new Dapper.DynamicParameters();
            // The function is fixed at "K" and ignores funcao. Both keys are always sent, even
            // when they are 0.
            dyParam.Add("funcao",                        "K",                           DbType.String,   ParameterDirection.Input);
            dyParam.Add("cd_epi_almoxarifado",           cd_epi_almoxarifado,           DbType.Int32,    ParameterDirection.Input);
            dyParam.Add("cd_epi_almoxarifado_item",      cd_epi_almoxarifado_item,      DbType.Int32,    ParameterDirection.Input);

            try
            {
                // Get returns a single mapped item rather than a list.
                return Get<EpiAlmoxarifadoItem>("s445w1", CommandType.StoredProcedure, dyParam);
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
