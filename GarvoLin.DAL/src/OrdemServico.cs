/*
 * Reads and writes service orders through two stored procedures, s037m1 for saves and s037w1 for
 * queries, using Dapper parameters built from the object's own properties. Save sends the
 * filled-in fields and returns the procedure's output code, message and id. Select and SelectKey
 * read three result sets in a fixed order (orders, their service items, provider units) and attach
 * the items and unit to each order. Every method calls Dispose before returning or rethrowing.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class OrdemServico : EntidadeBase
    {
        public int cd_os { get; set; }
        public int cd_pedido { get; set; }
        public Guid guid_os { get; set; }
        public decimal valor { get; set; }
        public int cd_prestador { get; set; }
        public int cd_unidade_prestador { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public int? nr_nota_atendimento { get; set; }
        public string ds_comentario { get; set; }

        public List<OrdemServicoItem> Servicos { get; set; }
        public PrestadorUnidade UnidadePrestador { get; set; }

        public SqlExecutionRetn Save()
        {
            var _parm = new DynamicParameters();
            _parm.Add("funcao", funcao, DbType.String);

            // Optional fields are sent only when positive or non-empty, so a zero amount, a null
            // note number or an empty comment never reaches the procedure as a value.
            if (cd_os > 0)
                _parm.Add("cd_os", cd_os, DbType.Int32);

            if (cd_unidade_prestador > 0)
                _parm.Add("cd_unidade_prestador", cd_unidade_prestador, DbType.Int32);

            if (valor > 0)
                _parm.Add("valor", valor, DbType.Decimal);

            if (!string.IsNullOrEmpty(fl_status))
                _parm.Add("fl_status", fl_status, DbType.String);

            // A null nr_nota_atendimento compares as false against 0, so it is left out like zero.
            if (nr_nota_atendimento > 0)
                _parm.Add("nr_nota_atendimento", nr_nota_atendimento, DbType.Int32);

            if (!string.IsNullOrEmpty(ds_comentario))
                _parm.Add("ds_comentario", ds_comentario, DbType.String);

            // The user id is always sent, and the timestamp is sent under the name ts_manu_appl
            // rather than its property name.
            _parm.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            _parm.Add("ts_manu_appl", ts_user_manu, DbType.String);
            _parm.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
            // The message output needs an explicit size of 255; Dapper cannot size an output
            // string that starts as null.
            _parm.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
            _parm.Add("return_id", null, DbType.Int32, ParameterDirection.Output);

            try
            {
                Execute("s037m1", CommandType.StoredProcedure, _parm);

                // Output values are only available after Execute has run the procedure.
                return new SqlExecutionRetn
                {
                    return_code = _parm.Get<Int32>("return_code"),
                    return_msgm = _parm.Get<String>("return_msgm"),
                    return_id = _parm.Get<Int32>("return_id")
                };
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
            finally
            {
                // Dispose runs here whether the call succeeded or threw.
                Dispose();
            }
        }

        public List<OrdemServico> Select()
        {
            var _parm = new DynamicParameters();
            // An empty funcao falls back to "S".
            _parm.Add("funcao", !string.IsNullOrEmpty(this.funcao) ? this.funcao : "S", DbType.String);
            if (cd_pedido > 0)
                _parm.Add("cd_pedido", cd_pedido, DbType.Int32);
            if (cd_os > 0)
                _parm.Add("cd_os", cd_os, DbType.Int32);
            if (cd_prestador > 0)
                _parm.Add("cd_prestador", cd_prestador, DbType.Int32);
            // The procedure's parameter name for the unit is cd_prestador_unidade, unlike the
            // cd_unidade_prestador used by Save.
            if (cd_unidade_prestador > 0)
                _parm.Add("cd_prestador_unidade", cd_unidade_prestador, DbType.Int32);
            if (!string.IsNullOrEmpty(fl_status))
                _parm.Add("fl_status", fl_status, DbType.String);
            if (pa_PageSize > 0)
                _parm.Add("PageSize", pa_PageSize, DbType.Int32);
            if (pa_PageNumber > 0)
                _parm.Add("PageNumber", pa_PageNumber, DbType.Int32);

            try
            {
                // The three readers must match the order in which s037w1 returns its result sets;
                // true asks Dapper to buffer each set.
                var _resultado = GetMultiple<OrdemServico, OrdemServicoItem, PrestadorUnidade>(storedProcedure: "s037w1",
                    commandType: CommandType.StoredProcedure,
                    parameters: _parm,
                    grOne: gr => gr.Read<OrdemServico>(true),
                    grTwo: gr => gr.Read<OrdemServicoItem>(true),
                    grThree: gr => gr.Read<PrestadorUnidade>(true));

                var _ret = _resultado.Item1.AsList();
                List<OrdemServicoItem> _items = _resultado.Item2.AsList();
                List<PrestadorUnidade> _prestadores = _resultado.Item3.AsList();

                // Items are matched to orders by cd_os: for orders 10 and 11 and items with cd_os
                // 10, 10 and 11, order 10 gets two items and order 11 gets one. An order with no
                // matching unit gets a null UnidadePrestador.
                _ret.ForEach(s =>
                {
                    s.Servicos = _items.Where(w => w.cd_os == s.cd_os).ToList();
                    s.UnidadePrestador = _prestadores.FirstOrDefault(w => w.cd_unidade == s.cd_unidade_prestador);
                });

                return _ret;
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

        public OrdemServico SelectKey()
        {
            var _parm = new DynamicParameters();
            // Key lookup always uses funcao "K"; guid_os, cd_os and cd_prestador narrow it, each
            // only when set.
            _parm.Add("funcao", "K", DbType.String);
            if (guid_os != Guid.Empty)
                _parm.Add("guid_os", guid_os, DbType.Guid);
            if (cd_os > 0)
                _parm.Add("cd_os", cd_os, DbType.Int32);
            if (cd_prestador > 0)
                _parm.Add("cd_prestador", cd_prestador, DbType.Int32);

            try
            {
                var _resultado = GetMultiple<OrdemServico, OrdemServicoItem, PrestadorUnidade>(storedProcedure: "s037w1",
                    commandType: CommandType.StoredProcedure,
                    parameters: _parm,
                    grOne: gr => gr.Read<OrdemServico>(true),
                    grTwo: gr => gr.Read<OrdemServicoItem>(true),
                    grThree: gr => gr.Read<PrestadorUnidade>(true));

                // SingleOrDefault returns null for no row and throws if the procedure returns more
                // than one order.
                var _ret = _resultado.Item1.SingleOrDefault();

                if (_ret == null)
                    return null;

                // All returned items are attached without filtering by cd_os, which assumes the
                // set belongs to this one order.
                _ret.Servicos = _resultado.Item2.AsList();
                // More than one unit row here would make SingleOrDefault throw.
                _ret.UnidadePrestador = _resultado.Item3.SingleOrDefault();
                return _ret;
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
