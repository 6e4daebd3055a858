/*
 * Holds the same exam link as TabelaExamesComplementares, per employee, with names and a status.
 * dt_nascimento, dt_realizacao and dt_proximo stay null until set, while the int ids default to
 * zero.
 */
using System;

namespace GarvoLin.DAL
{
    public  class TabelaExamesComplementaresFuncionario
    {
        public int cd_config_pcmso { get; set; }
        public int cd_tipo_exame { get; set; }
        public int cd_exame { get; set; }
        public string ds_exame { get; set; }
        public int cd_funcionario { get; set; }
        public string nm_funcionario { get; set; }
        public DateTime? dt_nascimento { get; set; }
        public int nr_meses_periodicidade { get; set; }
        public DateTime? dt_realizacao { get; set; }
        public DateTime? dt_proximo { get; set; }
        public string fl_status_exame_pcmso { get; set; }
    }
}
