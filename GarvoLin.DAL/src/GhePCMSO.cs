/*
 * A data holder derived from EntidadeBase with no logic of its own; it pairs cd_ghe header fields
 * with audit fields and two child lists.
 */
using System;
using System.Collections.Generic;
using Dapper;

namespace GarvoLin.DAL
{
    public class GhePCMSO : EntidadeBase
    {
        public GhePCMSO() { }

        public int cd_ghe { get; set; }

        public int cd_funcionario { get; set; }

        public string cd_interno_ghe { get; set; }

        /// <summary>
        /// Non-nullable, so an unset start date reads as DateTime.MinValue.
        /// </summary>
        public DateTime dt_inicio_exposicao { get; set; }

        public int cd_empresa { get; set; }

        public int cd_unidade { get; set; }

        public string fl_status { get; set; }

        public string ds_status { get; set; }

        public string nm_referencia { get; set; }

        public string ds_atividade { get; set; }

        public int nr_funcionario { get; set; }

		public int cd_user_cadm { get; set; }
		public string ts_user_cadm { get; set; }
		public string nm_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
		public string ts_user_manu { get; set; }
		public string nm_user_manu { get; set; }
		/// <summary>
		/// Neither list is initialized, so both stay null until a caller assigns them.
		/// </summary>
		public List<Funcionario> Funcionarios { get; set; }

		public List<GheFuncaoDados> GheFuncoes { get; set; }
	}
}
