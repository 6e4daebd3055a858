using System.Dynamic;

namespace GarvoLin.DAL
{
    //Usados em Listagem de procedures para manipulação de múltiplos parâmetros (tabela)
    public class TabelaCdRisco
    {
      
        /// <summary>
        /// Single-column row used to pass a list of risk codes as a table parameter.
        /// </summary>
        public int cd_risco { get; set; }
    }
}
