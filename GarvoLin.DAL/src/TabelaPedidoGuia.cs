using System;

namespace GarvoLin.DAL
{
    //Usados em Listagem de procedures para manipulação de múltiplos parâmetros (tabela)
    /// <summary>
    /// Exam row of an order's guide, sent as a table parameter by PedidoGuia.
    /// </summary>
    public class TabelaPedidoGuia
    {
        public int cd_funcionario { get; set; }
        public int cd_exame { get; set; }
        public string nm_funcionario { get; set; }
        public string nm_listagem { get; set; }
        public string nm_referencia { get; set; }
        public string ds_exames_realiza_valor { get; set; }
        public int prazo_minimo_resultado { get; set; }
        public DateTime data_item_pedido { get; set; }
        public int cd_profissional { get; set; }
        public string fl_resultado { get; set; }
        public string obsProc { get; set; }
        public int ordExame { get; set; }
    }
}
