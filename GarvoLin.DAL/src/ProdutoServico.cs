/*
 * Reads and writes product/service records through stored procedures. Reads go through s931w1 and
 * writes through s931m1. The operation code comes from the inherited funcao for Select and Save,
 * while SelectKey fixes it to "K". Zero numbers and empty strings are left out of the parameter
 * list, and the inherited cd_idio is passed through whenever it is set. Each method ends with the
 * inherited Dispose.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;

namespace GarvoLin.DAL
{
    public class ProdutoServico : EntidadeBase
    {
        public int cd_produto_servico { get; set; }
        public int cd_categoria_produto_servico { get; set; }
        public string nm_produto_servico { get; set; }
        public string ds_produto_servico { get; set; }
        public string fl_metragem_obrigatoria { get; set; }
        public string fl_marketplace { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }

        /// <summary>
        /// The list is filtered only by fl_status, cd_idio and fl_marketplace, and no id is sent.
        /// </summary>
        public List<ProdutoServico> Select()
        {
            DynamicParameters parametros = new DynamicParameters();
            try
            {
                // An empty funcao falls back to "S". For example, null sends "S", while a
                // caller-set "X" is sent unchanged.
                parametros.Add("funcao", string.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String, ParameterDirection.Input);
                if (!string.IsNullOrEmpty(fl_status)) parametros.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input);
                if (!string.IsNullOrEmpty(cd_idio)) parametros.Add("cd_idio", cd_idio, DbType.String, ParameterDirection.Input);
                if (!string.IsNullOrEmpty(fl_marketplace)) parametros.Add("fl_marketplace", fl_marketplace, DbType.String, ParameterDirection.Input);

                return GetList<ProdutoServico>("s931w1", CommandType.StoredProcedure, parametros);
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
        /// The lookup sends only cd_categoria_produto_servico, when positive, and cd_idio.
        /// cd_produto_servico is not passed here.
        /// </summary>
        public ProdutoServico SelectKey()
        {
            DynamicParameters parametros = new DynamicParameters();
            try
            {
                parametros.Add("funcao", "K", DbType.String, ParameterDirection.Input);
                if (cd_categoria_produto_servico > 0) parametros.Add("cd_categoria_produto_servico", cd_categoria_produto_servico, DbType.Int32, ParameterDirection.Input);
                if (!string.IsNullOrEmpty(cd_idio)) parametros.Add("cd_idio", cd_idio, DbType.String, ParameterDirection.Input);

                return Get<ProdutoServico>("s931w1", CommandType.StoredProcedure, parametros);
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

        public SqlExecutionRetn Save()
        {
            DynamicParameters parametros = new DynamicParameters();
            try
            {
                // Unlike Select, this call applies no "S" fallback, so whatever funcao holds is
                // sent, including null.
                parametros.Add("funcao", funcao, DbType.String, ParameterDirection.Input);
                if (cd_produto_servico > 0) parametros.Add("cd_produto_servico", cd_produto_servico, DbType.Int32, ParameterDirection.Input);
                if (cd_categoria_produto_servico > 0) parametros.Add("cd_categoria_produto_servico", cd_categoria_produto_servico, DbType.Int32, ParameterDirection.Input);
                if (!string.IsNullOrEmpty(nm_produto_servico)) parametros.Add("nm_produto_servico", nm_produto_servico, DbType.String, ParameterDirection.Input);
                if (!string.IsNullOrEmpty(ds_produto_servico)) parametros.Add("ds_produto_servico", ds_produto_servico, DbType.String, ParameterDirection.Input);
                if (!string.IsNullOrEmpty(fl_status)) parametros.Add("fl_status", fl_status, DbType.String, ParameterDirection.Input);
                if (!string.IsNullOrEmpty(fl_marketplace)) parametros.Add("fl_marketplace", fl_marketplace, DbType.String, ParameterDirection.Input);
                // The string flag becomes a boolean. Exactly "S" gives true, and any other
                // non-empty value such as "N" or lowercase "s" gives false. A null or empty flag
                // is not sent.
                if (!string.IsNullOrEmpty(fl_metragem_obrigatoria)) parametros.Add("fl_metragem_obrigatoria", fl_metragem_obrigatoria == "S", DbType.Boolean, ParameterDirection.Input);
                // These are always bound, so an unset cd_user_manu goes out as 0. ts_user_manu is
                // sent under the name ts_manu_appl.
                parametros.Add("cd_user_manu", cd_user_manu, DbType.Int32, ParameterDirection.Input);
                parametros.Add("ts_manu_appl", ts_user_manu, DbType.String, ParameterDirection.Input);
                parametros.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
                // The returned message is capped by this 255-character output size.
                parametros.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
                parametros.Add("return_id", null, DbType.Int32, ParameterDirection.Output);
                // The language code is bound only when it is set, after the output parameters have
                // been declared.
                if (!string.IsNullOrEmpty(cd_idio)) parametros.Add("cd_idio", cd_idio, DbType.String, ParameterDirection.Input);

                Execute("s931m1", CommandType.StoredProcedure, parametros);

                // The outputs are read after Execute has completed. return_id carries the id that
                // the procedure reports.
                return new SqlExecutionRetn()
                {
                    return_code = parametros.Get<int>("return_code"),
                    return_msgm = parametros.Get<string>("return_msgm"),
                    return_id = parametros.Get<int>("return_id")
                };
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
            finally
            {
                // Dispose runs on both the success path and the failure path.
                Dispose();
            }
        }
    }
}
