/*
 * Loads and saves employee records through stored procedures. Callers set filter properties on an
 * instance and then call one method, which turns the values that are set into named parameters for
 * s010w2, s010w1 or s010m1. The `funcaoProc` property becomes the "funcao" parameter, and each
 * select method falls back to its own code when it is empty. Multi-set reads are joined in memory:
 * related rows are attached to each employee by matching codes. Every method calls `Dispose` on
 * the instance before it returns or rethrows.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;

namespace GarvoLin.DAL
{
    /// <summary>
    /// Holds one employee row, with its group, company, unit, sector and job placement, exam and
    /// immunization dates and document numbers. The same properties also act as query filters when
    /// an instance is used to search. `pa_tp_filtro`, `cd_idio`, `funcao` and the `GetMultiple`,
    /// `GetList`, `Execute` and `Dispose` helpers are not declared here and come from
    /// `EntidadeBase`.
    /// </summary>
    public class Funcionario : EntidadeBase
    {
        /// <summary>
        /// Integer codes in this block are sent by the select methods only when they are above
        /// zero, so 0 (or a negative value) means "no filter" for that level.
        /// </summary>
        public Int32 cd_grupo { get; set; }
        public String nm_grupo { get; set; }
        public Int32 cd_empresa { get; set; }
        public String nm_empresa { get; set; }
        public String nr_cnpj { get; set; }
        public Int32 cd_unidade { get; set; }
        public String nm_unidade { get; set; }
        public String cd_interno_unidade { get; set; }
        public Int32 cd_setor { get; set; }
        public String nm_setor { get; set; }
        public String cd_interno_setor { get; set; }
        public Int32 cd_funcao { get; set; }
        public String nm_funcao { get; set; }
        public String cd_interno_funcao { get; set; }
        public Int32? cd_ghe { get; set; }
        public String nm_ghe { get; set; }
        public Int32 cd_lotacao { get; set; }
        public DateTime dt_inicio_exposicao { get; set; }
        public Int32? cd_evento_cronograma { get; set; }
        public Int32? cd_sorteio_exame_toxicologico { get; set; }
        public Int32? cd_campanha_vacina { get; set; }
        public Int32 cd_funcionario { get; set; }
        /// <summary>
        /// Alternative key used by `SelectKey` and `SelectKeySimples`. `Guid.Empty` counts as unset
        /// and is never sent.
        /// </summary>
        public Guid guid_funcionario { get; set; }
        public String nm_funcionario { get; set; }
        public DateTime dt_nascimento { get; set; }
        public DateTime dt_admissao { get; set; }
        /// <summary>
        /// In `Save` these nullable dates are compared with `DateTime.MinValue`. A null is not
        /// equal to `MinValue`, so a null date passes the check and is sent as a null parameter
        /// rather than left out.
        /// </summary>
        public DateTime? dt_ultimo_exame { get; set; }
        public DateTime? dt_proximo_exame { get; set; }
        public DateTime? dt_imunizacao { get; set; }
        public DateTime? dt_modificacao { get; set; }
        public Int32 nr_meses_periodicidade { get; set; }
        public Int32 cd_exame { get; set; }
        public String fl_sexo { get; set; }
        public String ds_sexo { get; set; }
        public String fl_estado_civil { get; set; }
        public String nr_matricula { get; set; }
        public String nr_nis { get; set; }
        public String nr_dose { get; set; }
        public String nr_cpf { get; set; }
        public String nr_rg { get; set; }
        public String uf_rg { get; set; }
        public String nr_passaporte { get; set; }
        public String nr_pis { get; set; }
        public String nr_ctps { get; set; }
        public String nr_ctps_serie { get; set; }
        public String nr_ctps_uf { get; set; }
        public string fl_elegivel { get; set; }
        public string fl_participou { get; set; }
        public string fl_consentimento_lgpd { get; set; }
        /// <summary>
        /// `Save` sends this only when it is above zero. A null compares as false with `&gt; 0`, so
        /// a null category is omitted rather than sent as null.
        /// </summary>
        public Int32? cd_categoria_trabalhador { get; set; }
        public String nm_categoria_trabalhador { get; set; }
        public String ds_email { get; set; }
        public String fl_pcd { get; set; }
        public String ds_br_pdh { get; set; }
        public String ds_regime_revez { get; set; }
        public String fl_gerar_evento { get; set; }
        /// <summary>
        /// Serves as a filter in the select methods. In `Select` it is also the key for attaching
        /// `Status`, matched by exact, case-sensitive string equality.
        /// </summary>
        public String fl_status { get; set; }
        public String ds_status { get; set; }
        /// <summary>
        /// Only `Select` fills this. Every other method leaves it null.
        /// </summary>
        public StatusFuncionario Status { get; set; }
        public Int32 cd_assinatura { get; set; }
        public Bitmap imagem { get; set; }
        public string nm_user_cadm { get; set; }
        public int cd_user_cadm { get; set; }
        public string ts_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        /// <summary>
        /// `Save` sends this value under the parameter name `ts_manu_appl`, not `ts_user_manu`.
        /// </summary>
        public string ts_user_manu { get; set; }
        public string nm_user_manu { get; set; }
        /// <summary>
        /// The select methods fill these by in-memory matching. Each stays null when no related row
        /// matches, or when the method called does not load that relation.
        /// </summary>
        public Grupo Grupo { get; set; }
        public Empresa Empresa { get; set; }
        public Unidade Unidade { get; set; }
        public Setor Setor { get; set; }
        public Funcao Funcao { get; set; }
        /// <summary>
        /// Filled by the two `Busca` methods, which keep the users whose `cd_assinatura` equals the
        /// employee's.
        /// </summary>
        public List<Usuario> UsuariosResponsaveis { get; set; }
        public List<Guia> Guias { get; set; }
        public List<GuiaExame> Exames { get; set; }
        /// <summary>
        /// In `BuscaFuncionariosVencimentoExame` every employee receives the same list instance.
        /// Changing it through one employee changes what all of them see.
        /// </summary>
        public List<PrestadorExame> NomeExames { get; set; }
        public List<EventoCronograma> Eventos { get; set; }
        public List<Biometria> Biometrias { get; set; }
        /// <summary>
        /// Operation code sent as the "funcao" parameter. When it is null or empty, each select
        /// method substitutes its own default: S, K, KG, SC, S45, S15T or C. `Save` sends it
        /// unchanged, even when null.
        /// </summary>
        public string funcaoProc { get; set; }

        /// <summary>
        /// Builds the filter set and calls s010w2, expecting seven result sets in this order:
        /// employees, groups, companies, units, sectors, jobs and statuses. Example: with only
        /// `cd_empresa = 3` set, the parameters are `funcao = 'S'` and `cd_empresa = 3`, plus
        /// `tp_filtro` and `cd_idio` if those inherited values are set.
        /// </summary>
        public List<Funcionario> Select()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", String.IsNullOrEmpty(funcaoProc) ? "S" : funcaoProc, DbType.String);
            // Each filter is added only when it carries a value: numbers above zero, strings
            // non-null and non-empty. A filter that is left out is not sent as null, so the
            // procedure sees the parameter as absent.
            if (pa_tp_filtro > 0) parametros.Add("tp_filtro", pa_tp_filtro, DbType.Int16);
            if (cd_funcionario > 0) parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);
            if (cd_grupo > 0) parametros.Add("cd_grupo", cd_grupo, DbType.Int32);
            if (cd_empresa > 0) parametros.Add("cd_empresa", cd_empresa, DbType.Int32);
            if (cd_unidade > 0) parametros.Add("cd_unidade", cd_unidade, DbType.Int32);
            if (cd_setor > 0) parametros.Add("cd_setor", cd_setor, DbType.Int32);
            if (cd_funcao > 0) parametros.Add("cd_funcao", cd_funcao, DbType.Int32);
            if (cd_assinatura > 0) parametros.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (!String.IsNullOrEmpty(nm_funcionario)) parametros.Add("nm_funcionario", nm_funcionario, DbType.String);
            if (!String.IsNullOrEmpty(nr_cpf)) parametros.Add("nr_cpf", nr_cpf, DbType.String);
            if (!String.IsNullOrEmpty(nr_matricula)) parametros.Add("nr_matricula", nr_matricula, DbType.String);
            if (!String.IsNullOrEmpty(fl_status)) parametros.Add("fl_status", fl_status, DbType.String);
            if (!String.IsNullOrEmpty(cd_idio)) parametros.Add("cd_idio", cd_idio, DbType.String);
            try
            {
                // The `Read` calls must follow the order in which the procedure returns its result
                // sets. Each `Read<T>(true)` buffers its set fully, so the lists exist before the
                // `finally` block disposes the instance.
                var model = GetMultiple<Funcionario, Grupo, Empresa, Unidade, Setor, Funcao, StatusFuncionario>("s010w2",CommandType.StoredProcedure,parametros,
                gr => gr.Read<Funcionario>(true),
                gr => gr.Read<Grupo>(true),
                gr => gr.Read<Empresa>(true),
                gr => gr.Read<Unidade>(true),
                gr => gr.Read<Setor>(true),
                gr => gr.Read<Funcao>(true),
                gr => gr.Read<StatusFuncionario>(true));
                var lista = model.Item1.AsList();
                var _grupos = model.Item2.AsList();
                var _empresas = model.Item3.AsList();
                var _unidades = model.Item4.AsList();
                var _setores = model.Item5.AsList();
                var _funcoes = model.Item6.AsList();
                var _status = model.Item7.AsList();
                // Each lookup is a linear scan, so the cost grows with employees times related
                // rows. When several related rows share a code, the first one wins; when none
                // matches, the navigation property stays null.
                lista.ForEach(s =>
                {
                    s.Grupo = _grupos.FirstOrDefault(w => w.cd_grupo == s.cd_grupo);
                    s.Empresa = _empresas.FirstOrDefault(w => w.cd_empresa == s.cd_empresa);
                    s.Unidade = _unidades.FirstOrDefault(w => w.cd_unidade == s.cd_unidade);
                    s.Setor = _setores.FirstOrDefault(w => w.cd_setor == s.cd_setor);
                    s.Funcao = _funcoes.FirstOrDefault(w => w.cd_funcao == s.cd_funcao);
                    // Status is matched on the `fl_status` text rather than a numeric code. An
                    // employee whose `fl_status` is null matches a status row whose `fl_status` is
                    // also null.
                    s.Status = _status.FirstOrDefault(w => w.fl_status == s.fl_status);
                });
                return lista;
            }
            catch (Exception ex)
            {
                // On failure `Dispose` runs here and then again in `finally`, before the original
                // exception leaves the method with its stack trace intact.
                this.Dispose();
                throw;
            }
            finally
            {
                // Runs on every exit path. The returned list was already materialized, so
                // disposing here does not empty it.
                this.Dispose();
            }
        }

        /// <summary>
        /// Uses the same filters and procedure code as `Select` but reads only the first result
        /// set. `Grupo`, `Empresa`, `Unidade`, `Setor`, `Funcao` and `Status` therefore stay null
        /// on the rows returned.
        /// </summary>
        public List<Funcionario> SelectSimples()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", String.IsNullOrEmpty(funcaoProc) ? "S" : funcaoProc, DbType.String);
            if (pa_tp_filtro > 0) parametros.Add("tp_filtro", pa_tp_filtro, DbType.Int16);
            if (cd_funcionario > 0) parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);
            if (cd_grupo > 0) parametros.Add("cd_grupo", cd_grupo, DbType.Int32);
            if (cd_empresa > 0) parametros.Add("cd_empresa", cd_empresa, DbType.Int32);
            if (cd_unidade > 0) parametros.Add("cd_unidade", cd_unidade, DbType.Int32);
            if (cd_setor > 0) parametros.Add("cd_setor", cd_setor, DbType.Int32);
            if (cd_funcao > 0) parametros.Add("cd_funcao", cd_funcao, DbType.Int32);
            if (cd_assinatura > 0) parametros.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (!String.IsNullOrEmpty(nm_funcionario)) parametros.Add("nm_funcionario", nm_funcionario, DbType.String);
            if (!String.IsNullOrEmpty(nr_cpf)) parametros.Add("nr_cpf", nr_cpf, DbType.String);
            if (!String.IsNullOrEmpty(nr_matricula)) parametros.Add("nr_matricula", nr_matricula, DbType.String);
            if (!String.IsNullOrEmpty(fl_status)) parametros.Add("fl_status", fl_status, DbType.String);
            if (!String.IsNullOrEmpty(cd_idio)) parametros.Add("cd_idio", cd_idio, DbType.String);
            try
            {
                var query = GetMultiple<Funcionario>("s010w2",CommandType.StoredProcedure,parametros,
                gr => gr.Read<Funcionario>(true));
                return query.Item1.AsList();
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Calls s010w1 through `GetList` instead of s010w2. Unlike `Select`, it can filter by
        /// `nm_grupo` and never sends `nr_matricula`.
        /// </summary>
        public List<Funcionario> SelectApi()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", String.IsNullOrEmpty(funcaoProc) ? "S" : funcaoProc, DbType.String);
            if (pa_tp_filtro > 0) parametros.Add("tp_filtro", pa_tp_filtro, DbType.Int16);
            if (cd_funcionario > 0) parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);
            if (cd_grupo > 0) parametros.Add("cd_grupo", cd_grupo, DbType.Int32);
            if (!String.IsNullOrEmpty(nm_grupo)) parametros.Add("nm_grupo", nm_grupo, DbType.String);
            if (cd_empresa > 0) parametros.Add("cd_empresa", cd_empresa, DbType.Int32);
            if (cd_unidade > 0) parametros.Add("cd_unidade", cd_unidade, DbType.Int32);
            if (cd_setor > 0) parametros.Add("cd_setor", cd_setor, DbType.Int32);
            if (cd_funcao > 0) parametros.Add("cd_funcao", cd_funcao, DbType.Int32);
            if (cd_assinatura > 0) parametros.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (!String.IsNullOrEmpty(nm_funcionario)) parametros.Add("nm_funcionario", nm_funcionario, DbType.String);
            if (!String.IsNullOrEmpty(nr_cpf)) parametros.Add("nr_cpf", nr_cpf, DbType.String);
            if (!String.IsNullOrEmpty(fl_status)) parametros.Add("fl_status", fl_status, DbType.String);
            if (!String.IsNullOrEmpty(cd_idio)) parametros.Add("cd_idio", cd_idio, DbType.String);
            try
            {
                var lista = GetList<Funcionario>("s010w1", CommandType.StoredProcedure, parametros);
                
                // Each employee triggers two further procedure calls, one for `Funcao` and one for
                // `Setor`, so 10 rows cost 20 extra round trips. Both lookups use this instance's
                // `cd_assinatura`, not the one on the returned row.
                lista.ForEach(f => {
                    f.Funcao = new Funcao { funcao = "K", cd_funcao = f.cd_funcao, cd_assinatura = this.cd_assinatura }.SelectKey();
                    f.Setor = new Setor { funcao = "K", cd_setor = f.cd_setor, cd_assinatura = this.cd_assinatura }.SelectKey();
                });
                return lista;
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Looks up a single employee with default code "K". It accepts only identifying filters
        /// (code, guid, company, subscription, name, CPF, matriculation) and reads six result sets
        /// from s010w2.
        /// </summary>
        public Funcionario SelectKey()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", String.IsNullOrEmpty(funcaoProc) ? "K" : funcaoProc, DbType.String);
            if (cd_funcionario > 0) parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);
            if (guid_funcionario != Guid.Empty) parametros.Add("guid_funcionario", guid_funcionario, DbType.Guid);
            if (cd_empresa > 0) parametros.Add("cd_empresa", cd_empresa, DbType.Int32);
            if (cd_assinatura > 0) parametros.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (!String.IsNullOrEmpty(nm_funcionario)) parametros.Add("nm_funcionario", nm_funcionario, DbType.String);
            if (!String.IsNullOrEmpty(nr_cpf)) parametros.Add("nr_cpf", nr_cpf, DbType.String);
            if (!String.IsNullOrEmpty(nr_matricula)) parametros.Add("nr_matricula", nr_matricula, DbType.String);
            try
            {
                var data = GetMultiple<Funcionario, Grupo, Empresa, Unidade, Setor, Funcao>("s010w2",CommandType.StoredProcedure, parametros,
                gr => gr.Read<Funcionario>(true),
                gr => gr.Read<Grupo>(true),
                gr => gr.Read<Empresa>(true),
                gr => gr.Read<Unidade>(true),
                gr => gr.Read<Setor>(true),
                gr => gr.Read<Funcao>(true));
                // When no employee row comes back, the method returns null and the related sets
                // are ignored.
                var model = data.Item1.FirstOrDefault();
                if (model == null) return null;
                // Takes the first row of each related set without comparing codes. Correctness
                // depends on the procedure returning rows tied to the employee it found, and if
                // several employees match, only the first is kept. `Status` is not set here.
                model.Grupo = data.Item2.FirstOrDefault();
                model.Empresa = data.Item3.FirstOrDefault();
                model.Unidade = data.Item4.FirstOrDefault();
                model.Setor = data.Item5.FirstOrDefault();
                model.Funcao= data.Item6.FirstOrDefault();
                return model;
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Default code "KG" with `cd_funcionario` as the only filter. When that code is 0, the
        /// procedure receives no employee code at all.
        /// </summary>
        public Funcionario SelectDigitais()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", String.IsNullOrEmpty(funcaoProc) ? "KG" : funcaoProc, DbType.String);
            if (cd_funcionario > 0) parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);
            try
            {
                var data = GetMultiple<Funcionario, Biometria>("s010w2",CommandType.StoredProcedure, parametros,
                gr => gr.Read<Funcionario>(true),
                gr => gr.Read<Biometria>(true));
                var model = data.Item1.FirstOrDefault();
                if (model == null) return null;
                // Attaches every row of the second set without filtering by `cd_funcionario`. An
                // empty set gives an empty list, not null.
                model.Biometrias = data.Item2.AsList();
                return model;
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Uses the same identifying filters as `SelectKey`, with default code "SC". It reads only
        /// the employee set and returns its first row, or null when there is none.
        /// </summary>
        public Funcionario SelectKeySimples()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", String.IsNullOrEmpty(funcaoProc) ? "SC" : funcaoProc, DbType.String);
            if (cd_funcionario > 0) parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);
            if (guid_funcionario != Guid.Empty) parametros.Add("guid_funcionario", guid_funcionario, DbType.Guid);
            if (cd_empresa > 0) parametros.Add("cd_empresa", cd_empresa, DbType.Int32);
            if (cd_assinatura > 0) parametros.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (!String.IsNullOrEmpty(nm_funcionario)) parametros.Add("nm_funcionario", nm_funcionario, DbType.String);
            if (!String.IsNullOrEmpty(nr_cpf)) parametros.Add("nr_cpf", nr_cpf, DbType.String);
            if (!String.IsNullOrEmpty(nr_matricula)) parametros.Add("nr_matricula", nr_matricula, DbType.String);
            try
            {
                var model = GetMultiple<Funcionario>("s010w2",CommandType.StoredProcedure, parametros,
                gr => gr.Read<Funcionario>(true)).Item1.FirstOrDefault();
                return model;
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Calls s010w1 with default code "S45" and expects five result sets in this order:
        /// employees, exam guides, provider exams, users and units.
        /// </summary>
        public List<Funcionario> BuscaFuncionariosVencimentoExame()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", String.IsNullOrEmpty(funcaoProc) ? "S45" : funcaoProc, DbType.String);
            if (pa_tp_filtro > 0) parametros.Add("tp_filtro", pa_tp_filtro, DbType.Int16);
            if (cd_funcionario > 0) parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);
            if (cd_grupo > 0) parametros.Add("cd_grupo", cd_grupo, DbType.Int32);
            if (cd_empresa > 0) parametros.Add("cd_empresa", cd_empresa, DbType.Int32);
            if (cd_unidade > 0) parametros.Add("cd_unidade", cd_unidade, DbType.Int32);
            if (cd_setor > 0) parametros.Add("cd_setor", cd_setor, DbType.Int32);
            if (cd_funcao > 0) parametros.Add("cd_funcao", cd_funcao, DbType.Int32);
            if (cd_assinatura > 0) parametros.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (!String.IsNullOrEmpty(nm_funcionario)) parametros.Add("nm_funcionario", nm_funcionario, DbType.String);
            if (!String.IsNullOrEmpty(nr_cpf)) parametros.Add("nr_cpf", nr_cpf, DbType.String);
            if (!String.IsNullOrEmpty(fl_status)) parametros.Add("fl_status", fl_status, DbType.String);
            if (!String.IsNullOrEmpty(cd_idio)) parametros.Add("cd_idio", cd_idio, DbType.String);
            try
            {
                var model = GetMultiple<Funcionario, GuiaExame, PrestadorExame, Usuario, Unidade>("s010w1",CommandType.StoredProcedure,parametros,
                gr => gr.Read<Funcionario>(true),
                gr => gr.Read<GuiaExame>(true),
                gr => gr.Read<PrestadorExame>(true),
                gr => gr.Read<Usuario>(true),
                gr => gr.Read<Unidade>(true));
                var funcionarios = model.Item1.AsList();
                var exames = model.Item2.AsList();
                var _exames = model.Item3.AsList();
                var usuarios = model.Item4.AsList();
                var _unidades = model.Item5.AsList();
                // Copies each guide exam's description from the provider exam with the same
                // `cd_exame`. When none matches, the `?.` leaves `ds_exame` null instead of
                // throwing; when several match, the first wins.
                exames.ForEach(s => s.ds_exame = _exames.FirstOrDefault(w => w.cd_exame == s.cd_exame)?.ds_exame);
                foreach (var f in funcionarios)
                {
                    // Example: users with `cd_assinatura` 7, 7 and 9 and an employee with 7 give
                    // that employee two responsible users. An employee with no match gets an empty
                    // list.
                    f.UsuariosResponsaveis = usuarios.Where(w => w.cd_assinatura == f.cd_assinatura).ToList();
                    // Each employee gets only the guide exams carrying its own `cd_funcionario`,
                    // while the provider exam list is attached whole to every employee.
                    f.Exames = exames.Where(w => w.cd_funcionario == f.cd_funcionario).ToList();
                    f.NomeExames = _exames;
                    f.Unidade = _unidades.FirstOrDefault(w => w.cd_unidade == f.cd_unidade);
                }
                return funcionarios;
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Calls s010w1 with default code "S15T" and expects four result sets: employees, schedule
        /// events, users and units. Users and units are attached the same way as in
        /// `BuscaFuncionariosVencimentoExame`.
        /// </summary>
        public List<Funcionario> BuscaFuncionariosTreinamentosVencendo()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", String.IsNullOrEmpty(funcaoProc) ? "S15T" : funcaoProc, DbType.String);
            if (pa_tp_filtro > 0) parametros.Add("tp_filtro", pa_tp_filtro, DbType.Int16);
            if (cd_funcionario > 0) parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);
            if (cd_grupo > 0) parametros.Add("cd_grupo", cd_grupo, DbType.Int32);
            if (cd_empresa > 0) parametros.Add("cd_empresa", cd_empresa, DbType.Int32);
            if (cd_unidade > 0) parametros.Add("cd_unidade", cd_unidade, DbType.Int32);
            if (cd_setor > 0) parametros.Add("cd_setor", cd_setor, DbType.Int32);
            if (cd_funcao > 0) parametros.Add("cd_funcao", cd_funcao, DbType.Int32);
            if (cd_assinatura > 0) parametros.Add("cd_assinatura", cd_assinatura, DbType.Int32);
            if (!String.IsNullOrEmpty(nm_funcionario)) parametros.Add("nm_funcionario", nm_funcionario, DbType.String);
            if (!String.IsNullOrEmpty(nr_cpf)) parametros.Add("nr_cpf", nr_cpf, DbType.String);
            if (!String.IsNullOrEmpty(fl_status)) parametros.Add("fl_status", fl_status, DbType.String);
            if (!String.IsNullOrEmpty(cd_idio)) parametros.Add("cd_idio", cd_idio, DbType.String);
            try
            {
                var model = GetMultiple<Funcionario, EventoCronograma, Usuario, Unidade>("s010w1",CommandType.StoredProcedure,parametros,
                gr => gr.Read<Funcionario>(true),
                gr => gr.Read<EventoCronograma>(true),
                gr => gr.Read<Usuario>(true),
                gr => gr.Read<Unidade>(true));
                var funcionarios = model.Item1.AsList();
                var eventos = model.Item2.AsList();
                var usuarios = model.Item3.AsList();
                var _unidades = model.Item4.AsList();
                foreach (var f in funcionarios)
                {
                    f.UsuariosResponsaveis = usuarios.Where(w => w.cd_assinatura == f.cd_assinatura).ToList();
                    // Events are kept per employee by `cd_funcionario`. An employee with no events
                    // gets an empty list, not null.
                    f.Eventos = eventos.Where(w => w.cd_funcionario == f.cd_funcionario).ToList();
                    f.Unidade = _unidades.FirstOrDefault(w => w.cd_unidade == f.cd_unidade);
                }
                return funcionarios;
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Default code "C". Only `cd_funcionario`, `fl_status` and `cd_idio` are sent, so any
        /// other filter set on the instance is ignored.
        /// </summary>
        public List<Funcionario> SelectCombo()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", String.IsNullOrEmpty(funcaoProc) ? "C" : funcaoProc, DbType.String);
            if (cd_funcionario > 0) parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);
            if (!String.IsNullOrEmpty(fl_status)) parametros.Add("fl_status", fl_status, DbType.String);
            if (!String.IsNullOrEmpty(cd_idio)) parametros.Add("cd_idio", cd_idio, DbType.String);
            try
            {
                var lista = GetMultiple<Funcionario>("s010w1",CommandType.StoredProcedure, parametros,
                gr => gr.Read<Funcionario>(true)).Item1.AsList();
                return lista;
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Takes its default from the inherited `funcao` field, not from `funcaoProc`, so setting
        /// `funcaoProc` has no effect on this call. It returns status rows rather than employees.
        /// </summary>
        public List<StatusFuncionario> SelectComboStatus()
        {
            var parametros = new DynamicParameters();
            parametros.Add("funcao", String.IsNullOrEmpty(funcao) ? "CS" : funcao, DbType.String);
            if (!String.IsNullOrEmpty(fl_status)) parametros.Add("fl_status", fl_status, DbType.String);
            if (!String.IsNullOrEmpty(cd_idio)) parametros.Add("cd_idio", cd_idio, DbType.String);
            try
            {
                var lista = GetMultiple<StatusFuncionario>("s010w1",CommandType.StoredProcedure, parametros,
                gr => gr.Read<StatusFuncionario>(true)).Item1.AsList();
                return lista;
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Calls s010m1 and reports the outcome through four output parameters, not a result set.
        /// Exceptions from the call propagate after disposal, and no `SqlExecutionRetn` is built in
        /// that case.
        /// </summary>
        public SqlExecutionRetn Save()
        {
            var parametros = new DynamicParameters();
            // No default is applied here. An empty `funcaoProc` is passed through, and a null one
            // is sent as a database null.
            parametros.Add("funcao", funcaoProc, DbType.String);
            // The five placement codes and `nm_funcionario` are always sent, even when 0 or null,
            // unlike the optional fields below.
            parametros.Add("cd_grupo", cd_grupo, DbType.Int32);
            parametros.Add("cd_empresa", cd_empresa, DbType.Int32);
            parametros.Add("cd_unidade", cd_unidade, DbType.Int32);
            parametros.Add("cd_setor", cd_setor, DbType.Int32);
            parametros.Add("cd_funcao", cd_funcao, DbType.Int32);
            // A code of 0 leaves `cd_funcionario` out of the call entirely.
            if (cd_funcionario > 0) parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);
            parametros.Add("nm_funcionario", nm_funcionario, DbType.String);
            if (!String.IsNullOrEmpty(nr_cpf)) parametros.Add("nr_cpf", nr_cpf, DbType.String);
            // `DateTime.MinValue` is the default of a non-nullable `DateTime`, so admission and
            // birth dates that were never set are left out.
            if (dt_admissao != DateTime.MinValue) parametros.Add("dt_admissao", dt_admissao, DbType.DateTime);
            if (dt_nascimento != DateTime.MinValue) parametros.Add("dt_nascimento", dt_nascimento, DbType.DateTime);
            if (!String.IsNullOrEmpty(fl_sexo)) parametros.Add("fl_sexo", fl_sexo, DbType.String);
            if (!String.IsNullOrEmpty(nr_matricula)) parametros.Add("nr_matricula", nr_matricula, DbType.String);
            if (!String.IsNullOrEmpty(nr_nis)) parametros.Add("nr_nis", nr_nis, DbType.String);
            if (!String.IsNullOrEmpty(nr_ctps)) parametros.Add("nr_ctps", nr_ctps, DbType.String);
            if (!String.IsNullOrEmpty(fl_consentimento_lgpd)) parametros.Add("fl_consentimento_lgpd", fl_consentimento_lgpd, DbType.String);
            if (!String.IsNullOrEmpty(fl_gerar_evento)) parametros.Add("fl_gerar_evento", fl_gerar_evento, DbType.String);
            if (!String.IsNullOrEmpty(ds_email)) parametros.Add("ds_email", ds_email, DbType.String);
            if (dt_ultimo_exame != DateTime.MinValue) parametros.Add("dt_ultimo_exame", dt_ultimo_exame, DbType.DateTime);
            if (dt_proximo_exame != DateTime.MinValue) parametros.Add("dt_proximo_exame", dt_proximo_exame, DbType.DateTime);
            if (!String.IsNullOrEmpty(fl_status)) parametros.Add("fl_status", fl_status, DbType.String);
            if (cd_categoria_trabalhador > 0) parametros.Add("cd_categoria_trabalhador", cd_categoria_trabalhador, DbType.Int32);
            if (!String.IsNullOrEmpty(ds_br_pdh)) parametros.Add("ds_br_pdh", ds_br_pdh, DbType.String);
            if (!String.IsNullOrEmpty(ds_regime_revez)) parametros.Add("ds_regime_revez", ds_regime_revez, DbType.String);
            if (cd_user_manu > 0) parametros.Add("cd_user_manu", cd_user_manu, DbType.Int32);
            if (!String.IsNullOrEmpty(ts_user_manu)) parametros.Add("ts_manu_appl", ts_user_manu, DbType.String);
            // The procedure fills these four outputs. `return_msgm` is sized at 255, which caps
            // the message length that can be read back.
            parametros.Add("return_code", dbType: DbType.Int32, direction: ParameterDirection.Output);
            parametros.Add("return_msgm", dbType: DbType.String, direction: ParameterDirection.Output, size: 255);
            parametros.Add("return_id", dbType: DbType.Int32, direction: ParameterDirection.Output);
            parametros.Add("request_id", dbType: DbType.Guid, direction: ParameterDirection.Output);
            if (!String.IsNullOrEmpty(cd_idio)) parametros.Add("cd_idio", cd_idio, DbType.String);
            try
            {
                this.Execute("s010m1",CommandType.StoredProcedure,parametros);
                var model = new SqlExecutionRetn();
                // The output values can be read only after `Execute` has completed.
                model.return_code = parametros.Get<int>("return_code");
                model.return_msgm = parametros.Get<String>("return_msgm");
                model.return_id = parametros.Get<int>("return_id");
                model.request_id = parametros.Get<System.Guid>("request_id");
                return model;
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
    }
}
