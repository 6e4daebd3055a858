/*
 * Reads and writes group records through stored procedures on the SQL_GARVOLIN connection that
 * EntidadeBase sets up. The object's own properties serve as both filter and payload: each method
 * turns the fields that are set into named Dapper parameters, runs one procedure, and returns
 * mapped rows or the procedure's output codes. Select and SelectKey share the same read procedure
 * and differ by the mode sent in funcao. Save sends funcao unchanged, so the caller must set it
 * first. Every call disposes the helper on both the success and the failure path.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class Grupo : EntidadeBase
    {
        public int cd_grupo { get; set; }
        public int primeiro_grupo { get; set; }
        public string nm_grupo { get; set; }
        public string ds_nome_logo { get; set; }
        public int cd_logo { get; set; }

        public byte[] logo { get; set; }

        public string nm_razao_social { get; set; }

        public string nr_cnpj { get; set; }

        public int nr_funcionarios { get; set; }

        public string fl_status { get; set; }

        public string ds_status { get; set; }

        public int cd_assinatura { get; set; }
        public int cd_usuario { get; set; }

        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }

        public string nm_user_manu { get; set; }

        /// <summary>
        /// Returns every row of the procedure's first result set as a list, filtered only by the
        /// fields that are set.
        /// </summary>
        public List<Grupo> Select()
        {
            DynamicParameters pars = new DynamicParameters();
            // Defaults to mode "S" when funcao is null or empty; a funcao left over from an
            // earlier call is sent instead.
            pars.Add("funcao", string.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String);

            if (!string.IsNullOrEmpty(nm_grupo))
                pars.Add("nm_grupo", nm_grupo, DbType.String);

            if (!string.IsNullOrEmpty(fl_status))
                pars.Add("fl_status", fl_status, DbType.String);

            if (!string.IsNullOrEmpty(cd_idio))
                pars.Add("cd_idio", cd_idio, DbType.String);

            // Numeric filters count as unset at zero or below and are then left out of the call.
            // For example, with cd_grupo = 0 and nm_grupo = "X", only funcao and nm_grupo are
            // sent.
            if (cd_usuario > 0)
                pars.Add("cd_usuario", cd_usuario, DbType.Int32);

            if (cd_assinatura > 0)
                pars.Add("cd_assinatura", cd_assinatura, DbType.Int32);

            if (cd_grupo > 0)
                pars.Add("cd_grupo", cd_grupo, DbType.Int32);
            try
            {
                // Item1 holds the result of the reader lambda, which reads only the first result
                // set and maps its columns to Grupo by name.
                return GetMultiple<Grupo>("s001w1", CommandType.StoredProcedure, pars, gr => gr.Read<Grupo>()).Item1.AsList();
            }
            catch (Exception e)
            {
                Dispose();
                throw;
            }
            finally
            {
                // The finally block runs whether or not the call throws, so the helper is disposed
                // after each read.
                Dispose();
            }
            ;
        }

        /// <summary>
        /// Sends mode "K" regardless of funcao and returns the first mapped row, or null when no
        /// row matches.
        /// </summary>
        public Grupo SelectKey()
        {
            var pars = new DynamicParameters();

            pars.Add("funcao", "K", DbType.String);

            if (cd_grupo > 0)
                pars.Add("cd_grupo", cd_grupo, DbType.Int32);

            if (!string.IsNullOrEmpty(nm_grupo))
                pars.Add("nm_grupo", nm_grupo, DbType.String);

            if (cd_assinatura > 0)
                pars.Add("cd_assinatura", cd_assinatura, DbType.Int32);

            if (cd_usuario > 0)
                pars.Add("cd_usuario", cd_usuario, DbType.Int32);

            try
            {
                var retorno = GetMultiple<Grupo>("s001w1", CommandType.StoredProcedure, pars, gr => gr.Read<Grupo>()).Item1.FirstOrDefault();
                return retorno;
            }
            catch (Exception e)
            {
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
            ;
        }
        /// <summary>
        /// Runs the write procedure and returns its outcome from the output parameters, not from a
        /// result set.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            DynamicParameters pars = new DynamicParameters();
            // funcao is passed unchanged with no default, so the write mode must be set by the
            // caller.
            pars.Add("funcao", funcao, DbType.String);

            if (cd_grupo > 0)
                pars.Add("cd_grupo", cd_grupo, DbType.Int32);

            if (primeiro_grupo > 0)
                pars.Add("primeiro_grupo", primeiro_grupo, DbType.Int32);

            if (!string.IsNullOrEmpty(nm_grupo))
                pars.Add("nm_grupo", nm_grupo, DbType.String);

            if (!string.IsNullOrEmpty(fl_status))
                pars.Add("fl_status", fl_status, DbType.String);

            if (!string.IsNullOrEmpty(nm_razao_social))
                pars.Add("nm_razao_social", nm_razao_social, DbType.String);

            if (!string.IsNullOrEmpty(nr_cnpj))
                pars.Add("nr_cnpj", nr_cnpj, DbType.String);

            // ts_user_manu is sent under the parameter name ts_manu_appl.
            if (!string.IsNullOrEmpty(ts_user_manu))
                pars.Add("ts_manu_appl", ts_user_manu, DbType.String);

            if (cd_assinatura > 0)
                pars.Add("cd_assinatura", cd_assinatura, DbType.Int32);

            if (cd_user_manu > 0)
                pars.Add("cd_user_manu", cd_user_manu, DbType.Int32);

            if (!string.IsNullOrEmpty(ts_user_manu))
                pars.Add("ts_manu_appl", ts_user_manu, DbType.String);

            if (cd_usuario > 0)
                pars.Add("cd_usuario", cd_usuario, DbType.Int32);

            if (!string.IsNullOrEmpty(ds_nome_logo))
                pars.Add("ds_nome_logo", ds_nome_logo, DbType.String);

            // The logo bytes are sent only when the array exists and holds at least one byte.
            if (logo != null && logo.Length > 0)
                pars.Add("logo", logo, DbType.Binary);

            // These four output parameters are filled by the procedure. return_msgm is limited to
            // 255 characters.
            pars.Add("return_code", dbType: DbType.Int32, direction: ParameterDirection.Output);
            pars.Add("return_msgm", dbType: DbType.String, direction: ParameterDirection.Output, size: 255);
            pars.Add("return_id", dbType: DbType.Int32, direction: ParameterDirection.Output);
            pars.Add("request_id", dbType: DbType.Guid, direction: ParameterDirection.Output);

            if (!string.IsNullOrEmpty(cd_idio))
                pars.Add("cd_idio", cd_idio, DbType.String);
            try
            {
                Execute("s001m1", CommandType.StoredProcedure, pars);
                // Outputs can only be read after Execute returns. The caller can compare
                // return_code with cSucesso (200, 202, 203 or 204) to tell whether the call
                // succeeded.
                return new SqlExecutionRetn { return_code = pars.Get<int>("return_code"), return_msgm = pars.Get<string>("return_msgm"), return_id = pars.Get<int>("return_id"), request_id = pars.Get<Guid>("request_id") };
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
            ;
        }
    }
}
