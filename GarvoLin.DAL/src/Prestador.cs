namespace GarvoLin.DAL
{
    /// <summary>
    /// A provider as read with its payment batches, with the subscription it belongs to.
    /// </summary>
    public class Prestador
    {
        public int cd_prestador { get; set; }
        public Assinatura Assinatura { get; set; }
    }
}
