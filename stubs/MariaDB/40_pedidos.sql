-- Part of the stand-in for GarvoLin's SQL Server database, in MariaDB SQL: orders, their exam
-- guides and exams, payment transactions and service orders (Pedido, PedidoGuia, GuiaExame,
-- PedidoTransacao, OrdemServico, OrdemServicoItem, OrdemServicoItemHistorico), written from
-- their callers in GarvoLin.DAL. A table-valued parameter arrives as JSON text (an array with one
-- object per row) and is read with JSON_TABLE. Loaded by start.sh after garvolin.sql; it can be
-- loaded again.

CREATE TABLE IF NOT EXISTS pedido (
    cd_pedido INT AUTO_INCREMENT PRIMARY KEY,
    guid_pedido CHAR(36) NOT NULL DEFAULT (UUID()),
    cd_assinatura INT NULL,
    fl_status VARCHAR(2) NOT NULL DEFAULT 'A',
    fl_status_transacao VARCHAR(2) NULL,
    fl_pedido_interno VARCHAR(1) NULL, -- S interno, N externo
    fl_resultado VARCHAR(10) NULL,
    ds_observacao VARCHAR(1000) NULL,
    fl_nota VARCHAR(1) NULL,
    ds_tipo_doc VARCHAR(20) NULL,
    nr_doc VARCHAR(30) NULL,
    cd_forma_pagamento_pedido INT NULL,
    valor_total DECIMAL(12,2) NULL,
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

-- The guides of an order (PedidoGuia), one per employee.
CREATE TABLE IF NOT EXISTS pedido_guia (
    cd_guia INT AUTO_INCREMENT PRIMARY KEY,
    guid_guia CHAR(36) NOT NULL DEFAULT (UUID()),
    cd_pedido INT NOT NULL,
    cd_funcionario INT NULL,
    cd_ambulatorio INT NULL,
    cd_prestador_unidade INT NULL,
    fl_status VARCHAR(2) NOT NULL DEFAULT 'A',
    dt_agendamento DATETIME NULL,
    cd_profissional_emitente INT NULL,
    dtExame DATETIME NULL,
    cnpjLab VARCHAR(20) NULL,
    codSeqExame VARCHAR(30) NULL,
    cd_sorteio_toxicologico INT NULL,
    dtAso DATETIME NULL,
    resAso INT NULL,
    fl_apto_altura VARCHAR(1) NULL,
    fl_apto_confinado VARCHAR(1) NULL,
    fl_apto_alimentos VARCHAR(1) NULL,
    fl_apto_eletricidade VARCHAR(1) NULL,
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

-- The exams of a guide (read as GuiaExame), keyed as the callers key them.
CREATE TABLE IF NOT EXISTS pedido_guia_exame (
    cd_pedido_guia_exame INT AUTO_INCREMENT PRIMARY KEY,
    cd_guia INT NOT NULL,
    cd_exame INT NOT NULL,
    cd_profissional INT NULL,
    fl_resultado VARCHAR(10) NULL,
    obsProc VARCHAR(1000) NULL,
    ordExame INT NULL,
    valor DECIMAL(12,2) NULL,
    fl_status_exame VARCHAR(2) NOT NULL DEFAULT 'A',
    fl_status_exame_faturamento VARCHAR(2) NULL,
    dt_realizacao DATETIME NULL,
    cd_registro_biometrico INT NULL,
    ts_registro_biometrico DATETIME NULL,
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

CREATE TABLE IF NOT EXISTS pedido_transacao (
    cd_transacao INT AUTO_INCREMENT PRIMARY KEY,
    guid_transacao CHAR(36) NOT NULL DEFAULT (UUID()),
    cd_pedido INT NULL,
    cd_assinatura INT NULL,
    cd_forma_pagamento_pedido INT NULL,
    cd_conta_corrente INT NULL,
    id_pedido_gateway VARCHAR(100) NULL,
    id_transacao_cartao VARCHAR(100) NULL,
    nsu_transacao_cartao VARCHAR(50) NULL,
    cd_autorizacao_cartao VARCHAR(50) NULL,
    bandeira_cartao VARCHAR(30) NULL,
    ultimos_digitos VARCHAR(4) NULL,
    cd_motivo_cancelamento INT NULL,
    valor DECIMAL(12,2) NULL,
    fl_status VARCHAR(2) NULL,
    fl_estorno VARCHAR(1) NULL,
    cd_tipo_estorno INT NULL,
    valor_estorno DECIMAL(12,2) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

CREATE TABLE IF NOT EXISTS ordem_servico (
    cd_os INT AUTO_INCREMENT PRIMARY KEY,
    guid_os CHAR(36) NOT NULL DEFAULT (UUID()),
    cd_pedido INT NULL,
    valor DECIMAL(12,2) NULL,
    cd_unidade_prestador INT NULL,
    fl_status VARCHAR(2) NOT NULL DEFAULT 'A',
    nr_nota_atendimento INT NULL,
    ds_comentario VARCHAR(1000) NULL,
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

CREATE TABLE IF NOT EXISTS ordem_servico_item (
    cd_pedido_os_servico INT AUTO_INCREMENT PRIMARY KEY,
    cd_os INT NULL,
    cd_produto_servico INT NULL,
    cd_produto_unidade INT NULL,
    cd_unidade INT NULL,
    valor DECIMAL(12,2) NULL,
    fl_status VARCHAR(2) NOT NULL DEFAULT 'A', -- C cancelado
    fl_status_pedido VARCHAR(2) NULL,
    fl_status_servico_faturamento VARCHAR(2) NULL,
    dt_previsao DATETIME NULL,
    dt_realizacao DATETIME NULL,
    cd_profissional INT NULL,
    nm_profissional VARCHAR(100) NULL,
    cd_motivo_cancelamento INT NULL,
    ds_motivo_cancelamento VARCHAR(255) NULL,
    ds_observacao VARCHAR(1000) NULL,
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

-- The file attached to a service order item (OrdemServicoItem.SaveArquivo).
CREATE TABLE IF NOT EXISTS ordem_servico_item_arquivo (
    cd_arquivo INT AUTO_INCREMENT PRIMARY KEY,
    cd_pedido_os_servico INT NOT NULL,
    nm_arquivo VARCHAR(255) NULL,
    ds_mimetype VARCHAR(100) NULL,
    nr_tamanho INT NULL,
    arquivo LONGBLOB NULL,
    cd_user_manu INT NULL
);

CREATE TABLE IF NOT EXISTS ordem_servico_item_historico (
    cd_pedido_os_servico_log INT AUTO_INCREMENT PRIMARY KEY,
    cd_pedido_os_servico INT NULL,
    fl_status VARCHAR(2) NULL,
    ds_observacao VARCHAR(1000) NULL,
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

DELIMITER //

-- Used by the readers below (no caller of its own): the guides with their order's subscription
-- and status, their employee's data and workplace (companies and employees areas), their
-- provider unit and provider and their clinic (providers area), in the temporary table tmp_guia.
CREATE OR REPLACE PROCEDURE s030_tmp_guia()
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmp_guia AS
    SELECT g.cd_guia, g.guid_guia, g.cd_pedido, p.guid_pedido, p.cd_assinatura, p.fl_status AS fl_status_pedido,
           p.fl_pedido_interno, g.cd_funcionario, f.guid_funcionario, f.nm_funcionario, f.nr_cpf AS nr_cpf_funcionario,
           f.fl_consentimento_lgpd,
           f.cd_grupo, gr.nm_grupo, f.cd_empresa, e.nm_razao_social AS nm_empresa, e.nr_cnpj,
           f.cd_unidade, u.nm_unidade, u.cd_interno_unidade, f.cd_setor, s.nm_setor, s.cd_interno_setor,
           f.cd_funcao, fn.nm_funcao, fn.cd_interno_funcao, g.cd_ambulatorio, g.cd_prestador_unidade,
           pu.cd_prestador, pu.nm_referencia, pr.nm_prestador, a.nm_referencia AS nm_ambulatorio, g.fl_status,
           g.dt_agendamento
      FROM pedido_guia g
      JOIN pedido p ON p.cd_pedido = g.cd_pedido
      LEFT JOIN funcionario f ON f.cd_funcionario = g.cd_funcionario
      LEFT JOIN grupo gr ON gr.cd_grupo = f.cd_grupo
      LEFT JOIN empresa e ON e.cd_empresa = f.cd_empresa
      LEFT JOIN unidade u ON u.cd_unidade = f.cd_unidade
      LEFT JOIN setor s ON s.cd_setor = f.cd_setor
      LEFT JOIN funcao fn ON fn.cd_funcao = f.cd_funcao
      LEFT JOIN prestador_unidade pu ON pu.cd_unidade = g.cd_prestador_unidade
      LEFT JOIN prestador pr ON pr.cd_prestador = pu.cd_prestador
      LEFT JOIN ambulatorio a ON a.cd_ambulatorio = g.cd_ambulatorio;
END //

-- PedidoGuia.Save: "I" adds an order with one guide per row of tabela_pedido_guia (its
-- employee), each guide with the exam cd_exame when one is sent; "U" changes the order's fields
-- it is sent and, with cd_guia and cd_exame, the result of that exam.
CREATE OR REPLACE PROCEDURE s030m1(
    IN funcao VARCHAR(10), IN cd_pedido INT, IN cd_guia INT, IN cd_assinatura INT, IN cd_exame INT,
    IN guid_pedido CHAR(36), IN fl_status VARCHAR(2), IN fl_pedido_interno VARCHAR(1), IN fl_resultado VARCHAR(10),
    IN ds_observacao VARCHAR(1000), IN fl_nota VARCHAR(1), IN ds_tipo_doc VARCHAR(20), IN nr_doc VARCHAR(30),
    IN cd_forma_pagamento_pedido INT, IN valor_total DECIMAL(12,2), IN cd_sorteio_toxicologico INT,
    IN tabela_pedido_guia LONGTEXT, IN cd_user_manu INT, IN ts_manu_appl VARCHAR(19), IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_pedido INT;
    DECLARE v_alterados INT;
    IF funcao = 'I' THEN
        INSERT INTO pedido (guid_pedido, cd_assinatura, fl_status, fl_pedido_interno, fl_resultado, ds_observacao, fl_nota,
                            ds_tipo_doc, nr_doc, cd_forma_pagamento_pedido, valor_total, cd_user_cadm, ts_user_cadm, cd_user_manu,
                            ts_user_manu)
        VALUES (COALESCE(guid_pedido, UUID()), cd_assinatura, COALESCE(fl_status, 'A'), fl_pedido_interno, fl_resultado, ds_observacao, fl_nota, ds_tipo_doc,
                nr_doc, cd_forma_pagamento_pedido, valor_total, cd_user_manu, COALESCE(ts_manu_appl, NOW()),
                cd_user_manu, COALESCE(ts_manu_appl, NOW()));
        SET v_pedido = LAST_INSERT_ID();
        INSERT INTO pedido_guia (cd_pedido, cd_funcionario, cd_sorteio_toxicologico, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        SELECT v_pedido, j.cd_funcionario, cd_sorteio_toxicologico, cd_user_manu, COALESCE(ts_manu_appl, NOW()),
               cd_user_manu, COALESCE(ts_manu_appl, NOW())
          FROM JSON_TABLE(tabela_pedido_guia, '$[*]' COLUMNS (cd_funcionario INT PATH '$.cd_funcionario')) j;
        INSERT INTO pedido_guia_exame (cd_guia, cd_exame, fl_resultado, cd_user_cadm, ts_user_cadm)
        SELECT g.cd_guia, cd_exame, fl_resultado, cd_user_manu, COALESCE(ts_manu_appl, NOW())
          FROM pedido_guia g
         WHERE g.cd_pedido = v_pedido AND cd_exame IS NOT NULL;
        SET return_code = 200, return_msgm = 'Pedido registrado.', return_id = v_pedido;
    ELSEIF funcao = 'U' THEN
        UPDATE pedido p
           SET p.fl_status = COALESCE(fl_status, p.fl_status),
               p.fl_pedido_interno = COALESCE(fl_pedido_interno, p.fl_pedido_interno),
               p.fl_resultado = COALESCE(fl_resultado, p.fl_resultado),
               p.ds_observacao = COALESCE(ds_observacao, p.ds_observacao),
               p.fl_nota = COALESCE(fl_nota, p.fl_nota),
               p.ds_tipo_doc = COALESCE(ds_tipo_doc, p.ds_tipo_doc),
               p.nr_doc = COALESCE(nr_doc, p.nr_doc),
               p.cd_forma_pagamento_pedido = COALESCE(cd_forma_pagamento_pedido, p.cd_forma_pagamento_pedido),
               p.valor_total = COALESCE(valor_total, p.valor_total),
               p.cd_user_manu = cd_user_manu,
               p.ts_user_manu = COALESCE(ts_manu_appl, NOW())
         WHERE p.cd_pedido = cd_pedido OR p.guid_pedido = guid_pedido;
        SET v_alterados = ROW_COUNT();
        UPDATE pedido_guia_exame e
           SET e.fl_resultado = COALESCE(fl_resultado, e.fl_resultado), e.cd_user_manu = cd_user_manu,
               e.ts_user_manu = COALESCE(ts_manu_appl, NOW())
         WHERE e.cd_guia = cd_guia AND e.cd_exame = cd_exame;
        SET v_alterados = v_alterados + ROW_COUNT();
        SET return_code = IF(v_alterados > 0, 200, 404),
            return_msgm = IF(v_alterados > 0, 'Pedido alterado.', 'Registro não encontrado.'),
            return_id = COALESCE(cd_pedido, (SELECT p.cd_pedido FROM pedido p WHERE p.guid_pedido = guid_pedido), 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- Pedido.Update and PedidoGuia.SaveGuia: "U" changes the fields it is sent, of the guide cd_guia
-- when one is sent, else of the order cd_pedido (or guid_pedido).
CREATE OR REPLACE PROCEDURE s030m2(
    IN funcao VARCHAR(10), IN cd_pedido INT, IN guid_pedido CHAR(36), IN cd_guia INT, IN cd_assinatura INT,
    IN fl_status VARCHAR(2), IN ds_observacao VARCHAR(1000), IN fl_nota VARCHAR(1), IN ds_tipo_doc VARCHAR(20),
    IN nr_doc VARCHAR(30), IN fl_status_transacao VARCHAR(2), IN cd_forma_pagamento_pedido INT,
    IN valor_total DECIMAL(12,2), IN dt_agendamento DATETIME, IN cd_profissional_emitente INT, IN dtExame DATETIME,
    IN cnpjLab VARCHAR(20), IN codSeqExame VARCHAR(30), IN cd_sorteio_toxicologico INT, IN cd_user_manu INT,
    IN ts_manu_appl VARCHAR(19), IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_alterados INT;
    IF funcao = 'U' AND cd_guia IS NOT NULL THEN
        UPDATE pedido_guia g
           SET g.fl_status = COALESCE(fl_status, g.fl_status),
               g.dt_agendamento = COALESCE(dt_agendamento, g.dt_agendamento),
               g.cd_profissional_emitente = COALESCE(cd_profissional_emitente, g.cd_profissional_emitente),
               g.dtExame = COALESCE(dtExame, g.dtExame),
               g.cnpjLab = COALESCE(cnpjLab, g.cnpjLab),
               g.codSeqExame = COALESCE(codSeqExame, g.codSeqExame),
               g.cd_sorteio_toxicologico = COALESCE(cd_sorteio_toxicologico, g.cd_sorteio_toxicologico),
               g.cd_user_manu = cd_user_manu,
               g.ts_user_manu = COALESCE(ts_manu_appl, NOW())
         WHERE g.cd_guia = cd_guia;
        SET v_alterados = ROW_COUNT();
        SET return_code = IF(v_alterados > 0, 200, 404),
            return_msgm = IF(v_alterados > 0, 'Guia alterada.', 'Registro não encontrado.'),
            return_id = cd_guia;
    ELSEIF funcao = 'U' THEN
        UPDATE pedido p
           SET p.fl_status = COALESCE(fl_status, p.fl_status),
               p.ds_observacao = COALESCE(ds_observacao, p.ds_observacao),
               p.fl_nota = COALESCE(fl_nota, p.fl_nota),
               p.ds_tipo_doc = COALESCE(ds_tipo_doc, p.ds_tipo_doc),
               p.nr_doc = COALESCE(nr_doc, p.nr_doc),
               p.fl_status_transacao = COALESCE(fl_status_transacao, p.fl_status_transacao),
               p.cd_forma_pagamento_pedido = COALESCE(cd_forma_pagamento_pedido, p.cd_forma_pagamento_pedido),
               p.valor_total = COALESCE(valor_total, p.valor_total),
               p.cd_user_manu = cd_user_manu,
               p.ts_user_manu = COALESCE(ts_manu_appl, NOW())
         WHERE p.cd_pedido = cd_pedido OR p.guid_pedido = guid_pedido;
        SET v_alterados = ROW_COUNT();
        SET return_code = IF(v_alterados > 0, 200, 404),
            return_msgm = IF(v_alterados > 0, 'Pedido alterado.', 'Registro não encontrado.'),
            return_id = COALESCE(cd_pedido, (SELECT p.cd_pedido FROM pedido p WHERE p.guid_pedido = guid_pedido), 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- PedidoGuia.SaveHistorico: "I" adds an order of past exams with their results: one guide per
-- employee of tabela_pedido_guia_exame_resultado (with the ASO data sent), one exam per row.
CREATE OR REPLACE PROCEDURE s030m4(
    IN funcao VARCHAR(10), IN cd_assinatura INT, IN fl_status VARCHAR(2), IN fl_pedido_interno VARCHAR(1),
    IN cd_forma_pagamento_pedido INT, IN valor_total DECIMAL(12,2), IN cd_profissional_emitente INT, IN dtAso DATETIME,
    IN resAso INT, IN fl_apto_altura VARCHAR(1), IN fl_apto_confinado VARCHAR(1), IN fl_apto_alimentos VARCHAR(1),
    IN fl_apto_eletricidade VARCHAR(1), IN tabela_pedido_guia_exame_resultado LONGTEXT, IN cd_user_manu INT,
    IN ts_manu_appl VARCHAR(19), IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_pedido INT;
    IF funcao = 'I' THEN
        INSERT INTO pedido (cd_assinatura, fl_status, fl_pedido_interno, cd_forma_pagamento_pedido, valor_total,
                            cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_assinatura, COALESCE(fl_status, 'A'), fl_pedido_interno, cd_forma_pagamento_pedido, valor_total,
                cd_user_manu, COALESCE(ts_manu_appl, NOW()), cd_user_manu, COALESCE(ts_manu_appl, NOW()));
        SET v_pedido = LAST_INSERT_ID();
        INSERT INTO pedido_guia (cd_pedido, cd_funcionario, cd_profissional_emitente, dtAso, resAso, fl_apto_altura,
                                 fl_apto_confinado, fl_apto_alimentos, fl_apto_eletricidade, cd_user_cadm, ts_user_cadm,
                                 cd_user_manu, ts_user_manu)
        SELECT DISTINCT v_pedido, j.cd_funcionario, cd_profissional_emitente, dtAso, resAso, fl_apto_altura,
               fl_apto_confinado, fl_apto_alimentos, fl_apto_eletricidade, cd_user_manu, COALESCE(ts_manu_appl, NOW()),
               cd_user_manu, COALESCE(ts_manu_appl, NOW())
          FROM JSON_TABLE(tabela_pedido_guia_exame_resultado, '$[*]' COLUMNS (cd_funcionario INT PATH '$.cd_funcionario')) j;
        INSERT INTO pedido_guia_exame (cd_guia, cd_exame, cd_profissional, fl_resultado, obsProc, ordExame, cd_user_cadm, ts_user_cadm)
        SELECT g.cd_guia, j.cd_exame, j.cd_profissional, j.fl_resultado, j.obsProc, j.ordExame, cd_user_manu,
               COALESCE(ts_manu_appl, NOW())
          FROM JSON_TABLE(tabela_pedido_guia_exame_resultado, '$[*]' COLUMNS (
                   cd_funcionario INT PATH '$.cd_funcionario', cd_exame INT PATH '$.cd_exame',
                   cd_profissional INT PATH '$.cd_profissional', fl_resultado VARCHAR(10) PATH '$.fl_resultado',
                   obsProc VARCHAR(1000) PATH '$.obsProc', ordExame INT PATH '$.ordExame')) j
          JOIN pedido_guia g ON g.cd_pedido = v_pedido AND g.cd_funcionario <=> j.cd_funcionario;
        SET return_code = 200, return_msgm = 'Histórico registrado.', return_id = v_pedido;
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- PedidoGuia.SaveToxicologico: "IET" adds an order with the employee's toxicological exam guide.
CREATE OR REPLACE PROCEDURE s030m5(
    IN funcao VARCHAR(10), IN cd_assinatura INT, IN fl_status VARCHAR(2), IN fl_pedido_interno VARCHAR(1),
    IN cd_forma_pagamento_pedido INT, IN valor_total DECIMAL(12,2), IN cd_profissional_emitente INT, IN dtExame DATETIME,
    IN cd_funcionario INT, IN cd_ambulatorio INT, IN cd_prestador_unidade INT, IN cnpjLab VARCHAR(20),
    IN codSeqExame VARCHAR(30), IN cd_sorteio_toxicologico INT, IN cd_user_manu INT, IN ts_manu_appl VARCHAR(19),
    IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_pedido INT;
    IF funcao = 'IET' THEN
        INSERT INTO pedido (cd_assinatura, fl_status, fl_pedido_interno, cd_forma_pagamento_pedido, valor_total,
                            cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_assinatura, COALESCE(fl_status, 'A'), fl_pedido_interno, cd_forma_pagamento_pedido, valor_total,
                cd_user_manu, COALESCE(ts_manu_appl, NOW()), cd_user_manu, COALESCE(ts_manu_appl, NOW()));
        SET v_pedido = LAST_INSERT_ID();
        INSERT INTO pedido_guia (cd_pedido, cd_funcionario, cd_ambulatorio, cd_prestador_unidade, cd_profissional_emitente,
                                 dtExame, cnpjLab, codSeqExame, cd_sorteio_toxicologico, cd_user_cadm, ts_user_cadm,
                                 cd_user_manu, ts_user_manu)
        VALUES (v_pedido, cd_funcionario, cd_ambulatorio, cd_prestador_unidade, cd_profissional_emitente, dtExame, cnpjLab,
                codSeqExame, cd_sorteio_toxicologico, cd_user_manu, COALESCE(ts_manu_appl, NOW()), cd_user_manu,
                COALESCE(ts_manu_appl, NOW()));
        SET return_code = 200, return_msgm = 'Exame toxicológico registrado.', return_id = v_pedido;
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- Pedido.SelectExames ("S") and Pedido.SelecteSocialApi ("SES"): one row per exam of the orders'
-- guides that match the filters (dt_inicio/dt_final on the guide's scheduling date).
CREATE OR REPLACE PROCEDURE s030w1(
    IN funcao VARCHAR(10), IN cd_funcionario INT, IN cd_exame INT, IN nm_funcionario VARCHAR(100), IN nr_cpf VARCHAR(14),
    IN cd_guia INT, IN cd_grupo INT, IN nm_grupo VARCHAR(100), IN cd_empresa INT, IN nr_cnpj VARCHAR(18),
    IN cd_unidade INT, IN cd_ambulatorio INT, IN cd_interno_unidade VARCHAR(30), IN cd_setor INT,
    IN cd_interno_setor VARCHAR(30), IN cd_funcao INT, IN cd_interno_funcao VARCHAR(30), IN cd_assinatura INT,
    IN fl_status VARCHAR(2), IN fl_status_exame VARCHAR(2), IN fl_status_exame_faturamento VARCHAR(2),
    IN cd_idio VARCHAR(10), IN dt_inicio DATETIME, IN dt_final DATETIME)
BEGIN
    CALL s030_tmp_guia();
    SELECT p.cd_pedido, p.guid_pedido, p.cd_assinatura, p.fl_status, p.fl_status_transacao, p.valor_total,
           t.cd_guia, t.guid_guia, t.fl_status AS fl_status_guia, t.cd_funcionario, t.nm_funcionario,
           t.nr_cpf_funcionario, t.cd_grupo, t.nm_grupo, t.cd_empresa, t.nm_empresa, t.nr_cnpj, t.cd_unidade,
           t.nm_unidade, t.cd_interno_unidade, t.cd_setor, t.cd_interno_setor, t.cd_funcao, t.cd_interno_funcao,
           t.cd_ambulatorio, t.cd_prestador, t.nm_prestador, t.nm_referencia, t.dt_agendamento, e.cd_pedido_guia_exame,
           e.cd_exame, x.ds_exame, x.ds_apelido AS ds_exame_apelido, ps.nm_profissional, e.fl_resultado,
           e.fl_status_exame, e.fl_status_exame_faturamento, e.valor AS valor_exame, e.dt_realizacao,
           e.cd_registro_biometrico, e.ts_registro_biometrico
      FROM tmp_guia t
      JOIN pedido p ON p.cd_pedido = t.cd_pedido
      JOIN pedido_guia_exame e ON e.cd_guia = t.cd_guia
      LEFT JOIN prestador_exame x ON x.cd_exame = e.cd_exame
      LEFT JOIN profissional_saude ps ON ps.cd_profissional_saude = e.cd_profissional
     WHERE (cd_funcionario IS NULL OR t.cd_funcionario = cd_funcionario)
       AND (cd_exame IS NULL OR e.cd_exame = cd_exame)
       AND (nm_funcionario IS NULL OR t.nm_funcionario LIKE CONCAT('%', nm_funcionario, '%'))
       AND (cd_guia IS NULL OR t.cd_guia = cd_guia)
       AND (nr_cpf IS NULL OR t.nr_cpf_funcionario = nr_cpf)
       AND (cd_grupo IS NULL OR t.cd_grupo = cd_grupo)
       AND (nm_grupo IS NULL OR t.nm_grupo LIKE CONCAT('%', nm_grupo, '%'))
       AND (cd_empresa IS NULL OR t.cd_empresa = cd_empresa)
       AND (nr_cnpj IS NULL OR t.nr_cnpj = nr_cnpj)
       AND (cd_unidade IS NULL OR t.cd_unidade = cd_unidade)
       AND (cd_interno_unidade IS NULL OR t.cd_interno_unidade = cd_interno_unidade)
       AND (cd_setor IS NULL OR t.cd_setor = cd_setor)
       AND (cd_interno_setor IS NULL OR t.cd_interno_setor = cd_interno_setor)
       AND (cd_funcao IS NULL OR t.cd_funcao = cd_funcao)
       AND (cd_interno_funcao IS NULL OR t.cd_interno_funcao = cd_interno_funcao)
       AND (cd_ambulatorio IS NULL OR t.cd_ambulatorio = cd_ambulatorio)
       AND (cd_assinatura IS NULL OR p.cd_assinatura = cd_assinatura)
       AND (fl_status IS NULL OR p.fl_status = fl_status)
       AND (fl_status_exame IS NULL OR e.fl_status_exame = fl_status_exame)
       AND (fl_status_exame_faturamento IS NULL OR e.fl_status_exame_faturamento = fl_status_exame_faturamento)
       AND (dt_inicio IS NULL OR t.dt_agendamento >= dt_inicio)
       AND (dt_final IS NULL OR t.dt_agendamento <= dt_final)
     ORDER BY p.cd_pedido, t.cd_guia, e.cd_pedido_guia_exame;
    DROP TEMPORARY TABLE tmp_guia;
END //

-- Pedido.Select ("S"): the orders that have a guide matching the filters (any order when no
-- guide filter is sent). Pedido.SelectKey ("K"): the order of cd_pedido or guid_pedido, then its
-- guides, service orders, guide exams, service order items, provider units and clinics.
CREATE OR REPLACE PROCEDURE s030w2(
    IN funcao VARCHAR(10), IN cd_pedido INT, IN guid_pedido CHAR(36), IN cd_funcionario INT, IN nm_funcionario VARCHAR(100),
    IN nr_cpf VARCHAR(14), IN cd_grupo INT, IN nm_grupo VARCHAR(100), IN cd_empresa INT, IN nr_cnpj VARCHAR(18),
    IN cd_unidade INT, IN cd_ambulatorio INT, IN cd_interno_unidade VARCHAR(30), IN cd_setor INT,
    IN cd_interno_setor VARCHAR(30), IN cd_funcao INT, IN cd_interno_funcao VARCHAR(30), IN cd_assinatura INT,
    IN fl_status VARCHAR(2), IN cd_idio VARCHAR(10))
BEGIN
    DECLARE v_pedido INT;
    CALL s030_tmp_guia();
    IF funcao = 'K' THEN
        SELECT p.cd_pedido INTO v_pedido FROM pedido p
         WHERE (cd_pedido IS NOT NULL OR guid_pedido IS NOT NULL)
           AND (cd_pedido IS NULL OR p.cd_pedido = cd_pedido)
           AND (guid_pedido IS NULL OR p.guid_pedido = guid_pedido)
           AND (cd_assinatura IS NULL OR p.cd_assinatura = cd_assinatura);
        SELECT p.*, u.nm_usuario AS nm_user_cadm, um.nm_usuario AS nm_user_manu FROM pedido p
          LEFT JOIN usuario u ON u.cd_usuario = p.cd_user_cadm LEFT JOIN usuario um ON um.cd_usuario = p.cd_user_manu
         WHERE p.cd_pedido = v_pedido;
        SELECT t.*, t.nr_cpf_funcionario AS nr_cpf FROM tmp_guia t WHERE t.cd_pedido = v_pedido ORDER BY t.cd_guia;
        SELECT o.*, pu.cd_prestador FROM ordem_servico o
          LEFT JOIN prestador_unidade pu ON pu.cd_unidade = o.cd_unidade_prestador
         WHERE o.cd_pedido = v_pedido ORDER BY o.cd_os;
        SELECT e.*, x.ds_exame, ps.nm_profissional, t.cd_pedido, t.guid_guia, t.cd_funcionario, t.nm_funcionario,
               t.nr_cpf_funcionario, t.cd_grupo, t.nm_grupo, t.cd_empresa, t.nm_empresa, t.dt_agendamento, t.cd_ambulatorio,
               t.nm_ambulatorio, t.cd_prestador_unidade AS cd_unidade_prestador, t.nm_referencia AS nm_unidade_prestador,
               t.cd_prestador, t.nm_prestador
          FROM pedido_guia_exame e JOIN tmp_guia t ON t.cd_guia = e.cd_guia
          LEFT JOIN prestador_exame x ON x.cd_exame = e.cd_exame
          LEFT JOIN profissional_saude ps ON ps.cd_profissional_saude = e.cd_profissional
         WHERE t.cd_pedido = v_pedido ORDER BY e.cd_pedido_guia_exame;
        SELECT i.*, o.cd_pedido, o.guid_os, o.cd_unidade_prestador AS cd_prestador_unidade, pu.cd_prestador,
               pu.nm_referencia AS nm_prestador_unidade, ps.nm_produto_servico
          FROM ordem_servico_item i JOIN ordem_servico o ON o.cd_os = i.cd_os
          LEFT JOIN prestador_unidade pu ON pu.cd_unidade = o.cd_unidade_prestador
          LEFT JOIN produto_servico ps ON ps.cd_produto_servico = i.cd_produto_servico
         WHERE o.cd_pedido = v_pedido ORDER BY i.cd_pedido_os_servico;
        SELECT pu.* FROM prestador_unidade pu
         WHERE pu.cd_unidade IN (SELECT t.cd_prestador_unidade FROM tmp_guia t WHERE t.cd_pedido = v_pedido)
            OR pu.cd_unidade IN (SELECT o.cd_unidade_prestador FROM ordem_servico o WHERE o.cd_pedido = v_pedido);
        SELECT a.* FROM ambulatorio a
         WHERE a.cd_ambulatorio IN (SELECT t.cd_ambulatorio FROM tmp_guia t WHERE t.cd_pedido = v_pedido);
    ELSE
        SELECT DISTINCT p.* FROM pedido p
          LEFT JOIN tmp_guia t ON t.cd_pedido = p.cd_pedido
         WHERE (cd_funcionario IS NULL OR t.cd_funcionario = cd_funcionario)
           AND (nm_funcionario IS NULL OR t.nm_funcionario LIKE CONCAT('%', nm_funcionario, '%'))
           AND (nr_cpf IS NULL OR t.nr_cpf_funcionario = nr_cpf)
           AND (cd_grupo IS NULL OR t.cd_grupo = cd_grupo)
           AND (nm_grupo IS NULL OR t.nm_grupo LIKE CONCAT('%', nm_grupo, '%'))
           AND (cd_empresa IS NULL OR t.cd_empresa = cd_empresa)
           AND (nr_cnpj IS NULL OR t.nr_cnpj = nr_cnpj)
           AND (cd_unidade IS NULL OR t.cd_unidade = cd_unidade)
           AND (cd_interno_unidade IS NULL OR t.cd_interno_unidade = cd_interno_unidade)
           AND (cd_setor IS NULL OR t.cd_setor = cd_setor)
           AND (cd_interno_setor IS NULL OR t.cd_interno_setor = cd_interno_setor)
           AND (cd_funcao IS NULL OR t.cd_funcao = cd_funcao)
           AND (cd_interno_funcao IS NULL OR t.cd_interno_funcao = cd_interno_funcao)
           AND (cd_ambulatorio IS NULL OR t.cd_ambulatorio = cd_ambulatorio)
           AND (cd_assinatura IS NULL OR p.cd_assinatura = cd_assinatura)
           AND (fl_status IS NULL OR p.fl_status = fl_status)
         ORDER BY p.cd_pedido;
    END IF;
    DROP TEMPORARY TABLE tmp_guia;
END //

-- PedidoGuia.Select ("S", guides by filter) and SelectKey ("K", the guide of cd_guia, guid_guia or
-- of the exam cd_pedido_guia_exame); GuiaExame.Select ("SE", the exams of a guide, paged);
-- Pedido.SelectKeyExame ("KE", the order row of the exam cd_pedido_guia_exame).
CREATE OR REPLACE PROCEDURE s031w1(
    IN funcao VARCHAR(10), IN tp_filtro INT, IN cd_guia INT, IN guid_guia CHAR(36), IN cd_pedido_guia_exame INT,
    IN cd_pedido INT, IN cd_grupo INT, IN cd_empresa INT, IN nm_funcionario VARCHAR(100), IN cd_ambulatorio INT,
    IN cd_prestador INT, IN cd_prestador_unidade INT, IN cd_assinatura INT, IN fl_status VARCHAR(2),
    IN fl_pedido_interno VARCHAR(1), IN fl_status_exame VARCHAR(2), IN dt_inicio DATETIME, IN dt_final DATETIME,
    IN PageSize INT, IN PageNumber INT, IN cd_idio VARCHAR(10))
BEGIN
    DECLARE v_limite INT DEFAULT COALESCE(PageSize, 2147483647);
    DECLARE v_inicio INT DEFAULT (COALESCE(PageNumber, 1) - 1) * COALESCE(PageSize, 0);
    IF funcao = 'SE' THEN
        CALL s030_tmp_guia();
        SELECT e.*, x.ds_exame, ps.nm_profissional, t.cd_pedido, t.guid_guia, t.cd_funcionario, t.nm_funcionario,
               t.nr_cpf_funcionario, t.cd_grupo, t.nm_grupo, t.cd_empresa, t.nm_empresa, t.dt_agendamento, t.cd_ambulatorio,
               t.nm_ambulatorio, t.cd_prestador_unidade AS cd_unidade_prestador, t.nm_referencia AS nm_unidade_prestador,
               t.cd_prestador, t.nm_prestador
          FROM pedido_guia_exame e JOIN tmp_guia t ON t.cd_guia = e.cd_guia
          LEFT JOIN prestador_exame x ON x.cd_exame = e.cd_exame
          LEFT JOIN profissional_saude ps ON ps.cd_profissional_saude = e.cd_profissional
         WHERE (cd_guia IS NULL OR e.cd_guia = cd_guia)
           AND (fl_status_exame IS NULL OR e.fl_status_exame = fl_status_exame)
         ORDER BY e.cd_pedido_guia_exame
         LIMIT v_limite OFFSET v_inicio;
        DROP TEMPORARY TABLE tmp_guia;
    ELSEIF funcao = 'KE' THEN
        CALL s030_tmp_guia();
        SELECT p.cd_pedido, p.guid_pedido, p.cd_assinatura, p.fl_status, p.fl_status_transacao, p.valor_total,
               t.cd_guia, t.guid_guia, t.fl_status AS fl_status_guia, t.cd_funcionario, t.nm_funcionario,
               t.nr_cpf_funcionario, t.cd_grupo, t.nm_grupo, t.cd_empresa, t.nm_empresa, t.nr_cnpj, t.cd_unidade,
               t.nm_unidade, t.cd_interno_unidade, t.cd_setor, t.cd_interno_setor, t.cd_funcao, t.cd_interno_funcao,
               t.cd_ambulatorio, t.cd_prestador, t.nm_prestador, t.nm_referencia, t.dt_agendamento, e.cd_pedido_guia_exame,
               e.cd_exame, x.ds_exame, x.ds_apelido AS ds_exame_apelido, ps.nm_profissional, e.fl_resultado,
               e.fl_status_exame, e.fl_status_exame_faturamento, e.valor AS valor_exame, e.dt_realizacao,
               e.cd_registro_biometrico, e.ts_registro_biometrico
          FROM tmp_guia t
          JOIN pedido p ON p.cd_pedido = t.cd_pedido
          JOIN pedido_guia_exame e ON e.cd_guia = t.cd_guia
          LEFT JOIN prestador_exame x ON x.cd_exame = e.cd_exame
          LEFT JOIN profissional_saude ps ON ps.cd_profissional_saude = e.cd_profissional
         WHERE e.cd_pedido_guia_exame = cd_pedido_guia_exame;
        DROP TEMPORARY TABLE tmp_guia;
    ELSE
        CALL s030_tmp_guia();
        SELECT t.cd_guia, t.guid_guia, t.cd_pedido, t.guid_pedido, t.cd_assinatura AS cd_assinatura_pedido,
               t.fl_pedido_interno, t.cd_funcionario, t.guid_funcionario, t.nm_funcionario, t.nr_cpf_funcionario,
               t.fl_consentimento_lgpd, t.cd_grupo, t.cd_empresa,
               t.nm_empresa, t.cd_unidade AS cd_unidade_funcionario, t.nm_setor, t.nm_funcao, t.cd_ambulatorio,
               t.cd_prestador, t.cd_prestador_unidade, t.nm_referencia, t.fl_status, t.dt_agendamento, g.cd_profissional_emitente,
               g.dtExame, g.cnpjLab, g.codSeqExame, g.cd_sorteio_toxicologico, g.dtAso, g.resAso, g.fl_apto_altura,
               g.fl_apto_confinado, g.fl_apto_alimentos, g.fl_apto_eletricidade, p.fl_resultado, p.ds_observacao,
               p.fl_nota, p.ds_tipo_doc, p.nr_doc, p.cd_forma_pagamento_pedido, p.valor_total, g.cd_user_manu,
               g.ts_user_manu, um.nm_usuario AS nm_user_manu, g.cd_user_cadm, g.ts_user_cadm, uc.nm_usuario AS nm_user_cadm,
               (SELECT GROUP_CONCAT(e.cd_exame ORDER BY e.cd_pedido_guia_exame) FROM pedido_guia_exame e
                 WHERE e.cd_guia = t.cd_guia) AS cd_exames_guia,
               (SELECT GROUP_CONCAT(x.ds_exame ORDER BY e.cd_pedido_guia_exame) FROM pedido_guia_exame e
                  JOIN prestador_exame x ON x.cd_exame = e.cd_exame WHERE e.cd_guia = t.cd_guia) AS ds_exames_guia,
               CONCAT_WS(', ', pu.ds_logradouro, pu.ds_numero, pu.ds_complemento, pu.nm_bairro, c.nm_cidade, es.sgl_estado) AS endereco_unidade,
               pu.nr_tel AS nr_tel_unidade, pu.nm_listagem, pu.fl_kit_impresso, u.cd_medico_coordenador,
               m.nm_medico_coordenador AS med_coordenador, m.ds_telefone AS tel_med_coordenador
          FROM tmp_guia t
          JOIN pedido_guia g ON g.cd_guia = t.cd_guia
          JOIN pedido p ON p.cd_pedido = t.cd_pedido
          LEFT JOIN prestador_unidade pu ON pu.cd_unidade = t.cd_prestador_unidade
          LEFT JOIN cidade c ON c.cd_cidade = pu.cd_cidade
          LEFT JOIN estado es ON es.cd_estado = c.cd_estado
          LEFT JOIN unidade u ON u.cd_unidade = t.cd_unidade
          LEFT JOIN medico_coordenador m ON m.cd_medico_coordenador = u.cd_medico_coordenador
          LEFT JOIN usuario um ON um.cd_usuario = g.cd_user_manu
          LEFT JOIN usuario uc ON uc.cd_usuario = g.cd_user_cadm
         WHERE IF(funcao = 'K',
                  (cd_guia IS NOT NULL OR guid_guia IS NOT NULL OR cd_pedido_guia_exame IS NOT NULL)
                  AND (cd_guia IS NULL OR t.cd_guia = cd_guia)
                  AND (guid_guia IS NULL OR t.guid_guia = guid_guia)
                  AND (cd_pedido_guia_exame IS NULL OR t.cd_guia =
                       (SELECT e.cd_guia FROM pedido_guia_exame e WHERE e.cd_pedido_guia_exame = cd_pedido_guia_exame)),
                  (cd_guia IS NULL OR t.cd_guia = cd_guia)
                  AND (cd_pedido IS NULL OR t.cd_pedido = cd_pedido)
                  AND (cd_grupo IS NULL OR t.cd_grupo = cd_grupo)
                  AND (cd_empresa IS NULL OR t.cd_empresa = cd_empresa)
                  AND (cd_prestador IS NULL OR t.cd_prestador = cd_prestador)
                  AND (nm_funcionario IS NULL OR t.nm_funcionario LIKE CONCAT('%', nm_funcionario, '%'))
                  AND (cd_ambulatorio IS NULL OR t.cd_ambulatorio = cd_ambulatorio)
                  AND (cd_prestador_unidade IS NULL OR t.cd_prestador_unidade = cd_prestador_unidade)
                  AND (cd_assinatura IS NULL OR t.cd_assinatura = cd_assinatura)
                  AND (fl_status IS NULL OR t.fl_status = fl_status)
                  AND (fl_pedido_interno IS NULL OR t.fl_pedido_interno = fl_pedido_interno)
                  AND (dt_inicio IS NULL OR t.dt_agendamento >= dt_inicio)
                  AND (dt_final IS NULL OR t.dt_agendamento <= dt_final))
         ORDER BY t.cd_guia
         LIMIT v_limite OFFSET v_inicio;
        DROP TEMPORARY TABLE tmp_guia;
    END IF;
END //

-- Pedido.UpdateExame: "UE" records the biometric confirmation of the exam cd_pedido_guia_exame.
CREATE OR REPLACE PROCEDURE s032m1(
    IN funcao VARCHAR(10), IN cd_pedido_guia_exame INT, IN cd_registro_biometrico INT, IN cd_user_manu INT,
    IN ts_registro_biometrico DATETIME, IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_alterados INT;
    IF funcao = 'UE' THEN
        UPDATE pedido_guia_exame e
           SET e.cd_registro_biometrico = COALESCE(cd_registro_biometrico, e.cd_registro_biometrico),
               e.ts_registro_biometrico = COALESCE(ts_registro_biometrico, e.ts_registro_biometrico),
               e.cd_user_manu = COALESCE(cd_user_manu, e.cd_user_manu),
               e.ts_user_manu = NOW()
         WHERE e.cd_pedido_guia_exame = cd_pedido_guia_exame;
        SET v_alterados = ROW_COUNT();
        SET return_code = IF(v_alterados > 0, 200, 404),
            return_msgm = IF(v_alterados > 0, 'Exame alterado.', 'Registro não encontrado.'),
            return_id = COALESCE(cd_pedido_guia_exame, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- GuiaExame.BuscaFuncionariosExameAgendado30Dias: the employees with a guide scheduled in the
-- next 30 days, then those guides, their exams, and the users of the employees' subscriptions.
CREATE OR REPLACE PROCEDURE s032w1(IN funcao VARCHAR(10))
BEGIN
    CALL s030_tmp_guia();
    DELETE FROM tmp_guia
     WHERE NOT COALESCE(tmp_guia.dt_agendamento >= NOW() AND tmp_guia.dt_agendamento < NOW() + INTERVAL 30 DAY, FALSE);
    SELECT f.*, MIN(t.nm_unidade) AS nm_unidade, MIN(t.cd_assinatura) AS cd_assinatura
      FROM tmp_guia t JOIN funcionario f ON f.cd_funcionario = t.cd_funcionario
     GROUP BY f.cd_funcionario ORDER BY f.cd_funcionario;
    SELECT t.*, t.nr_cpf_funcionario AS nr_cpf FROM tmp_guia t ORDER BY t.dt_agendamento, t.cd_guia;
    SELECT e.*, x.ds_exame, ps.nm_profissional, t.cd_pedido, t.guid_guia, t.cd_funcionario, t.nm_funcionario,
           t.nr_cpf_funcionario, t.cd_grupo, t.nm_grupo, t.cd_empresa, t.nm_empresa, t.dt_agendamento, t.cd_ambulatorio,
           t.nm_ambulatorio, t.cd_prestador_unidade AS cd_unidade_prestador, t.nm_referencia AS nm_unidade_prestador,
           t.cd_prestador, t.nm_prestador
      FROM pedido_guia_exame e JOIN tmp_guia t ON t.cd_guia = e.cd_guia
      LEFT JOIN prestador_exame x ON x.cd_exame = e.cd_exame
      LEFT JOIN profissional_saude ps ON ps.cd_profissional_saude = e.cd_profissional ORDER BY e.cd_pedido_guia_exame;
    SELECT DISTINCT u.cd_usuario, u.nm_usuario, u.nm_login, u.ds_email, u.ds_telefone, u.fcm_id, u.cd_assinatura, u.fl_status
      FROM usuario u JOIN tmp_guia t ON t.cd_assinatura = u.cd_assinatura ORDER BY u.cd_usuario;
    DROP TEMPORARY TABLE tmp_guia;
END //

-- PedidoTransacao.Save: "I" adds a transaction (of an order, or of a subscription's payment), "U"
-- changes the fields it is sent.
CREATE OR REPLACE PROCEDURE s035m1(
    IN funcao VARCHAR(10), IN cd_transacao INT, IN cd_pedido INT, IN cd_assinatura INT, IN guid_transacao CHAR(36), IN cd_conta_corrente INT,
    IN id_pedido_gateway VARCHAR(100), IN id_transacao_cartao VARCHAR(100), IN cd_autorizacao_cartao VARCHAR(50),
    IN nsu_transacao_cartao VARCHAR(50), IN ultimos_digitos VARCHAR(4), IN bandeira_cartao VARCHAR(30),
    IN cd_motivo_cancelamento INT, IN fl_status VARCHAR(2), IN cd_forma_pagamento_pedido INT, IN valor DECIMAL(12,2),
    IN fl_estorno VARCHAR(1), IN cd_tipo_estorno INT, IN valor_estorno DECIMAL(12,2), IN cd_user_manu INT,
    IN ts_manu_appl VARCHAR(19), IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_alterados INT;
    IF funcao = 'I' THEN
        INSERT INTO pedido_transacao (guid_transacao, cd_pedido, cd_assinatura, cd_forma_pagamento_pedido, cd_conta_corrente, id_pedido_gateway,
                                      id_transacao_cartao, nsu_transacao_cartao, cd_autorizacao_cartao, bandeira_cartao,
                                      ultimos_digitos, cd_motivo_cancelamento, valor, fl_status, fl_estorno, cd_tipo_estorno,
                                      valor_estorno, cd_user_manu, ts_user_manu)
        VALUES (COALESCE(guid_transacao, UUID()), cd_pedido, cd_assinatura, cd_forma_pagamento_pedido, cd_conta_corrente, id_pedido_gateway,
                id_transacao_cartao, nsu_transacao_cartao, cd_autorizacao_cartao, bandeira_cartao, ultimos_digitos,
                cd_motivo_cancelamento, valor, fl_status, fl_estorno, cd_tipo_estorno, valor_estorno, cd_user_manu,
                COALESCE(ts_manu_appl, NOW()));
        SET return_code = 200, return_msgm = 'Transação registrada.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' THEN
        UPDATE pedido_transacao t
           SET t.cd_pedido = COALESCE(cd_pedido, t.cd_pedido),
               t.cd_assinatura = COALESCE(cd_assinatura, t.cd_assinatura),
               t.cd_forma_pagamento_pedido = COALESCE(cd_forma_pagamento_pedido, t.cd_forma_pagamento_pedido),
               t.cd_conta_corrente = COALESCE(cd_conta_corrente, t.cd_conta_corrente),
               t.id_pedido_gateway = COALESCE(id_pedido_gateway, t.id_pedido_gateway),
               t.id_transacao_cartao = COALESCE(id_transacao_cartao, t.id_transacao_cartao),
               t.nsu_transacao_cartao = COALESCE(nsu_transacao_cartao, t.nsu_transacao_cartao),
               t.cd_autorizacao_cartao = COALESCE(cd_autorizacao_cartao, t.cd_autorizacao_cartao),
               t.bandeira_cartao = COALESCE(bandeira_cartao, t.bandeira_cartao),
               t.ultimos_digitos = COALESCE(ultimos_digitos, t.ultimos_digitos),
               t.cd_motivo_cancelamento = COALESCE(cd_motivo_cancelamento, t.cd_motivo_cancelamento),
               t.valor = COALESCE(valor, t.valor),
               t.fl_status = COALESCE(fl_status, t.fl_status),
               t.fl_estorno = COALESCE(fl_estorno, t.fl_estorno),
               t.cd_tipo_estorno = COALESCE(cd_tipo_estorno, t.cd_tipo_estorno),
               t.valor_estorno = COALESCE(valor_estorno, t.valor_estorno),
               t.cd_user_manu = cd_user_manu,
               t.ts_user_manu = COALESCE(ts_manu_appl, NOW())
         WHERE t.cd_transacao = cd_transacao OR t.guid_transacao = guid_transacao;
        SET v_alterados = ROW_COUNT();
        SET return_code = IF(v_alterados > 0, 200, 404),
            return_msgm = IF(v_alterados > 0, 'Transação alterada.', 'Registro não encontrado.'),
            return_id = COALESCE(cd_transacao, (SELECT t.cd_transacao FROM pedido_transacao t WHERE t.guid_transacao = guid_transacao), 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- PedidoTransacao.Select: the transactions by account and by their subscription (their own, or
-- their order's).
CREATE OR REPLACE PROCEDURE s035w1(IN funcao VARCHAR(10), IN cd_conta_corrente INT, IN cd_assinatura INT)
BEGIN
    SELECT t.cd_transacao, t.guid_transacao, t.cd_pedido, COALESCE(t.cd_assinatura, p.cd_assinatura) AS cd_assinatura,
           t.cd_forma_pagamento_pedido, t.cd_conta_corrente, t.id_pedido_gateway, t.id_transacao_cartao,
           t.nsu_transacao_cartao, t.cd_autorizacao_cartao, t.bandeira_cartao, t.ultimos_digitos,
           t.cd_motivo_cancelamento, t.valor, t.fl_status, t.fl_estorno, t.cd_tipo_estorno, t.valor_estorno,
           t.cd_user_manu, t.ts_user_manu
      FROM pedido_transacao t
      LEFT JOIN pedido p ON p.cd_pedido = t.cd_pedido
     WHERE (cd_conta_corrente IS NULL OR t.cd_conta_corrente = cd_conta_corrente)
       AND (cd_assinatura IS NULL OR COALESCE(t.cd_assinatura, p.cd_assinatura) = cd_assinatura)
     ORDER BY t.cd_transacao;
END //

-- OrdemServico.Save: "I" adds a service order, "U" changes the fields it is sent.
CREATE OR REPLACE PROCEDURE s037m1(
    IN funcao VARCHAR(10), IN cd_os INT, IN cd_unidade_prestador INT, IN valor DECIMAL(12,2), IN fl_status VARCHAR(2),
    IN nr_nota_atendimento INT, IN ds_comentario VARCHAR(1000), IN cd_user_manu INT, IN ts_manu_appl VARCHAR(19),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_alterados INT;
    IF funcao = 'I' THEN
        INSERT INTO ordem_servico (cd_unidade_prestador, valor, fl_status, nr_nota_atendimento, ds_comentario,
                                   cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_unidade_prestador, valor, COALESCE(fl_status, 'A'), nr_nota_atendimento, ds_comentario,
                cd_user_manu, COALESCE(ts_manu_appl, NOW()), cd_user_manu, COALESCE(ts_manu_appl, NOW()));
        SET return_code = 200, return_msgm = 'Ordem de serviço registrada.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' THEN
        UPDATE ordem_servico o
           SET o.cd_unidade_prestador = COALESCE(cd_unidade_prestador, o.cd_unidade_prestador),
               o.valor = COALESCE(valor, o.valor),
               o.fl_status = COALESCE(fl_status, o.fl_status),
               o.nr_nota_atendimento = COALESCE(nr_nota_atendimento, o.nr_nota_atendimento),
               o.ds_comentario = COALESCE(ds_comentario, o.ds_comentario),
               o.cd_user_manu = cd_user_manu,
               o.ts_user_manu = COALESCE(ts_manu_appl, NOW())
         WHERE o.cd_os = cd_os;
        SET v_alterados = ROW_COUNT();
        SET return_code = IF(v_alterados > 0, 200, 404),
            return_msgm = IF(v_alterados > 0, 'Ordem de serviço alterada.', 'Registro não encontrado.'),
            return_id = COALESCE(cd_os, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- The service items in tmp_item, as s037w1 and s038w1 give them: each with its service order's
-- order and provider unit, its client unit (with the figures unidade holds, its company and
-- group), its users' names and its latest file.
CREATE OR REPLACE PROCEDURE s038_tmp_item()
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmp_item AS
    SELECT i.*, o.cd_pedido, o.guid_os, o.cd_unidade_prestador AS cd_prestador_unidade, pu.cd_prestador,
           pu.nm_referencia AS nm_prestador_unidade, ps.nm_produto_servico, p.cd_assinatura, un.nm_unidade,
           un.nr_cpf_responsavel, un.cd_empresa, em.nm_razao_social AS nm_empresa, em.cd_grupo, gr.nm_grupo,
           un.nr_vidas, un.nr_grau_risco, un.cd_cnae, un.cd_cidade, c.nm_cidade,
           CONCAT_WS(', ', un.ds_logradouro, un.ds_numero, un.ds_complemento, un.ds_bairro, c.nm_cidade, es.sgl_estado) AS endereco_unidade,
           un.nr_telefone_gestor AS tel_unidade, un.ds_email_gestor AS email_unidade,
           uc.nm_usuario AS nm_user_cadm, um.nm_usuario AS nm_user_manu, a.cd_arquivo, a.nm_arquivo, a.ds_mimetype,
           a.nr_tamanho
      FROM ordem_servico_item i
      LEFT JOIN ordem_servico o ON o.cd_os = i.cd_os
      LEFT JOIN pedido p ON p.cd_pedido = o.cd_pedido
      LEFT JOIN prestador_unidade pu ON pu.cd_unidade = o.cd_unidade_prestador
      LEFT JOIN produto_servico ps ON ps.cd_produto_servico = i.cd_produto_servico
      LEFT JOIN unidade un ON un.cd_unidade = i.cd_unidade
      LEFT JOIN empresa em ON em.cd_empresa = un.cd_empresa
      LEFT JOIN grupo gr ON gr.cd_grupo = em.cd_grupo
      LEFT JOIN cidade c ON c.cd_cidade = un.cd_cidade
      LEFT JOIN estado es ON es.cd_estado = c.cd_estado
      LEFT JOIN usuario uc ON uc.cd_usuario = i.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = i.cd_user_manu
      LEFT JOIN ordem_servico_item_arquivo a ON a.cd_arquivo =
           (SELECT MAX(x.cd_arquivo) FROM ordem_servico_item_arquivo x WHERE x.cd_pedido_os_servico = i.cd_pedido_os_servico);
END //

-- OrdemServico.Select ("S", by filter, paged) and SelectKey ("K"): the service orders, then their
-- items and their provider units.
CREATE OR REPLACE PROCEDURE s037w1(
    IN funcao VARCHAR(10), IN cd_pedido INT, IN cd_os INT, IN guid_os CHAR(36), IN cd_prestador INT,
    IN cd_prestador_unidade INT, IN fl_status VARCHAR(2), IN PageSize INT, IN PageNumber INT)
BEGIN
    DECLARE v_limite INT DEFAULT COALESCE(PageSize, 2147483647);
    DECLARE v_inicio INT DEFAULT (COALESCE(PageNumber, 1) - 1) * COALESCE(PageSize, 0);
    CREATE OR REPLACE TEMPORARY TABLE tmp_os AS
    SELECT o.*, pu.cd_prestador, pu.nm_referencia AS nm_prestador_unidade FROM ordem_servico o
      LEFT JOIN prestador_unidade pu ON pu.cd_unidade = o.cd_unidade_prestador
     WHERE (cd_prestador IS NULL OR pu.cd_prestador = cd_prestador)
       AND IF(funcao = 'K',
              (cd_os IS NOT NULL OR guid_os IS NOT NULL)
              AND (cd_os IS NULL OR o.cd_os = cd_os) AND (guid_os IS NULL OR o.guid_os = guid_os),
              (cd_pedido IS NULL OR o.cd_pedido = cd_pedido) AND (cd_os IS NULL OR o.cd_os = cd_os)
              AND (cd_prestador_unidade IS NULL OR o.cd_unidade_prestador = cd_prestador_unidade)
              AND (fl_status IS NULL OR o.fl_status = fl_status))
     ORDER BY o.cd_os
     LIMIT v_limite OFFSET v_inicio;
    SELECT t.* FROM tmp_os t ORDER BY t.cd_os;
    CALL s038_tmp_item();
    SELECT x.* FROM tmp_item x JOIN tmp_os t ON t.cd_os = x.cd_os ORDER BY x.cd_pedido_os_servico;
    DROP TEMPORARY TABLE tmp_item;
    SELECT pu.* FROM prestador_unidade pu WHERE pu.cd_unidade IN (SELECT t.cd_unidade_prestador FROM tmp_os t);
    DROP TEMPORARY TABLE tmp_os;
END //

-- OrdemServicoItem.Save: "I" adds an item, "U" changes the fields it is sent; CancelarServico:
-- "CS" cancels the item (status "C") with its reason.
CREATE OR REPLACE PROCEDURE s038m1(
    IN funcao VARCHAR(10), IN cd_pedido_os_servico INT, IN cd_os INT, IN cd_produto_servico INT, IN cd_produto_unidade INT,
    IN cd_unidade INT, IN valor DECIMAL(12,2), IN fl_status VARCHAR(2), IN fl_status_pedido VARCHAR(2),
    IN fl_status_servico_faturamento VARCHAR(2), IN dt_previsao DATETIME, IN dt_realizacao DATETIME, IN cd_profissional INT,
    IN nm_profissional VARCHAR(100), IN cd_motivo_cancelamento INT, IN ds_motivo_cancelamento VARCHAR(255),
    IN ds_observacao VARCHAR(1000), IN cd_user_manu INT, IN ts_manu_appl VARCHAR(19),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_alterados INT;
    IF funcao = 'I' THEN
        INSERT INTO ordem_servico_item (cd_os, cd_produto_servico, cd_produto_unidade, cd_unidade, valor, fl_status,
                                        fl_status_pedido, fl_status_servico_faturamento, dt_previsao, dt_realizacao,
                                        cd_profissional, nm_profissional, cd_motivo_cancelamento, ds_motivo_cancelamento,
                                        ds_observacao, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_os, cd_produto_servico, cd_produto_unidade, cd_unidade, valor, COALESCE(fl_status, 'A'), fl_status_pedido,
                fl_status_servico_faturamento, dt_previsao, dt_realizacao, cd_profissional, nm_profissional,
                cd_motivo_cancelamento, ds_motivo_cancelamento, ds_observacao, cd_user_manu, COALESCE(ts_manu_appl, NOW()),
                cd_user_manu, COALESCE(ts_manu_appl, NOW()));
        SET return_code = 200, return_msgm = 'Serviço registrado.', return_id = LAST_INSERT_ID();
    ELSEIF funcao IN ('U', 'CS') THEN
        UPDATE ordem_servico_item i
           SET i.cd_os = COALESCE(cd_os, i.cd_os),
               i.cd_produto_servico = COALESCE(cd_produto_servico, i.cd_produto_servico),
               i.cd_produto_unidade = COALESCE(cd_produto_unidade, i.cd_produto_unidade),
               i.cd_unidade = COALESCE(cd_unidade, i.cd_unidade),
               i.valor = COALESCE(valor, i.valor),
               i.fl_status = IF(funcao = 'CS', 'C', COALESCE(fl_status, i.fl_status)),
               i.fl_status_pedido = COALESCE(fl_status_pedido, i.fl_status_pedido),
               i.fl_status_servico_faturamento = COALESCE(fl_status_servico_faturamento, i.fl_status_servico_faturamento),
               i.dt_previsao = COALESCE(dt_previsao, i.dt_previsao),
               i.dt_realizacao = COALESCE(dt_realizacao, i.dt_realizacao),
               i.cd_profissional = COALESCE(cd_profissional, i.cd_profissional),
               i.nm_profissional = COALESCE(nm_profissional, i.nm_profissional),
               i.cd_motivo_cancelamento = COALESCE(cd_motivo_cancelamento, i.cd_motivo_cancelamento),
               i.ds_motivo_cancelamento = COALESCE(ds_motivo_cancelamento, i.ds_motivo_cancelamento),
               i.ds_observacao = COALESCE(ds_observacao, i.ds_observacao),
               i.cd_user_manu = cd_user_manu,
               i.ts_user_manu = COALESCE(ts_manu_appl, NOW())
         WHERE i.cd_pedido_os_servico = cd_pedido_os_servico;
        SET v_alterados = ROW_COUNT();
        SET return_code = IF(v_alterados > 0, 200, 404),
            return_msgm = IF(v_alterados = 0, 'Registro não encontrado.', IF(funcao = 'CS', 'Serviço cancelado.', 'Serviço alterado.')),
            return_id = COALESCE(cd_pedido_os_servico, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- OrdemServicoItem.Select ("S", by filter, paged; dt_inicio/dt_final on the planned date) and
-- SelectKey ("K"): the items of s038_tmp_item (the responsible's CPF of their client unit,
-- nr_cpf_responsavel, filters).
CREATE OR REPLACE PROCEDURE s038w1(
    IN funcao VARCHAR(10), IN cd_assinatura INT, IN cd_pedido INT, IN cd_os INT, IN cd_pedido_os_servico INT,
    IN cd_prestador_unidade INT, IN cd_produto_servico INT, IN fl_status VARCHAR(2), IN nr_cpf_responsavel VARCHAR(14),
    IN dt_inicio DATETIME, IN dt_final DATETIME, IN PageSize INT, IN PageNumber INT)
BEGIN
    DECLARE v_limite INT DEFAULT COALESCE(PageSize, 2147483647);
    DECLARE v_inicio INT DEFAULT (COALESCE(PageNumber, 1) - 1) * COALESCE(PageSize, 0);
    CALL s038_tmp_item();
    SELECT i.* FROM tmp_item i
     WHERE IF(funcao = 'K', i.cd_pedido_os_servico = cd_pedido_os_servico,
              (cd_assinatura IS NULL OR i.cd_assinatura = cd_assinatura)
              AND (cd_pedido IS NULL OR i.cd_pedido = cd_pedido)
              AND (cd_os IS NULL OR i.cd_os = cd_os)
              AND (cd_pedido_os_servico IS NULL OR i.cd_pedido_os_servico = cd_pedido_os_servico)
              AND (cd_prestador_unidade IS NULL OR i.cd_prestador_unidade = cd_prestador_unidade)
              AND (cd_produto_servico IS NULL OR i.cd_produto_servico = cd_produto_servico)
              AND (fl_status IS NULL OR i.fl_status = fl_status)
              AND (nr_cpf_responsavel IS NULL OR i.nr_cpf_responsavel = nr_cpf_responsavel)
              AND (dt_inicio IS NULL OR i.dt_previsao >= dt_inicio)
              AND (dt_final IS NULL OR i.dt_previsao <= dt_final))
     ORDER BY i.cd_pedido_os_servico
     LIMIT v_limite OFFSET v_inicio;
    DROP TEMPORARY TABLE tmp_item;
END //

-- OrdemServicoItem.SaveArquivo: "ID" stores a file for the item (replacing cd_arquivo when sent);
-- DeleteArquivo: "DD" removes the item's file.
CREATE OR REPLACE PROCEDURE s038m2(
    IN funcao VARCHAR(10), IN cd_pedido_os_servico INT, IN cd_arquivo INT, IN nm_arquivo VARCHAR(255),
    IN ds_mimetype VARCHAR(100), IN nr_tamanho INT, IN arquivo LONGBLOB, IN cd_user_manu INT,
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_alterados INT;
    IF funcao = 'ID' AND NOT EXISTS (SELECT 1 FROM ordem_servico_item i WHERE i.cd_pedido_os_servico = cd_pedido_os_servico) THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.', return_id = 0;
    ELSEIF funcao = 'ID' THEN
        REPLACE INTO ordem_servico_item_arquivo (cd_arquivo, cd_pedido_os_servico, nm_arquivo, ds_mimetype, nr_tamanho, arquivo, cd_user_manu)
        VALUES (cd_arquivo, cd_pedido_os_servico, nm_arquivo, ds_mimetype, nr_tamanho, arquivo, cd_user_manu);
        SET return_code = 200, return_msgm = 'Arquivo registrado.', return_id = COALESCE(cd_arquivo, LAST_INSERT_ID());
    ELSEIF funcao = 'DD' THEN
        DELETE FROM ordem_servico_item_arquivo WHERE ordem_servico_item_arquivo.cd_pedido_os_servico = cd_pedido_os_servico;
        SET v_alterados = ROW_COUNT();
        SET return_code = IF(v_alterados > 0, 200, 404),
            return_msgm = IF(v_alterados > 0, 'Arquivo removido.', 'Registro não encontrado.'),
            return_id = COALESCE(cd_pedido_os_servico, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- OrdemServicoItem.SelectKeyArquivo: "BA" gives the item's file (the latest), or the file cd_arquivo.
CREATE OR REPLACE PROCEDURE s038w2(IN funcao VARCHAR(10), IN cd_pedido_os_servico INT, IN cd_arquivo INT)
BEGIN
    SELECT a.*
      FROM ordem_servico_item_arquivo a
     WHERE (cd_pedido_os_servico IS NOT NULL OR cd_arquivo IS NOT NULL)
       AND (cd_pedido_os_servico IS NULL OR a.cd_pedido_os_servico = cd_pedido_os_servico)
       AND (cd_arquivo IS NULL OR a.cd_arquivo = cd_arquivo)
     ORDER BY a.cd_arquivo DESC;
END //

-- OrdemServicoItemHistorico.Save: "I" adds a status history row of an item.
CREATE OR REPLACE PROCEDURE s038m3(
    IN funcao VARCHAR(10), IN cd_pedido_os_servico_log INT, IN cd_pedido_os_servico INT, IN fl_status VARCHAR(2),
    IN ds_observacao VARCHAR(1000), IN cd_user_manu INT, IN ts_manu_appl VARCHAR(19),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    IF funcao = 'I' THEN
        INSERT INTO ordem_servico_item_historico (cd_pedido_os_servico, fl_status, ds_observacao, cd_user_cadm, ts_user_cadm,
                                                  cd_user_manu, ts_user_manu)
        VALUES (cd_pedido_os_servico, fl_status, ds_observacao, cd_user_manu, COALESCE(ts_manu_appl, NOW()),
                cd_user_manu, COALESCE(ts_manu_appl, NOW()));
        SET return_code = 200, return_msgm = 'Histórico registrado.', return_id = LAST_INSERT_ID();
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- OrdemServicoItemHistorico.Select ("S", by item and status, paged) and SelectKey ("K").
CREATE OR REPLACE PROCEDURE s038w3(
    IN funcao VARCHAR(10), IN cd_pedido_os_servico_log INT, IN cd_pedido_os_servico INT, IN fl_status VARCHAR(2),
    IN PageSize INT, IN PageNumber INT)
BEGIN
    DECLARE v_limite INT DEFAULT COALESCE(PageSize, 2147483647);
    DECLARE v_inicio INT DEFAULT (COALESCE(PageNumber, 1) - 1) * COALESCE(PageSize, 0);
    SELECT h.*, u.nm_usuario AS nm_user_cadm
      FROM ordem_servico_item_historico h
      LEFT JOIN usuario u ON u.cd_usuario = h.cd_user_cadm
     WHERE IF(funcao = 'K', h.cd_pedido_os_servico_log = cd_pedido_os_servico_log,
              (cd_pedido_os_servico IS NULL OR h.cd_pedido_os_servico = cd_pedido_os_servico)
              AND (fl_status IS NULL OR h.fl_status = fl_status))
     ORDER BY h.cd_pedido_os_servico_log
     LIMIT v_limite OFFSET v_inicio;
END //

DELIMITER ;
