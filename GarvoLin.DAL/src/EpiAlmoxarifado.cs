/*
 * Stores and reads EPI stock entries per unit using s440m1 for writes and s440w1 for reads. Save,
 * Select and SelectKey each build their parameters from the instance's properties.
 * BuscaEpiAlmoxarifadoVencimento7Dias reads five result sets in one call and links them in memory.
 * It attaches to each stock entry its items, its unit, its subscription and the subscription's
 * responsible users. Every method calls Dispose in its finally block.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class EpiAlmoxarifado : EntidadeBase
    {
        #region Propriedades
        public int cd_epi_almoxarifado { get; set; }
        public int cd_assinatura { get; set; }
        public int cd_empresa { get; set; }
        public int cd_unidade { get; set; }
        public Unidade Unidade { get; set; }
        public string nm_unidade { get; set; }
        public string ds_epi { get; set; }
        public string ca_epi { get; set; }

        /// <summary>
        /// The quantity fields are only read back from query results; none of the methods here send
        /// them.
        /// </summary>
        public int qtd_epi { get; set; }
        public int qtd_disponivel { get; set; }
        public int qtd_emprestado { get; set; }
        public int qtd_vencido { get; set; }

        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }
        /// <summary>
        /// Of the methods here, only BuscaEpiAlmoxarifadoVencimento7Dias sets EpiAlmoxarifadoItens,
        /// Unidade and Assinatura.
        /// </summary>
        public List<EpiAlmoxarifadoItem> EpiAlmoxarifadoItens { get; set; }
        public Assinatura Assinatura { get; set; }

        #endregion

        /// <summary>
        /// funcao is passed as it is, with no default. Only the key and the unit are skipped when
        /// they are 0. ds_epi, ca_epi and fl_status are always added, so a null property reaches
        /// the procedure as a null value.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", funcao, DbType.String);
            //CHAVE
            if (cd_epi_almoxarifado > 0) parameters.Add("cd_epi_almoxarifado", cd_epi_almoxarifado, DbType.Int32);
            // PARAMETROS
            if (cd_unidade > 0) parameters.Add("cd_unidade", cd_unidade, DbType.Int32);
            parameters.Add("ds_epi", ds_epi, DbType.String);
            parameters.Add("ca_epi", ca_epi, DbType.String);
            parameters.Add("fl_status", fl_status, DbType.String);

            parameters.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            parameters.Add("ts_user_manu", ts_user_manu, DbType.String);

            // These outputs are read from parameters only after Execute returns. return_msgm holds
            // at most 255 characters.
            parameters.Add("return_code", dbType: DbType.Int32, direction: ParameterDirection.Output);
            parameters.Add("return_msgm", dbType: DbType.String, direction: ParameterDirection.Output, size: 255);
            parameters.Add("return_id", dbType: DbType.Int32, direction: ParameterDirection.Output);
            try
            {
                Execute("s440m1", CommandType.StoredProcedure, parameters);
                return new SqlExecutionRetn
                {
                    return_code = parameters.Get<int>("return_code"),
                    return_msgm = parameters.Get<string>("return_msgm"),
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
        /// <summary>
        /// Function code "S" by default. Each key filter is sent only when positive, and each text
        /// filter only when non-empty, so an instance with nothing set sends just the function
        /// code.
        /// </summary>
        public List<EpiAlmoxarifado> Select()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String);
            if (cd_epi_almoxarifado > 0) parameters.Add("cd_epi_almoxarifado", cd_epi_almoxarifado, DbType.Int32);
            if (cd_unidade > 0) parameters.Add("cd_unidade", cd_unidade, DbType.Int32);
            if (cd_assinatura > 0) parameters.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (!string.IsNullOrEmpty(ds_epi)) parameters.Add("ds_epi", ds_epi, DbType.String);
            if (!string.IsNullOrEmpty(fl_status)) parameters.Add("fl_status", fl_status, DbType.String);
            try
            {
                return GetList<EpiAlmoxarifado>("s440w1", CommandType.StoredProcedure, parameters);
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
        /// The function code is fixed to "K" and ignores funcao. cd_epi_almoxarifado is sent even
        /// when it is 0.
        /// </summary>
        public EpiAlmoxarifado SelectKey()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("funcao", "K", DbType.String);
            parameters.Add("cd_epi_almoxarifado", cd_epi_almoxarifado, DbType.Int32);

            try
            {
                return Get<EpiAlmoxarifado>("s440w1", CommandType.StoredProcedure, parameters);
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
        public List<EpiAlmoxarifado> BuscaEpiAlmoxarifadoVencimento7Dias()
        {
            #region Parametros
            DynamicParameters parameters = new DynamicParameters();
            // "SV" is used unless funcao is set, and it is the only parameter sent.
            parameters.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "SV", DbType.String);

            #endregion
            // The five readers must follow the order in which the procedure returns its result
            // sets, because a Dapper grid reader reads them forward only once. Read(true) buffers
            // each set fully before the next is read.
            try
            {
                //Executa e organiza os dados
                var _data = GetMultiple<EpiAlmoxarifado, EpiAlmoxarifadoItem, Unidade, Assinatura, Usuario>("s440w1", CommandType.StoredProcedure, parameters,
                            gr => gr.Read<EpiAlmoxarifado>(true),
                            gr => gr.Read<EpiAlmoxarifadoItem>(true),
                            gr => gr.Read<Unidade>(true),
                            gr => gr.Read<Assinatura>(true),
                            gr => gr.Read<Usuario>(true)
                        );

                List<EpiAlmoxarifado> _almoxarifados = _data.Item1.AsList();
                List<EpiAlmoxarifadoItem> _epiItens = _data.Item2.AsList();
                List<Unidade> _unidades = _data.Item3.AsList();
                List<Assinatura> _assinaturas = _data.Item4.AsList();
                List<Usuario> _usuarios = _data.Item5.AsList();


                // Links each stock entry to the other sets by key. For example, an entry with
                // cd_epi_almoxarifado 7 and cd_unidade 3 gets every item whose cd_epi_almoxarifado
                // is 7 and the one unit whose cd_unidade is 3. No match gives an empty list or
                // null, and two matching units or subscriptions make SingleOrDefault throw
                // InvalidOperationException.
                _almoxarifados.ForEach(s =>
                {
                    s.EpiAlmoxarifadoItens = _epiItens.Where(w => w.cd_epi_almoxarifado == s.cd_epi_almoxarifado).ToList();
                    s.Unidade = _unidades.Where(w => w.cd_unidade == s.cd_unidade).SingleOrDefault();
                    s.Assinatura = _assinaturas.Where(w => w.cd_assinatura == s.cd_assinatura).SingleOrDefault();
                    // Users are attached only when a subscription was found. Entries that share a
                    // cd_assinatura reference the same Assinatura object from the list, so its
                    // UsuariosResponsaveis is reassigned once per such entry.
                    if (s.Assinatura != null)
                        s.Assinatura.UsuariosResponsaveis = _usuarios.Where(w => w.cd_assinatura == s.cd_assinatura).ToList();
                });

                return _almoxarifados;

            }

            catch (Exception e)
            {
                Dispose();
                throw e;
            }
            finally
            {
                Dispose();
            }
        }

    }





}
