using System.Dynamic;

namespace GarvoLin.DAL
{
    //Usados em Listagem de procedures para manipulação de múltiplos parâmetros (tabela)
    public class TabelaIdEvento
    {
        
        /// <summary>
        /// Single-column row used to pass a list of event codes as a table parameter.
        /// </summary>
        public int cd_evento { get; set; }
    }
}
