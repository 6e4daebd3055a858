/*
 * Reads and writes MedicoCoordenador records through two stored procedures. s008w1 serves both the
 * list query in Select and the single-record lookup in SelectKey, and s008m1 receives the writes
 * from Save. Each method turns the instance's non-zero numbers and non-empty strings into optional
 * parameters, so callers fill only the properties they want as criteria or values. Save reports
 * its outcome through output parameters copied into a SqlExecutionRetn, and every method calls
 * Dispose once it finishes or fails.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;

namespace GarvoLin.DAL
{
    public class MedicoCoordenador : EntidadeBase
    {
        #region propriedade
        public int cd_medico_coordenador { get; set; }
        public string nm_medico_coordenador { get; set; }
        public int cd_grupo { get; set; }
        public string nm_grupo { get; set; }
        public int cd_empresa { get; set; }
        public string nr_cnpj_empresa { get; set; }
        public int cd_unidade { get; set; }
        public string nr_cnpj_unidade { get; set; }
        public string cd_interno_unidade { get; set; }
        public string nr_crm { get; set; }
        public string uf_crm { get; set; }
        public short cd_estado_medico { get; set; }
        public string nr_mtb { get; set; }
        public string ds_telefone { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string nr_cpf { get; set; }
        public int cd_assinatura { get; set; }
        public int cd_funcionario { get; set; }
        public DateTime? dt_inicio_responsabilidade { get; set; }
        public DateTime? dt_fim_responsabilidade { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }
        #endregion

        #region metodo

        public List<MedicoCoordenador> Select()
        {
            
            try
            {
                DynamicParameters parms = new DynamicParameters();

                // SelectKey always sends "K", but Select and Save let a funcao set by the caller
                // replace their defaults of "S" and "I".
                parms.Add("funcao", string.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String);
                // Zero and empty values mean not set: an instance with only nr_crm and uf_crm
                // filled sends just those two plus funcao, and cd_idio if present.
                if (cd_medico_coordenador > 0) parms.Add("cd_medico_coordenador", cd_medico_coordenador, DbType.Int32);
                if (!string.IsNullOrEmpty(uf_crm)) parms.Add("uf_crm", uf_crm, DbType.String);
                if (!string.IsNullOrEmpty(nr_crm)) parms.Add("nr_crm", nr_crm, DbType.String);
                if (!string.IsNullOrEmpty(nm_medico_coordenador)) parms.Add("nm_medico_coordenador", nm_medico_coordenador, DbType.String);
                if (!string.IsNullOrEmpty(fl_status)) parms.Add("fl_status", fl_status, DbType.String);
                if (cd_funcionario > 0) parms.Add("cd_funcionario", cd_funcionario, DbType.Int32);
                if (cd_assinatura > 0) parms.Add("cd_assinatura", cd_assinatura, DbType.Int32);
                if (!string.IsNullOrEmpty(cd_idio)) parms.Add("cd_idio", cd_idio, DbType.String);
                
                return GetList<MedicoCoordenador>("s008w1", System.Data.CommandType.StoredProcedure, parms);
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

        public MedicoCoordenador SelectKey()
        {

            try
            {
                DynamicParameters parms = new DynamicParameters();

                parms.Add("funcao", "K", DbType.String);
                // Every key is optional here, so the lookup can be by code, by name, by nr_crm and
                // uf_crm, or by company and unit; with none set, only funcao and possibly cd_idio
                // reach the procedure.
                if (cd_medico_coordenador > 0) parms.Add("cd_medico_coordenador", cd_medico_coordenador, DbType.Int32);
                if (!string.IsNullOrEmpty(nm_medico_coordenador)) parms.Add("nm_medico_coordenador", nm_medico_coordenador, DbType.String);
                if (!string.IsNullOrEmpty(uf_crm)) parms.Add("uf_crm", uf_crm, DbType.String);
                if (!string.IsNullOrEmpty(nr_crm)) parms.Add("nr_crm", nr_crm, DbType.String);
                if (cd_empresa > 0) parms.Add("cd_empresa", cd_empresa, DbType.Int32);
                if (cd_unidade > 0) parms.Add("cd_unidade", cd_unidade, DbType.Int32);
                if (cd_assinatura > 0) parms.Add("cd_assinatura", cd_assinatura, DbType.Int32);
                if (!string.IsNullOrEmpty(cd_idio)) parms.Add("cd_idio", cd_idio, DbType.String);

                return Get<MedicoCoordenador>("s008w1", System.Data.CommandType.StoredProcedure, parms);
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

        public SqlExecutionRetn Save()
        {
            try
            {
                DynamicParameters parms = new DynamicParameters();

                parms.Add("funcao", string.IsNullOrEmpty(funcao) ? "I" : funcao, DbType.String);
                if (cd_medico_coordenador > 0) parms.Add("cd_medico_coordenador", cd_medico_coordenador, DbType.Int32);
                if (!string.IsNullOrEmpty(nm_medico_coordenador)) parms.Add("nm_medico_coordenador", nm_medico_coordenador, DbType.String);
                if (!string.IsNullOrEmpty(nr_crm)) parms.Add("nr_crm", nr_crm, DbType.String);
                // The short cd_estado_medico is sent as Int32 under the procedure's cd_estado
                // parameter name; a value of 0 leaves it out.
                if (cd_estado_medico > 0) parms.Add("cd_estado", cd_estado_medico, DbType.Int32);
                if (!string.IsNullOrEmpty(nr_mtb)) parms.Add("nr_mtb", nr_mtb, DbType.String);
                if (!string.IsNullOrEmpty(ds_telefone)) parms.Add("ds_telefone", ds_telefone, DbType.String);
                if (cd_assinatura > 0) parms.Add("cd_assinatura", cd_assinatura, DbType.Int32);
                if (cd_grupo > 0) parms.Add("cd_grupo", cd_grupo, DbType.Int32);
                if (cd_empresa > 0) parms.Add("cd_empresa", cd_empresa, DbType.Int32);
                if (cd_unidade > 0) parms.Add("cd_unidade", cd_unidade, DbType.Int32);
                if (!string.IsNullOrEmpty(fl_status)) parms.Add("fl_status", fl_status, DbType.String);
                if (!string.IsNullOrEmpty(nr_cpf)) parms.Add("nr_cpf", nr_cpf, DbType.String);
                if (!string.IsNullOrEmpty(cd_idio)) parms.Add("cd_idio", cd_idio, DbType.String);

                // cd_user_manu is sent even when 0, and ts_user_manu travels under the name
                // ts_manu_appl; these two and funcao are the only inputs passed regardless of
                // value.
                parms.Add("cd_user_manu", cd_user_manu, DbType.Int32);
                parms.Add("ts_manu_appl", ts_user_manu, DbType.String);
                // The four output parameters are filled by s008m1, and return_msgm is given a size
                // of 255 characters, the length available for the message text.
                parms.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
                parms.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
                parms.Add("return_id", null, DbType.Int32, ParameterDirection.Output);
                parms.Add("request_id", null, DbType.Guid, ParameterDirection.Output);
                
                // Output values can be read only after Execute returns, which is why the result
                // object is built after this call.
                Execute("s008m1", System.Data.CommandType.StoredProcedure, parms);
                
                // Each Get reads a value set by the procedure; a database null cannot become int
                // or Guid, so if return_code, return_id or request_id comes back null, Dapper
                // throws and the exception reaches the catch block.
                return new SqlExecutionRetn()
                {
                    return_code = parms.Get<int>("return_code"),
                    return_msgm = parms.Get<string>("return_msgm"),
                    return_id = parms.Get<int>("return_id"),
                    request_id = parms.Get<Guid>("request_id")
                };
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
            finally
            {
                // Dispose runs here after the result object is built, so the output values are
                // already copied out before disposal.
                Dispose();
            }
        }
        #endregion
    }
}
