/*
 * Maps an ambulatory record to two stored procedures through Dapper and the helpers inherited from
 * EntidadeBase. Save sends this instance's fields to s420m1 and returns its output code, message
 * and id. Select and SelectKey call s420w1, which returns two result sets: record rows, then
 * schedule rows. Those schedule rows are attached to the records. The inherited funcao value picks
 * the operation: Select uses "S" and SelectKey uses "K" when it is empty, while Save passes it
 * unchanged. Each method calls Dispose whether the call succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;

namespace GarvoLin.DAL
{
    public class Ambulatorio : EntidadeBase
    {
        /// <summary>
        /// Save and Select send this key only when it is greater than zero. SelectKey always sends
        /// it, so a value of 0 is passed as-is.
        /// </summary>
        public int cd_ambulatorio { get; set; }
        public int cd_assinatura { get; set; }
        public int cd_usuario { get; set; }
        public string nm_referencia { get; set; }
        public string nm_contato { get; set; }
        public string email { get; set; }
        public string nr_cnes { get; set; }
        public string ds_logradouro { get; set; }
        public string nm_bairro { get; set; }
        public string ds_numero { get; set; }
        public string ds_complemento { get; set; }
        public string endereco_completo { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public string cep { get; set; }
        public int cd_cidade { get; set; }
        public int cd_estado { get; set; }
        public int cd_tipo_local { get; set; }
        public string ds_tipo_local { get; set; }
        public int cd_tipo_atendimento { get; set; }
        public string ds_tipo_atendimento { get; set; }
        public string ds_instrucao_atendimento { get; set; }
        public int nr_limite_exames_dia { get; set; }
        public string ds_dias_atendimento { get; set; }
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string fl_kit_impresso { get; set; }
        public string website { get; set; }
        public string nr_tel { get; set; }
        /// <summary>
        /// Nullable: Save sends it only when it has a value greater than zero, so both null and 0
        /// leave the parameter out.
        /// </summary>
        public int? nr_quantidade_atendimento { get; set; }
        public string cd_integracao { get; set; }
        public string cd_exames_realiza { get; set; }
        public string ds_exames_realiza { get; set; }
        public int cd_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public DateTime ts_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public string nm_user_manu { get; set; }
        public DateTime ts_user_manu { get; set; }

        /// <summary>
        /// Filled by Select and SelectKey from the second result set of s420w1. Save never reads
        /// it.
        /// </summary>
        public List<AmbulatorioHorario> AmbulatorioHorarios { get; set; }

        /// <summary>
        /// Only Select reads this. When it is non-null, the table is sent as the table-valued
        /// parameter tabela_cd_exame, so its columns must fit the table type the procedure
        /// declares.
        /// </summary>
        public DataTable TabelaExames;

        public SqlExecutionRetn Save()
        {
            var param = new DynamicParameters();
            // Unlike the select methods, funcao gets no default here. Whatever the caller set,
            // including null, is sent.
            param.Add("funcao", funcao, DbType.String);
            if (cd_ambulatorio > 0) param.Add("cd_ambulatorio", cd_ambulatorio, DbType.Int32);
            param.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            // Optional text fields are left out of the call when null or empty. This means an
            // empty string never reaches the procedure for these names.
            if (!string.IsNullOrEmpty(nm_referencia)) param.Add("nm_referencia", nm_referencia, DbType.String);
            if (!string.IsNullOrEmpty(nm_contato)) param.Add("nm_contato", nm_contato, DbType.String);
            if (!string.IsNullOrEmpty(email)) param.Add("email", email, DbType.String);
            if (!string.IsNullOrEmpty(nr_cnes)) param.Add("nr_cnes", nr_cnes, DbType.String);
            if (!string.IsNullOrEmpty(ds_logradouro)) param.Add("ds_logradouro", ds_logradouro, DbType.String);
            if (!string.IsNullOrEmpty(nm_bairro)) param.Add("nm_bairro", nm_bairro, DbType.String);
            if (!string.IsNullOrEmpty(ds_numero)) param.Add("ds_numero", ds_numero, DbType.String);
            if (!string.IsNullOrEmpty(ds_complemento)) param.Add("ds_complemento", ds_complemento, DbType.String);
            if (!string.IsNullOrEmpty(latitude)) param.Add("latitude", latitude, DbType.String);
            if (!string.IsNullOrEmpty(longitude)) param.Add("longitude", longitude, DbType.String);
            if (!string.IsNullOrEmpty(cep)) param.Add("cep", cep, DbType.String);
            if (cd_cidade > 0) param.Add("cd_cidade", cd_cidade, DbType.Int32);
            if (cd_estado > 0) param.Add("cd_estado", cd_estado, DbType.Int32);
            if (cd_tipo_atendimento > 0) param.Add("cd_tipo_atendimento", cd_tipo_atendimento, DbType.Int32);
            if (cd_tipo_local > 0) param.Add("cd_tipo_local", cd_tipo_local, DbType.Int32);
            if (nr_quantidade_atendimento != null && nr_quantidade_atendimento > 0) param.Add("nr_quantidade_atendimento", nr_quantidade_atendimento, DbType.Int32);
            if (!string.IsNullOrEmpty(ds_instrucao_atendimento)) param.Add("ds_instrucao_atendimento", ds_instrucao_atendimento, DbType.String);            
            // fl_status, website and nr_tel are always added, even when null, unlike the optional
            // fields above.
            param.Add("fl_status", fl_status, DbType.String);
            if (!string.IsNullOrEmpty(fl_kit_impresso)) param.Add("fl_kit_impresso", fl_kit_impresso, DbType.String);
            param.Add("website", website, DbType.String);
            param.Add("nr_tel", nr_tel, DbType.String);
            param.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            param.Add("ts_user_manu", ts_user_manu, DbType.String);
            // These three output parameters are filled by the procedure and read back after
            // Execute. return_msgm needs an explicit size of 255 because it is a string output.
            param.Add("return_code", direction: ParameterDirection.Output, dbType: DbType.Int32);
            param.Add("return_msgm", direction: ParameterDirection.Output, dbType: DbType.String, size: 255);
            param.Add("return_id", direction: ParameterDirection.Output, dbType: DbType.Int32);

            try
            {
                // Output values can only be read with param.Get once this call has completed,
                // which is why the result object is built after it.
                Execute("s420m1", CommandType.StoredProcedure, param);

                return new SqlExecutionRetn()
                {
                    return_code = param.Get<int>("return_code"),
                    return_msgm = param.Get<string>("return_msgm"),
                    return_id = param.Get<int>("return_id")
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



        public List<Ambulatorio> Select()
        {
            var param = new DynamicParameters();
            // Defaults to "S" when funcao is null or empty, so a plain Select call needs no prior
            // setup.
            param.Add("funcao", string.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String);
            // Each filter is sent only when set (greater than zero or non-empty). An instance with
            // nothing set sends only funcao.
            if (cd_assinatura > 0) param.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (cd_usuario > 0) param.Add("cd_usuario", cd_usuario, DbType.Int32);
            if (cd_ambulatorio > 0) param.Add("cd_ambulatorio", cd_ambulatorio, DbType.Int32);
            if (cd_cidade > 0) param.Add("cd_cidade", cd_cidade, DbType.Int32);
            if (cd_estado > 0) param.Add("cd_estado", cd_estado, DbType.Int32);
            if (!string.IsNullOrEmpty(fl_status)) param.Add("fl_status", fl_status, DbType.String);
            if (!string.IsNullOrEmpty(nm_referencia)) param.Add("nm_referencia", nm_referencia, DbType.String);

            if (TabelaExames != null) param.Add("tabela_cd_exame", TabelaExames.AsTableValuedParameter());

            try
            {
                // The two reader lambdas run in order. The first must match the record result set
                // and the second the schedule result set, so their order has to follow the
                // procedure's output.
                var retorno = GetMultiple<Ambulatorio, AmbulatorioHorario>(
                                                    "s420w1",
                                                    CommandType.StoredProcedure,
                                                    param,
                                                    gr => gr.Read<Ambulatorio>(true),
                                                    gr => gr.Read<AmbulatorioHorario>(true)
                                                    );

                var clinicas = retorno.Item1.AsList();
                var horarios = retorno.Item2.AsList();

                // Every record gets its own list holding the schedule rows whose cd_ambulatorio
                // matches. For example, schedule rows with ids 5, 5 and 7 give record 5 two
                // entries and record 9 an empty list, not null.
                clinicas.ForEach(s => { s.AmbulatorioHorarios = horarios.FindAll(w => w.cd_ambulatorio == s.cd_ambulatorio); });

                return clinicas;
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



        public Ambulatorio SelectKey()
        {
            var param = new DynamicParameters();
            // Defaults to "K" when funcao is empty.
            param.Add("funcao", string.IsNullOrEmpty(funcao) ? "K" : funcao, DbType.String);
            param.Add("cd_ambulatorio", cd_ambulatorio, DbType.Int32);

            try
            {
                var retorno = GetMultiple<Ambulatorio, AmbulatorioHorario>(
                                                    "s420w1",
                                                    CommandType.StoredProcedure,
                                                    param,
                                                    gr => gr.Read<Ambulatorio>(true),
                                                    gr => gr.Read<AmbulatorioHorario>(true)
                                                    );

                // Only the first record row is used. If the procedure returns none, this is null.
                var ambulatorio = retorno.Item1.FirstOrDefault();
                var horarios = retorno.Item2.AsList();

                // All schedule rows are assigned without filtering by id. When no record came
                // back, the schedules are dropped and null is returned.
                if (ambulatorio != null) ambulatorio.AmbulatorioHorarios = horarios;

                return ambulatorio;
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
