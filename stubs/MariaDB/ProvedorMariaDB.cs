// Stand-in for the SQL Server ADO.NET provider while the database is the MariaDB stand-in
// (start.sh, garvolin.sql). Registered in the program's App.config under the invariant name
// "GarvoLin.Stubs.MariaDB" and named by the SQL_GARVOLIN connection's providerName.
// It hands every call over to MySqlConnector. The one thing it adds: a SQL Server procedure
// gives a default to each parameter the caller leaves out, a MariaDB procedure has none, so
// before a stored procedure runs, each of its parameters that the call did not send is passed
// as NULL (the procedure body then applies its default). A table-valued parameter (a DataTable,
// Dapper's AsTableValuedParameter) goes as JSON text: an array with one object per row keyed by
// column name, which the procedure reads with JSON_TABLE.
using MySqlConnector;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace GarvoLin.Stubs.MariaDB
{
    public sealed class ProvedorMariaDBFactory : DbProviderFactory
    {
        public static readonly ProvedorMariaDBFactory Instance = new ProvedorMariaDBFactory();

        public override DbConnection CreateConnection() { return new ConexaoMariaDB(); }
    }

    public sealed class ConexaoMariaDB : DbConnection
    {
        internal readonly MySqlConnection Interna = new MySqlConnection();

        public override string ConnectionString { get { return Interna.ConnectionString; } set { Interna.ConnectionString = value; } }
        public override string Database { get { return Interna.Database; } }
        public override string DataSource { get { return Interna.DataSource; } }
        public override string ServerVersion { get { return Interna.ServerVersion; } }
        public override ConnectionState State { get { return Interna.State; } }
        public override void ChangeDatabase(string databaseName) { Interna.ChangeDatabase(databaseName); }
        public override void Close() { Interna.Close(); }
        public override void Open() { Interna.Open(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return Interna.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return new ComandoMariaDB(Interna.CreateCommand(), this); }
        protected override void Dispose(bool disposing) { if (disposing) Interna.Dispose(); base.Dispose(disposing); }
    }

    public sealed class ComandoMariaDB : DbCommand
    {
        private static readonly ConcurrentDictionary<string, MySqlParameter[]> parametrosDasProcedures = new ConcurrentDictionary<string, MySqlParameter[]>();

        private readonly MySqlCommand interno;
        private ConexaoMariaDB conexao;

        internal ComandoMariaDB(MySqlCommand interno, ConexaoMariaDB conexao)
        {
            this.interno = interno;
            this.conexao = conexao;
        }

        public override string CommandText { get { return interno.CommandText; } set { interno.CommandText = value; } }
        public override int CommandTimeout { get { return interno.CommandTimeout; } set { interno.CommandTimeout = value; } }
        public override CommandType CommandType { get { return interno.CommandType; } set { interno.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return interno.UpdatedRowSource; } set { interno.UpdatedRowSource = value; } }
        protected override DbParameterCollection DbParameterCollection { get { return interno.Parameters; } }
        protected override DbTransaction DbTransaction { get { return interno.Transaction; } set { interno.Transaction = (MySqlTransaction)value; } }

        protected override DbConnection DbConnection
        {
            get { return conexao; }
            set { conexao = (ConexaoMariaDB)value; interno.Connection = conexao?.Interna; }
        }

        public override void Cancel() { interno.Cancel(); }
        public override void Prepare() { interno.Prepare(); }
        protected override DbParameter CreateDbParameter() { return interno.CreateParameter(); }

        public override int ExecuteNonQuery() { CompletarParametros(); return interno.ExecuteNonQuery(); }
        public override object ExecuteScalar() { CompletarParametros(); return interno.ExecuteScalar(); }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { CompletarParametros(); return interno.ExecuteReader(behavior); }

        private static string Nome(string parametro) { return parametro.TrimStart('@', '?').ToLowerInvariant(); }

        /// <summary>Adds NULL for each parameter of the procedure that the call left out; tables go as JSON.</summary>
        private void CompletarParametros()
        {
            foreach (var tabela in interno.Parameters.Cast<MySqlParameter>().Where(p => p.Value is DataTable))
            {
                tabela.Value = JsonConvert.SerializeObject(tabela.Value, new JsonSerializerSettings { DateFormatString = "yyyy-MM-dd HH:mm:ss" });
                tabela.MySqlDbType = MySqlDbType.LongText;
            }
            if (CommandType != CommandType.StoredProcedure) return;

            var derivados = parametrosDasProcedures.GetOrAdd(interno.Connection.Database + "." + CommandText, _ =>
            {
                using (var consulta = new MySqlCommand(CommandText, interno.Connection) { CommandType = CommandType.StoredProcedure })
                {
                    MySqlCommandBuilder.DeriveParameters(consulta);
                    return consulta.Parameters.Cast<MySqlParameter>().ToArray();
                }
            });

            var enviados = new HashSet<string>(interno.Parameters.Cast<MySqlParameter>().Select(p => Nome(p.ParameterName)));
            foreach (var derivado in derivados.Where(d => !enviados.Contains(Nome(d.ParameterName))))
                interno.Parameters.Add(new MySqlParameter(Nome(derivado.ParameterName), DBNull.Value) { Direction = derivado.Direction, MySqlDbType = derivado.MySqlDbType });
        }

        protected override void Dispose(bool disposing) { if (disposing) interno.Dispose(); base.Dispose(disposing); }
    }
}
