/*
 * Maps one provider product/service row, keyed by cd_produto_unidade, to stored procedures through
 * Dapper DynamicParameters. Save writes the row and its risk-grade and city child lists through
 * s211m1. SaveProdutosFaltantes calls the same procedure with a smaller parameter set. Select and
 * SelectKey read five result sets from s211w1 and attach the unit, product/service and child lists
 * to each main row in memory. Every database method calls Dispose in its finally block, so each
 * call ends the object's connection work.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using Dapper;

namespace GarvoLin.DAL
{
	public class PrestadorProdutoServico : EntidadeBase
	{
		// Entidade
		public int cd_produto_unidade { get; set; }
		public int cd_produto { get; set; }
		public int cd_produto_servico { get; set; }
		public ProdutoServico ProdutoServico { get; set; }
		public int cd_prestador { get; set; }
		public int cd_unidade { get; set; }
		public string nm_unidade_prestador { get; set; }
		public PrestadorUnidade Unidade { get; set; }
		public int qtd_vidas_min { get; set; }
		public int qtd_vidas_max { get; set; }
		public decimal nr_valor { get; set; }
		public decimal nr_valor_visita { get; set; }
		public string fl_status { get; set; }
		public string ds_status { get; set; }
		public string observacoes { get; set; }
		public int cd_user_manu { get; set; }
		public string ts_user_manu { get; set; }
		/// <summary>
		/// Sent by Save as a table-valued parameter and filled by Select and SelectKey from the
		/// fifth result set.
		/// </summary>
		public List<TabelaPrestadorUnidadeProdutoGrauRisco> TabelaPrestadorUnidadeProdutoGrauRisco { get; set; }
		public List<TabelaPrestadorUnidadeProdutoCidade> TabelaPrestadorUnidadeProdutoCidade { get; set; }

		// Extras
		public int nr_vidas { get; set; }
		public int nr_grau_risco { get; set; }
		public int cd_cidade { get; set; }
		public int cd_estado { get; set; }



		// Save
		public SqlExecutionRetn Save()
		{
			var dp = new DynamicParameters();
			// An empty or null funcao falls back to "IA".
			dp.Add("funcao", string.IsNullOrEmpty(funcao) ? "IA" : funcao, DbType.String);
			dp.Add("cd_produto_unidade", cd_produto_unidade, DbType.Int32);
			dp.Add("cd_produto", cd_produto, DbType.Int32);
			dp.Add("cd_unidade", cd_unidade, DbType.Int32);

			// Both child lists are converted to DataTables so they can travel as table-valued
			// parameters in a single procedure call.
			var tabelaPrestadorUnidadeProdutoGrauRisco = this.ToDataTable(this.TabelaPrestadorUnidadeProdutoGrauRisco);
			var tabelaPrestadorUnidadeProdutoCidade = this.ToDataTable(this.TabelaPrestadorUnidadeProdutoCidade);

			dp.Add("tabela_grau_de_risco", tabelaPrestadorUnidadeProdutoGrauRisco.AsTableValuedParameter());
			dp.Add("tabela_cidade", tabelaPrestadorUnidadeProdutoCidade.AsTableValuedParameter());

			// Zero counts as "not given" for these fields, so the parameter is left out and the
			// procedure's own default applies.
			if (qtd_vidas_min > 0) dp.Add("qtd_vidas_min", qtd_vidas_min, DbType.Int32);
			if (qtd_vidas_max > 0) dp.Add("qtd_vidas_max", qtd_vidas_max, DbType.Int32);
			if (nr_valor > 0) dp.Add("nr_valor", nr_valor, DbType.Decimal);
			// Uses >= rather than >, so a visit value of 0 is still sent, while a negative value
			// is left out.
			if (nr_valor_visita >= 0) dp.Add("nr_valor_visita", nr_valor_visita, DbType.Decimal);
			if (!string.IsNullOrEmpty(observacoes)) dp.Add("observacoes", observacoes, DbType.String);
			// fl_status is always sent, even when null, unlike the optional strings around it.
			dp.Add("fl_status", fl_status, DbType.String);
			if (!string.IsNullOrEmpty(cd_idio)) dp.Add("cd_idio", cd_idio, DbType.String);
			dp.Add("cd_user_manu", cd_user_manu, DbType.Int32);
			// The ts_user_manu property is sent under the parameter name ts_manu_appl.
			dp.Add("ts_manu_appl", ts_user_manu, DbType.String);
			dp.Add("return_code", direction: ParameterDirection.Output, dbType: DbType.Int32);
			// The message output needs an explicit size; text longer than 255 characters cannot
			// come back through it.
			dp.Add("return_msgm", direction: ParameterDirection.Output, dbType: DbType.String, size: 255);
			dp.Add("return_id", direction: ParameterDirection.Output, dbType: DbType.Int32);
			dp.Add("request_id", direction: ParameterDirection.Output, dbType: DbType.Guid);

			try
			{
				Execute("s211m1", CommandType.StoredProcedure, dp);
				// Output values can only be read after Execute has returned.
				return new SqlExecutionRetn
				{
					return_code = dp.Get<int>("return_code"),
					return_msgm = dp.Get<string>("return_msgm"),
					return_id = dp.Get<int>("return_id"),
					request_id = dp.Get<Guid>("request_id")
				};
			}
			catch (Exception) { Dispose(); throw; }
			finally { Dispose(); }
		}

		public SqlExecutionRetn SaveProdutosFaltantes()
		{
			var dp = new DynamicParameters();
			// Unlike Save, funcao is passed as is, with no default, and it is the only way to tell
			// s211m1 which operation to run here.
			dp.Add("funcao", funcao, DbType.String);
			if (cd_produto > 0) dp.Add("cd_produto", cd_produto, DbType.Int32);
			if (cd_cidade > 0) dp.Add("cd_cidade", cd_cidade, DbType.Int32);
			dp.Add("cd_user_manu", cd_user_manu, DbType.Int32);
			dp.Add("ts_manu_appl", ts_user_manu, DbType.String);
			dp.Add("return_code", direction: ParameterDirection.Output, dbType: DbType.Int32);
			dp.Add("return_msgm", direction: ParameterDirection.Output, dbType: DbType.String, size: 255);
			// No request_id output is declared, so the result leaves request_id at its default.
			dp.Add("return_id", direction: ParameterDirection.Output, dbType: DbType.Int32);

			try
			{
				Execute("s211m1", CommandType.StoredProcedure, dp);
				return new SqlExecutionRetn
				{
					return_code = dp.Get<int>("return_code"),
					return_msgm = dp.Get<string>("return_msgm"),
					return_id = dp.Get<int>("return_id"),
				};
			}
			catch (Exception) { Dispose(); throw; }
			finally { Dispose(); }
		}



		// Select
		public List<PrestadorProdutoServico> Select()
		{
			var dynamicParameter = new DynamicParameters();
			// A null or empty funcao falls back to "S". Every filter below is sent only when it is
			// set (> 0 or non-empty), so an object with no filters set sends only funcao.
			dynamicParameter.Add("funcao", string.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String);
			if (cd_produto_unidade > 0) dynamicParameter.Add("cd_produto_unidade", cd_produto_unidade, DbType.Int32);
			if (cd_produto > 0) dynamicParameter.Add("cd_produto", cd_produto, DbType.Int32);
			if (cd_prestador > 0) dynamicParameter.Add("cd_prestador", cd_prestador, DbType.Int32);
			if (cd_unidade > 0) dynamicParameter.Add("cd_unidade", cd_unidade, DbType.Int32);
			if (nr_vidas > 0) dynamicParameter.Add("nr_vidas", nr_vidas, DbType.Int32);
			if (nr_grau_risco > 0) dynamicParameter.Add("nr_grau_risco", nr_grau_risco, DbType.Int32);
			if (cd_estado > 0) dynamicParameter.Add("cd_estado", cd_estado, DbType.Int32);
			if (cd_cidade > 0) dynamicParameter.Add("cd_cidade", cd_cidade, DbType.Int32);
			if (!string.IsNullOrEmpty(fl_status)) dynamicParameter.Add("fl_status", fl_status, DbType.String);
			if (!string.IsNullOrEmpty(cd_idio)) dynamicParameter.Add("cd_idio", cd_idio, DbType.String);

			try
			{
				// The five reader lambdas must follow the procedure's result-set order: main rows,
				// units, products/services, city rows, risk-grade rows.
				var temp = GetMultiple<PrestadorProdutoServico, PrestadorUnidade, ProdutoServico, TabelaPrestadorUnidadeProdutoCidade, TabelaPrestadorUnidadeProdutoGrauRisco>
				("s211w1", CommandType.StoredProcedure, dynamicParameter,
				gr => gr.Read<PrestadorProdutoServico>(), gr => gr.Read<PrestadorUnidade>(), gr => gr.Read<ProdutoServico>(), gr => gr.Read<TabelaPrestadorUnidadeProdutoCidade>(), gr => gr.Read<TabelaPrestadorUnidadeProdutoGrauRisco>());

				var list = temp.Item1.AsList();
				var _unidades = temp.Item2.AsList();
				var _produtoServicos = temp.Item3.AsList();
				var _tabelaPrestadorUnidadeProdutoCidade = temp.Item4.AsList();
				var _tabelaPrestadorUnidadeProdutoGrauRisco = temp.Item5.AsList();

				list.ForEach(s =>
				{
					// SingleOrDefault throws if two units share a cd_unidade, and gives null when
					// none match.
					s.Unidade = _unidades.Where(w => w.cd_unidade == s.cd_unidade).SingleOrDefault();
					// The product/service is matched by comparing its cd_produto_servico with this
					// row's cd_produto.
					s.ProdutoServico = _produtoServicos.Where(w => w.cd_produto_servico == s.cd_produto).SingleOrDefault();
					// Child rows are split by cd_produto_unidade. For example, a row with key 7
					// gets only the city rows whose key is 7, or an empty list if there are none.
					s.TabelaPrestadorUnidadeProdutoCidade = _tabelaPrestadorUnidadeProdutoCidade.Where(w => w.cd_produto_unidade == s.cd_produto_unidade).ToList();
					s.TabelaPrestadorUnidadeProdutoGrauRisco = _tabelaPrestadorUnidadeProdutoGrauRisco.Where(w => w.cd_produto_unidade == s.cd_produto_unidade).ToList();
				});

				return list;

			}
			catch (Exception) { Dispose(); throw; }
			finally { Dispose(); }
		}

		public PrestadorProdutoServico SelectKey()
		{
			var dynamicParameter = new DynamicParameters();
			// funcao is fixed to "K" here, so any value set on the object is ignored.
			dynamicParameter.Add("funcao", "K", DbType.String);
			if (cd_produto_unidade > 0) dynamicParameter.Add("cd_produto_unidade", cd_produto_unidade, DbType.Int32);
			if (!string.IsNullOrEmpty(cd_idio)) dynamicParameter.Add("cd_idio", cd_idio, DbType.String);

			try
			{
				var temp = GetMultiple<PrestadorProdutoServico, PrestadorUnidade, ProdutoServico, TabelaPrestadorUnidadeProdutoCidade, TabelaPrestadorUnidadeProdutoGrauRisco>
				("s211w1", CommandType.StoredProcedure, dynamicParameter,
				gr => gr.Read<PrestadorProdutoServico>(), gr => gr.Read<PrestadorUnidade>(), gr => gr.Read<ProdutoServico>(), gr => gr.Read<TabelaPrestadorUnidadeProdutoCidade>(), gr => gr.Read<TabelaPrestadorUnidadeProdutoGrauRisco>());

				// SingleOrDefault throws if the procedure returns more than one row in any of the
				// first three sets.
				var entity = temp.Item1.SingleOrDefault();
				var _unidade = temp.Item2.SingleOrDefault();
				var _produtoServico = temp.Item3.SingleOrDefault();
				var _tabelaPrestadorUnidadeProdutoCidade = temp.Item4.AsList();
				var _tabelaPrestadorUnidadeProdutoGrauRisco = temp.Item5.AsList();

				if (entity != null)
				{
					entity.Unidade = _unidade;
					entity.ProdutoServico = _produtoServico;
					// The child lists are assigned whole, without filtering by key, so every row
					// in those sets goes to this one entity.
					entity.TabelaPrestadorUnidadeProdutoCidade = _tabelaPrestadorUnidadeProdutoCidade;
					entity.TabelaPrestadorUnidadeProdutoGrauRisco = _tabelaPrestadorUnidadeProdutoGrauRisco;

					return entity;
				}
				else
					return null;

			}
			catch (Exception) { Dispose(); throw; }
			finally { Dispose(); }
		}
	}
}
