/*
 * Holds the same exam link as TabelaExamesComplementares, keyed by cd_ghe and cd_funcao with their
 * names. Its strings, including fl_status_exame_pcmso, stay null when unset.
 */
namespace GarvoLin.DAL
{
    public  class TabelaExamesComplementaresGheFuncao
    {
        public int cd_config_pcmso { get; set; }
        public int cd_tipo_exame { get; set; }
        public int cd_exame { get; set; }
        public string ds_exame { get; set; }
        public int cd_ghe { get; set; }
        public string nm_ghe { get; set; }
        public int cd_funcao { get; set; }
        public string nm_funcao { get; set; }
        public int nr_meses_periodicidade { get; set; }
        public string fl_status_exame_pcmso { get; set; }

    }
}
