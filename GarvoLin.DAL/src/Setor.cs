/*
 * Represents a sector record and reads or writes it through two stored procedures, s006w1 for
 * queries and s006m1 for changes. The three query methods build a DynamicParameters set from the
 * instance's own properties, adding each filter only when it holds a value, and send a function
 * code that falls back to S, K or C when the inherited funcao is empty. Save sends funcao as given
 * with the editable fields and copies four output parameters into a SqlExecutionRetn. Every method
 * calls the inherited Dispose when it ends, whether it returned or threw.
 */
using Dapper;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using static Dapper.SqlMapper;

namespace GarvoLin.DAL
{
    #region Setor Dominio
    public class Setor : EntidadeBase
    {
        public int cd_setor { get; set; }
        public int cd_empresa { get; set; }
        /// <summary>
        /// Names and descriptions such as nm_empresa, nm_grupo, ds_status and the ds_tipo_* texts
        /// come back from reads only; Save never sends them.
        /// </summary>
        public string nm_empresa { get; set; }
        public int cd_grupo { get; set; }
        public string nm_grupo { get; set; }
        public string nr_cnpj { get; set; }
        public int cd_unidade { get; set; }
        public string nm_setor { get; set; }
        public string ds_setor { get; set; }
        public string cd_centro_custo { get; set; }
        public string cd_interno_setor { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string fl_ds_setor_esocial { get; set; }
        public string ds_setor_esocial { get; set; }
        public int cd_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        /// <summary>
        /// The audit timestamps are strings here rather than DateTime, so they pass through to and
        /// from the procedures as text.
        /// </summary>
        public string ts_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string nm_user_manu { get; set; }
        public string ts_user_manu { get; set; }
        public int cd_assinatura { get; set; }
        public string fl_edificacao { get; set; }
        /// <summary>
        /// A null building code means nothing is chosen; in Save a null compares as not greater
        /// than zero, so it is left out just like a zero.
        /// </summary>
        public int? cd_tipo_edificacao { get; set; }
        public string ds_tipo_edificacao { get; set; }
        public int? cd_tipo_fechamento { get; set; }
        public string ds_tipo_fechamento { get; set; }
        public int? cd_tipo_piso { get; set; }
        public string ds_tipo_piso { get; set; }
        public int? cd_tipo_iluminacao { get; set; }
        public string ds_tipo_iluminacao { get; set; }
        public int? cd_tipo_ventilacao { get; set; }
        public string ds_tipo_ventilacao { get; set; }
        public int? cd_tipo_cobertura { get; set; }
        public string ds_tipo_cobertura { get; set; }
        public decimal? nr_metro_quadrado { get; set; }
        public decimal? nr_altura_pe_direito { get; set; }

        public List<Setor> Select()
        {
            var dbArgs = new DynamicParameters();
            // Each filter is added only when it is positive or non-empty, so zero or an empty
            // string means no filter, not a search for zero; for example cd_empresa 5 with every
            // other field unset sends only funcao S and cd_empresa 5.
            dbArgs.Add("funcao", String.IsNullOrEmpty(this.funcao) ? "S" : this.funcao);
            if (this.cd_setor > 0) dbArgs.Add("cd_setor", this.cd_setor);
            if (this.cd_unidade > 0) dbArgs.Add("cd_unidade", this.cd_unidade);
            if (this.cd_empresa > 0) dbArgs.Add("cd_empresa", this.cd_empresa);
            if (this.cd_grupo > 0) dbArgs.Add("cd_grupo", this.cd_grupo);
            if (!String.IsNullOrEmpty(this.nr_cnpj)) dbArgs.Add("nr_cnpj", this.nr_cnpj);
            if (this.cd_assinatura > 0) dbArgs.Add("cd_assinatura", this.cd_assinatura);
            if (!String.IsNullOrEmpty(this.nm_setor)) dbArgs.Add("nm_setor", this.nm_setor);
            if (!String.IsNullOrEmpty(this.cd_interno_setor)) dbArgs.Add("cd_interno_setor", this.cd_interno_setor);
            if (!String.IsNullOrEmpty(this.fl_status)) dbArgs.Add("fl_status", this.fl_status);
            // The paging and filter-type values come from the base class and are sent only when
            // positive, so leaving them at zero sends no paging parameters.
            if (this.pa_PageSize > 0) dbArgs.Add("PageSize", this.pa_PageSize);
            if (this.pa_PageNumber > 0) dbArgs.Add("PageNumber", this.pa_PageNumber);
            if (this.pa_tp_filtro > 0) dbArgs.Add("tp_filtro", this.pa_tp_filtro);
            if (!String.IsNullOrEmpty(this.cd_idio)) dbArgs.Add("cd_idio", this.cd_idio);

            try
            {
                // The reader function maps one result grid to Setor rows; Item1 carries that
                // sequence and AsList turns it into the returned list.
                return GetMultiple<Setor>("s006w1", CommandType.StoredProcedure, dbArgs,
                        gr => gr.Read<Setor>()).Item1.AsList<Setor>();
            }
            catch (Exception)
            {
                // The bare throw rethrows the original exception with its stack trace after
                // Dispose runs; the finally block then runs Dispose again.
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        public Setor SelectKey()
        {
            var dbArgs = new DynamicParameters();
            // The key lookup sends only the four identifying fields, and FirstOrDefault returns
            // null when no row matches and the first row when several do.
            dbArgs.Add("funcao", String.IsNullOrEmpty(this.funcao) ? "K" : this.funcao);
            if (this.cd_setor > 0) dbArgs.Add("cd_setor", this.cd_setor);
            if (!String.IsNullOrEmpty(this.cd_interno_setor)) dbArgs.Add("cd_interno_setor", this.cd_interno_setor);
            if (this.cd_empresa > 0) dbArgs.Add("cd_empresa", this.cd_empresa);
            if (this.cd_assinatura > 0) dbArgs.Add("cd_assinatura", this.cd_assinatura);

            try
            {
                return GetMultiple<Setor>("s006w1", CommandType.StoredProcedure, dbArgs,
                        gr => gr.Read<Setor>()).Item1.FirstOrDefault();
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        public List<Setor> SelectCombo()
        {
            var dbArgs = new DynamicParameters();
            // The combo query uses code C and a smaller set of filters than Select: setor,
            // unidade, empresa, status and language.
            dbArgs.Add("funcao", String.IsNullOrEmpty(this.funcao) ? "C" : this.funcao);
            if (this.cd_setor > 0) dbArgs.Add("cd_setor", this.cd_setor);
            if (this.cd_unidade > 0) dbArgs.Add("cd_unidade", this.cd_unidade);
            if (this.cd_empresa > 0) dbArgs.Add("cd_empresa", this.cd_empresa);
            if (!String.IsNullOrEmpty(this.fl_status)) dbArgs.Add("fl_status", this.fl_status);
            if (!String.IsNullOrEmpty(this.cd_idio)) dbArgs.Add("cd_idio", this.cd_idio);

            try
            {
                return GetMultiple<Setor>("s006w1", CommandType.StoredProcedure, dbArgs,
                        gr => gr.Read<Setor>()).Item1.AsList<Setor>();
            }
            catch (Exception)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        public SqlExecutionRetn Save()
        {
            var dbArgs = new DynamicParameters();

            // Unlike the reads, funcao has no fallback here, so the caller must set it to choose
            // the operation the procedure performs.
            dbArgs.Add("funcao", this.funcao);
            if (this.cd_empresa > 0) dbArgs.Add("cd_empresa", this.cd_empresa);
            if (this.cd_setor > 0) dbArgs.Add("cd_setor", this.cd_setor);
            if (!String.IsNullOrEmpty(this.nm_setor)) dbArgs.Add("nm_setor", this.nm_setor);
            if (!String.IsNullOrEmpty(this.ds_setor)) dbArgs.Add("ds_setor", this.ds_setor);
            if (!String.IsNullOrEmpty(this.cd_interno_setor)) dbArgs.Add("cd_interno_setor", this.cd_interno_setor);
            if (!String.IsNullOrEmpty(this.fl_status)) dbArgs.Add("fl_status", this.fl_status);
            if (!String.IsNullOrEmpty(this.fl_ds_setor_esocial)) dbArgs.Add("fl_ds_setor_esocial", this.fl_ds_setor_esocial);
            // Area and ceiling height are sent only when above zero; a zero, negative or null
            // value is not sent at all.
            if (this.nr_altura_pe_direito > 0) dbArgs.Add("nr_altura_pe_direito", this.nr_altura_pe_direito);
            if (this.nr_metro_quadrado > 0) dbArgs.Add("nr_metro_quadrado", this.nr_metro_quadrado);

            if (this.cd_tipo_edificacao > 0) dbArgs.Add("cd_tipo_edificacao", this.cd_tipo_edificacao);
            if (this.cd_tipo_fechamento > 0) dbArgs.Add("cd_tipo_fechamento", this.cd_tipo_fechamento);
            if (this.cd_tipo_piso > 0) dbArgs.Add("cd_tipo_piso", this.cd_tipo_piso);
            if (this.cd_tipo_iluminacao > 0) dbArgs.Add("cd_tipo_iluminacao", this.cd_tipo_iluminacao);
            if (this.cd_tipo_ventilacao > 0) dbArgs.Add("cd_tipo_ventilacao", this.cd_tipo_ventilacao);
            if (this.cd_tipo_cobertura > 0) dbArgs.Add("cd_tipo_cobertura", this.cd_tipo_cobertura);

            if (this.cd_user_manu > 0) dbArgs.Add("cd_user_manu", this.cd_user_manu);
            // The maintenance timestamp travels under the procedure parameter name ts_manu_appl,
            // not the property name.
            if (!String.IsNullOrEmpty(this.ts_user_manu)) dbArgs.Add("ts_manu_appl", this.ts_user_manu);

            // The output parameters must be declared before Execute so their values can be read
            // back from dbArgs once the procedure returns; return_msgm holds up to 255 characters.
            dbArgs.Add("return_code", dbType: DbType.Int32, direction: ParameterDirection.Output);
            dbArgs.Add("return_msgm", dbType: DbType.String, direction: ParameterDirection.Output, size: 255);
            dbArgs.Add("return_id", dbType: DbType.Int32, direction: ParameterDirection.Output);
            dbArgs.Add("request_id", dbType: DbType.Guid, direction: ParameterDirection.Output);
            if (!String.IsNullOrEmpty(this.cd_idio)) dbArgs.Add("cd_idio", this.cd_idio);

            try
            {
                // Execute only runs the procedure; the outcome is reported through the output
                // parameters read below.
                Execute("s006m1", CommandType.StoredProcedure, dbArgs);

                // Get reads each output value from dbArgs after execution, so the return code,
                // message, new id and request guid reflect what s006m1 set.
                return new SqlExecutionRetn()
                {
                    return_code = dbArgs.Get<Int32>("return_code"),
                    return_msgm = dbArgs.Get<String>("return_msgm"),
                    return_id = dbArgs.Get<Int32>("return_id"),
                    request_id = dbArgs.Get<Guid>("request_id")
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
    #endregion
}
