/*
 * Holds one classification record as plain properties: a description, commission and tax
 * percentages as decimals, and the codes and timestamps of the users who created and last
 * maintained it.
 */
using Dapper;
using System;

namespace GarvoLin.DAL
{
    #region PrestadorClassificacao Dominio
    public class PrestadorClassificacao : EntidadeBase
    {
        public int cd_classificacao { get; set; }
        public string ds_classificacao { get; set; }
        public decimal pc_comissao { get; set; }
        public decimal pc_imposto { get; set; }
        public int cd_user_manu { get; set; }
        public DateTime ts_user_manu { get; set; }
        public int cd_user_cadm { get; set; }
        public DateTime ts_user_cadm { get; set; }
    }
    #endregion
}
