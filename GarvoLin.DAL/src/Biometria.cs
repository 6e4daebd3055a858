/*
 * Maps a biometric-record row and reads and writes it through two stored procedures. Select and
 * SelectKey both call s530w1, told apart by the funcao code ("S" for a list, "K" for one row, by
 * default). Save calls s530m1. Each method builds a Dapper parameter set from the instance's own
 * properties, so a caller sets the filter or record fields on an instance first and then calls the
 * method. Zero, null or empty properties are left out of the parameter set, so the procedure uses
 * its own defaults for them. Every method calls Dispose in its finally block, after the result has
 * been read.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;

namespace GarvoLin.DAL
{
    /// <summary>
    /// funcao, pa_tp_filtro, cd_idio and the GetList, Get, Execute and Dispose members come from
    /// the base class. The properties here serve both as query filters and as targets for column
    /// mapping on reads.
    /// </summary>
    public class Biometria : EntidadeBase
    {
        /// <summary>
        /// 1 - Admin / 2 Saúde / 3 Segurança
        /// </summary>
        public int cd_sistema { get; set; }
		
		/// <summary>
		/// cd_registro_biometrico
		/// </summary>
		public int cd_registro_biometrico { get; set; }
		
		/// <summary>
		/// cd_tipo_registro_biometrico
		/// </summary>
		public int cd_tipo_registro_biometrico { get; set; }
		
		/// <summary>
		/// ds_variacao_registro_biometrico
		/// </summary>
		public string ds_variacao_registro_biometrico { get; set; }
		
		/// <summary>
		/// cd_variacao_registro_biometrico
		/// </summary>
		public int cd_variacao_registro_biometrico { get; set; }
		
		/// <summary>
		/// cd_funcionario
		/// </summary>
		public int cd_funcionario { get; set; }
		
		/// <summary>
		/// cd_profissional_saude
		/// </summary>
		public int cd_profissional_saude { get; set; }
		
		/// <summary>
		/// cd_profissional_seguranca
		/// </summary>
		public int cd_profissional_seguranca { get; set; }
		
		/// <summary>
		/// cd_profissional_ambulatorio
		/// </summary>
		public int cd_profissional_ambulatorio { get; set; }
		
		/// <summary>
		/// cd_usuario
		/// </summary>
		public int cd_usuario { get; set; }
		
		/// <summary>
		/// fl_status
		/// </summary>
		public string fl_status { get; set; }

		/// <summary>
		/// Nullable, unlike the other keys. Save never sends it, so it is only filled when a read
		/// returns a column of this name.
		/// </summary>
		public int? cd_user_cadm { get; set; }

        /// <summary>
        /// ts_user_cadm
        /// </summary>
        public DateTime ts_user_cadm { get; set; }

		/// <summary>
		/// Save always sends this value, even when it is null, so the caller should set it before
		/// saving. A null reaches the procedure as a database null.
		/// </summary>
		public int? cd_user_manu { get; set; }

        /// <summary>
        /// ts_user_manu
        /// </summary>
        public DateTime ts_user_manu { get; set; }

        /// <summary>
        /// imagem
        /// </summary>
        public byte[] imagem { get; set; }

        /// <summary>
        /// firData
        /// </summary>
        public byte[] firData { get; set; }

        /// <summary>
        /// Format
        /// </summary>
        public int Format { get; set; }

        /// <summary>
        /// Purpose
        /// </summary>
        public int Purpose { get; set; }

        /// <summary>
        /// DataLength
        /// </summary>
        public int DataLength { get; set; }

        /// <summary>
        /// DataType
        /// </summary>
        public int DataType { get; set; }

        /// <summary>
        /// Length
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Quality
        /// </summary>
        public int Quality { get; set; }

        /// <summary>
        /// Reserved
        /// </summary>
        public int Reserved { get; set; }

        /// <summary>
        /// Version
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Returns the rows matching the filters set on this instance; a filter left at zero or
        /// empty is not sent, so it does not narrow the result. Example: with only cd_funcionario =
        /// 7 set and funcao unset, the procedure receives funcao "S", tp_filtro and cd_funcionario
        /// 7, and nothing else.
        /// </summary>
        public List<Biometria> Select()
        {
            var parameters = new DynamicParameters();
            // An explicit funcao overrides the default "S", so the same method can drive other
            // read modes of s530w1.
            parameters.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", dbType: DbType.String, direction: ParameterDirection.Input);
            // tp_filtro is always sent and is typed as Int16 here, while Estado sends its
            // tp_filtro as Int32.
            parameters.Add("tp_filtro", pa_tp_filtro, dbType: DbType.Int16, direction: ParameterDirection.Input);

            if (cd_registro_biometrico > 0)
                parameters.Add("cd_registro_biometrico", cd_registro_biometrico, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (cd_tipo_registro_biometrico > 0)
			   parameters.Add("cd_tipo_registro_biometrico", cd_tipo_registro_biometrico, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (cd_variacao_registro_biometrico > 0)
			   parameters.Add("cd_variacao_registro_biometrico", cd_variacao_registro_biometrico, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (cd_funcionario > 0)
			   parameters.Add("cd_funcionario", cd_funcionario, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (cd_profissional_saude > 0)
			   parameters.Add("cd_profissional_saude", cd_profissional_saude, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (cd_profissional_seguranca > 0)
			   parameters.Add("cd_profissional_seguranca", cd_profissional_seguranca, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (cd_profissional_ambulatorio > 0)
			   parameters.Add("cd_profissional_ambulatorio", cd_profissional_ambulatorio, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (cd_usuario > 0)
			   parameters.Add("cd_usuario", cd_usuario, dbType: DbType.Int32, direction: ParameterDirection.Input);

            if (cd_sistema > 0)
                parameters.Add("cd_sistema", cd_sistema, dbType: DbType.Int32, direction: ParameterDirection.Input);

            // fl_status follows the same rule with strings: it is sent only when non-empty.
            if (!string.IsNullOrEmpty(fl_status))
			   parameters.Add("fl_status", fl_status, dbType: DbType.String, direction: ParameterDirection.Input);

            try
            {
                // Dispose still runs in the finally block before the caller receives the list.
                return GetList<Biometria>("s530w1", CommandType.StoredProcedure, parameters);
            }
            catch (Exception e)
            {
                // On failure Dispose runs here and again in finally, and the exception is then
                // rethrown to the caller.
                Dispose();
                throw e;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Reads one record by cd_registro_biometrico. Unlike in Select, that key is always sent,
        /// even when it is zero.
        /// </summary>
        public Biometria SelectKey()
        {
            var parameters = new DynamicParameters();
            // The default code here is "K"; a funcao set on the instance replaces it.
            parameters.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "K", dbType: DbType.String, direction: ParameterDirection.Input);
			parameters.Add("cd_registro_biometrico", cd_registro_biometrico, dbType: DbType.Int32, direction: ParameterDirection.Input);

      try
      {
        return Get<Biometria>("s530w1", CommandType.StoredProcedure, parameters);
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
        /// Writes the record through s530m1. funcao is passed exactly as set, with no default, so
        /// the caller chooses the operation. The results come back in three output parameters
        /// rather than in a result set.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            var parameters = new DynamicParameters();
            parameters.Add("funcao", funcao, dbType: DbType.String, direction: ParameterDirection.Input);

			// Every optional field follows the positive-or-non-empty rule, so Save cannot write a
			// zero or empty value into a column. Such a field is simply not sent, and the
			// procedure handles it.
			if (cd_registro_biometrico > 0)
			   parameters.Add("cd_registro_biometrico", cd_registro_biometrico, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (cd_tipo_registro_biometrico > 0)
			   parameters.Add("cd_tipo_registro_biometrico", cd_tipo_registro_biometrico, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (cd_variacao_registro_biometrico > 0)
			   parameters.Add("cd_variacao_registro_biometrico", cd_variacao_registro_biometrico, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (cd_funcionario > 0)
			   parameters.Add("cd_funcionario", cd_funcionario, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (cd_profissional_saude > 0)
			   parameters.Add("cd_profissional_saude", cd_profissional_saude, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (cd_profissional_seguranca > 0)
			   parameters.Add("cd_profissional_seguranca", cd_profissional_seguranca, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (cd_profissional_ambulatorio > 0)
			   parameters.Add("cd_profissional_ambulatorio", cd_profissional_ambulatorio, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (cd_usuario > 0)
			   parameters.Add("cd_usuario", cd_usuario, dbType: DbType.Int32, direction: ParameterDirection.Input);

            if (cd_sistema > 0)
                parameters.Add("cd_sistema", cd_sistema, dbType: DbType.Int32, direction: ParameterDirection.Input);
            
			if (!string.IsNullOrEmpty(fl_status))
			   parameters.Add("fl_status", fl_status, dbType: DbType.String, direction: ParameterDirection.Input);

            // Binary payloads are sent only when they hold at least one byte; a null or empty
            // array is not sent.
            if (imagem != null && imagem.Length > 0)
                parameters.Add("imagem", imagem, dbType: DbType.Binary, direction: ParameterDirection.Input);
			if (firData != null && firData.Length > 0)
			    parameters.Add("firData", firData, dbType: DbType.Binary, direction: ParameterDirection.Input);

			// Format through Version are sent only when positive, like the keys above.
			if (Format > 0)
			   parameters.Add("Format", Format, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (Purpose > 0)
			   parameters.Add("Purpose", Purpose, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (DataLength > 0)
			   parameters.Add("DataLength", DataLength, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (DataType > 0)
			   parameters.Add("DataType", DataType, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (Length > 0)
			   parameters.Add("Length", Length, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (Quality > 0)
			   parameters.Add("Quality", Quality, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (Reserved > 0)
			   parameters.Add("Reserved", Reserved, dbType: DbType.Int32, direction: ParameterDirection.Input);

			if (Version > 0)
			   parameters.Add("Version", Version, dbType: DbType.Int32, direction: ParameterDirection.Input);

			// Only Save sends cd_idio in this class, and only when it is non-empty.
			if (!string.IsNullOrEmpty(cd_idio))
			   parameters.Add("cd_idio", cd_idio, dbType: DbType.String, direction: ParameterDirection.Input);
			
			parameters.Add("cd_user_manu", cd_user_manu, dbType: DbType.Int32, direction: ParameterDirection.Input);
			// return_code and return_id are read back as int, so the procedure must set them:
			// Dapper's Get<int> cannot turn a database null into an int. return_msgm is capped at
			// 255 characters.
			parameters.Add("return_code", direction: ParameterDirection.Output, dbType: DbType.Int32);
            parameters.Add("return_msgm", size: 255, direction: ParameterDirection.Output, dbType: DbType.String);
            parameters.Add("return_id", dbType: DbType.Int32, direction: ParameterDirection.Output);
            
            try
            {
                Execute("s530m1", CommandType.StoredProcedure, parameters);

                // The output values exist only after the procedure has run, so they are read after
                // Execute returns.
                return new SqlExecutionRetn
                {
                    return_code = parameters.Get<int>("return_code"),
                    return_msgm = parameters.Get<string>("return_msgm"),
                    return_id = parameters.Get<int>("return_id"),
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
    }
}
