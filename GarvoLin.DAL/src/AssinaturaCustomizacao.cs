/*
 * Loads and stores an assinatura's customization record, including a binary logo and two flag
 * strings, through stored procedures s_aut_950w1 and s_aut_950m1. Select and SelectKey share the
 * read procedure, telling it apart by the funcao code. Both read only the first result set that
 * GetMultiple exposes as Item1; Select returns every row and SelectKey returns only the first.
 * Save sends only the fields that are set and returns the procedure's output status. Each method
 * disposes the instance before returning or rethrowing.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;


namespace GarvoLin.DAL
{
    public class AssinaturaCustomizacao : EntidadeBase
    {
        public int cd_assinatura_customizacao { get; set; }
        public int cd_assinatura { get; set; }
        public string nm_consultoria { get; set; }
        public string ds_contato { get; set; }
        /// <summary>
        /// Sent by Save only when it holds at least one byte; null or an empty array leaves the
        /// parameter out.
        /// </summary>
        public byte[] logo { get; set; }
        public string fl_logo_doc { get; set; }
        public string fl_logo_cliente_doc { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_manu { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }

        #region SelectList
        public List<AssinaturaCustomizacao> Select()
        {
            var parameters = new DynamicParameters();

            // Falls back to "S" when funcao is null or empty, while SelectKey falls back to "K".
            parameters.Add("funcao", (!string.IsNullOrEmpty(this.funcao) ? this.funcao : "S"), DbType.String);

            if (this.cd_assinatura_customizacao > 0)
                parameters.Add("cd_assinatura_customizacao", cd_assinatura_customizacao, DbType.Int32);
            if (this.cd_assinatura > 0)
                parameters.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            // Any non-empty flag value is passed as a filter; an empty string means no filter on
            // this flag.
            if (!string.IsNullOrEmpty(this.fl_logo_cliente_doc))
                parameters.Add("fl_logo_cliente_doc", fl_logo_cliente_doc, DbType.String);

            try
            {
                // The lambda reads the first result set into Item1, and ToList turns it into the
                // returned list.
                var queryMultiple = this.GetMultiple<AssinaturaCustomizacao>("s_aut_950w1", commandType: CommandType.StoredProcedure, parameters: parameters, query: gr => gr.Read<AssinaturaCustomizacao>());
                var item1 = queryMultiple.Item1.ToList();
                return item1;
            }
            catch (System.Exception) { Dispose(); throw; } finally { this.Dispose(); }
        }

        public AssinaturaCustomizacao SelectKey()
        {
            var parameters = new DynamicParameters();

            // The only filter sent is cd_assinatura, and only when it is positive;
            // cd_assinatura_customizacao is ignored here.
            parameters.Add("funcao", (!string.IsNullOrEmpty(this.funcao) ? this.funcao : "K"), DbType.String);

            if (this.cd_assinatura > 0)
                parameters.Add("cd_assinatura", cd_assinatura, DbType.Int32);

            try
            {
                var queryMultiple = this.GetMultiple<AssinaturaCustomizacao>("s_aut_950w1", commandType: CommandType.StoredProcedure, parameters: parameters, query: gr => gr.Read<AssinaturaCustomizacao>());
                // FirstOrDefault yields the first row, or null when nothing matched, so callers
                // must check for null.
                var item1 = queryMultiple.Item1.FirstOrDefault();
                return item1;
            }
            catch (System.Exception) { Dispose(); throw; } finally { this.Dispose(); }
        }
        #endregion

        #region Save
        public SqlExecutionRetn Save()
        {
            var parameters = new DynamicParameters();

            // funcao is sent without a default, so the caller must set the operation code before
            // calling Save.
            parameters.Add("funcao", this.funcao, DbType.String);

            if (this.cd_assinatura_customizacao > 0)
                parameters.Add("cd_assinatura_customizacao", this.cd_assinatura_customizacao, DbType.Int32);
            // cd_assinatura is always sent, even at 0, while cd_assinatura_customizacao is sent
            // only when it is positive.
            parameters.Add("cd_assinatura", this.cd_assinatura, DbType.Int32);
            if (!string.IsNullOrEmpty(this.nm_consultoria))
                parameters.Add("nm_consultoria", this.nm_consultoria, DbType.String);
            if (!string.IsNullOrEmpty(this.ds_contato))
                parameters.Add("ds_contato", this.ds_contato, DbType.String);        
            if (!string.IsNullOrEmpty(this.fl_logo_doc))
                parameters.Add("fl_logo_doc", this.fl_logo_doc, DbType.String);
            if (!string.IsNullOrEmpty(this.fl_logo_cliente_doc))
                parameters.Add("fl_logo_cliente_doc", this.fl_logo_cliente_doc, DbType.String);

            // Unlike AmbulatorioExame.Save, the user stamp is optional here. cd_user_manu is sent
            // only when positive, and ts_user_manu only when non-empty, still under the name
            // ts_manu_appl.
            if (this.cd_user_manu > 0)
                parameters.Add("cd_user_manu", this.cd_user_manu, DbType.Int32);
            if (!string.IsNullOrEmpty(this.ts_user_manu))
                parameters.Add("ts_manu_appl", this.ts_user_manu, DbType.String);

            // LongLength > 0 excludes an empty array, so new byte[0] is treated the same as having
            // no logo.
            if(this.logo != null && this.logo.LongLength > 0)
                parameters.Add("logo", this.logo, DbType.Binary);

            parameters.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            parameters.Add("return_msgm", null, DbType.String, ParameterDirection.Output, size: 255);
            parameters.Add("return_id", null, DbType.Int32, ParameterDirection.Output);

            try
            {
                this.Execute("s_aut_950m1", commandType: CommandType.StoredProcedure, parameters: parameters);
                // Outputs are read after Execute returns. An int output left as DB null makes
                // Dapper's Get<int> throw inside this try.
                return new SqlExecutionRetn()
                {
                    return_code = parameters.Get<int>("return_code")
                    ,
                    return_msgm = parameters.Get<string>("return_msgm")
                    ,
                    return_id = parameters.Get<int>("return_id")
                };
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        #endregion
    }
}
