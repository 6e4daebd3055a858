using System.Dynamic;

namespace GarvoLin.DAL
{
    //Usados em Listagem de procedures para manipulação de múltiplos parâmetros (tabela)
    public  class TabelaPrestadorUnidadeProdutoCidade
    {
        /// <summary>
        /// Row linking a unit product to a city it serves.
        /// </summary>
        public int cd_produto_unidade { get; set; }
        public int cd_cidade { get; set; }

    }
}
