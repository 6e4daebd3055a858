namespace GarvoLin.DAL
{
    /// <summary>
    /// Registration status of a company: code, date and reason, as the registry answers them.
    /// </summary>
    public class SituacaoCadastralCNPJ
    {
        public string codigo { get; set; }
        public string data { get; set; }
        public string motivo { get; set; }
    }
}
