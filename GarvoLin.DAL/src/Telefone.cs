namespace GarvoLin.DAL
{
    /// <summary>
    /// A company's phone number as area code and number.
    /// </summary>
    public class Telefone
    {
        public string ddd { get; set; }
        public string numero { get; set; }
    }
}
