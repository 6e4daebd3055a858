using System.Dynamic;

namespace GarvoLin.DAL
{
    //Usados em Listagem de procedures para manipulação de múltiplos parâmetros (tabela)
    public  class TabelaPedidoOS
    {
        /// <summary>
        /// Row of a service order request, tying a unit product and value to the activity, head
        /// count, risk grade and city used for the request.
        /// </summary>
        public int cd_unidade_prestador { get; set; }
        public int cd_produto_unidade { get; set; }
        public int cd_produto { get; set; }
        public decimal nr_valor { get; set; }
        public int cd_unidade { get; set; }
        public string cd_cnae { get; set; }
        public int nr_vidas { get; set; }
        public int nr_grau_risco { get; set; }
        public int cd_cidade { get; set; }

    }
}
