/*
 * Reads the risk-grade rows linked to one cd_produto_unidade from s212w1 as a single result set,
 * with no related objects attached.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Dapper;

namespace GarvoLin.DAL
{
	public class PrestadorProdutoServicoGrauRisco : EntidadeBase
	{
		public int cd_produto_unidade { get; set; }
		public int nr_grau_risco { get; set; }
		public int cd_user_manu { get; set; }
		public string ts_user_manu { get; set; }

		public List<PrestadorProdutoServicoGrauRisco> Select()
		{
			var dynamicParameter = new DynamicParameters();
			dynamicParameter.Add("funcao", string.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String);
			// Sent even when 0. funcao falls back to "S" when null or empty.
			dynamicParameter.Add("cd_produto_unidade", cd_produto_unidade, DbType.Int32);
			if (!string.IsNullOrEmpty(cd_idio)) dynamicParameter.Add("cd_idio", cd_idio, DbType.String);

			try
			{
				// Returns the rows as mapped, and Dispose runs afterwards in finally.
				return GetList<PrestadorProdutoServicoGrauRisco>("s212w1", CommandType.StoredProcedure, dynamicParameter);
			}
			catch (Exception) { Dispose(); throw; }
			finally { Dispose(); }
		}
	}
}
