/*
 * Ties cd_exame and cd_tipo_exame to a cd_config_pcmso with a period in months, all as ints.
 */
namespace GarvoLin.DAL
{
    public class TabelaExamesComplementares
    {
        public int cd_config_pcmso { get; set; }
        public int cd_tipo_exame { get; set; }
        public int cd_exame { get; set; }
        public int nr_meses_periodicidade { get; set; }
    }
}
