/*
 * Carries order data both ways between callers and SQL Server stored procedures through Dapper:
 * callers fill in properties, and each method copies only the properties that hold a value into
 * named parameters. A property counts as set when an int is positive, a string is not null or
 * empty, a Guid is not Guid.Empty, or a date is later than DateTime.MinValue. A "funcao" code is
 * always sent first and picks the operation inside the procedure. Reads map result rows back into
 * new Pedido objects, and SelectKey also links child lists into a graph. Writes return the
 * procedure's output code, message and id, and every method calls Dispose when it finishes,
 * whether it succeeds or throws.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace GarvoLin.DAL
{
    /// <summary>
    /// One class is the filter, the result row and the update payload, so a property only matters
    /// to the methods whose parameter lists read it.
    /// </summary>
    public class Pedido : EntidadeBase
    {

        /// <summary>
        /// Starts at Int32.MinValue instead of 0, so a "&gt; 0" test treats an untouched instance
        /// as having no value.
        /// </summary>
        public int cd_assinatura_pedido { get; set; } = Int32.MinValue; 
        public int cd_pedido { get; set; }
        public int cd_assinatura { get; set; }

        /// <summary>
        /// Sent by Select, SelectExames, SelecteSocialApi and Update whenever it is not null or
        /// empty.
        /// </summary>
        public string fl_status { get; set; }
        public string ds_status { get; set; }
        public string fl_status_transacao { get; set; }
        public string fl_status_esocial { get; set; }
        public string fl_status_guia { get; set; }
        public string fl_status_exame { get; set; }
        public string ds_status_exame { get; set; }
        public string fl_status_exame_faturamento { get; set; }
        public string ds_status_exame_faturamento { get; set; }
        public DateTime? dt_faturamento { get; set; }

        public decimal valor_total { get; set; }
        public decimal valor_exame { get; set; }
        public decimal valor_exame_recebido { get; set; }
        public decimal valor_exame_resultado { get; set; }
        public Guid guid_guia { get; set; }

        public int cd_forma_pagamento_pedido { get; set; }


        #region Exame
        public int cd_exame_oferecido { get; set; }
        public int cd_guia { get; set; }
        public int cd_exame { get; set; }
        public string ds_exame { get; set; }
        public string ds_exame_apelido { get; set; }
        #endregion

        #region Exame_Pedido

        public string ds_tipo_exame { get; set; }

        /// <summary>
        /// Key of a single exam row, used by SelectKeyExame and UpdateExame and sent only when
        /// positive.
        /// </summary>
        public int cd_pedido_guia_exame { get; set; }

        #endregion

        #region Prestador
        public int cd_prestador { get; set; }
        public int cd_ambulatorio { get; set; }
        public string nm_referencia { get; set; }

        public int cd_grupo { get; set; }
        public string nm_grupo { get; set; }
        public int cd_empresa { get; set; }
        public string nm_empresa { get; set; }
        public string nr_cnpj { get; set; }
        public int cd_unidade { get; set; }
        public string nm_unidade { get; set; }
        public string cd_interno_unidade { get; set; }

        public int cd_setor { get; set; }
        public string cd_interno_setor { get; set; }
        public int cd_funcao { get; set; }
        public string cd_interno_funcao { get; set; }
        #endregion

        #region Pedido
        public decimal nr_valor { get; set; }
        public string fl_resultado { get; set; }
        public string ds_resultado { get; set; }
        public string fl_pedido_interno { get; set; }
        /// <summary>
        /// Alternate key: SelectKey and Update send it only when it is not Guid.Empty, alongside
        /// any positive cd_pedido.
        /// </summary>
        public Guid guid_pedido { get; set; }
        #endregion

        #region Pedido
        public int cd_usuario { get; set; }
        public string nm_usuario { get; set; }

        public int cd_funcionario { get; set; }
        public string nm_funcionario { get; set; }
        public string nr_cpf_funcionario { get; set; }

        public string nr_cpf { get; set; }
        public string nm_prestador { get; set; }
        public string ds_observacao { get; set; }
        public string fl_nota { get; set; }
        public string ds_tipo_doc { get; set; }
        public string nr_doc { get; set; }

        public int cd_guia_exclusao { get; set; }

        public DateTime dt_agendamento { get; set; }
        public DateTime? dt_realizacao { get; set; }
        #endregion

        public int cd_tipo_pedido { get; set; }
        public string ds_tipo_pedido { get; set; }

        #region Auditoria

        /// <summary>
        /// Update always sends this value, even when it is 0, while UpdateExame sends it only when
        /// it is positive.
        /// </summary>
        public int cd_user_manu { get; set; }
        public string nm_user_manu { get; set; }
        public DateTime ts_user_manu { get; set; }

        public int cd_user_cadm { get; set; }
        public string nm_user_cadm { get; set; }
        public DateTime ts_user_cadm { get; set; }

        #endregion

        #region Filtro DataAgendamento
        /// <summary>
        /// Of the methods here, only SelectExames sends these, and each is sent separately, so one
        /// bound can be given without the other.
        /// </summary>
        public DateTime dt_inicio { get; set; }
        public DateTime dt_final { get; set; }
        #endregion




        #region Cabecalho

        public string nm_profissional { get; set; }

        #endregion

        #region 

        public int cd_arquivo { get; set; }
        public int cd_imagem { get; set; }

        #endregion

        #region Notificação
        public string email_responsavel_assinatura { get; set; }
        public string email_responsavel { get; set; }
        public string fcm_id_responsavel { get; set; }

        public string ds_forma_pagamento_pedido { get; set; }

        #endregion



        /// <summary>
        /// Filled by SelectKey with every guide from the procedure's second result set, each with
        /// its exams, unit and ambulatory already linked.
        /// </summary>
        public List<Guia> Guias { get; set; }

        public List<TabelaPedidoGuia> tabela_pedido_guia { get; set; }

        /// <summary>
        /// Starts at decimal.MinValue rather than 0, which keeps an unassigned value apart from a
        /// real zero amount.
        /// </summary>
        public decimal valor_transacao { get; set; } = decimal.MinValue;

        public List<OrdemServico> OSs { get; set; }

        public int cd_conta_corrente_responsavel { get; set; } = Int32.MinValue;

        public DateTime data_criacao { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Nullable, so the lifted comparison in UpdateExame gives false for null and the parameter
        /// is left out.
        /// </summary>
        public int? cd_registro_biometrico { get; set; }
        public DateTime? ts_registro_biometrico { get; set; }
        public int? cd_certificado { get; set; }

        /// <summary>
        /// Returns a list of orders matching whichever filters are set, using procedure s030w2 with
        /// a single result set; with no filters set, only funcao is sent.
        /// </summary>
        public List<Pedido> Select()
        {
            try
            {
                DynamicParameters _parametros = new DynamicParameters();


                // An empty or null funcao falls back to "S"; a caller-set funcao is passed through
                // unchanged, which can make the same procedure behave differently.
                _parametros.Add("funcao", (string.IsNullOrEmpty(funcao) ? "S" : funcao), DbType.String);
                // Filters that are zero, negative or empty are omitted entirely rather than sent
                // as null, so the procedure applies its own defaults for them.
                if (cd_funcionario > 0)
                    _parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);
                if (!string.IsNullOrEmpty(nm_funcionario))
                    _parametros.Add("nm_funcionario", nm_funcionario, DbType.String);
                if (!string.IsNullOrEmpty(nr_cpf))
                    _parametros.Add("nr_cpf", nr_cpf, DbType.String);
                if (cd_grupo > 0)
                    _parametros.Add("cd_grupo", cd_grupo, DbType.Int32);
                if (!string.IsNullOrEmpty(nm_grupo))
                    _parametros.Add("nm_grupo", nm_grupo, DbType.String);
                if (cd_empresa > 0)
                    _parametros.Add("cd_empresa", cd_empresa, DbType.Int32);
                if (!string.IsNullOrEmpty(nr_cnpj))
                    _parametros.Add("nr_cnpj", nr_cnpj, DbType.String);
                if (cd_unidade > 0)
                    _parametros.Add("cd_unidade", cd_unidade, DbType.Int32);
                if (cd_ambulatorio > 0)
                    _parametros.Add("cd_ambulatorio", cd_ambulatorio, DbType.Int32);
                if (!string.IsNullOrEmpty(cd_interno_unidade))
                    _parametros.Add("cd_interno_unidade", cd_interno_unidade, DbType.String);
                if (cd_setor > 0)
                    _parametros.Add("cd_setor", cd_setor, DbType.Int32);
                if (!string.IsNullOrEmpty(cd_interno_setor))
                    _parametros.Add("cd_interno_setor", cd_interno_setor, DbType.String);
                if (cd_funcao > 0)
                    _parametros.Add("cd_funcao", cd_funcao, DbType.Int32);
                if (!string.IsNullOrEmpty(cd_interno_funcao))
                    _parametros.Add("cd_interno_funcao", cd_interno_funcao, DbType.String);
                if (cd_assinatura > 0)
                    _parametros.Add("cd_assinatura", cd_assinatura, DbType.Int32);
                if (!string.IsNullOrEmpty(fl_status))
                    _parametros.Add("fl_status", fl_status, DbType.String);
                if (!string.IsNullOrEmpty(cd_idio))
                    _parametros.Add("cd_idio", cd_idio, DbType.String);

                // Only the first reader is supplied, so Item1 holds the rows; ToList materialises
                // them before the finally block runs Dispose.
                return GetMultiple<Pedido>("s030w2", CommandType.StoredProcedure, _parametros, gr => gr.Read<Pedido>()).Item1.ToList();
            }
            catch (Exception)
            {
                // Dispose runs before the bare throw, which rethrows the original exception with
                // its stack trace intact.
                Dispose();
                throw;
            }
            finally
            {
                // Runs after every outcome, including the normal return, so the list is already
                // built when Dispose is called.
                Dispose();
            }
        }
        

        /// <summary>
        /// Lists exam rows through s030w1 with a wider filter set than Select: it adds exam, guide,
        /// exam status, billing status and a scheduling date range.
        /// </summary>
        public List<Pedido> SelectExames()
        {
            try
            {
                DynamicParameters _parametros = new DynamicParameters();


                _parametros.Add("funcao", (string.IsNullOrEmpty(funcao) ? "S" : funcao), DbType.String);
                if (cd_funcionario > 0)
                    _parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);
                if (cd_exame > 0)
                    _parametros.Add("cd_exame", cd_exame, DbType.Int32);
                if (!string.IsNullOrEmpty(nm_funcionario))
                    _parametros.Add("nm_funcionario", nm_funcionario, DbType.String);
                if (!string.IsNullOrEmpty(nr_cpf))
                    _parametros.Add("nr_cpf", nr_cpf, DbType.String);
                
                if(cd_guia > 0)
                    _parametros.Add("cd_guia", cd_guia, DbType.Int32);
                if (cd_grupo > 0)
                    _parametros.Add("cd_grupo", cd_grupo, DbType.Int32);
                if (!string.IsNullOrEmpty(nm_grupo))
                    _parametros.Add("nm_grupo", nm_grupo, DbType.String);
                if (cd_empresa > 0)
                    _parametros.Add("cd_empresa", cd_empresa, DbType.Int32);
                if (!string.IsNullOrEmpty(nr_cnpj))
                    _parametros.Add("nr_cnpj", nr_cnpj, DbType.String);
                if (cd_unidade > 0)
                    _parametros.Add("cd_unidade", cd_unidade, DbType.Int32);
                if (cd_ambulatorio > 0)
                    _parametros.Add("cd_ambulatorio", cd_ambulatorio, DbType.Int32);
                if (!string.IsNullOrEmpty(cd_interno_unidade))
                    _parametros.Add("cd_interno_unidade", cd_interno_unidade, DbType.String);
                if (cd_setor > 0)
                    _parametros.Add("cd_setor", cd_setor, DbType.Int32);
                if (!string.IsNullOrEmpty(cd_interno_setor))
                    _parametros.Add("cd_interno_setor", cd_interno_setor, DbType.String);
                if (cd_funcao > 0)
                    _parametros.Add("cd_funcao", cd_funcao, DbType.Int32);
                if (!string.IsNullOrEmpty(cd_interno_funcao))
                    _parametros.Add("cd_interno_funcao", cd_interno_funcao, DbType.String);
                if (cd_assinatura > 0)
                    _parametros.Add("cd_assinatura", cd_assinatura, DbType.Int32);
                if (!string.IsNullOrEmpty(fl_status))
                    _parametros.Add("fl_status", fl_status, DbType.String);
                if (!string.IsNullOrEmpty(fl_status_exame))
                    _parametros.Add("fl_status_exame", fl_status_exame, DbType.String);
                if (!string.IsNullOrEmpty(fl_status_exame_faturamento))
                    _parametros.Add("fl_status_exame_faturamento", fl_status_exame_faturamento, DbType.String);
                if (!string.IsNullOrEmpty(cd_idio))
                    _parametros.Add("cd_idio", cd_idio, DbType.String);
                // A default DateTime equals DateTime.MinValue, so an unset bound fails this test
                // and is not sent; for example, with dt_inicio set and dt_final left at default,
                // only the lower bound reaches the procedure.
                if (dt_inicio > DateTime.MinValue)
                    _parametros.Add("dt_inicio", dt_inicio, DbType.DateTime);
                if (dt_final > DateTime.MinValue)
                    _parametros.Add("dt_final", dt_final, DbType.DateTime);


                // Same procedure as SelecteSocialApi; the two methods differ in their default
                // funcao and in which filters they send.
                return GetMultiple<Pedido>("s030w1",CommandType.StoredProcedure, _parametros,gr=> gr.Read<Pedido>()).Item1.ToList();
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
        /// Fetches one exam row by cd_pedido_guia_exame through s031w1, with funcao fixed to "KE"
        /// and ignoring any caller-set funcao.
        /// </summary>
        public Pedido SelectKeyExame()
        {
            try
            {
                DynamicParameters _parametros = new DynamicParameters();

                _parametros.Add("funcao", "KE", DbType.String);
                // When the key is 0 or negative, only funcao is sent, and the procedure decides
                // which row comes back.
                if (cd_pedido_guia_exame >0)
                    _parametros.Add("cd_pedido_guia_exame", cd_pedido_guia_exame, DbType.Int32);

                // Get<Pedido> yields a single mapped object, not a list.
                return Get<Pedido>("s031w1", CommandType.StoredProcedure, _parametros);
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
        /// Lists orders through s030w1 with Select's filters plus cd_ambulatorio left out,
        /// defaulting funcao to "SES" instead of "S".
        /// </summary>
        public List<Pedido> SelecteSocialApi()
        {
            try
            {
                DynamicParameters _parametros = new DynamicParameters();


                _parametros.Add("funcao", (string.IsNullOrEmpty(funcao) ? "SES" : funcao), DbType.String);
                if (cd_funcionario > 0)
                    _parametros.Add("cd_funcionario", cd_funcionario, DbType.Int32);
                if (!string.IsNullOrEmpty(nm_funcionario))
                    _parametros.Add("nm_funcionario", nm_funcionario, DbType.String);
                if (!string.IsNullOrEmpty(nr_cpf))
                    _parametros.Add("nr_cpf", nr_cpf, DbType.String);
                if (cd_grupo > 0)
                    _parametros.Add("cd_grupo", cd_grupo, DbType.Int32);
                if (!string.IsNullOrEmpty(nm_grupo))
                    _parametros.Add("nm_grupo", nm_grupo, DbType.String);
                if (cd_empresa > 0)
                    _parametros.Add("cd_empresa", cd_empresa, DbType.Int32);
                if (!string.IsNullOrEmpty(nr_cnpj))
                    _parametros.Add("nr_cnpj", nr_cnpj, DbType.String);
                if (cd_unidade > 0)
                    _parametros.Add("cd_unidade", cd_unidade, DbType.Int32);
                if (!string.IsNullOrEmpty(cd_interno_unidade))
                    _parametros.Add("cd_interno_unidade", cd_interno_unidade, DbType.String);
                if (cd_setor > 0)
                    _parametros.Add("cd_setor", cd_setor, DbType.Int32);
                if (!string.IsNullOrEmpty(cd_interno_setor))
                    _parametros.Add("cd_interno_setor", cd_interno_setor, DbType.String);
                if (cd_funcao > 0)
                    _parametros.Add("cd_funcao", cd_funcao, DbType.Int32);
                if (!string.IsNullOrEmpty(cd_interno_funcao))
                    _parametros.Add("cd_interno_funcao", cd_interno_funcao, DbType.String);
                if (cd_assinatura > 0)
                    _parametros.Add("cd_assinatura", cd_assinatura, DbType.Int32);
                if (!string.IsNullOrEmpty(fl_status))
                    _parametros.Add("fl_status", fl_status, DbType.String);
                if (!string.IsNullOrEmpty(cd_idio))
                    _parametros.Add("cd_idio", cd_idio, DbType.String);

                // Read from the first result set only, exactly like SelectExames.
                return GetMultiple<Pedido>("s030w1", CommandType.StoredProcedure, _parametros, gr => gr.Read<Pedido>()).Item1.ToList();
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
        /// Loads one order with its guides, service orders, exams, service items, provider units
        /// and ambulatories, and links them into one object graph.
        /// </summary>
        public Pedido SelectKey()
        {
            try
            {
                DynamicParameters _parametros = new DynamicParameters();

                _parametros.Add("funcao", "K", DbType.String);
                // Any combination of the three keys may be sent; with none set, only funcao "K" is
                // passed.
                if(guid_pedido != Guid.Empty)
                    _parametros.Add("guid_pedido", guid_pedido, DbType.Guid);
                if (cd_pedido >0)
                    _parametros.Add("cd_pedido", cd_pedido, DbType.Int32);
                if (cd_assinatura > 0)
                    _parametros.Add("cd_assinatura", cd_assinatura, DbType.Int32);

                // The seven readers consume result sets strictly in this order, so the procedure
                // must return them in the same sequence or rows map to the wrong types.
                var resultado = GetMultiple <Pedido,Guia, OrdemServico, GuiaExame, OrdemServicoItem, PrestadorUnidade, Ambulatorio>("s030w2", 
                    CommandType.StoredProcedure, _parametros, gr => gr.Read<Pedido>(), gr => gr.Read<Guia>(), gr => gr.Read<OrdemServico>(), gr => gr.Read<GuiaExame>(), gr => gr.Read<OrdemServicoItem>(), gr => gr.Read<PrestadorUnidade>(), gr => gr.Read<Ambulatorio>());

                var _pedidos = resultado.Item1.AsList();
                var _guias = resultado.Item2.AsList();
                var _oss = resultado.Item3.AsList();
                var _exames = resultado.Item4.AsList();
                var _servicos = resultado.Item5.AsList();
                var _prestadores = resultado.Item6.AsList();
                var _ambulatorios = resultado.Item7.AsList();

                // Each service order gets the first provider unit whose cd_unidade equals its
                // cd_unidade_prestador, or null if none matches, plus every service item sharing
                // its cd_os.
                _oss.ForEach(s =>
                {
                    s.UnidadePrestador = _prestadores.FirstOrDefault(w => w.cd_unidade == s.cd_unidade_prestador);
                    s.Servicos = _servicos.Where(w => w.cd_os == s.cd_os).ToList();
                });

                // Guides are linked the same way: unit through cd_prestador_unidade, ambulatory
                // through cd_ambulatorio, and exams filtered by cd_guia; for example, exams with
                // cd_guia 7 attach only to guide 7.
                _guias.ForEach(g => 
                {
                    g.UnidadePrestador = _prestadores.FirstOrDefault(w => w.cd_unidade == g.cd_prestador_unidade);
                    g.Ambulatorio = _ambulatorios.FirstOrDefault(y => y.cd_ambulatorio == g.cd_ambulatorio);
                    g.Exames = _exames.Where(e => e.cd_guia == g.cd_guia).ToList();
                });

                // Every order row receives the same list instances rather than a filtered copy, so
                // the graph assumes the first result set holds a single order.
                _pedidos.ForEach(p =>
                {
                    p.Guias = _guias;
                    p.OSs = _oss;
                });

                // Returns null when no order row comes back; two or more rows make SingleOrDefault
                // throw InvalidOperationException, which the catch block rethrows after Dispose.
                return _pedidos.SingleOrDefault();               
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
        /// Writes order changes through s030m2 and returns the procedure's outcome from its output
        /// parameters rather than from a result set.
        /// </summary>
        public SqlExecutionRetn Update()
        {
            try
            {
                DynamicParameters _parametros = new DynamicParameters();


                // Unlike the other methods, funcao has no default here, so the caller must choose
                // the operation before calling.
                _parametros.Add("funcao", funcao, DbType.String);
                if(cd_pedido > 0)
                    _parametros.Add("cd_pedido", cd_pedido, DbType.Int32);
                if (guid_pedido != Guid.Empty)
                    _parametros.Add("guid_pedido", guid_pedido, DbType.Guid);
                if (!string.IsNullOrEmpty(fl_status))
                    _parametros.Add("fl_status", fl_status, DbType.String);
                if (!string.IsNullOrEmpty(ds_observacao))
                    _parametros.Add("ds_observacao", ds_observacao, DbType.String);
                if (!string.IsNullOrEmpty(fl_nota))
                    _parametros.Add("fl_nota", fl_nota, DbType.String);
                if (!string.IsNullOrEmpty(ds_tipo_doc))
                    _parametros.Add("ds_tipo_doc", ds_tipo_doc, DbType.String);
                if (!string.IsNullOrEmpty(nr_doc))
                    _parametros.Add("nr_doc", nr_doc, DbType.String);
                if(!string.IsNullOrEmpty(fl_status_transacao))
                    _parametros.Add("fl_status_transacao", fl_status_transacao, DbType.String);
                if (cd_forma_pagamento_pedido > 0)
                    _parametros.Add("cd_forma_pagamento_pedido", cd_forma_pagamento_pedido, DbType.Int32);

                // Only a positive total is sent; a total of 0 is omitted, so this call cannot set
                // the total to zero.
                if (valor_total > 0)
                    _parametros.Add("valor_total", valor_total, DbType.Decimal);
                _parametros.Add("cd_user_manu", cd_user_manu, DbType.Int32);

                if (!string.IsNullOrEmpty(cd_idio))
                    _parametros.Add("cd_idio", cd_idio, DbType.String);
                // Output parameters start as null and are filled by the procedure; the message is
                // capped at 255 characters.
                _parametros.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
                _parametros.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
                _parametros.Add("return_id", null, DbType.Int32, ParameterDirection.Output);

                Execute("s030m2", CommandType.StoredProcedure, _parametros);

                // Output values can only be read after Execute returns, which is why they are
                // collected after the call and not when the parameters are built.
                return new SqlExecutionRetn
                {
                    return_code = _parametros.Get<int>("return_code"),
                    return_msgm = _parametros.Get<string>("return_msgm"),
                    return_id = _parametros.Get<int>("return_id")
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


        /// <summary>
        /// Records an exam update through s032m1, defaulting funcao to "UE", mainly to attach a
        /// biometric record and its timestamp to an exam row.
        /// </summary>
        public SqlExecutionRetn UpdateExame()
        {
            try
            {
                DynamicParameters _parametros = new DynamicParameters();


                _parametros.Add("funcao", string.IsNullOrEmpty(funcao) ? "UE" : funcao, DbType.String);
                if (cd_pedido_guia_exame >0)
                    _parametros.Add("cd_pedido_guia_exame", cd_pedido_guia_exame, DbType.Int32);
                // For a null cd_registro_biometrico the lifted ">" yields false, so null, 0 and
                // negative ids are all left out.
                if (cd_registro_biometrico>0)
                    _parametros.Add("cd_registro_biometrico", cd_registro_biometrico, DbType.Int32);
                if (cd_user_manu > 0)
                    _parametros.Add("cd_user_manu", cd_user_manu, DbType.Int32);
                // A null timestamp or DateTime.MinValue both fail this test, so the timestamp is
                // sent only when the caller gave a real date.
                if (ts_registro_biometrico > DateTime.MinValue)
                    _parametros.Add("ts_registro_biometrico", ts_registro_biometrico, DbType.DateTime);
                 if (!string.IsNullOrEmpty(cd_idio))
                    _parametros.Add("cd_idio", cd_idio, DbType.String);

                _parametros.Add("return_code", null, DbType.Int32, ParameterDirection.Output);
                _parametros.Add("return_msgm", null, DbType.String, ParameterDirection.Output, 255);
                _parametros.Add("return_id", null, DbType.Int32, ParameterDirection.Output);

                // Same output triple as Update, read into SqlExecutionRetn after the procedure
                // finishes.
                Execute("s032m1", CommandType.StoredProcedure, _parametros);

                return new SqlExecutionRetn
                {
                    return_code = _parametros.Get<int>("return_code"),
                    return_msgm = _parametros.Get<string>("return_msgm"),
                    return_id = _parametros.Get<int>("return_id")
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
