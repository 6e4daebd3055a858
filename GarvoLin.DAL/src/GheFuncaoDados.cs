/*
 * A plain property bag with no behavior that carries one row of cd_ghe, function, sector and
 * building data; GhePCMSO keeps a list of them in GheFuncoes.
 */
using Dapper;

namespace GarvoLin.DAL
{
    public class GheFuncaoDados
    {
        public GheFuncaoDados()
        {

        }

        public int cd_ghe { get; set; }
        public int cd_funcao { get; set; }
        public string nm_funcao { get; set; }
        public string ds_funcao { get; set; }
        public string cd_cbo { get; set; }
        public int cd_setor { get; set; }
        public string nm_setor { get; set; }
        public string ds_setor { get; set; }

        public int nr_funcionario { get; set; }

        public string ds_tipo_edificacao { get; set; }
		public string ds_tipo_fechamento { get; set; }
		public string ds_tipo_piso { get; set; }
		public string ds_tipo_iluminacao { get; set; }
		public string ds_tipo_ventilacao { get; set; }
        public string ds_tipo_cobertura { get; set; }
        /// <summary>
        /// Nullable, so a missing area or height stays null instead of reading as zero.
        /// </summary>
        public decimal? nr_metro_quadrado { get; set; }
        public decimal? nr_altura_pe_direito { get; set; }
        
    }
}
