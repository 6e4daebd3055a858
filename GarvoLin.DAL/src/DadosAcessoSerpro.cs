/*
 * Stores and reads a bearer token kept as a stored variable. SaveBearerToken writes it through
 * s_aut_010m1, and SelectKey reads the row back through s_aut_010w1. Both methods build Dapper
 * parameters from the instance and call Dispose in their finally blocks.
 */
using Dapper;
using System;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class DadosAcessoSerpro : EntidadeBase
    {
        public string consumerKey { get; set; }
        
        public string consumerSecret { get; set; }

        public string bearerToken { get; set; }

        public int cd_user_manu { get; set; }

        public DateTime ts_user_manu { get; set; }

        /// <summary>
        /// Writes bearerToken into variable 3. When the token is null or empty, valor_variavel is
        /// omitted and the procedure decides what to store. Unlike Biometria.Save, this method
        /// sends ts_user_manu as the caller supplied it.
        /// </summary>
        public SqlExecutionRetn SaveBearerToken()
        {
            var parameters = new DynamicParameters();

            // funcao falls back to "UV" only when it is null or empty.
            parameters.Add("funcao", string.IsNullOrEmpty(funcao) ? "UV" : funcao, dbType: DbType.String, direction: ParameterDirection.Input);
            parameters.Add("cd_variavel", 3, dbType: DbType.Int32, direction: ParameterDirection.Input);

            if (!String.IsNullOrEmpty(bearerToken))
                parameters.Add("valor_variavel", bearerToken, dbType: DbType.String, direction: ParameterDirection.Input);

            parameters.Add("cd_user_manu", cd_user_manu, dbType: DbType.Int32, direction: ParameterDirection.Input);
            parameters.Add("ts_user_manu", ts_user_manu, dbType: DbType.DateTime, direction: ParameterDirection.Input);

            parameters.Add("return_code", direction: ParameterDirection.Output, dbType: DbType.Int32);
            parameters.Add("return_msgm", size: 255, direction: ParameterDirection.Output, dbType: DbType.String);
            parameters.Add("return_id", dbType: DbType.Int32, direction: ParameterDirection.Output);

            try
            {
                Execute("s_aut_010m1", CommandType.StoredProcedure, parameters);

                return new SqlExecutionRetn
                {
                    return_code = parameters.Get<int>("return_code"),
                    return_msgm = parameters.Get<string>("return_msgm"),
                    return_id = parameters.Get<int>("return_id"),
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

        /// <summary>
        /// Ignores the funcao property and always asks for "KS". Only the first result set is read
        /// (buffered), and its first row is returned, or null when the set is empty. consumerKey
        /// and consumerSecret are filled only by this read, since no method here sends them.
        /// </summary>
        public DadosAcessoSerpro SelectKey()
        {
            var parameters = new DynamicParameters();
            parameters.Add("funcao", "KS", dbType: DbType.String, direction: ParameterDirection.Input);

            try
            {
                return GetMultiple<DadosAcessoSerpro>("s_aut_010w1", CommandType.StoredProcedure, parameters, gr => gr.Read<DadosAcessoSerpro>(true)).Item1.FirstOrDefault();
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
    }
}
