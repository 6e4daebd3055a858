/*
 * Carries one order and guide record between the application and SQL Server stored procedures
 * through Dapper. The same PedidoGuia object serves as a result row, as a query filter and as save
 * input. Each query or save method copies the properties it uses into DynamicParameters, skipping
 * those still at a sentinel (zero or below for most codes, -1 for amounts, DateTime.MinValue or
 * null for dates, null or empty for strings), then calls a procedure through members inherited
 * from EntidadeBase. Save and SaveHistorico also send TabelaPedidoGuia as a table-valued
 * parameter, and every save reads return_code, return_msgm and return_id back into a
 * SqlExecutionRetn. Every call disposes the instance afterwards, whether it succeeds or throws.
 */
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace GarvoLin.DAL{
/// <summary>
/// Properties mirror columns from several tables, grouped by the region comments. Dapper binds
/// result columns to them by name when Select or SelectKey map rows, so renaming a property changes
/// which column it receives.
/// </summary>
public class PedidoGuia : EntidadeBase
{
    #region Propriedades
    public int cd_pedido { get; set; }
    public int cd_transacao { get; set; }
    public int cd_assinatura { get; set; } //Assinatura para a transação paga com ATHOS
    /// <summary>
    /// Starts at Int32.MinValue, so a freshly built object holds a negative value here rather than
    /// 0 until a query or caller sets it.
    /// </summary>
    public int cd_assinatura_pedido { 
        get; 
        set; 
    } = Int32.MinValue; //Assinatura do pedido pelo GarvoLin

    public int cd_ambulatorio { get; set; } //Momento do atendimento
    public int cd_prestador { get; set; } //Unidade a se atender
    public int cd_prestador_unidade { get; set; } //Unidade onde estão localizados os exames
    public string nm_referencia { get; set; } //Referencia do pedido
    public string nm_listagem { get; set; } //Excessao dos exames
    public string ds_tipo_atendimento { get; set; }
    public string endereco_unidade { get; set; } //Endereco da unidade de atendimento
    public string nr_tel_unidade { get; set; } //Telefone da unidade de atendimento
    public string fl_kit_impresso { get; set; } //Kits de coleta Impressos
    public bool fl_aceita_avulso { get; set; } = false;
    //GUIA
    public DateTime data_criacao
    { 
        get; 
        set; 
    } = DateTime.MinValue;
        
    public int cd_guia { get; set; }
    public Guid guid_guia { get; set; }
    public int cd_pedido_guia_exame { get; set; }
    public string cd_riscos_guia { get; set; }
    public int cd_exame { get; set; }
    public string cd_exames_guia { get; set; }
    public string ds_exames_guia { get; set; } 
    public string ds_exames_resultado_guia_pipe { get; set; }
    //PEDIDO
    public Guid guid_pedido { get; set; }
    /// <summary>
    /// Save, SaveHistorico and SaveToxicologico send this whenever it is 0 or more, and an int
    /// starts at 0, so code 0 reaches the procedure unless the caller sets a negative value.
    /// </summary>
    public int cd_forma_pagamento_pedido { get; set; }
    public string ds_forma_pagamento_pedido { get; set; }
    public string email_responsavel_assinatura { get; set; }
    public string email_responsavel { get; set; }
    public string fl_pedido_interno { get; set; } // S - Interno N - Externo
    public string ds_status { get; set; }
    public string fl_status { get; set; }
    public string fl_resultado { get; set; }
    public string fl_nota { get; set; }
    public string ds_tipo_doc { get; set; }
    public string nr_doc { get; set; }
    public string ds_observacao { get; set; }
    //PEDIDO PAGAMENTO
    public decimal valor_total { 
        // valor_total starts at -1 so the saves leave it out until it is set; an explicit 0 is
        // sent, because their check is >= 0.
        get; 
        set; 
    } = -1;
    //FUNCIONARIO
    public Guid guid_funcionario { get; set; }
    public int cd_funcionario { get; set; }
    public string nm_funcionario { get; set; }
    public string nr_cpf_funcionario { get; set; }
    public string fl_consentimento_lgpd { get; set; }
    //PRESTADOR(Unidades)
    public int cd_medico_coordenador { get; set; }
    //FUNCIONARIO_UNIDADE
    public int cd_unidade_funcionario { get; set; }
    //FUNCIONARIO_SETOR
    public int cd_grupo { get; set; }
    //EMPRESA
    public int cd_empresa { get; set; }
    public string nm_empresa { get; set; }
    //SETOR
    public string nm_setor { get; set; }
    //FUNCAO
    public string nm_funcao { get; set; }
    //PRESTADOR (MEDICO COORDENADOR)
    public string med_coordenador { get; set; }
    public string tel_med_coordenador { get; set; }

    //ASO
    public DateTime? dtAso { get; set; }
    /// <summary>
    /// SaveHistorico sends this when it is 0 or more, so the default 0 is always passed unless a
    /// negative value is set.
    /// </summary>
    public int resAso { get; set; }
    public string fl_apto_altura { get; set; }
    public string fl_apto_confinado { get; set; }
    public string fl_apto_alimentos { get; set; }
    public string fl_apto_eletricidade { get; set; }

    //TOXICOLÓGICOS
    public int cd_profissional_emitente { get; set; }
    /// <summary>
    /// Null is never sent, because SaveGuia and SaveToxicologico test dtExame &gt;
    /// DateTime.MinValue, which is false for null.
    /// </summary>
    public DateTime? dtExame { get; set; }
    public string cnpjLab { get; set; }
    public string codSeqExame { get; set; }
    /// <summary>
    /// Save sends this when it is &gt;= 0, so the default 0 goes through, while SaveGuia and
    /// SaveToxicologico send it only when it is greater than 0.
    /// </summary>
    public int cd_sorteio_toxicologico { get; set; }
    #endregion

    #region Filtros
    /// <summary>
    /// No initializer, but a DateTime defaults to DateTime.MinValue, so Select's MinValue test
    /// skips dt_inicio and dt_final until they are set.
    /// </summary>
    public DateTime dt_inicio{ get; set; }

    /// <summary>
    /// Starts at DateTime.MinValue and is read only by SaveGuia, which leaves it out while it holds
    /// that value.
    /// </summary>
    public DateTime dt_agendamento { 
        get; 
        set; 
    } = DateTime.MinValue;
    public DateTime dt_final { get; set; }
    #endregion

    #region Log
    /// <summary>
    /// cd_user_manu and ts_user_manu are sent by every save with no check, the latter under the
    /// parameter name ts_manu_appl; an unset cd_user_manu therefore goes out as 0.
    /// </summary>
    public int cd_user_manu { get; set; }
    public string nm_user_manu { get; set; }
    public string ts_user_manu { get; set; }
    public int cd_user_cadm { get; set; }
    public string nm_user_cadm { get; set; }
    public string ts_user_cadm { get; set; }
    #endregion

    #region Transação
    /// <summary>
    /// Starts at -1, the same unset marker used for valor_total.
    /// </summary>
    public decimal valor_transacao { 
        get; 
        set; 
    } = -1;
    #endregion

    #region Tabelas
    /// <summary>
    /// Save and SaveHistorico turn these rows into a table-valued parameter, under different
    /// parameter names and with different column lists.
    /// </summary>
    public List<TabelaPedidoGuia> TabelaPedidoGuia { get; set; }
    /// <summary>
    /// Builds an empty table with one Int32 column cd_exame marked Unique, so adding a second row
    /// with the same code throws a ConstraintException. The caller fills the rows, and each call
    /// returns a new, independent table.
    /// </summary>
    public static System.Data.DataTable TabelaExamesSelPendentes()
    {
        System.Data.DataTable dataTable = new System.Data.DataTable();
        System.Data.DataColumn dataColumn = new System.Data.DataColumn()
        {
            DataType = System.Type.GetType("System.Int32"),
            ColumnName = "cd_exame",
            Unique = true
        };
        dataTable.Columns.Add(dataColumn);

        return dataTable;
    }
    /// <summary>
    /// Same shape as TabelaExamesSelPendentes: one unique Int32 cd_exame column, empty on return.
    /// </summary>
    public static System.Data.DataTable TabelaExameSel()
    {
        System.Data.DataTable dataTable = new System.Data.DataTable();
        System.Data.DataColumn dataColumn = new System.Data.DataColumn()
        {
            DataType = System.Type.GetType("System.Int32"),
            ColumnName = "cd_exame",
            Unique = true
        };
        dataTable.Columns.Add(dataColumn);

        return dataTable;
    }
    /// <summary>
    /// Same pattern keyed on cd_risco; a duplicate risk code added to the returned table throws a
    /// ConstraintException.
    /// </summary>
    public static System.Data.DataTable TabelaRiscoSel()
    {
        System.Data.DataTable dataTable = new System.Data.DataTable();
        System.Data.DataColumn dataColumn = new System.Data.DataColumn()
        {
            DataType = System.Type.GetType("System.Int32"),
            ColumnName = "cd_risco",
            Unique = true
        };
        dataTable.Columns.Add(dataColumn);

        return dataTable;
    }

    #endregion

    #region List and Execute
    /// <summary>
    /// Queries procedure s031w1, with funcao defaulting to "S" when empty, and adds each filter
    /// only when it is set. For example, with cd_empresa = 12 and everything else unset, only
    /// funcao and cd_empresa are sent.
    /// </summary>
    public List<PedidoGuia> Select()
    {
        var param = new DynamicParameters();
        param.Add("funcao", string.IsNullOrEmpty(funcao) ? "S" : funcao, DbType.String);
        if (cd_guia > 0) param.Add("cd_guia", cd_guia, DbType.Int32);
        if (cd_pedido > 0) param.Add("cd_pedido", cd_pedido, DbType.Int32);
        if (cd_grupo > 0) param.Add("cd_grupo", cd_grupo, DbType.Int32);
        if (cd_empresa > 0) param.Add("cd_empresa", cd_empresa, DbType.Int32);
        if (!string.IsNullOrEmpty(nm_funcionario)) param.Add("nm_funcionario", nm_funcionario, DbType.String);
        if (cd_ambulatorio > 0) param.Add("cd_ambulatorio", cd_ambulatorio, DbType.Int32);
        if (cd_prestador > 0) param.Add("cd_prestador", cd_prestador, DbType.Int32);
        if (cd_prestador_unidade > 0) param.Add("cd_prestador_unidade", cd_prestador_unidade, DbType.Int32);
        if (cd_assinatura > 0) param.Add("cd_assinatura", cd_assinatura, DbType.Int32);
        if (!string.IsNullOrEmpty(fl_status)) param.Add("fl_status", fl_status, DbType.String);
        if (!string.IsNullOrEmpty(fl_pedido_interno)) param.Add("fl_pedido_interno", fl_pedido_interno, DbType.String);
        // A range with only dt_inicio set sends just the lower bound, because dt_final still
        // equals DateTime.MinValue and is skipped.
        if(dt_inicio != DateTime.MinValue) param.Add("dt_inicio", dt_inicio, DbType.DateTime);
        if (dt_final != DateTime.MinValue) param.Add("dt_final", dt_final, DbType.DateTime);

        try
        {
            // GetList, inherited from EntidadeBase, runs the procedure and returns its rows as
            // PedidoGuia objects.
            return GetList<PedidoGuia>("s031w1", CommandType.StoredProcedure, param);
        }
        catch (Exception)
        {
            // On failure the instance is disposed here and the exception is rethrown with throw;,
            // which keeps its original stack trace; the finally block disposes on every path as
            // well.
            Dispose();
            throw;
        }
        finally
        {
            this.Dispose();
        }
    }
    /// <summary>
    /// Reads a single record through the same procedure as Select, but funcao defaults to "K". Each
    /// of cd_guia, guid_guia and cd_pedido_guia_exame that is set is sent, and if none is set only
    /// funcao reaches the procedure.
    /// </summary>
    public PedidoGuia SelectKey()
    {
        var param = new DynamicParameters();
        param.Add("funcao", string.IsNullOrEmpty(funcao) ? "K" : funcao, DbType.String);

        if (cd_guia > 0) param.Add("cd_guia", cd_guia, DbType.Int32);
        // Guid.Empty counts as unset, which is also the default value of a Guid property.
        if (guid_guia != Guid.Empty) param.Add("guid_guia", guid_guia, DbType.Guid);
        if (cd_pedido_guia_exame > 0) param.Add("cd_pedido_guia_exame", cd_pedido_guia_exame, DbType.Int32);

        try
        {
            return Get<PedidoGuia>("s031w1", CommandType.StoredProcedure, param);
        }
        catch (Exception)
        {
            Dispose();
            throw;
        }
        finally
        {
            this.Dispose();
        }
    }


    /// <summary>
    /// Writes the order through procedure s030m1. Unlike the queries, funcao is passed as stored
    /// with no default, so the caller's value alone selects the operation.
    /// </summary>
    public SqlExecutionRetn Save()
    {
        var param = new DynamicParameters();
        param.Add("funcao", funcao, DbType.String);
        if (cd_pedido > 0) param.Add("cd_pedido", cd_pedido, DbType.Int32);
        if (cd_guia > 0) param.Add("cd_guia", cd_guia, DbType.Int32);
        if (cd_assinatura > 0) param.Add("cd_assinatura", cd_assinatura, DbType.Int32);
        if (cd_exame > 0) param.Add("cd_exame", cd_exame, DbType.Int32);
        if (guid_pedido != Guid.Empty) param.Add("guid_pedido", guid_pedido, DbType.Guid);
        if (!string.IsNullOrEmpty(fl_status)) param.Add("fl_status", fl_status, DbType.String);
        if (!string.IsNullOrEmpty(fl_pedido_interno)) param.Add("fl_pedido_interno", fl_pedido_interno, DbType.String);
        if (!string.IsNullOrEmpty(fl_resultado)) param.Add("fl_resultado", fl_resultado, DbType.String);
        if (!string.IsNullOrEmpty(ds_observacao)) param.Add("ds_observacao", ds_observacao, DbType.String);
        if (!string.IsNullOrEmpty(fl_nota)) param.Add("fl_nota", fl_nota, DbType.String);
        if (!string.IsNullOrEmpty(ds_tipo_doc)) param.Add("ds_tipo_doc", ds_tipo_doc, DbType.String);
        if (!string.IsNullOrEmpty(nr_doc)) param.Add("nr_doc", nr_doc, DbType.String);
        // These three checks use >= 0 rather than > 0: cd_forma_pagamento_pedido and
        // cd_sorteio_toxicologico start at 0 and so are always sent unless negative, while
        // valor_total starts at -1 and is sent only once it is set, even to 0.
        if (cd_forma_pagamento_pedido >= 0) param.Add("cd_forma_pagamento_pedido", cd_forma_pagamento_pedido, DbType.Int32);
        if (valor_total >= 0) param.Add("valor_total", valor_total, DbType.Decimal);
        if (cd_sorteio_toxicologico >= 0) param.Add("cd_sorteio_toxicologico", cd_sorteio_toxicologico, DbType.Int32);
        #region Dataset
        // ToDataTable, inherited from EntidadeBase, builds the table from TabelaPedidoGuia using
        // this column name list. AsTableValuedParameter then hands the whole table to s030m1 as
        // one parameter, so editing the list changes the table the procedure receives.
        var tabelaPedidoGuia = this.ToDataTable(this.TabelaPedidoGuia, new string[] { "cd_exame", "nm_funcionario", "nm_listagem", "nm_referencia", "ds_exames_realiza_valor", "prazo_minimo_resultado", "data_item_pedido", "cd_profissional", "fl_resultado", "obsProc", "ordExame" }, true);
        param.Add("tabela_pedido_guia", tabelaPedidoGuia.AsTableValuedParameter());
        #endregion

        #region Log
        param.Add("cd_user_manu", cd_user_manu, DbType.Int32);
        param.Add("ts_manu_appl", ts_user_manu, DbType.String);
        // cd_idio comes from EntidadeBase and is added only when non-empty.
        if (!string.IsNullOrEmpty(cd_idio)) param.Add("cd_idio", cd_idio, DbType.String);
        #endregion

        // The procedure fills these three output parameters. They are read with param.Get only
        // after Execute returns; the size 255 is required for a variable-length string output
        // parameter and caps the message at that length.
        param.Add("return_code", null, DbType.Int32, direction: ParameterDirection.Output);
        param.Add("return_msgm", null, DbType.String, direction: ParameterDirection.Output, size: 255);
        param.Add("return_id", null, DbType.Int32, direction: ParameterDirection.Output);

        try
        {
            Execute("s030m1", CommandType.StoredProcedure, param);
            return new SqlExecutionRetn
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
            this.Dispose();
        }
    }
    /// <summary>
    /// Updates a guide through procedure s030m2 with guide-level fields such as dt_agendamento,
    /// dtExame, cnpjLab and codSeqExame. It sends no table-valued parameter, and as in Save, funcao
    /// is taken from the instance with no default.
    /// </summary>
    public SqlExecutionRetn SaveGuia()
    {
        var param = new DynamicParameters();
        param.Add("funcao", funcao, DbType.String);
        if (cd_guia > 0) param.Add("cd_guia", cd_guia, DbType.Int32);
        if (cd_assinatura > 0) param.Add("cd_assinatura", cd_assinatura, DbType.Int32);
        if (!string.IsNullOrEmpty(fl_status)) param.Add("fl_status", fl_status, DbType.String);
        if (dt_agendamento != DateTime.MinValue) param.Add("dt_agendamento", dt_agendamento, DbType.DateTime);
        if (cd_profissional_emitente >= 0) param.Add("cd_profissional_emitente", cd_profissional_emitente, DbType.Int32);
        if (dtExame > DateTime.MinValue) param.Add("dtExame", dtExame, DbType.DateTime);
        if (!string.IsNullOrEmpty(cnpjLab)) param.Add("cnpjLab", cnpjLab, DbType.String);
        if (!string.IsNullOrEmpty(codSeqExame)) param.Add("codSeqExame", codSeqExame, DbType.String);
        // Here the code is sent only when greater than 0, unlike Save, which also sends 0.
        if (cd_sorteio_toxicologico > 0) param.Add("cd_sorteio_toxicologico", cd_sorteio_toxicologico, DbType.Int32);

        #region Log
        param.Add("cd_user_manu", cd_user_manu, DbType.Int32);
        param.Add("ts_manu_appl", ts_user_manu, DbType.String);
        if (!string.IsNullOrEmpty(cd_idio)) param.Add("cd_idio", cd_idio, DbType.String);
        #endregion

        param.Add("return_code", null, DbType.Int32, direction: ParameterDirection.Output);
        param.Add("return_msgm", null, DbType.String, direction: ParameterDirection.Output, size: 255);
        param.Add("return_id", null, DbType.Int32, direction: ParameterDirection.Output);

        try
        {
            // The output values are copied into SqlExecutionRetn only after this call, because
            // Dapper fills them during execution.
            Execute("s030m2", CommandType.StoredProcedure, param);
            return new SqlExecutionRetn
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
            this.Dispose();
        }
    }

    /// <summary>
    /// Records results through procedure s030m4 with funcao fixed to "I", so any funcao set on the
    /// instance is ignored.
    /// </summary>
    public SqlExecutionRetn SaveHistorico()
    {
        var param = new DynamicParameters();
        param.Add("funcao", "I", DbType.String);
        if (cd_assinatura > 0) param.Add("cd_assinatura", cd_assinatura, DbType.Int32);
        if (!string.IsNullOrEmpty(fl_status)) param.Add("fl_status", fl_status, DbType.String);
        if (!string.IsNullOrEmpty(fl_pedido_interno)) param.Add("fl_pedido_interno", fl_pedido_interno, DbType.String);
        if (cd_forma_pagamento_pedido >= 0) param.Add("cd_forma_pagamento_pedido", cd_forma_pagamento_pedido, DbType.Int32);
        if (valor_total >= 0) param.Add("valor_total", valor_total, DbType.Decimal);
        if (cd_profissional_emitente >= 0) param.Add("cd_profissional_emitente", cd_profissional_emitente, DbType.Int32);
        // A null dtAso fails this comparison and is left out.
        if (dtAso > DateTime.MinValue) param.Add("dtAso", dtAso, DbType.DateTime);
        if (resAso >= 0) param.Add("resAso", resAso, DbType.Int32);
        if (!string.IsNullOrEmpty(fl_apto_altura)) param.Add("fl_apto_altura", fl_apto_altura, DbType.String);
        if (!string.IsNullOrEmpty(fl_apto_confinado)) param.Add("fl_apto_confinado", fl_apto_confinado, DbType.String);
        if (!string.IsNullOrEmpty(fl_apto_alimentos)) param.Add("fl_apto_alimentos", fl_apto_alimentos, DbType.String);
        if (!string.IsNullOrEmpty(fl_apto_eletricidade)) param.Add("fl_apto_eletricidade", fl_apto_eletricidade, DbType.String);
        #region Dataset
        // Built from the same TabelaPedidoGuia list as Save, but this name list leaves out
        // cd_exame, cd_profissional, fl_resultado, obsProc and ordExame, and the table goes under
        // the parameter name tabela_pedido_guia_exame_resultado.
        DataTable tabelaPedidoGuiaExameResultado = this.ToDataTable(this.TabelaPedidoGuia, new string[] { "nm_funcionario", "nm_listagem", "nm_referencia", "ds_exames_realiza_valor", "prazo_minimo_resultado", "data_item_pedido" }, true);
        param.Add("tabela_pedido_guia_exame_resultado", tabelaPedidoGuiaExameResultado.AsTableValuedParameter());
        #endregion
        #region Log
        param.Add("cd_user_manu", cd_user_manu, DbType.Int32);
        param.Add("ts_manu_appl", ts_user_manu, DbType.String);
        if(!string.IsNullOrEmpty(cd_idio)) param.Add("cd_idio", cd_idio, DbType.String);
        #endregion

        param.Add("return_code", null, DbType.Int32, direction: ParameterDirection.Output);
        param.Add("return_msgm", null, DbType.String, direction: ParameterDirection.Output, size: 255);
        param.Add("return_id", null, DbType.Int32, direction: ParameterDirection.Output);

        try
        {
            Execute("s030m4", CommandType.StoredProcedure, param);
            return new SqlExecutionRetn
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
            this.Dispose();
        }
    }
    // Os toxicológicos tem um processo de finalização de pedido diferente dos outros.
    // É de extrema importância preencher e salvar a assinatura, pois está atrelado a 
    // totalizar o pedido apenas na primeira assinatura.
    public SqlExecutionRetn SaveToxicologico()
    {
        var param = new DynamicParameters();
        // funcao is fixed to "IET" and the procedure is s030m5, so the instance's funcao is not
        // used here.
        param.Add("funcao", "IET", DbType.String);

        // Isso só serve para os toxicológicos ajustarem na hora do pagameno
        if (cd_assinatura > 0) param.Add("cd_assinatura", cd_assinatura, DbType.Int32);

        if (!string.IsNullOrEmpty(fl_status)) param.Add("fl_status", fl_status, DbType.String);
        if (!string.IsNullOrEmpty(fl_pedido_interno)) param.Add("fl_pedido_interno", fl_pedido_interno, DbType.String);

        if (cd_forma_pagamento_pedido >= 0) param.Add("cd_forma_pagamento_pedido", cd_forma_pagamento_pedido, DbType.Int32);
        if (valor_total >= 0) param.Add("valor_total", valor_total, DbType.Decimal);
        if (cd_profissional_emitente >= 0) param.Add("cd_profissional_emitente", cd_profissional_emitente, DbType.Int32);
        if (dtExame > DateTime.MinValue) param.Add("dtExame", dtExame, DbType.DateTime);
        // Only this save also sends cd_funcionario, cd_ambulatorio and cd_prestador_unidade, each
        // only when greater than 0.
        if (cd_funcionario > 0) param.Add("cd_funcionario", cd_funcionario, DbType.Int32);
        if (cd_ambulatorio > 0) param.Add("cd_ambulatorio", cd_ambulatorio, DbType.Int32);
        if (cd_prestador_unidade > 0) param.Add("cd_prestador_unidade", cd_prestador_unidade, DbType.Int32);
        if (!string.IsNullOrEmpty(cnpjLab)) param.Add("cnpjLab", cnpjLab, DbType.String);
        if (!string.IsNullOrEmpty(codSeqExame)) param.Add("codSeqExame", codSeqExame, DbType.String);
        if (cd_sorteio_toxicologico > 0) param.Add("cd_sorteio_toxicologico", cd_sorteio_toxicologico, DbType.Int32);
        #region Log
        param.Add("cd_user_manu", cd_user_manu, DbType.Int32);
        param.Add("ts_manu_appl", ts_user_manu, DbType.String);
        if (!string.IsNullOrEmpty(cd_idio)) param.Add("cd_idio", cd_idio, DbType.String);
        #endregion

        param.Add("return_code", null, DbType.Int32, direction: ParameterDirection.Output);
        param.Add("return_msgm", null, DbType.String, direction: ParameterDirection.Output, size: 255);
        param.Add("return_id", null, DbType.Int32, direction: ParameterDirection.Output);

        try
        {
            // As in the other saves, the procedure's status and message come back through the
            // output parameters, not through an exception, so callers need to inspect return_code
            // as well as catch errors.
            Execute("s030m5", CommandType.StoredProcedure, param);
            return new SqlExecutionRetn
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
            this.Dispose();
        }
    }
    #endregion
}

    #region Classes
    /// <summary>
    /// Plain data holder with no methods. Every value starts at a sentinel: Int32.MinValue for
    /// codes, string.Empty for text, -1 for valor, Guid.Empty and DateTime.MinValue. An unset
    /// member can therefore be told apart from a real 0, empty or zero amount by comparing it with
    /// those values.
    /// </summary>
    public class Guia
    {
        #region Propriedades
        public int cd_guia { get; set; } = Int32.MinValue;
        public int cd_pedido { get; set; } = Int32.MinValue;
        public int cd_pedido_guia_exame { get; set; } = Int32.MinValue;
        public string fl_status { get; set; } = string.Empty;
        public string ds_motivo_cancelamento { get; set; } = string.Empty;
        /// <summary>
        /// -1 marks an unset amount, so 0 remains a usable real value.
        /// </summary>
        public decimal valor { get; set; } = -1;
        public int cd_exame_oferecido { get; set; } = Int32.MinValue;
        public int cd_exame { get; set; } = Int32.MinValue;
        public int cd_prestador { get; set; } = Int32.MinValue;
        public int cd_profissional { get; set; } = Int32.MinValue;
        /// <summary>
        /// dt_realizacao is a public field, not a property like its neighbours, so code that binds
        /// only properties will not read or write it.
        /// </summary>
        public DateTime dt_realizacao = DateTime.MinValue;
        public int cd_unidade { get; set; } = Int32.MinValue;
        public string fl_status_exame { get; set; } = string.Empty;
        public string fl_status_exame_faturamento { get; set; } = string.Empty;
        public string fl_resultado { get; set; } = string.Empty;
        public Guid guid_guia { get; set; } = Guid.Empty;
        public int cd_usuario { get; set; } = Int32.MinValue;
        public int cd_user_manu{ get; set; } = Int32.MinValue;
        public string ts_user_manu { get; set; } = string.Empty;
        public string cd_idio { get; set; } = string.Empty;
        /// <summary>
        /// Guia does not derive from EntidadeBase, so it declares its own funcao, cd_idio and log
        /// members.
        /// </summary>
        public string funcao { get; set; } = string.Empty;


        //USUARIO
        public string nm_usuario { get; set; } = string.Empty;
        //FUNCIONARIO
        public string nm_funcionario { get; set; } = string.Empty;
        public string nr_cpf { get; set; } = string.Empty;
        //PRESTADOR
        public string nm_prestador { get; set; } = string.Empty;
        //IMAGEM_ANEXO
        public string ds_nome_imagem { get; set; } = string.Empty;
        public int cd_imagem { get; set; } = Int32.MinValue;

        



        public int cd_funcionario { get; set; } = Int32.MinValue;
        public int cd_prestador_unidade { get; set; } = Int32.MinValue;
        public int cd_ambulatorio { get; set; } = Int32.MinValue;
        /// <summary>
        /// UnidadePrestador, Ambulatorio and Exames have no initializer and stay null until
        /// assigned, unlike every other member of Guia.
        /// </summary>
        public PrestadorUnidade UnidadePrestador { get; set; }
        public Ambulatorio Ambulatorio { get; set; }
        public List<GuiaExame> Exames { get; set; }
        #endregion
    }
    #endregion

}
