/*
 * Holds one email template row as mapped by Mensageria.ModeloEmail, supplying bodies, subject and
 * sender for each send.
 */
namespace GarvoLin.DAL
{
    public class ModeloEmail
    {
        public int    cd_modelo_email { get; set; }
        public int    cd_sistema { get; set; }
        public string nm_referencia { get; set; }
        public string ds_assunto { get; set; }
        public string texto { get; set; }
        /// <summary>
        /// Carries valorChave placeholders and the optional [LINK_OPTOUT] marker, which is replaced
        /// or removed.
        /// </summary>
        public string html { get; set; }
        public string ds_link { get; set; }
        public string email_remetente { get; set; }
        public string nome_remetente { get; set; }
        public string cd_idioma { get; set; }
        public int cd_user_cadmin { get; set; }
        public string ts_user_cadmin { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
    }
}
