/*
 * Lists the service days and hours of a unit by calling s209w1 with the fixed funcao "SD" and
 * mapping each returned row into a PrestadorUnidadeHorario. cd_unidade is sent only when it is
 * positive, and the inherited Dispose runs whether the call succeeds or throws.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;

namespace GarvoLin.DAL
{
    public class PrestadorUnidadeHorario : EntidadeBase
    {
        public int cd_unidade { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public TimeSpan horario_abertura { get; set; }
        public TimeSpan horario_fechamento { get; set; }
        /// <summary>
        /// The interval fields are nullable, so a row without an interval value maps to null
        /// instead of TimeSpan.Zero.
        /// </summary>
        public TimeSpan? horario_intervalo_inicio { get; set; }
        public TimeSpan? horario_intervalo_fim { get; set; }
        public int cd_dia_atendimento { get; set; }
        public string nm_dia_atendimento { get; set; }

        public List<TabelaDiasAtendimento> tabela_dias { get; set; }

        public List<PrestadorUnidadeHorario> SelectDiasAtendimentoEndereco()
        {
            DynamicParameters pars = new DynamicParameters();
            pars.Add("funcao", "SD", DbType.String);
            if (cd_unidade > 0) pars.Add("cd_unidade", cd_unidade, DbType.Int32);

            try
            {
                return GetList<PrestadorUnidadeHorario>("s209w1", CommandType.StoredProcedure, pars);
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
