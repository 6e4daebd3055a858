using System.Dynamic;

namespace GarvoLin.DAL
{
    //Usados em Listagem de procedures para manipulação de múltiplos parâmetros (tabela)
    public  class TabelaPrestadorUnidadeProdutoGrauRisco
    {
        /// <summary>
        /// Row linking a unit product to a risk grade it covers.
        /// </summary>
        public int cd_produto_unidade { get; set; }
        public int nr_grau_risco { get; set; }

    }
}
