/*
 * Holds a funcionario status row: its code, status flag and description, with no queries.
 */
using Dapper;

namespace GarvoLin.DAL
{
    public class StatusFuncionario : EntidadeBase
    {

        public int cd_status_funcionario { get; set; }

        public string fl_status { get; set; }

        public string ds_status_funcionario { get; set; }
    }
}
