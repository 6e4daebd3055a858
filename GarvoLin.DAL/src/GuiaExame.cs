/*
 * Holds one exam row of a guide, plus two queries built on members inherited from EntidadeBase.
 * Select sends only the filters that are set to stored procedure s031w1 and returns flat rows.
 * BuscaFuncionariosExameAgendado30Dias reads four result sets from s032w1 and nests them into
 * employees, guides, exams and users. Both call Dispose once the query ends, on success or
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Dapper;

namespace GarvoLin.DAL
{
    public class GuiaExame : EntidadeBase
    {
        /// <summary>
        /// int.MinValue and string.Empty mark a value as unset, and Select forwards cd_guia only
        /// when it is above zero: a default or zero cd_guia sends no filter, while 15 sends cd_guia
        /// = 15.
        /// </summary>
        public int cd_pedido_guia_exame { get; set; } = int.MinValue;
        public int cd_guia { get; set; } = int.MinValue;
        public Guid guid_guia { get; set; } = Guid.Empty;
        public int cd_pedido { get; set; } = int.MinValue;
        public decimal valor { get; set; } = decimal.MinValue;
        public decimal valor_reembolsado { get; set; } = decimal.MinValue;
        public int cd_exame { get; set; } = int.MinValue;
        public string ds_exame { get; set; } = string.Empty;
        public int cd_profissional { get; set; } = int.MinValue;
        public string nm_profissional { get; set; } = string.Empty;
        /// <summary>
        /// These are public fields, not properties, as are dt_inicio and dt_final; code that
        /// inspects only properties will skip them.
        /// </summary>
        public DateTime dt_agendamento = DateTime.MinValue;
        public DateTime dt_realizacao = DateTime.MinValue;
        public DateTime dt_liberacao = DateTime.MinValue;
        /// <summary>
        /// Nullable, yet defaulting to int.MinValue, so null appears only when assigned or mapped
        /// from a null column.
        /// </summary>
        public int? cd_ambulatorio { get; set; } = int.MinValue;
        public string nm_ambulatorio { get; set; } = string.Empty;
        public int? cd_unidade_prestador { get; set; } = int.MinValue;
        public string nm_unidade_prestador { get; set; } = string.Empty;
        public int cd_prestador { get; set; } = int.MinValue;
        public string nm_prestador { get; set; } = string.Empty;
        public string fl_status { get; set; } = string.Empty;
        public string ds_status { get; set; } = string.Empty;
        public string fl_status_exame { get; set; } = string.Empty;
        public string fl_status_exame_faturamento { get; set; } = string.Empty;
        public string ds_status_exame_faturamento { get; set; } = string.Empty;
        public string fl_resultado { get; set; } = string.Empty;
        public string ds_resultado { get; set; } = string.Empty;
        

        public int cd_motivo_cancelamento { get; set; } = int.MinValue;
        public string ds_motivo_cancelamento { get; set; } = string.Empty;

        public int cd_user_manu { get; set; } = int.MinValue;
        public string ts_user_manu { get; set; } = string.Empty;
        public string nm_usuario { get; set; } = string.Empty;

        public int cd_grupo { get; set; } = int.MinValue;
        public string nm_grupo { get; set; } = string.Empty;

        public int cd_empresa { get; set; } = int.MinValue;
        public string nm_empresa { get; set; } = string.Empty;
        public int cd_funcionario { get; set; } = int.MinValue;
        public string nm_funcionario { get; set; } = string.Empty;
        public string nr_cpf_funcionario { get; set; } = string.Empty;
        public int cd_imagem { get; set; } = int.MinValue;

        /// <summary>
        /// nm_arquivo, ds_mimetype and arquivo have no initializer, so they start as null, and
        /// nr_tamanho starts at 0.
        /// </summary>
        public string nm_arquivo { get; set; }
        public int cd_arquivo { get; set; } = int.MinValue;
        public string ds_mimetype { get; set; }
        public int nr_tamanho { get; set; }
        public byte[] arquivo { get; set; }

        

        public string ds_comentario { get; set; } = string.Empty;
        public int cd_usuario { get; set; } = int.MinValue;


        public DateTime dt_inicio = DateTime.MinValue;
        public DateTime dt_final = DateTime.MinValue;

        public List<GuiaExame> Select()
        {
            var pd = new DynamicParameters();
            // A null or empty funcao falls back to "SE". Each later parameter is added only when
            // set, so unset filters are absent from the call rather than sent as zero or empty.
            pd.Add("funcao", string.IsNullOrEmpty(funcao) ? "SE" : funcao, DbType.String);
            if (pa_tp_filtro > 0)
                pd.Add("tp_filtro", pa_tp_filtro, DbType.Int32);
            if (cd_guia > 0)
                pd.Add("cd_guia", cd_guia, DbType.Int32);
            if (!string.IsNullOrEmpty(fl_status_exame))
                pd.Add("fl_status_exame", fl_status_exame, DbType.String);
            if (pa_PageSize > 0)
                pd.Add("PageSize", pa_PageSize, DbType.Int32);
            if (pa_PageNumber > 0)
                pd.Add("PageNumber", pa_PageNumber, DbType.Int32);
            if (!string.IsNullOrEmpty(cd_idio))
                pd.Add("cd_idio", cd_idio, DbType.String);
            try
            {
                return GetList<GuiaExame>("s031w1", CommandType.StoredProcedure, pd);
            }
            catch (Exception e)
            {
                // The exception is rethrown with its original stack, and the finally block still
                // runs.
                Dispose();
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        public List<GarvoLin.DAL.Funcionario> BuscaFuncionariosExameAgendado30Dias()
        {
            var pd = new DynamicParameters();
            // Unlike Select, funcao is passed as is, with no fallback.
            pd.Add("funcao", funcao, DbType.String);

            try
            {

                // The four readers take the result sets in this order, so s032w1 must return
                // employees, guides, exams and users in that sequence. Each set is read fully into
                // memory.
                var dados = GetMultiple<GarvoLin.DAL.Funcionario, GarvoLin.DAL.Guia, GarvoLin.DAL.GuiaExame, GarvoLin.DAL.Usuario>("s032w1", CommandType.StoredProcedure, pd, gr => gr.Read<GarvoLin.DAL.Funcionario>(true), gr => gr.Read<GarvoLin.DAL.Guia>(true), gr => gr.Read<GarvoLin.DAL.GuiaExame>(true), gr => gr.Read<GarvoLin.DAL.Usuario>(true));

                var Funcionarios = dados.Item1.AsList();
                var Guias = dados.Item2.AsList();
                var Exames = dados.Item3.AsList();
                var UsuariosResponsaveis = dados.Item4.AsList();


                // Exams are matched to guides by cd_guia. An exam whose cd_guia matches no guide
                // is left out, and a guide with no match gets an empty list.
                foreach(var item in Guias)
                {
                    item.Exames = Exames.Where(w => w.cd_guia == item.cd_guia).ToList();
                }

                foreach (var item in Funcionarios)
                {
                    // Guides join on cd_funcionario and users on cd_assinatura. An employee with
                    // no match still gets an empty list, never null.
                    item.Guias = Guias.Where(w => w.cd_funcionario == item.cd_funcionario).ToList();
                    item.UsuariosResponsaveis = UsuariosResponsaveis.Where(w => w.cd_assinatura == item.cd_assinatura).ToList();
                }

                // Only employees are returned, so guides and users reach the caller only through
                // an employee they matched.
                return Funcionarios;

            }
            catch (Exception e)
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
