/*
 * A plain data holder for a subscription type's code, description, status, system and audit
 * fields. It declares no methods and does not derive from EntidadeBase.
 */
using Dapper;
using System;
using System.Data.SqlClient;

namespace GarvoLin.DAL
{
    public class TipoAssinatura
    {
        public int cd_tipo_assinatura { get; set; }
        public string ds_tipo_assinatura { get; set; }
        public string fl_status { get; set; }
        public int cd_sistema { get; set; }
        public int cd_user_cadm { get; set; }

        public DateTime ts_user_cadm { get; set; }

        public int cd_user_manu { get; set; }

        public DateTime ts_user_manu { get; set; }
    }
}
