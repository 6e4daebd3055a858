/*
 * Pairs a cd_pedido_guia_exame with a cd_pedido; both ints default to zero.
 */
namespace GarvoLin.DAL
{
    public class TabelaPedidoGuiaExame
    {
        public int cd_pedido_guia_exame { get; set; }
        public int cd_pedido { get; set; }
    }
}
