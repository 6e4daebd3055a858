/*
 * Maps a payment lot and drives three stored procedures through Dapper: s260w1 reads lots, s260m1
 * saves a lot with its exam, service and product rows, and s260m2 updates a lot. The search reads
 * four result sets and links them in memory, from lot to Prestador to Assinatura to responsible
 * users. Save and Update build a DynamicParameters set from the instance's own properties, run the
 * procedure and return its three output values as a SqlExecutionRetn. Each of the three methods
 * ends with base.Dispose in a finally block.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    /// <summary>
    /// The members funcao, cd_idio, GetMultiple, Execute, ToDataTable and Dispose used below are
    /// not declared in this class and come through EntidadeBase.
    /// </summary>
    public class PrestadorLotePagamento : EntidadeBase
    {
        public int cd_lote_pagamento { get; set; }
        public DateTime dt_pagamento { get; set; }
        public int cd_tipo_doc_pagamento { get; set; }
        public int nr_nota_fiscal { get; set; }
        public DateTime dt_emissao_nota_fiscal { get; set; }
        /// <summary>
        /// Both Save and Update send this only when it is not null or empty.
        /// </summary>
        public string fl_status { get; set; }
        /// <summary>
        /// Only Save sends this; Update never passes it.
        /// </summary>
        public decimal valor_fixo { get; set; }
        public decimal pc_tarifa_fechamento { get; set; }
        public decimal valor_tarifa { get; set; }
        public decimal pc_imposto_fechamento { get; set; }
        public decimal valor_imposto { get; set; }
        public decimal valor_recebivel { get; set; }
        public decimal valor_total { get; set; }
        public int nr_servico_recebivel { get; set; }
        public int nr_exame_recebivel { get; set; }
        public int nr_produto_recebivel { get; set; }
        public int cd_prestador { get; set; }
        public int cd_unidade { get; set; }
        /// <summary>
        /// Save and Update send this only when it is not Guid.Empty, and they send
        /// cd_lote_pagamento only when it is above zero.
        /// </summary>
        public Guid guid_lote_pagamento { get; set; }

        // CAMPOS DE AUDITORIA
        public int cd_user_manu { get; set; }
        /// <summary>
        /// Both Save and Update send this under the parameter name ts_manu_appl, not ts_user_manu.
        /// </summary>
        public string ts_user_manu { get; set; }

        //Privados
        public string nm_usuario { get; set; }
        public string nm_prestador { get; set; }
        public string ds_observacao { get;  set; }
        public DateTime dt_inicio { get;  set; }
        public DateTime dt_final { get; set; }

        /// <summary>
        /// Save converts this list with ToDataTable and sends it as the table-valued parameter
        /// tabela_exame_lote.
        /// </summary>
        public List<TabelaExames> TabelaExames { get; set; }

        /// <summary>
        /// Save sends this as the table-valued parameter tabela_servico_lote.
        /// </summary>
        public List<TabelaServicos> TabelaServicos { get; set; }

        /// <summary>
        /// Save sends this as the table-valued parameter tabela_produto_lote.
        /// </summary>
        public List<TabelaProdutos> TabelaProdutos { get; set; }

        /// <summary>
        /// The search fills this with the Prestador whose cd_prestador matches. It stays null when
        /// none matches.
        /// </summary>
        public Prestador Prestador { get; set; }



        /// <summary>
        ///     Método para listar os lotes pendentes de dados bancários
        /// </summary>
        /// <returns></returns>
        public List<PrestadorLotePagamento> BuscaPrestadorLotePagamentoPendenteDadosBancarios()
        {
            // funcao falls back to S when the base value is null or empty. cd_prestador is passed
            // only when it is above zero, so zero sends no prestador parameter at all.
            var _Parametros = new DynamicParameters();

            _Parametros.Add("funcao", string.IsNullOrEmpty(base.funcao) ? "S" : base.funcao, DbType.String);
            if (cd_prestador > 0) _Parametros.Add("cd_prestador", cd_prestador, DbType.Int32);

            try
            {
                // The readers consume the result sets of s260w1 in order, so the procedure must
                // return lots, prestadores, assinaturas and usuarios in exactly this sequence. The
                // true argument asks Dapper to buffer each set.
                var retorno = GetMultiple<PrestadorLotePagamento, Prestador, Assinatura, Usuario>("s260w1", CommandType.StoredProcedure, _Parametros,
                        (gr) => gr.Read<PrestadorLotePagamento > (true),
                        (gr) => gr.Read<Prestador>(true),
                        (gr) => gr.Read<Assinatura>(true),
                        (gr) => gr.Read<Usuario>(true));
                List < PrestadorLotePagamento > _lista = retorno.Item1.AsList<PrestadorLotePagamento>();
                List<Prestador> _prestadores = retorno.Item2.AsList();
                List<Assinatura> _assinaturas = retorno.Item3.AsList();
                List<Usuario> _usuarios = retorno.Item4.AsList();


                // Each Assinatura gets every Usuario with the same cd_assinatura, which may be an
                // empty list. The next step searches these lists, so this step must run first.
                _assinaturas.ForEach(s =>
                {
                    s.UsuariosResponsaveis = _usuarios.Where(w => w.cd_assinatura == s.cd_assinatura).ToList();
                });

                _prestadores.ForEach(s =>
                {
                    // A prestador takes the one Assinatura that has a responsible user with its
                    // cd_prestador. If none matches it gets null, and if two match,
                    // SingleOrDefault throws and the catch rethrows. Example: if the users of
                    // assinatura 7 include cd_prestador 12, prestador 12 gets assinatura 7.
                    s.Assinatura = _assinaturas.Where(w => w.UsuariosResponsaveis.Any(a => a.cd_prestador == s.cd_prestador)).SingleOrDefault();
                });

                _lista.ForEach(s =>
                {
                    // Each lot gets the prestador with an equal cd_prestador. A duplicate
                    // cd_prestador in the second result set makes SingleOrDefault throw.
                    s.Prestador = _prestadores.Where(w => w.cd_prestador == s.cd_prestador).SingleOrDefault();
                });
                               
                return _lista;
            }
            catch (Exception ex)
            {
                base.Dispose();
                throw;
            }
            finally
            {
                // This runs after the return or the rethrow, so base.Dispose ends every call,
                // whether it succeeds or fails.
                base.Dispose();
            }
        }

        /// <summary>
        ///     Grava o lote de pagamento com seus exames, serviços e produtos
        ///     s260m1
        /// </summary>
        /// <returns></returns>
        public SqlExecutionRetn Save()
        {
            // Unlike the search, Save passes funcao as it is, with no S fallback.
            DynamicParameters _Parametros = new DynamicParameters();
            _Parametros.Add("funcao",                                       funcao,                         DbType.String);
            if(cd_lote_pagamento > 0)
            _Parametros.Add("cd_lote_pagamento",                            cd_lote_pagamento,              DbType.Int32);
            if(guid_lote_pagamento != Guid.Empty)
            _Parametros.Add("guid_lote_pagamento",                          guid_lote_pagamento,            DbType.Guid);
            if(!string.IsNullOrEmpty(fl_status))
            _Parametros.Add("fl_status",                                    fl_status,                      DbType.String);
            // All three lists are converted with keepOutputParameter true, and the resulting
            // tables go to s260m1 as table-valued parameters.
            DataTable _ExamesLote =  ToDataTable(this.TabelaExames, keepOutputParameter:true);
            DataTable _ServicosLote =   ToDataTable(this.TabelaServicos, keepOutputParameter: true);
            DataTable _ProdutosLote =   ToDataTable(this.TabelaProdutos, keepOutputParameter: true);
            _Parametros.Add("tabela_exame_lote", _ExamesLote.AsTableValuedParameter());
            _Parametros.Add("tabela_servico_lote", _ServicosLote.AsTableValuedParameter());
            _Parametros.Add("tabela_produto_lote", _ProdutosLote.AsTableValuedParameter());
            // Save always sends counts, amounts and rates, zeros included, whereas Update skips
            // zeros.
            _Parametros.Add("nr_exame_recebivel",                           nr_exame_recebivel,             DbType.Int32);
            _Parametros.Add("nr_servico_recebivel",                         nr_servico_recebivel,           DbType.Int32);
            _Parametros.Add("nr_produto_recebivel",                         nr_produto_recebivel,           DbType.Int32);
            _Parametros.Add("valor_fixo",                                   valor_fixo,                     DbType.Decimal);
            _Parametros.Add("valor_recebivel",                              valor_recebivel,                DbType.Decimal);
            _Parametros.Add("valor_tarifa",                                 valor_tarifa,                   DbType.Decimal);
            _Parametros.Add("valor_imposto",                                valor_imposto,                  DbType.Decimal);
            _Parametros.Add("valor_total",                                  valor_total,                    DbType.Decimal);
            _Parametros.Add("pc_tarifa_fechamento",                         pc_tarifa_fechamento,           DbType.Decimal);
            _Parametros.Add("pc_imposto_fechamento",                        pc_imposto_fechamento,          DbType.Decimal);
            // cd_prestador and cd_unidade are sent only when they are above zero.
            if (cd_prestador > 0)
            _Parametros.Add("cd_prestador",                                 cd_prestador,                   DbType.Int32);
            if (cd_unidade > 0)
            _Parametros.Add("cd_unidade",                                   cd_unidade,                     DbType.Int32);
            _Parametros.Add("cd_user_manu",                                 cd_user_manu,                   DbType.Int32);
            _Parametros.Add("ts_manu_appl",                                 ts_user_manu,                   DbType.String);
            if (!string.IsNullOrEmpty(cd_idio))
            _Parametros.Add("cd_idio",                                      cd_idio,                        DbType.String);
            // The three outputs must be declared before Execute so the procedure can fill them.
            // return_msgm is sized at 255 characters.
            _Parametros.Add("return_code",                                  null,                           DbType.Int32,         ParameterDirection.Output);
            _Parametros.Add("return_msgm",                                  null,                           DbType.String,        ParameterDirection.Output,      255);
            _Parametros.Add("return_id",                                    null,                           DbType.Int32,         ParameterDirection.Output);
            try
            {
                // This runs s260m1, and the outputs are then read back from the same
                // DynamicParameters instance.
                this.Execute("s260m1", CommandType.StoredProcedure, _Parametros);

                return new SqlExecutionRetn()
                {
                    return_code = _Parametros.Get<int>("return_code"),
                    return_msgm = _Parametros.Get<string>("return_msgm"),
                    return_id = _Parametros.Get<int>("return_id")
                };
            }
            catch (Exception ex)
            {
                base.Dispose();
                throw;
            }
            finally
            {
                base.Dispose();
            }


        }

        ///<summary>
        ///     Atualiza os status dos lotes de pagamentos
        ///     s260m2
        /// </summary> 
        public SqlExecutionRetn Update()
        {
            // Each optional value below is sent only when it is set: numbers above zero, dates
            // other than DateTime.MinValue, and strings that are not null or empty. For example,
            // with valor_tarifa 0 and valor_total 150, only valor_total is sent.
            DynamicParameters _Parametros = new DynamicParameters();
            _Parametros.Add("funcao",                                       funcao,                         DbType.String);
            if (cd_lote_pagamento > 0)
                _Parametros.Add("cd_lote_pagamento",                        cd_lote_pagamento,              DbType.Int32);
            if (guid_lote_pagamento != Guid.Empty)
            _Parametros.Add("guid_lote_pagamento",                          guid_lote_pagamento,            DbType.Guid);
            if(!string.IsNullOrEmpty(fl_status))
            _Parametros.Add("fl_status",                                    fl_status,                      DbType.String);
            if (nr_exame_recebivel > 0)
            _Parametros.Add("nr_exame_recebivel",                           nr_exame_recebivel,             DbType.Int32);
            if (nr_servico_recebivel > 0)
            _Parametros.Add("nr_servico_recebivel",                         nr_servico_recebivel,           DbType.Int32);
            if (nr_produto_recebivel > 0)
            _Parametros.Add("nr_produto_recebivel",                         nr_produto_recebivel,           DbType.Int32);
            if (valor_recebivel > 0)
            _Parametros.Add("valor_recebivel",                              valor_recebivel,                DbType.Decimal);
            if (valor_tarifa > 0)
            _Parametros.Add("valor_tarifa",                                 valor_tarifa,                   DbType.Decimal);
            if (valor_imposto > 0)
            _Parametros.Add("valor_imposto",                                valor_imposto,                  DbType.Decimal);
            if (valor_total > 0)
            _Parametros.Add("valor_total",                                  valor_total,                    DbType.Decimal);
            if (pc_tarifa_fechamento > 0)
            _Parametros.Add("pc_tarifa_fechamento",                         pc_tarifa_fechamento,           DbType.Decimal);
            if (pc_imposto_fechamento > 0)
            _Parametros.Add("pc_imposto_fechamento",                        pc_imposto_fechamento,          DbType.Decimal);
            if (cd_tipo_doc_pagamento > 0)
            _Parametros.Add("cd_tipo_doc_pagamento",                        cd_tipo_doc_pagamento,          DbType.Int32);
            if (nr_nota_fiscal > 0)
            _Parametros.Add("nr_nota_fiscal",                               nr_nota_fiscal,                 DbType.Int32);
            // Only Update sends dt_emissao_nota_fiscal and dt_pagamento, and only when they are
            // not MinValue.
            if (dt_emissao_nota_fiscal != DateTime.MinValue)
            _Parametros.Add("dt_emissao_nota_fiscal",                       dt_emissao_nota_fiscal,         DbType.DateTime);
            if (dt_pagamento != DateTime.MinValue)
            _Parametros.Add("dt_pagamento",                                 dt_pagamento,                   DbType.DateTime);
            if(!string.IsNullOrEmpty(ds_observacao))
            _Parametros.Add("ds_observacao",                                ds_observacao,                  DbType.String);
            if (cd_prestador > 0)
            _Parametros.Add("cd_prestador",                                 cd_prestador,                   DbType.Int32);
            if (cd_unidade > 0)
            _Parametros.Add("cd_unidade",                                   cd_unidade,                     DbType.Int32);
            // cd_user_manu and ts_manu_appl are always sent, even when they are zero or null.
            _Parametros.Add("cd_user_manu",                                 cd_user_manu,                   DbType.Int32);
            _Parametros.Add("ts_manu_appl",                                 ts_user_manu,                   DbType.String);
            if (!string.IsNullOrEmpty(cd_idio))
            _Parametros.Add("cd_idio",                                      cd_idio,                        DbType.String);
            _Parametros.Add("return_code",                                  null,                           DbType.Int32,         ParameterDirection.Output);
            _Parametros.Add("return_msgm",                                  null,                           DbType.String,        ParameterDirection.Output,      255);
            _Parametros.Add("return_id",                                    null,                           DbType.Int32,         ParameterDirection.Output);

            try
            {
                // Output handling is the same as in Save, but the procedure is s260m2.
                this.Execute("s260m2", CommandType.StoredProcedure, _Parametros);

                return new SqlExecutionRetn()
                {
                    return_code = _Parametros.Get<int>("return_code"),
                    return_msgm = _Parametros.Get<string>("return_msgm"),
                    return_id = _Parametros.Get<int>("return_id")
                };
            }
            catch (Exception ex)
            {
                base.Dispose();
                throw;
            }
            finally
            {
                base.Dispose();
            }
        }
    }
}
