/*
 * Fetches Cid records through the stored procedure s860w1. Parameters are built from whichever of
 * the object's own fields are set. Select returns a list and SelectKey a single row, and both call
 * Dispose afterwards, whether the query succeeds or throws.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;

namespace GarvoLin.DAL
{
    public class Cid : EntidadeBase
    {

        public string cd_cid { get; set; }

        public string nm_cid { get; set; }

        public List<Cid> Select()
        {
            var coParam = new DynamicParameters();
            // funcao falls back to "S" when empty. Each filter is sent only when non-empty, so an
            // unset field leaves that argument out of the call entirely.
            coParam.Add("funcao", (string.IsNullOrEmpty(funcao) ? "S" : funcao), DbType.String);
            if(!string.IsNullOrEmpty(nm_cid)) coParam.Add("nm_cid", nm_cid, DbType.String);
            if(!string.IsNullOrEmpty(cd_cid)) coParam.Add("cd_cid", cd_cid, DbType.String);
            if(!string.IsNullOrEmpty(cd_idio)) coParam.Add("cd_idio", cd_idio, DbType.String);
            try
            {
                return GetList<Cid>("s860w1", commandType: CommandType.StoredProcedure, param: coParam);
            }
            catch (Exception) { Dispose(); throw; }
            finally { Dispose(); }
        }

        public Cid SelectKey()
        {
            var coParam = new DynamicParameters();
            // The instance's funcao is ignored here: "K" is always sent, and cd_cid and cd_idio
            // are added only when set.
            coParam.Add("funcao", "K", DbType.String);
            if (!string.IsNullOrEmpty(cd_cid)) coParam.Add("cd_cid", cd_cid, DbType.String);
            if (!string.IsNullOrEmpty(cd_idio)) coParam.Add("cd_idio", cd_idio, DbType.String);
            try
            {
                return Get<Cid>("s860w1", commandType: CommandType.StoredProcedure, param: coParam);
            }
            catch (Exception) { Dispose(); throw; }
            finally { Dispose(); }
        }


    }
}
