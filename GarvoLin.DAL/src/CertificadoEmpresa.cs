/*
 * Holds one certificate-company link: s480w1 returns it as the second result set, and Save sends
 * it back through the Empresas table-valued parameter.
 */
namespace GarvoLin.DAL
{
    public class CertificadoEmpresa
    {
        #region Propriedades
        public int? cd_certificado_empresa { get; set; }
        /// <summary>
        /// Read methods match this against Certificado.cd_certificado to group links under their
        /// certificate.
        /// </summary>
        public int cd_certificado { get; set; }
        public int cd_empresa { get; set; }
        public string nm_fantasia { get; set; }
        public int? cd_grupo { get; set; }
        public string nm_grupo { get; set; }
        public int cd_assinatura { get; set; }
        public string fl_acao { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }
        #endregion  
    }
}
