/*
 * Reads and writes an ambulatorio's per-day records of time-of-day fields and day codes through
 * stored procedures s425w1 and s425m1. Select lists the rows for one ambulatorio.
 * SaveDiasAtendimento sends the whole tabela_dias_atendimento list in a single call as a
 * table-valued parameter, together with the caller's user stamp.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;

namespace GarvoLin.DAL
{
    public class AmbulatorioHorario : EntidadeBase
    {
        public int cd_ambulatorio { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        /// <summary>
        /// Nullable, so a time column without a value can be held as null instead of TimeSpan.Zero.
        /// </summary>
        public TimeSpan? horario_abertura { get; set; }
        public TimeSpan? horario_fechamento { get; set; }
        public TimeSpan? horario_intervalo_inicio { get; set; }
        public TimeSpan? horario_intervalo_fim { get; set; }
        public int cd_dia_atendimento { get; set; }
        public string nm_dia_atendimento{ get; set; }
        /// <summary>
        /// Input to SaveDiasAtendimento, which converts it to a DataTable for the tabela_dias
        /// parameter.
        /// </summary>
        public List<TabelaDiasAtendimento> tabela_dias_atendimento { get; set; }

        #region SelectList
        public List<AmbulatorioHorario> Select()
        {
            var parameters = new DynamicParameters();
            // funcao is fixed to "SD" here and the instance's funcao is ignored. This differs from
            // AmbulatorioExame.Select, which only uses a code as a default.
            parameters.Add("funcao", "SD", DbType.String);
            // Without a positive cd_ambulatorio the parameter is left out, and the call is made
            // with funcao alone.
            if (this.cd_ambulatorio > 0)
                parameters.Add("cd_ambulatorio", cd_ambulatorio, DbType.Int32);
   
            try
            {
                var lstAmbulatorioHorarioDiasAtdValidados = this.GetList<AmbulatorioHorario>("s425w1", commandType: CommandType.StoredProcedure, parameters: parameters);
                return lstAmbulatorioHorarioDiasAtdValidados;
            }
            catch (System.Exception)
            {
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        #endregion

        #region Save

        public SqlExecutionRetn SaveDiasAtendimento()
        {
            var parameters = new DynamicParameters();

            parameters.Add("funcao", this.funcao, DbType.String);
            // cd_ambulatorio is sent even when it is 0, unlike in Select.
            parameters.Add("cd_ambulatorio", this.cd_ambulatorio, DbType.Int32);

            // Converts the whole list to one DataTable. Its columns must match the SQL Server
            // table type expected for tabela_dias, or the call fails.
            var dataTableDiasAtendimento = this.ToDataTable(this.tabela_dias_atendimento);
            parameters.Add("tabela_dias", dataTableDiasAtendimento.AsTableValuedParameter());

            parameters.Add("cd_user_manu", this.cd_user_manu, DbType.Int32);
            // Here the stamp keeps the name ts_user_manu, whereas the Save methods in the other
            // classes send it as ts_manu_appl.
            parameters.Add("ts_user_manu", this.ts_user_manu, DbType.String);

            parameters.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            parameters.Add("return_msgm", null, DbType.String, ParameterDirection.Output, size: 255);
            parameters.Add("return_id", null, DbType.Int32, ParameterDirection.Output);

            try
            {
                this.Execute("s425m1", commandType: CommandType.StoredProcedure, parameters: parameters);
                return new SqlExecutionRetn()
                {
                    return_code = parameters.Get<int>("return_code")
                    , return_msgm = parameters.Get<string>("return_msgm")
                    , return_id = parameters.Get<int>("return_id")
                };
            }
            catch (System.Exception)
            {
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        #endregion
    }
}
