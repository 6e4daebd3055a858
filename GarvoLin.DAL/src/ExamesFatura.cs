/*
 * Holds an invoice exam row whose text fields start as empty strings rather than null, while both
 * invoice ids are nullable.
 */
using System;

namespace GarvoLin.DAL
{
    public class ExamesFatura
    {
        public int? cd_fatura_exame { get; set; }
        public int? cd_fatura { get; set; }
        public int cd_pedido_guia_exame { get; set; }
        public decimal valor { get; set; }
        public string nm_empresa { get; set; } = string.Empty;
        public string nm_funcionario { get; set; } = string.Empty;
        public string nr_matricula { get; set; } = string.Empty;
        public string ds_exame { get; set; } = string.Empty;
        /// <summary>
        /// The date is nullable, yet it starts at DateTime.MinValue, so an unset date reads as
        /// MinValue, not null.
        /// </summary>
        public DateTime? dt_realizacao { get; set; } = DateTime.MinValue;
    }
}
