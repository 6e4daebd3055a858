/*
 * Looks up one postal-code record through the sCEP_Consulta stored procedure. The instance's cep
 * value is the input, and the same Cep type holds the returned rows. Dispose runs afterwards
 * whether the call succeeds or fails.
 */
using Dapper;
using System;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class Cep : EntidadeBase
    {

        #region propriedade
        public string cep { get; set; }
        public string sigla_uf { get; set; }
        public string nm_localidade { get; set; }
        public string nm_bairro_inicial { get; set; }
        public string nm_logradouro_compl { get; set; }
        public int cd_estado { get; set; }
        public int cd_cidade { get; set; }
        public string nm_cidade { get; set; }
        #endregion

        #region metodo

        public Cep SelectKey()
        {

            try
            {
                DynamicParameters parms = new DynamicParameters();
                parms.Add("funcao", "PC", DbType.String);
                // With an empty cep the procedure receives only funcao, which is fixed to "PC"
                // here whatever the inherited funcao holds.
                if (!string.IsNullOrEmpty(cep)) parms.Add("cep", cep, DbType.String);

                // The reader callback reads only the first result set, which Item1 holds, and
                // FirstOrDefault yields null when no row matches.
                return GetMultiple<Cep>("sCEP_Consulta", System.Data.CommandType.StoredProcedure, parms, gr => gr.Read<Cep>()).Item1.FirstOrDefault();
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
