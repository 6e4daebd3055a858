/*
 * Stores and reads saved company-registry lookups through two stored procedures: s975w1 for reads
 * and s975m1 for writes. A caller sets the properties it needs as filters or values, then calls
 * Select, SelectKey or Save. Each method turns the set properties into Dapper parameters and
 * leaves out zero numbers, empty strings and DateTime.MinValue, so an unset property is not sent.
 * Reads map rows to Empresa rather than to this class. Each method calls the inherited Dispose in
 * its finally block, whether the call succeeds or fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dapper;
using System.Linq;

namespace GarvoLin.DAL
{
    /**************************************************************************\
        * Classe de acesso a tabela [ConsultaCnpj]
    \**************************************************************************/

    public class ConsultaCnpj : EntidadeBase
    {

        #region [ PROPRIEDADES ]

        /// <summary>
        /// Key of a saved lookup; 0 leaves it out of the Select and SelectKey filters.
        /// </summary>
        public int cd_consulta_cnpj { get; set; }
        public int cd_assinatura { get; set; }                                
        public string nm_razao_social { get; set; }                    
        public string nm_fantasia { get; set; }                    
        public string nr_cnpj { get; set; }                    
        public string cd_cnae { get; set; }                    
        public string ds_logradouro { get; set; }
        public string ds_numero { get; set; }                    
        public string ds_complemento { get; set; }                    
        public string ds_bairro { get; set; }                    
        public string ds_cep { get; set; }
        public string sgl_estado { get; set; }
        public string nm_cidade { get; set; }
        public string ds_email { get; set; }
        public string ddd_telefone { get; set; }
        public string ds_telefone { get; set; }                    
        public string capital_social { get; set; }
        /// <summary>
        /// The default DateTime.MinValue counts as unset, and Save then does not send it.
        /// </summary>
        public DateTime dt_abertura { get; set; }
        public string ds_tipo_estabelecimento { get; set; }
        public string codigo_situacao_cadastral { get; set; }
        public string data_situacao_cadastral { get; set; }
        public string motivo_situacao_cadastral { get; set; }
        /// <summary>
        /// Used only as a Select filter; the default DateTime.MinValue leaves it out.
        /// </summary>
        public DateTime dt_consulta { get; set; }
        public string nm_user_cadm { get; set; }                    
        /// <summary>
        /// Save sends this even when it is 0, unlike the other numeric fields.
        /// </summary>
        public int cd_user_cadm { get; set; }                                                 
        public string ts_user_cadm { get; set; }                    
        public short tp_filtro { get; set; }
        #endregion

        /// <summary>
        /// Lists the saved lookups that match whichever filters are set, read as Empresa rows from
        /// the first result set. With no filters only funcao is sent, and the procedure decides
        /// what comes back.
        /// </summary>
        public List<Empresa> Select()
        {
            DynamicParameters dbArgs = new DynamicParameters();
            
            // funcao picks the procedure's branch. A null or empty value falls back to S, so a
            // caller can set another read mode before calling.
            dbArgs.Add("funcao", (string.IsNullOrEmpty(funcao) ? "S" : funcao), DbType.String);

            if (cd_consulta_cnpj > 0) dbArgs.Add("cd_consulta_cnpj", cd_consulta_cnpj, DbType.Int32);
            if (!string.IsNullOrEmpty(nr_cnpj)) dbArgs.Add("nr_cnpj", nr_cnpj, DbType.String);
            if (cd_assinatura > 0) dbArgs.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (dt_consulta > DateTime.MinValue) dbArgs.Add("dt_consulta", dt_consulta, DbType.DateTime);

            try
            {
                // Only the first result set is mapped; it is read buffered (true), and AsList
                // returns it as a List.
                return this.GetMultiple<Empresa>("s975w1", CommandType.StoredProcedure, dbArgs, (gr => gr.Read<Empresa>(true)) ).Item1.AsList();
            }
            catch (Exception)
            {
                Dispose();
                throw;
            } finally {Dispose();}
        }

        /// <summary>
        /// Reads one saved lookup by key, CNPJ or subscription with funcao K. Unlike Select, it
        /// ignores the caller's funcao and dt_consulta.
        /// </summary>
        public Empresa SelectKey()
        {
            DynamicParameters dbArgs = new DynamicParameters();

            dbArgs.Add("funcao", "K", DbType.String);

            if (cd_consulta_cnpj > 0) dbArgs.Add("cd_consulta_cnpj", cd_consulta_cnpj, DbType.Int32);
            if (!string.IsNullOrEmpty(nr_cnpj)) dbArgs.Add("nr_cnpj", nr_cnpj, DbType.String);
            if (cd_assinatura > 0) dbArgs.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            try
            {
                // If several rows match, the first is kept; if none match, the result is null.
                return this.GetMultiple<Empresa>("s975w1", CommandType.StoredProcedure, dbArgs, (gr => gr.Read<Empresa>(true)) ).Item1.FirstOrDefault();
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
            finally { Dispose(); }
        }

        /// <summary>
        /// Writes this record through s975m1 and reports the outcome through three output
        /// parameters instead of a result set. Codes returned by the procedure come back in the
        /// result, while exceptions propagate after Dispose.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            DynamicParameters dbArgs = new DynamicParameters();

            dbArgs.Add("funcao", funcao, DbType.String);
            if (cd_assinatura > 0) dbArgs.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            // Empty strings are skipped here and below, so Save cannot set a column to an empty
            // string.
            if (!string.IsNullOrEmpty(nm_razao_social)) dbArgs.Add("nm_razao_social", nm_razao_social, DbType.String);
            if (!string.IsNullOrEmpty(nm_fantasia)) dbArgs.Add("nm_fantasia", nm_fantasia, DbType.String);
            if (!string.IsNullOrEmpty(nr_cnpj)) dbArgs.Add("nr_cnpj", nr_cnpj, DbType.String);
            if (!string.IsNullOrEmpty(ds_cep)) dbArgs.Add("ds_cep", ds_cep, DbType.String);
            if (!string.IsNullOrEmpty(cd_cnae)) dbArgs.Add("cd_cnae", cd_cnae, DbType.String);
            if (!string.IsNullOrEmpty(ds_logradouro)) dbArgs.Add("ds_logradouro", ds_logradouro, DbType.String);
            if (!string.IsNullOrEmpty(ds_numero)) dbArgs.Add("ds_numero", ds_numero, DbType.String);
            if (!string.IsNullOrEmpty(ds_complemento)) dbArgs.Add("ds_complemento", ds_complemento, DbType.String);
            if (!string.IsNullOrEmpty(ds_bairro)) dbArgs.Add("ds_bairro", ds_bairro, DbType.String);
            if (!string.IsNullOrEmpty(sgl_estado)) dbArgs.Add("sgl_estado", sgl_estado, DbType.String);
            if (!string.IsNullOrEmpty(nm_cidade)) dbArgs.Add("nm_cidade", nm_cidade, DbType.String);
            if (!string.IsNullOrEmpty(ds_email)) dbArgs.Add("ds_email", ds_email, DbType.String);
            if (!string.IsNullOrEmpty(ddd_telefone)) dbArgs.Add("ddd_telefone", ddd_telefone, DbType.String);
            if (!string.IsNullOrEmpty(ds_telefone)) dbArgs.Add("ds_telefone", ds_telefone, DbType.String);
            if (!string.IsNullOrEmpty(capital_social)) dbArgs.Add("capital_social", capital_social, DbType.String);
            if (dt_abertura > DateTime.MinValue) dbArgs.Add("dt_abertura", dt_abertura, DbType.DateTime);
            if (!string.IsNullOrEmpty(ds_tipo_estabelecimento)) dbArgs.Add("ds_tipo_estabelecimento", ds_tipo_estabelecimento, DbType.String);
            if (!string.IsNullOrEmpty(codigo_situacao_cadastral)) dbArgs.Add("codigo_situacao_cadastral", codigo_situacao_cadastral, DbType.String);
            if (!string.IsNullOrEmpty(data_situacao_cadastral)) dbArgs.Add("data_situacao_cadastral", data_situacao_cadastral, DbType.String);
            if (!string.IsNullOrEmpty(motivo_situacao_cadastral)) dbArgs.Add("motivo_situacao_cadastral", motivo_situacao_cadastral, DbType.String);
            dbArgs.Add("cd_user_cadm", cd_user_cadm, DbType.Int32);

            dbArgs.Add("return_code", direction: ParameterDirection.Output, dbType: DbType.Int32);
            // A string output parameter needs a size; 255 bounds the message the procedure can
            // return.
            dbArgs.Add("return_msgm", direction: ParameterDirection.Output, dbType: DbType.String, size: 255);
            dbArgs.Add("return_id", direction: ParameterDirection.Output, dbType: DbType.Int32);

            try
            {
                Execute("s975m1",CommandType.StoredProcedure, dbArgs);

                // Output values can be read only after Execute has run, so they are gathered here,
                // inside the try.
                return new SqlExecutionRetn
                {
                    return_code = dbArgs.Get<int>("return_code"),
                    return_msgm = dbArgs.Get<string>("return_msgm"),
                    return_id = dbArgs.Get<int>("return_id")
                };

            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
            finally { Dispose(); }
        }
    }
}
