using System.Dynamic;

namespace GarvoLin.DAL
{
    //Usados em Listagem de procedures para manipulação de múltiplos parâmetros (tabela)
    public class TabelaCdExame
    {
        /// <summary>
        /// Single-column row used to pass a list of exam codes as a table parameter.
        /// </summary>
        public int cd_exame { get; set; }
        
    }
}
