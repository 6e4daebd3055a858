/*
 * Holds one day's hours for a unit. Opening and closing are TimeSpans that default to zero, while
 * the break start and end are nullable.
 */
using System;

namespace GarvoLin.DAL
{
    public  class TabelaDiasAtendimento
    {
      
        public int cd_unidade { get; set; }
        public int cd_dia_atendimento { get; set; }
        public TimeSpan horario_abertura { get; set; }
        public TimeSpan horario_fechamento { get; set; }
        public Nullable<TimeSpan> horario_intervalo_inicio { get; set; }
        public Nullable<TimeSpan> horario_intervalo_fim { get; set; }

    }
}
