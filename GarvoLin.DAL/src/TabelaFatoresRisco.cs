namespace GarvoLin.DAL
{
    //Usados em Listagem de procedures para manipulação de múltiplos parâmetros (tabela)
    public class TabelaFatoresRisco
    {
        /// <summary>
        /// Row linking a programme configuration to a risk agent.
        /// </summary>
        public int cd_config_pcmso { get; set; }
        public int cd_agente_risco { get; set; }
    }
}
