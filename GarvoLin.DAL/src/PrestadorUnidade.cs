/*
 * Looks up provider unit rows through the stored procedure s203w1, with three entry points that
 * differ in the funcao code and the filters they send. Select builds a filtered list that can be
 * paged, SelectKey fetches one unit by cd_unidade, and SelectComboEspecialidades asks for the "CE"
 * list with only status and paging. Filters come from this instance's properties and are sent only
 * when set. Every method calls the inherited Dispose when it finishes.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarvoLin.DAL
{
    public class PrestadorUnidade : EntidadeBase
    {
        public int cd_unidade { get; set; }
        public int cd_prestador { get; set; }
        public int cd_atividade { get; set; }
        public int cd_especialidade { get; set; }
        public string ds_especialidade { get; set; }
        public string nm_prestador { get; set; }
        public string nm_listagem { get; set; }
        public string nm_referencia { get; set; }
        public string nm_contato { get; set; }
        public string email { get; set; }
        public string nr_cnes { get; set; }
        public string nr_cnpj { get; set; }
        public string nr_cpf { get; set; }
        public string ds_logradouro { get; set; }
        public string nm_bairro { get; set; }
        public string ds_numero { get; set; }
        public string ds_complemento { get; set; }
        public string endereco_completo { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public string cep { get; set; }
        public int cd_cidade { get; set; }
        public string nm_cidade { get; set; }
        public int cd_estado { get; set; }
        public string sgl_estado { get; set; }
        public string nm_estado { get; set; }
        public int cd_tipo_atendimento { get; set; }
        public string ds_dias_atendimento { get; set; }
        public int nr_limite_exames_dia { get; set; }
        public string observacoes { get; set; }
        public string fl_status { get; set; }
        public string fl_kit_impresso { get; set; }
        public int matriz { get; set; }
        public string setor { get; set; }
        public int nsu_endereco { get; set; }
        public string website { get; set; }
        public string nr_tel { get; set; }
        public string email_responsavel_prestador { get; set; }
        public string fcm_id_responsavel_prestador { get; set; }
        public DateTime dt_ultima_visita { get; set; }
        public string cd_integracao { get; set; }
        public int cd_user_cadm { get; set; }
        public DateTime ts_user_cadm { get; set; }
        public int cd_user_manu { get; set; }
        public DateTime ts_user_manu { get; set; }
        /// <summary>
        /// Nullable, so a row with no quantity maps to null rather than 0.
        /// </summary>
        public int? nr_quantidade_atendimento { get; set; }

        /// <summary>
        /// Select sends this list as the table-valued parameter tabela_cd_exame; the other methods
        /// do not send it.
        /// </summary>
        public List<TabelaCdExame> tabela_exames { get; set; }

        /// <summary>
        /// The paging arguments default to int.MinValue, which fails the &gt; 0 checks, so no
        /// paging parameters are sent. pa_tp_filtro defaults to 1 and is always sent. For example,
        /// Select(20, 3) sends PageSize 20 and PageNumber 3, while Select(20) sends only PageSize.
        /// </summary>
        public List<PrestadorUnidade> Select(
            int pa_PageSize = int.MinValue,
            int pa_PageNumber = int.MinValue,
            int pa_tp_filtro = 1)
        {

            DynamicParameters pars = new DynamicParameters();
            // A null or empty funcao falls back to "S".
            pars.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "S", DbType.String);
            pars.Add("tp_filtro", pa_tp_filtro, DbType.Int32);

            // Each id filter is skipped when it is 0, so 0 means no filter on that column.
            if (cd_prestador > 0) pars.Add("cd_prestador", cd_prestador, DbType.Int32);
            if (cd_unidade > 0) pars.Add("cd_unidade", cd_unidade, DbType.Int32);
            if (cd_especialidade > 0) pars.Add("cd_especialidade", cd_especialidade, DbType.Int32);
            if (cd_atividade > 0) pars.Add("cd_atividade", cd_atividade, DbType.Int32);
            if (cd_cidade > 0) pars.Add("cd_cidade", cd_cidade, DbType.Int32);
            if (cd_estado > 0) pars.Add("cd_estado", cd_estado, DbType.Int32);
            if (!string.IsNullOrEmpty(nm_bairro)) pars.Add("nm_bairro", nm_bairro, DbType.String);
            if (!string.IsNullOrEmpty(fl_status)) pars.Add("fl_status", fl_status, DbType.String);

            if (!string.IsNullOrEmpty(nm_prestador)) pars.Add("nm_prestador", nm_prestador, DbType.String);

            // The inherited ToDataTable turns the exam list into a DataTable, which is always
            // passed as a table-valued parameter, even when no other filter is set.
            DataTable tabela_cd_exame_table = ToDataTable(tabela_exames, null, true);
            // The three nulls leave dbType, direction and size unset for this parameter.
            pars.Add("tabela_cd_exame", tabela_cd_exame_table.AsTableValuedParameter(), null, null, null);

            if (pa_PageSize > 0) pars.Add("PageSize", pa_PageSize, DbType.Int32);
            if (pa_PageNumber > 0) pars.Add("PageNumber", pa_PageNumber, DbType.Int32);

            try
            {
                // Only the first result set is mapped into the returned list.
                return GetMultiple<PrestadorUnidade>("s203w1", CommandType.StoredProcedure, pars, gr => gr.Read<PrestadorUnidade>()).Item1.ToList();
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
        /// Returns the first row for cd_unidade, or null when s203w1 returns none. With cd_unidade
        /// 0, no key is sent at all.
        /// </summary>
        public PrestadorUnidade SelectKey()
        {
            DynamicParameters pars = new DynamicParameters();
            // Defaults to "K" when funcao is null or empty, so the same procedure s203w1 also
            // serves key lookups.
            pars.Add("funcao", !string.IsNullOrEmpty(funcao) ? funcao : "K", DbType.String);

            // pa_tp_filtro is not a parameter of this method: EntidadeBase's property is sent, 1
            // unless set.
            pars.Add("tp_filtro", pa_tp_filtro, DbType.Int32);
            if (cd_unidade > 0) pars.Add("cd_unidade", cd_unidade, DbType.Int32);
            try
            {
                // FirstOrDefault discards any rows after the first.
                return GetMultiple<PrestadorUnidade>("s203w1", CommandType.StoredProcedure, pars, gr => gr.Read<PrestadorUnidade>(true)).Item1.FirstOrDefault();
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

        /* Métodos combo*/
        public List<PrestadorUnidade> SelectComboEspecialidades(
            int pa_PageSize = int.MinValue,
            int pa_PageNumber = int.MinValue,
            int pa_tp_filtro = 1)
        {
            DynamicParameters pars = new DynamicParameters();
            // funcao is fixed at "CE" here, so any value set on the instance's funcao is ignored.
            pars.Add("funcao", "CE", DbType.String);
            pars.Add("tp_filtro", pa_tp_filtro, DbType.Int32);
            // Only status and paging filter this list; the id, location and name properties are
            // not sent.
            if (!string.IsNullOrEmpty(fl_status)) pars.Add("fl_status", fl_status, DbType.String);
            if (pa_PageSize > 0) pars.Add("PageSize", pa_PageSize, DbType.Int32);
            if (pa_PageNumber > 0) pars.Add("PageNumber", pa_PageNumber, DbType.Int32);
            try
            {
                return GetMultiple<PrestadorUnidade>("s203w1", CommandType.StoredProcedure, pars, gr => gr.Read<PrestadorUnidade>(true)).Item1.ToList();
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
