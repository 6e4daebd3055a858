/*
 * Reads and writes a worker's placement rows, which tie an employee to a group, company, unit,
 * sector, job and period, through two stored procedures. Select and SelectKey both call s005w1 and
 * map its first result set onto this class, returning a list or the first row. Save sends the
 * editable columns to s005m1 and returns the procedure's output values as a SqlExecutionRetn. Each
 * method builds its Dapper parameters from the instance's current property values and a "funcao"
 * mode code, so callers fill the keys and filters before calling.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    /// <summary>
    /// One placement row; the same type carries both query filters and mapped result columns, and
    /// the name and description columns are only filled by reads.
    /// </summary>
    public class Lotacao : EntidadeBase
    {
        public int cd_lotacao { get; set; }
        /// <summary>
        /// Separate key for a history entry of the placement, used by SelectKey and Save alongside
        /// cd_lotacao.
        /// </summary>
        public int cd_lotacao_historico { get; set; }
        public int cd_funcionario { get; set; }
        public int cd_grupo { get; set; }
        public string nm_grupo { get; set; }
        public int cd_empresa { get; set; }
        public string nm_empresa { get; set; }
        public string nr_inscricao_empresa { get; set; }
        public int cd_unidade { get; set; }
        public string nm_unidade { get; set; }
        public string cd_interno_unidade { get; set; }
        public string nr_inscricao_unidade { get; set; }
        public int cd_setor { get; set; }
        public string nm_setor { get; set; }
        public string cd_interno_setor { get; set; }
        public int cd_funcao { get; set; }
        public string nm_funcao { get; set; }
        public string ds_funcao { get; set; }
        public string ds_funcao_ppp { get; set; }
        public string cd_interno_funcao { get; set; }
        /// <summary>
        /// Nullable so rows without a GHE map cleanly; no method sends it as a parameter.
        /// </summary>
        public int? cd_ghe { get; set; }
        public string nm_ghe { get; set; }
        public string cd_cbo { get; set; }
        public string cd_gfip { get; set; }
        /// <summary>
        /// Nullable start and end of the placement; Save treats null and DateTime.MinValue alike as
        /// "not set".
        /// </summary>
        public DateTime? dt_inicio { get; set; }
        public DateTime? dt_fim { get; set; }
        public string ds_periodo { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public int cd_assinatura { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_cadm { get; set; }
        /// <summary>
        /// Audit timestamps are kept as strings, not DateTime.
        /// </summary>
        public string ts_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }

        /// <summary>
        /// Lists placements filtered by employee and/or placement key; a filter is sent only when
        /// its value is positive.
        /// </summary>
        public List<Lotacao> Select()
        {
            DynamicParameters _dynamicParameters = new DynamicParameters();
            // An empty or null funcao falls back to "S"; an explicit mode from the caller is
            // passed unchanged.
            _dynamicParameters.Add("funcao", String.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String);
            // With cd_funcionario 12 and cd_lotacao 0, only funcao and cd_funcionario go to the
            // procedure, so every placement of employee 12 is requested.
            if (this.cd_funcionario > 0)
                _dynamicParameters.Add("cd_funcionario", this.cd_funcionario, DbType.Int32);
            if (this.cd_lotacao > 0)
                _dynamicParameters.Add("cd_lotacao", this.cd_lotacao, DbType.Int32);
            try
            {
                // Only the first result set is read; Item1 holds those rows mapped onto Lotacao.
                return GetMultiple<Lotacao>("s005w1", CommandType.StoredProcedure, _dynamicParameters, gr => gr.Read<Lotacao>()).Item1.ToList();
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                // Runs whether the query returned or threw, so the instance disposes itself after
                // each call.
                this.Dispose();
            }
        }

        /// <summary>
        /// Loads a single placement, defaulting funcao to "K".
        /// </summary>
        public Lotacao SelectKey()
        {
            DynamicParameters _dynamicParameters = new DynamicParameters();
            _dynamicParameters.Add("funcao", String.IsNullOrEmpty(funcao) ? "K" : funcao, DbType.String);
            // Unlike Select, keys are sent whenever they differ from int.MinValue, so an unset key
            // of 0 is passed as 0.
            if (this.cd_lotacao_historico != int.MinValue)
                _dynamicParameters.Add("cd_lotacao_historico", this.cd_lotacao_historico, DbType.Int32);
            if (this.cd_lotacao != int.MinValue)
                _dynamicParameters.Add("cd_lotacao", this.cd_lotacao, DbType.Int32);
            try
            {
                // Returns null when the procedure yields no rows.
                return GetMultiple<Lotacao>("s005w1", CommandType.StoredProcedure, _dynamicParameters, gr => gr.Read<Lotacao>()).Item1.FirstOrDefault();
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Writes the placement through s005m1; the procedure decides insert, update or other
        /// action from funcao, which has no default here.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            DynamicParameters _dynamicParameters = new DynamicParameters();
            _dynamicParameters.Add("funcao", funcao, DbType.String);
            // Each optional key or value is sent only when positive or non-empty, so zero, empty
            // or null leaves the procedure parameter at its own default.
            if (this.cd_grupo > 0)
                _dynamicParameters.Add("cd_grupo", this.cd_grupo, DbType.Int32);
            if (this.cd_empresa > 0)
                _dynamicParameters.Add("cd_empresa", this.cd_empresa, DbType.Int32);
            if (this.cd_unidade > 0)
                _dynamicParameters.Add("cd_unidade", this.cd_unidade, DbType.Int32);
            if (this.cd_setor > 0)
                _dynamicParameters.Add("cd_setor", this.cd_setor, DbType.Int32);
            if (this.cd_funcao > 0)
                _dynamicParameters.Add("cd_funcao", this.cd_funcao, DbType.Int32);
            if (this.cd_lotacao > 0)
                _dynamicParameters.Add("cd_lotacao", this.cd_lotacao, DbType.Int32);
            if (this.cd_lotacao_historico > 0)
                _dynamicParameters.Add("cd_lotacao_historico", this.cd_lotacao_historico, DbType.Int32);
            if (!String.IsNullOrEmpty(fl_status))
                _dynamicParameters.Add("fl_status", this.fl_status, DbType.String);
            if (this.cd_user_manu > 0)
                _dynamicParameters.Add("cd_user_manu", this.cd_user_manu, DbType.Int32);
            // The maintenance timestamp goes out under the parameter name ts_manu_appl, not
            // ts_user_manu.
            if (!String.IsNullOrEmpty(ts_user_manu))
                _dynamicParameters.Add("ts_manu_appl", this.ts_user_manu, DbType.String);
            if (dt_fim != null && dt_fim != DateTime.MinValue)
                _dynamicParameters.Add("dt_fim", this.dt_fim, DbType.DateTime);
            if (dt_inicio != null && dt_inicio != DateTime.MinValue)
                _dynamicParameters.Add("dt_inicio", this.dt_inicio, DbType.DateTime);
            if (!String.IsNullOrEmpty(cd_gfip))
                _dynamicParameters.Add("cd_gfip", this.cd_gfip, DbType.String);
            if (!String.IsNullOrEmpty(ds_funcao_ppp))
                _dynamicParameters.Add("ds_funcao_ppp", this.ds_funcao_ppp, DbType.String);
            // Output parameters the procedure fills; return_msgm is capped at 255 characters.
            _dynamicParameters.Add("return_code", dbType: DbType.Int32, direction: ParameterDirection.Output);
            _dynamicParameters.Add("return_msgm", dbType: DbType.String, direction: ParameterDirection.Output, size: 255);
            _dynamicParameters.Add("return_id", dbType: DbType.Int32, direction: ParameterDirection.Output);
            _dynamicParameters.Add("request_id", dbType: DbType.Guid, direction: ParameterDirection.Output);
            // Language code inherited from the base entity, sent only when set.
            if (!String.IsNullOrEmpty(cd_idio))
                _dynamicParameters.Add("cd_idio", this.cd_idio, DbType.String);
            try
            {
                Execute("s005m1", CommandType.StoredProcedure, _dynamicParameters);
                // Outputs are read only after Execute finishes; a failing call throws and skips
                // this object.
                return new SqlExecutionRetn
                {
                    return_code = _dynamicParameters.Get<int>("return_code"),
                    return_msgm = _dynamicParameters.Get<string>("return_msgm"),
                    return_id = _dynamicParameters.Get<int>("return_id"),
                    request_id = _dynamicParameters.Get<Guid>("request_id")
                };
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }
    }
}
