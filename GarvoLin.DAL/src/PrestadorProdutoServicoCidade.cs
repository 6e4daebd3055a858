/*
 * Reads the city rows linked to one cd_produto_unidade from s213w1 and attaches to each the
 * matching Cidade from a second result set.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using Dapper;

namespace GarvoLin.DAL
{
	public class PrestadorProdutoServicoCidade : EntidadeBase
	{
		public int cd_produto_unidade { get; set; }
		public int cd_cidade { get; set; }
		public Cidade Cidade { get; set; }
		public int cd_user_manu { get; set; }
		public string ts_user_manu { get; set; }

		public List<PrestadorProdutoServicoCidade> Select()
		{
			var dynamicParameter = new DynamicParameters();
			dynamicParameter.Add("funcao", string.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String);
			// cd_produto_unidade is always sent, including 0, unlike the optional filters in the
			// other selects.
			dynamicParameter.Add("cd_produto_unidade", cd_produto_unidade, DbType.Int32);
			if (!string.IsNullOrEmpty(cd_idio)) dynamicParameter.Add("cd_idio", cd_idio, DbType.String);

			try
			{
				// The reader lambdas must follow the order of s213w1's result sets: link rows,
				// then cities.
				var temp = GetMultiple<PrestadorProdutoServicoCidade, Cidade>
				("s213w1", CommandType.StoredProcedure, dynamicParameter,
				gr => gr.Read<PrestadorProdutoServicoCidade>(), gr => gr.Read<Cidade>());

				var list = temp.Item1.AsList();
				var _cidades = temp.Item2.AsList();

				list.ForEach(s =>
				{
					// FirstOrDefault keeps the first city when keys repeat, and leaves Cidade null
					// when none match.
					s.Cidade = _cidades.Where(w => w.cd_cidade == s.cd_cidade).FirstOrDefault();
				});

				return list;
			}
			catch (Exception) { Dispose(); throw; }
			finally { Dispose(); }
		}
	}
}
