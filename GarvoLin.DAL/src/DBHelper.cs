/*
 * Runs stored procedures (or any command text) through Dapper and returns their results. Every
 * public call opens a fresh connection through AbrirConexao and releases it in a finally block
 * through Dispose, so no connection outlives a call. Results are buffered, so they are fully read
 * before that release. The GetMultiple overloads read several result sets in order through
 * Multiple. ToDataTable shapes a list into a DataTable for a table-valued parameter.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using static Dapper.SqlMapper;

namespace GarvoLin.DAL
{
    /// <summary>
    /// Data access shared by every entity: runs stored procedures through Dapper on the connection
    /// named in the config file. The connection string is stored encrypted, as Conexao reads it,
    /// and the provider comes from the entry's providerName. A connection is opened per call.
    /// </summary>
    public class DBHelper : IDisposable
    {
        /// <summary>
        /// Only the name of the entry is kept. The config file is read on every call, so a missing
        /// or wrong name fails at the first query, not in the constructor.
        /// </summary>
        private readonly string nomeConexao;
        /// <summary>
        /// Calls on one instance share this field. Each call replaces and disposes whatever
        /// connection it holds.
        /// </summary>
        private DbConnection conexao;

        public DBHelper(string nomeConexao)
        {
            this.nomeConexao = nomeConexao;
        }

        /// <summary>
        /// The config value is run through SecurityDb().Decrypt before it becomes the connection
        /// string.
        /// </summary>
        private DbConnection AbrirConexao()
        {
            var config = ConfigurationManager.ConnectionStrings[nomeConexao];
            if (config == null)
                throw new ConfigurationErrorsException("Conexão " + nomeConexao + " não encontrada no arquivo de configuração.");

            // An entry without a providerName falls back to the SqlClient provider.
            var factory = DbProviderFactories.GetFactory(string.IsNullOrEmpty(config.ProviderName) ? "System.Data.SqlClient" : config.ProviderName);
            // Disposes any connection still held in the field before a new one is assigned. On a
            // fresh instance the field is null and this does nothing.
            Dispose();
            conexao = factory.CreateConnection();
            conexao.ConnectionString = new SecurityDb().Decrypt(config.ConnectionString, "<CHAVE_DE_CRIPTOGRAFIA>");
            conexao.Open();
            return conexao;
        }

        private static CommandDefinition Comando(string storedProcedure, CommandType commandType, object parameters)
        {
            // NoCache: Dapper would otherwise reuse the parameter list of an earlier call of the same procedure.
            return new CommandDefinition(storedProcedure, parameters, commandType: commandType, flags: CommandFlags.Buffered | CommandFlags.NoCache);
        }

        /// <summary>
        /// The named argument param matches only the object overload, because this one calls its
        /// parameter parameters. A positional call would bind back to this method and recurse.
        /// </summary>
        public int Execute(string storedProcedure, CommandType commandType, DynamicParameters parameters)
        {
            return Execute(storedProcedure, commandType, param: parameters);
        }

        public int Execute(string storedProcedure, CommandType commandType = CommandType.StoredProcedure, object param = null)
        {
            // Buffered reading in Comando matters here: the finally block closes the connection as
            // soon as the call returns.
            try { return AbrirConexao().Execute(Comando(storedProcedure, commandType, param)); }
            finally { Dispose(); }
        }

        public T Get<T>(string storedProcedure, CommandType commandType, DynamicParameters parameters)
        {
            return Get<T>(storedProcedure, commandType, param: parameters);
        }

        public T Get<T>(string storedProcedure, CommandType commandType = CommandType.StoredProcedure, object param = null)
        {
            // Gives default(T) when the procedure returns no rows, for example null for a class or
            // 0 for an int.
            try { return AbrirConexao().QueryFirstOrDefault<T>(Comando(storedProcedure, commandType, param)); }
            finally { Dispose(); }
        }

        public List<T> GetList<T>(string storedProcedure, CommandType commandType, DynamicParameters parameters)
        {
            return GetList<T>(storedProcedure, commandType, param: parameters);
        }

        public List<T> GetList<T>(string storedProcedure, CommandType commandType = CommandType.StoredProcedure, object param = null)
        {
            // AsList materialises the buffered rows, so the list stays valid after Dispose closes
            // the connection.
            try { return AbrirConexao().Query<T>(Comando(storedProcedure, commandType, param)).AsList(); }
            finally { Dispose(); }
        }

        /// <summary>
        /// The ler callback must finish reading inside the using block. The grid reader is disposed
        /// first and the connection after it, in the finally block.
        /// </summary>
        private TResult Multiple<TResult>(string storedProcedure, CommandType commandType, object parameters, Func<GridReader, TResult> ler)
        {
            try
            {
                using (var gr = AbrirConexao().QueryMultiple(Comando(storedProcedure, commandType, parameters)))
                    return ler(gr);
            }
            finally { Dispose(); }
        }

        public Tuple<IEnumerable<T1>> GetMultiple<T1>(string storedProcedure, CommandType commandType, object parameters,
            Func<GridReader, IEnumerable<T1>> query)
        {
            return Multiple(storedProcedure, commandType, parameters, gr => Tuple.Create(query(gr)));
        }

        public Tuple<IEnumerable<T1>, IEnumerable<T2>> GetMultiple<T1, T2>(string storedProcedure, CommandType commandType, object param,
            Func<GridReader, IEnumerable<T1>> function1, Func<GridReader, IEnumerable<T2>> function2)
        {
            // Tuple.Create evaluates its arguments left to right, so function1 reads the first
            // result set and function2 the second. The readers must follow the order in which the
            // procedure returns its selects. The same holds for every overload below.
            return Multiple(storedProcedure, commandType, param, gr => Tuple.Create(function1(gr), function2(gr)));
        }

        public Tuple<IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>> GetMultiple<T1, T2, T3>(string storedProcedure, CommandType commandType, object parameters,
            Func<GridReader, IEnumerable<T1>> grOne, Func<GridReader, IEnumerable<T2>> grTwo, Func<GridReader, IEnumerable<T3>> grThree)
        {
            return Multiple(storedProcedure, commandType, parameters, gr => Tuple.Create(grOne(gr), grTwo(gr), grThree(gr)));
        }

        public Tuple<IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>, IEnumerable<T4>> GetMultiple<T1, T2, T3, T4>(string storedProcedure, CommandType commandType, object parameters,
            Func<GridReader, IEnumerable<T1>> grOne, Func<GridReader, IEnumerable<T2>> grTwo, Func<GridReader, IEnumerable<T3>> grThree,
            Func<GridReader, IEnumerable<T4>> grFour)
        {
            return Multiple(storedProcedure, commandType, parameters, gr => Tuple.Create(grOne(gr), grTwo(gr), grThree(gr), grFour(gr)));
        }

        public Tuple<IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>, IEnumerable<T4>, IEnumerable<T5>> GetMultiple<T1, T2, T3, T4, T5>(string storedProcedure, CommandType commandType, object parameters,
            Func<GridReader, IEnumerable<T1>> grOne, Func<GridReader, IEnumerable<T2>> grTwo, Func<GridReader, IEnumerable<T3>> grThree,
            Func<GridReader, IEnumerable<T4>> grFour, Func<GridReader, IEnumerable<T5>> grFive)
        {
            return Multiple(storedProcedure, commandType, parameters, gr => Tuple.Create(grOne(gr), grTwo(gr), grThree(gr), grFour(gr), grFive(gr)));
        }

        public Tuple<IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>, IEnumerable<T4>, IEnumerable<T5>, IEnumerable<T6>> GetMultiple<T1, T2, T3, T4, T5, T6>(string storedProcedure, CommandType commandType, object parameters,
            Func<GridReader, IEnumerable<T1>> grOne, Func<GridReader, IEnumerable<T2>> grTwo, Func<GridReader, IEnumerable<T3>> grThree,
            Func<GridReader, IEnumerable<T4>> grFour, Func<GridReader, IEnumerable<T5>> grFive, Func<GridReader, IEnumerable<T6>> grSix)
        {
            return Multiple(storedProcedure, commandType, parameters, gr => Tuple.Create(grOne(gr), grTwo(gr), grThree(gr), grFour(gr), grFive(gr), grSix(gr)));
        }

        public Tuple<IEnumerable<T1>, IEnumerable<T2>, IEnumerable<T3>, IEnumerable<T4>, IEnumerable<T5>, IEnumerable<T6>, IEnumerable<T7>> GetMultiple<T1, T2, T3, T4, T5, T6, T7>(string storedProcedure, CommandType commandType, object parameters,
            Func<GridReader, IEnumerable<T1>> grOne, Func<GridReader, IEnumerable<T2>> grTwo, Func<GridReader, IEnumerable<T3>> grThree,
            Func<GridReader, IEnumerable<T4>> grFour, Func<GridReader, IEnumerable<T5>> grFive, Func<GridReader, IEnumerable<T6>> grSix,
            Func<GridReader, IEnumerable<T7>> grSeven)
        {
            return Multiple(storedProcedure, commandType, parameters, gr => Tuple.Create(grOne(gr), grTwo(gr), grThree(gr), grFour(gr), grFive(gr), grSix(gr), grSeven(gr)));
        }

        /// <summary>
        /// Turns a list into a table for a table-valued parameter: one column per public property
        /// of T, in declaration order, less those that EntidadeBase and DBHelper declare and the
        /// names in columns. The output columns
        /// (return_code, return_msgm, return_id) are left out unless keepOutputParameter is set.
        /// A null list gives an empty table with the same columns.
        /// </summary>
        public DataTable ToDataTable<T>(IEnumerable<T> list, string[] columns = null, bool keepOutputParameter = false)
        {
            // These names are dropped even when columns is null, unless keepOutputParameter is
            // true.
            var saida = new[] { "return_code", "return_msgm", "return_id" };
            var propriedades = TypeDescriptor.GetProperties(typeof(T)).Cast<PropertyDescriptor>()
                .Where(p => p.ComponentType != typeof(EntidadeBase) && p.ComponentType != typeof(DBHelper))
                .Where(p => (columns == null || !columns.Contains(p.Name)) && (keepOutputParameter || !saida.Contains(p.Name)))
                .ToList();

            var table = new DataTable();
            // DataTable columns cannot be Nullable<T>, so an int? property gives an Int32 column.
            // Example: T with Id (int), Qtd (int?) and return_code, and columns = ["Id"], gives
            // one column Qtd of type Int32.
            foreach (var p in propriedades)
                table.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);

            foreach (var item in list ?? Enumerable.Empty<T>())
                table.Rows.Add(propriedades.Select(p => p.GetValue(item) ?? DBNull.Value).ToArray());

            return table;
        }

        public void Dispose()
        {
            // Setting the field to null makes repeated calls harmless. This lets every method call
            // Dispose both before opening a connection and after finishing with it.
            conexao?.Dispose();
            conexao = null;
        }
    }
}
