/*
 * Links a cd_produto_servico to a cd_contrato with a decimal valor.
 */
namespace GarvoLin.DAL
{
    public class ServicosContrato
    {
        public int cd_contrato { get; set; }
        public int cd_produto_servico { get; set; }
        public decimal valor { get; set; }
    }
}
