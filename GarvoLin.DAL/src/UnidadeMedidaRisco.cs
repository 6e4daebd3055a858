/*
 * Reads unit rows, a numeric cd_unidade_medida and its text ds_unidade_medida, from stored
 * procedure s917w1, using the class both as filter input and as result row, and disposes the
 * instance after each call.
 */
using Dapper;

using System;
using System.Collections.Generic;
using System.Data;

namespace GarvoLin.DAL
{
    public class UnidadeMedidaRisco : EntidadeBase
    {
        public int cd_unidade_medida { get; set; }
        public string ds_unidade_medida { get; set; }
        public List<UnidadeMedidaRisco> Select()
        {
            DynamicParameters param = new DynamicParameters();
            // A null or empty funcao becomes "S"; tp_filtro is always sent, here as Int32.
            param.Add("funcao", String.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String);
            param.Add("tp_filtro", pa_tp_filtro, DbType.Int32);
            if (cd_unidade_medida > 0)
                param.Add("cd_unidade_medida", cd_unidade_medida, DbType.Int32);
            // Paging values are added only when positive, so 0 omits PageSize or PageNumber from
            // the call.
            if (pa_PageSize > 0)
                param.Add("PageSize", pa_PageSize, DbType.Int32);
            if (pa_PageNumber > 0)
                param.Add("PageNumber", pa_PageNumber, DbType.Int32);
            if (!String.IsNullOrEmpty(cd_idio))
                param.Add("cd_idio", cd_idio, DbType.String);

            try
            {
                return GetList<UnidadeMedidaRisco>("s917w1", commandType: CommandType.StoredProcedure, param: param);
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally { this.Dispose(); }
        }

        public UnidadeMedidaRisco SelectKey()
        {
            DynamicParameters param = new DynamicParameters();
            // SelectKey ignores funcao and always sends "K", and it sends cd_unidade_medida even
            // when it is 0.
            param.Add("funcao", "K", DbType.String);
            param.Add("cd_unidade_medida", cd_unidade_medida, DbType.Int32);

            try
            {
                // Same procedure as Select, but its result is mapped onto a single object.
                return Get<UnidadeMedidaRisco>("s917w1", commandType: CommandType.StoredProcedure, param: param);
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally { this.Dispose(); }
        }
    }
}
