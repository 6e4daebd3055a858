/*
 * Reads and writes ProfissionalSaude records through stored procedures: Save runs s435m1, and
 * Select and SelectKey read through s435w1. Each method turns the instance's own populated fields
 * into Dapper parameters. The caller fills the object, sets funcao where needed, and then calls
 * one method. Save reports its outcome through three output parameters rather than a result set,
 * and every method calls Dispose after the call, on success or failure.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;

namespace GarvoLin.DAL
{
    public class ProfissionalSaude : EntidadeBase
    {
        public int cd_profissional_saude { get; set; }

        public int cd_tipo_profissional { get; set; }

        public string ds_tipo_profissional { get; set; }

        public int cd_assinatura { get; set; }

        public string nm_grupo { get; set; }

        public string nm_profissional { get; set; }
        
        public int? ddd_nr { get; set; }

        public string nr_telefone { get; set; }
        
        public string nr_rg { get; set; }
        
        public string uf_rg { get; set; }

        public string nr_cpf { get; set; }

        public int cd_conselho_classe { get; set; }

        public string sgl_conselho_classe { get; set; }

        public string nr_conselho_classe { get; set; }

        public string uf_conselho_classe { get; set; }

        public string ds_email { get; set; }

        public string fl_status { get; set; }

        public string ds_status { get; set; }

        public int? cd_usuario { get; set; }

        public int cd_user_cadm { get; set; }

        public string ts_user_cadm { get; set; }

        public string nm_user_cadm { get; set; }

        public int cd_user_manu { get; set; }

        public string ts_user_manu { get; set; }

        public string nm_user_manu { get; set; }

        /// <summary>
        /// funcao is sent exactly as set, with no default, so the caller must choose the operation.
        /// Keys and optional fields go only when positive or non-empty. Type, status, name and the
        /// maintenance user are always sent, even when zero or null.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            var coParam = new DynamicParameters();
            coParam.Add("funcao", funcao, DbType.String);
            if (cd_profissional_saude > 0) coParam.Add("cd_profissional_saude", cd_profissional_saude, DbType.Int32);
            if (cd_assinatura > 0) coParam.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            coParam.Add("cd_tipo_profissional", cd_tipo_profissional, DbType.Int32);
            coParam.Add("fl_status", fl_status, DbType.String);
            coParam.Add("nm_profissional", nm_profissional, DbType.String);
            // This test passes whenever ddd_nr is non-null, so a zero value is still sent, and
            // only null leaves the parameter out.
            if (ddd_nr != null || ddd_nr > 0) coParam.Add("ddd_nr", ddd_nr, DbType.Int32);
            if (!string.IsNullOrEmpty(nr_telefone)) coParam.Add("nr_telefone", nr_telefone, DbType.String);
            if (!string.IsNullOrEmpty(nr_rg)) coParam.Add("nr_rg", nr_rg, DbType.String);
            if (!string.IsNullOrEmpty(uf_rg)) coParam.Add("uf_rg", uf_rg, DbType.String);
            if (!string.IsNullOrEmpty(nr_cpf)) coParam.Add("nr_cpf", nr_cpf, DbType.String);
            if (cd_conselho_classe > 0) coParam.Add("cd_conselho_classe", cd_conselho_classe, DbType.Int32);
            if (!string.IsNullOrEmpty(nr_conselho_classe)) coParam.Add("nr_conselho_classe", nr_conselho_classe, DbType.String);
            if (!string.IsNullOrEmpty(uf_conselho_classe)) coParam.Add("uf_conselho_classe", uf_conselho_classe, DbType.String);
            if (!string.IsNullOrEmpty(ds_email)) coParam.Add("ds_email", ds_email, DbType.String);
            // As with ddd_nr, cd_usuario is sent whenever it has a value, zero included.
            if (cd_usuario != null || cd_usuario > 0) coParam.Add("cd_usuario", cd_usuario, DbType.Int32);
            coParam.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            // The timestamp held in ts_user_manu goes to the procedure under the parameter name
            // ts_manu_appl, not under its own property name.
            coParam.Add("ts_manu_appl", ts_user_manu, DbType.String);

            // These output parameters are filled by the procedure and read back only after Execute
            // returns. return_msgm is sized for at most 255 characters.
            coParam.Add("return_code", direction: ParameterDirection.Output, dbType: DbType.Int32);
            coParam.Add("return_msgm", direction: ParameterDirection.Output, dbType: DbType.String, size: 255);
            coParam.Add("return_id", direction: ParameterDirection.Output, dbType: DbType.Int32);
            try
            {
                Execute("s435m1", commandType: CommandType.StoredProcedure, param: coParam);
                // The result is built from the output values. A caller checks return_code and
                // return_msgm to learn the outcome, and return_id holds whatever identifier the
                // procedure reports.
                return new SqlExecutionRetn
                {
                    return_code = coParam.Get<int>("return_code"),
                    return_msgm = coParam.Get<string>("return_msgm"),
                    return_id = coParam.Get<int>("return_id")
                };
            }
            catch (Exception) { Dispose(); throw; }
            finally { Dispose(); }
        }

        public List<ProfissionalSaude> Select()
        {
            var coParam = new DynamicParameters();
            // An empty funcao defaults to "S". Every filter is optional, so with no fields set
            // only funcao is sent. For example, setting only cd_tipo_profissional = 3 adds that
            // single filter argument.
            coParam.Add("funcao", (!string.IsNullOrEmpty(funcao) ? funcao : "S"), DbType.String);
            if (cd_profissional_saude > 0) coParam.Add("cd_profissional_saude", cd_profissional_saude, DbType.Int32);
            if (cd_tipo_profissional > 0) coParam.Add("cd_tipo_profissional", cd_tipo_profissional, DbType.Int32);
            if (cd_assinatura > 0) coParam.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (!string.IsNullOrEmpty(nm_profissional)) coParam.Add("nm_profissional", nm_profissional, DbType.String);
            if (!string.IsNullOrEmpty(fl_status)) coParam.Add("fl_status", fl_status, DbType.String);
            try
            {
                return GetList<ProfissionalSaude>("s435w1", commandType: CommandType.StoredProcedure, param: coParam);
            }
            catch (Exception) { Dispose(); throw; }
            finally { Dispose(); }
        }

        public ProfissionalSaude SelectKey()
        {
            var coParam = new DynamicParameters();
            coParam.Add("funcao", "K", DbType.String);
            // funcao is fixed to "K". The key is sent unconditionally, so an unset
            // cd_profissional_saude reaches the procedure as 0 instead of being omitted.
            coParam.Add("cd_profissional_saude", cd_profissional_saude, DbType.Int32);
            try
            {
                return Get<ProfissionalSaude>("s435w1", commandType: CommandType.StoredProcedure, param: coParam);
            }
            catch (Exception) { Dispose(); throw; }
            finally { Dispose(); }
        }
    }

}
