/*
 * Holds one employee's row in a toxicology draw. Select and SelectKey read these from the second
 * result set of s520w1, and Save converts a list of them into the table-valued parameter it sends
 * to s520m1.
 */
using Dapper;

// Namespace de trabalho
namespace GarvoLin.DAL
{
    /// <summary>
    /// Entidade que mapeia a tabela [SorteioToxicologicoFuncionario]
    /// </summary>	
    public class SorteioToxicologicoFuncionario
    {
        public int cd_sorteio_toxicologico_funcionario { get; set; }
        /// <summary>
        /// Select uses this key to attach each row to the draw header with the same value.
        /// </summary>
        public int cd_sorteio_toxicologico { get; set; }
        public int cd_funcionario { get; set; }
        public string nm_funcionario { get; set; }
        public string nr_matricula { get; set; }
        public string nr_cpf { get; set; }
        public int cd_lotacao { get; set; }
        public string nm_funcao { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string ds_motivo_exclusao { get; set; }
        public string fl_acao { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }
    }
}
