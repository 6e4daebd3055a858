/*
 * Holds an invoice service row with nullable invoice ids, a quantity and a valor. Its two strings
 * stay null when unset.
 */
namespace GarvoLin.DAL
{
    public class ServicosFatura
    {
        public int? cd_fatura_servico { get; set; }
        public int? cd_fatura { get; set; }
        public int cd_produto_servico { get; set; }
        public int qtd_servico { get; set; }
        public string ds_servico { get; set; }
        public decimal valor { get; set; }
        public string nm_produto_servico { get; set; }
    }
}
