namespace GarvoLin.DAL
{
    //Usados em Listagem de procedures para manipulação de múltiplos parâmetros (tabela)
    /// <summary>
    /// Rows of a payment batch: the exams, services and products it pays, sent as table parameters.
    /// </summary>
    public class TabelaExames
    {
        public int cd_exame { get; set; }
    }

    public class TabelaServicos
    {
        public int cd_servico { get; set; }
    }

    public class TabelaProdutos
    {
        public int cd_produto { get; set; }
    }
}
