/*
 * Maps certificate records to stored procedures: Save and Delete send parameters to s_aut_850m1,
 * and Select and SelectKey read rows back from s_aut_850w1. The inherited funcao value tells the
 * shared procedure which operation to run. Each method supplies its own default: "I" for Save, "D"
 * for Delete, "S" for Select and "K" for SelectKey. An optional field is sent only when it holds a
 * value, so fields left unset are absent from the call. Each method calls Dispose in its finally
 * block after the procedure call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;

namespace GarvoLin.DAL
{
    public class CertificadoNotaFiscal : EntidadeBase
    {
        public int cd_certificado_nota_fiscal { get; set; }
        public string cd_senha { get; set; }
        public string nm_referencia { get; set; }
        public string nr_cnpj { get; set; }
        public string ds_tipo_documento { get; set; }
        public byte[] arquivo { get; set; }
        public DateTime dt_validade { get; set; }
        public string fl_status { get; set; }
        /// <summary>
        /// No procedure call here sends this. It can only be filled through the column mapping when
        /// Select or SelectKey reads rows.
        /// </summary>
        public string ds_status { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }

        public SqlExecutionRetn Save()
        {
            var dyParam = new Dapper.DynamicParameters();
            // Save and Delete call the same procedure, so funcao decides the operation. It falls
            // back to "I" unless the caller has set something else.
            dyParam.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "I",              DbType.String, ParameterDirection.Input);
            // A key of 0, as on a fresh instance, is not sent at all.
            if (cd_certificado_nota_fiscal > 0) dyParam.Add("cd_certificado_nota_fiscal", cd_certificado_nota_fiscal, DbType.Int32, ParameterDirection.Input);
            if (!string.IsNullOrEmpty(nm_referencia)) dyParam.Add("nm_referencia", nm_referencia, DbType.String, ParameterDirection.Input);
            if (!string.IsNullOrEmpty(nr_cnpj)) dyParam.Add("nr_cnpj", nr_cnpj, DbType.String, ParameterDirection.Input);
            if (!string.IsNullOrEmpty(fl_status)) dyParam.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input);
            // A date that was never assigned keeps default(DateTime), which equals
            // DateTime.MinValue, so it is left out.
            if (dt_validade != DateTime.MinValue) dyParam.Add("dt_validade", dt_validade, DbType.DateTime, ParameterDirection.Input);
            // A null or zero-length file is skipped. Saving without a new file therefore sends no
            // arquivo parameter.
            if (arquivo != null && arquivo.Length > 0) dyParam.Add("arquivo", arquivo, DbType.Binary, ParameterDirection.Input);
            if (!string.IsNullOrEmpty(cd_senha)) dyParam.Add("cd_senha", cd_senha, DbType.String, ParameterDirection.Input);
            // The audit user and timestamp are always sent, even when they are 0 or null.
            dyParam.Add("cd_user_manu",     cd_user_manu,    DbType.Int32,    ParameterDirection.Input);
            dyParam.Add("ts_user_manu",     ts_user_manu,    DbType.String,   ParameterDirection.Input);
            dyParam.Add("return_code",      null,            DbType.Int32,    ParameterDirection.Output);
            // The message output is declared with size 255, so longer text from the procedure does
            // not fit this parameter.
            dyParam.Add("return_msgm",      null,            DbType.String,   ParameterDirection.Output, 255);
            dyParam.Add("return_id",        null,            DbType.Int32,    ParameterDirection.Output);

            try
            {
                // The output values below can only be read after Execute has returned.
                Execute("s_aut_850m1", CommandType.StoredProcedure, dyParam);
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
                // Runs whether the call returned or threw.
                Dispose();
            }
        }

        public SqlExecutionRetn Delete()
        {
            var dyParam = new Dapper.DynamicParameters();
            // Delete uses the same procedure as Save, with "D" as its default. Unlike Save, it
            // always sends the key, even when it is 0.
            dyParam.Add("funcao",                        !string.IsNullOrEmpty(funcao) ? funcao : "D", DbType.String, ParameterDirection.Input);
            dyParam.Add("cd_certificado_nota_fiscal",    cd_certificado_nota_fiscal,    DbType.Int32,    ParameterDirection.Input);
            dyParam.Add("cd_user_manu",    cd_user_manu,    DbType.Int32,    ParameterDirection.Input);
            dyParam.Add("ts_user_manu",    ts_user_manu,    DbType.String,   ParameterDirection.Input);
            dyParam.Add("return_code",     null,            DbType.Int32,    ParameterDirection.Output);
            dyParam.Add("return_msgm",     null,            DbType.String,   ParameterDirection.Output, 255);
            dyParam.Add("return_id",       null,            DbType.Int32,    ParameterDirection.Output);

            try
            {
                Execute("s_aut_850m1", CommandType.StoredProcedure, dyParam);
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

        public List<CertificadoNotaFiscal> Select()
        {
            var dyParam = new Dapper.DynamicParameters();
            // Each filter below is added only when set. With nothing set, only funcao "S" reaches
            // the procedure.
            dyParam.Add("funcao",                        !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String, ParameterDirection.Input);
            if (cd_certificado_nota_fiscal > 0) dyParam.Add("cd_certificado_nota_fiscal", cd_certificado_nota_fiscal, DbType.Int32,    ParameterDirection.Input);
            if (!string.IsNullOrEmpty(nm_referencia)) dyParam.Add("nm_referencia", nm_referencia,      DbType.String,   ParameterDirection.Input);
            if (!string.IsNullOrEmpty(fl_status)) dyParam.Add("fl_status", fl_status,                   DbType.String,   ParameterDirection.Input);

            try
            {
                // GetMultiple returns a tuple. Item1 holds the rows from the first result set,
                // mapped by column name and materialised with AsList.
                return (GetMultiple<CertificadoNotaFiscal>("s_aut_850w1", CommandType.StoredProcedure, dyParam, gr => gr.Read<CertificadoNotaFiscal>())).Item1.AsList();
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

        public CertificadoNotaFiscal SelectKey()
        {
            var dyParam = new Dapper.DynamicParameters();
            // SelectKey uses the same read procedure as Select, with "K" as its default function.
            dyParam.Add("funcao",                        !string.IsNullOrEmpty(funcao) ? funcao : "K", DbType.String, ParameterDirection.Input);
            if (cd_certificado_nota_fiscal > 0) dyParam.Add("cd_certificado_nota_fiscal", cd_certificado_nota_fiscal, DbType.Int32, ParameterDirection.Input);

            try
            {
                // FirstOrDefault returns null when the procedure gives back no row.
                return (GetMultiple<CertificadoNotaFiscal>("s_aut_850w1", CommandType.StoredProcedure, dyParam, gr => gr.Read<CertificadoNotaFiscal>())).Item1.FirstOrDefault();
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
