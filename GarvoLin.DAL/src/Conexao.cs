using System.Data.SqlClient;
using System.Configuration;

namespace GarvoLin.DAL
{
	public class Conexao
	{
		/// <summary>
		/// Esse método retorna uma nova conexão.
		/// </summary>
		/// <returns></returns>
		public static SqlConnection ObterConexao()
		{
			SqlConnection conexao = new SqlConnection();

			SecurityDb securityDb = new SecurityDb();
			// The configured value is stored encrypted and must be decrypted with the same key
			// before SqlClient can use it, and the returned connection is not opened here, so the
			// caller opens and disposes it.
			string strConexao = securityDb.Decrypt(ConfigurationManager.ConnectionStrings["SQL_OPERACIONAL"].ToString(), "<CHAVE_DE_CRIPTOGRAFIA>");
			conexao.ConnectionString = strConexao;

			return conexao;
		}

		/// <summary>
		/// Esse método retorna a string de conexão.
		/// </summary>
		/// <returns></returns>
		public static string ObterStringDeConexao()
		{
            SecurityDb securityDb = new SecurityDb();
            return securityDb.Decrypt(ConfigurationManager.ConnectionStrings["SQL_OPERACIONAL"].ToString(), "<CHAVE_DE_CRIPTOGRAFIA>");
        }

		/// <summary>
		/// Esse método retorna uma transação.
		/// </summary>
		/// <param name="TransacaoParametro"></param>
		/// <returns></returns>
		public static SqlTransaction AbrirTransacao(SqlTransaction TransacaoParametro)
		{
			// A null argument means this call owns the transaction: it opens a new connection and
			// starts a transaction on it, while a transaction that was passed in is returned
			// unchanged so nested calls share it.
			if (TransacaoParametro == null)
			{
				SqlConnection conexao = ObterConexao();
				conexao.Open();
				return conexao.BeginTransaction();
			}
			else
				return TransacaoParametro;
		}

		/// <summary>
		/// Esse método efetua o commit e fecha a conexão.
		/// </summary>
		/// <param name="TransacaoParametro"></param>
		/// <param name="TransacaoInterna"></param>
		public static void FecharTransacao(SqlTransaction TransacaoParametro, SqlTransaction TransacaoInterna)
		{
			// Commit and close only when the caller passed null, meaning AbrirTransacao created
			// the inner transaction; a transaction that was passed in is left open for its owner
			// to finish.
			if (TransacaoParametro == null)
			{
				// The connection is read before Commit, because after a commit the transaction no
				// longer holds its connection and it could not be closed.
				var conexao = TransacaoInterna.Connection;
				TransacaoInterna.Commit();
				conexao.Close();
			}
		}

        /// <summary>
        /// Esse método efetua o rollback e fecha a conexão.
        /// </summary>
        /// <param name="Transacao"></param>
        public static void RollbackTransacao(SqlTransaction Transacao)
        {
            // After a commit or rollback the transaction no longer holds a connection, so this
            // check makes a second rollback call do nothing.
            if(Transacao.Connection != null)
            {
                var conexao = Transacao.Connection;
                Transacao.Rollback();
                conexao.Close();
            }
        }
    }
}
