-- Part of the stand-in for GarvoLin's SQL Server database, in MariaDB SQL, written from the
-- callers in GarvoLin.DAL: providers, their units, opening hours and exams (the exam catalogue
-- is prestador_exame), products and services and what providers offer of them, payment lots,
-- clinics (ambulatorio) with their hours and exams. Table-valued parameters arrive as JSON
-- (see ProvedorMariaDB.cs). Display columns from other areas (cidade, estado, usuario,
-- assinatura) come by LEFT JOIN. Loaded by start.sh after garvolin.sql; it can be loaded again.

CREATE TABLE IF NOT EXISTS prestador (
    cd_prestador INT PRIMARY KEY,
    nm_prestador VARCHAR(100) NOT NULL,
    cd_assinatura INT NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A'
);

CREATE TABLE IF NOT EXISTS prestador_especialidade (
    cd_especialidade INT PRIMARY KEY,
    ds_especialidade VARCHAR(100) NOT NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A'
);

CREATE TABLE IF NOT EXISTS prestador_unidade (
    cd_unidade INT PRIMARY KEY,
    cd_prestador INT NOT NULL,
    cd_atividade INT NULL,
    cd_especialidade INT NULL,
    nm_listagem VARCHAR(100) NULL,
    nm_referencia VARCHAR(100) NULL,
    nm_contato VARCHAR(100) NULL,
    email VARCHAR(100) NULL,
    nr_cnes VARCHAR(20) NULL,
    nr_cnpj VARCHAR(18) NULL,
    nr_cpf VARCHAR(14) NULL,
    ds_logradouro VARCHAR(150) NULL,
    nm_bairro VARCHAR(100) NULL,
    ds_numero VARCHAR(20) NULL,
    ds_complemento VARCHAR(100) NULL,
    latitude VARCHAR(30) NULL,
    longitude VARCHAR(30) NULL,
    cep VARCHAR(9) NULL,
    cd_cidade INT NULL,
    cd_tipo_atendimento INT NULL,
    nr_limite_exames_dia INT NULL,
    observacoes VARCHAR(500) NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    fl_kit_impresso CHAR(1) NULL,
    matriz INT NULL,
    setor VARCHAR(100) NULL,
    nsu_endereco INT NULL,
    website VARCHAR(150) NULL,
    nr_tel VARCHAR(20) NULL,
    email_responsavel_prestador VARCHAR(100) NULL,
    fcm_id_responsavel_prestador VARCHAR(255) NULL,
    dt_ultima_visita DATETIME NULL,
    cd_integracao VARCHAR(50) NULL,
    nr_quantidade_atendimento INT NULL,
    cd_user_cadm INT NULL,
    ts_user_cadm DATETIME NULL,
    cd_user_manu INT NULL,
    ts_user_manu DATETIME NULL
);

CREATE TABLE IF NOT EXISTS prestador_unidade_horario (
    cd_unidade INT NOT NULL,
    cd_dia_atendimento INT NOT NULL, -- 1 domingo ... 7 sábado
    horario_abertura TIME NOT NULL,
    horario_fechamento TIME NOT NULL,
    horario_intervalo_inicio TIME NULL,
    horario_intervalo_fim TIME NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL,
    PRIMARY KEY (cd_unidade, cd_dia_atendimento)
);

-- The exam catalogue (PrestadorExame, also read by other areas for exam names).
CREATE TABLE IF NOT EXISTS prestador_exame (
    cd_exame INT PRIMARY KEY,
    ds_exame VARCHAR(150) NOT NULL,
    cod_esocial VARCHAR(10) NULL,
    ds_exame_esocial VARCHAR(255) NULL,
    ds_apelido VARCHAR(100) NULL,
    cid VARCHAR(10) NULL,
    ds_preparativos VARCHAR(500) NULL,
    nr_dias_resultado INT NOT NULL DEFAULT 0,
    fl_status CHAR(1) NOT NULL DEFAULT 'A'
);

-- The exams each provider unit does.
CREATE TABLE IF NOT EXISTS prestador_unidade_exame (
    cd_exame_oferecido INT PRIMARY KEY,
    cd_unidade INT NOT NULL,
    cd_exame INT NOT NULL,
    valor DECIMAL(12,2) NOT NULL DEFAULT 0,
    nr_dias_resultado INT NOT NULL DEFAULT 0,
    fl_status CHAR(1) NOT NULL DEFAULT 'A'
);

CREATE TABLE IF NOT EXISTS prestador_exame_faltante (
    cd_exame_faltante INT AUTO_INCREMENT PRIMARY KEY,
    cd_exame INT NULL,
    cd_cidade INT NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS produto_servico (
    cd_produto_servico INT AUTO_INCREMENT PRIMARY KEY,
    cd_categoria_produto_servico INT NOT NULL DEFAULT 1,
    nm_produto_servico VARCHAR(100) NOT NULL,
    ds_produto_servico VARCHAR(500) NULL,
    fl_metragem_obrigatoria CHAR(1) NOT NULL DEFAULT 'N',
    fl_marketplace CHAR(1) NOT NULL DEFAULT 'N',
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(30) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL
);

-- A product or service a provider unit offers (PrestadorProdutoServico), with the risk grades
-- and cities it covers.
CREATE TABLE IF NOT EXISTS prestador_produto_servico (
    cd_produto_unidade INT AUTO_INCREMENT PRIMARY KEY,
    cd_produto INT NOT NULL,
    cd_unidade INT NOT NULL,
    qtd_vidas_min INT NULL,
    qtd_vidas_max INT NULL,
    nr_valor DECIMAL(12,2) NULL,
    nr_valor_visita DECIMAL(12,2) NULL,
    observacoes VARCHAR(500) NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS prestador_produto_servico_grau_risco (
    cd_produto_unidade INT NOT NULL,
    nr_grau_risco INT NOT NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL,
    PRIMARY KEY (cd_produto_unidade, nr_grau_risco)
);

CREATE TABLE IF NOT EXISTS prestador_produto_servico_cidade (
    cd_produto_unidade INT NOT NULL,
    cd_cidade INT NOT NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL,
    PRIMARY KEY (cd_produto_unidade, cd_cidade)
);

CREATE TABLE IF NOT EXISTS prestador_produto_servico_faltante (
    cd_produto_faltante INT AUTO_INCREMENT PRIMARY KEY,
    cd_produto INT NULL,
    cd_cidade INT NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS prestador_lote_pagamento (
    cd_lote_pagamento INT AUTO_INCREMENT PRIMARY KEY,
    guid_lote_pagamento CHAR(36) NOT NULL,
    cd_prestador INT NULL,
    cd_unidade INT NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    dt_pagamento DATETIME NULL,
    cd_tipo_doc_pagamento INT NULL,
    nr_nota_fiscal INT NULL,
    dt_emissao_nota_fiscal DATETIME NULL,
    valor_fixo DECIMAL(12,2) NOT NULL DEFAULT 0,
    pc_tarifa_fechamento DECIMAL(7,4) NOT NULL DEFAULT 0,
    valor_tarifa DECIMAL(12,2) NOT NULL DEFAULT 0,
    pc_imposto_fechamento DECIMAL(7,4) NOT NULL DEFAULT 0,
    valor_imposto DECIMAL(12,2) NOT NULL DEFAULT 0,
    valor_recebivel DECIMAL(12,2) NOT NULL DEFAULT 0,
    valor_total DECIMAL(12,2) NOT NULL DEFAULT 0,
    nr_servico_recebivel INT NOT NULL DEFAULT 0,
    nr_exame_recebivel INT NOT NULL DEFAULT 0,
    nr_produto_recebivel INT NOT NULL DEFAULT 0,
    ds_observacao VARCHAR(500) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL
);

-- The rows of tabela_exame_lote, tabela_servico_lote and tabela_produto_lote.
CREATE TABLE IF NOT EXISTS prestador_lote_exame (
    cd_lote_pagamento INT NOT NULL,
    cd_exame INT NOT NULL
);

CREATE TABLE IF NOT EXISTS prestador_lote_servico (
    cd_lote_pagamento INT NOT NULL,
    cd_servico INT NOT NULL
);

CREATE TABLE IF NOT EXISTS prestador_lote_produto (
    cd_lote_pagamento INT NOT NULL,
    cd_produto INT NOT NULL
);

CREATE TABLE IF NOT EXISTS ambulatorio (
    cd_ambulatorio INT AUTO_INCREMENT PRIMARY KEY,
    cd_assinatura INT NULL,
    nm_referencia VARCHAR(100) NULL,
    nm_contato VARCHAR(100) NULL,
    email VARCHAR(100) NULL,
    nr_cnes VARCHAR(20) NULL,
    ds_logradouro VARCHAR(150) NULL,
    nm_bairro VARCHAR(100) NULL,
    ds_numero VARCHAR(20) NULL,
    ds_complemento VARCHAR(100) NULL,
    latitude VARCHAR(30) NULL,
    longitude VARCHAR(30) NULL,
    cep VARCHAR(9) NULL,
    cd_cidade INT NULL,
    cd_estado INT NULL,
    cd_tipo_local INT NULL,
    cd_tipo_atendimento INT NULL,
    ds_instrucao_atendimento VARCHAR(500) NULL,
    nr_limite_exames_dia INT NULL,
    nr_quantidade_atendimento INT NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    fl_kit_impresso CHAR(1) NULL,
    website VARCHAR(150) NULL,
    nr_tel VARCHAR(20) NULL,
    cd_integracao VARCHAR(50) NULL,
    cd_user_cadm INT NULL,
    ts_user_cadm DATETIME NULL,
    cd_user_manu INT NULL,
    ts_user_manu DATETIME NULL
);

CREATE TABLE IF NOT EXISTS ambulatorio_horario (
    cd_ambulatorio INT NOT NULL,
    cd_dia_atendimento INT NOT NULL, -- 1 domingo ... 7 sábado
    horario_abertura TIME NULL,
    horario_fechamento TIME NULL,
    horario_intervalo_inicio TIME NULL,
    horario_intervalo_fim TIME NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL,
    PRIMARY KEY (cd_ambulatorio, cd_dia_atendimento)
);

CREATE TABLE IF NOT EXISTS ambulatorio_exame (
    cd_exame_oferecido INT AUTO_INCREMENT PRIMARY KEY,
    cd_ambulatorio INT NOT NULL,
    cd_exame INT NOT NULL,
    nr_dias_resultado INT NOT NULL DEFAULT 0,
    valor DECIMAL(12,2) NOT NULL DEFAULT 0,
    ds_preparativos VARCHAR(500) NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL
);

DELIMITER //

-- The name of a service day, 1 domingo ... 7 sábado.
CREATE OR REPLACE FUNCTION nm_dia_semana(dia INT) RETURNS VARCHAR(20) DETERMINISTIC
    RETURN ELT(dia, 'Domingo', 'Segunda-feira', 'Terça-feira', 'Quarta-feira', 'Quinta-feira', 'Sexta-feira', 'Sábado') //

-- PrestadorUnidade: "S" lists the provider units by filter (tabela_cd_exame: only units that
-- do every exam listed), "K" gives one unit, "CE" lists the specialties.
CREATE OR REPLACE PROCEDURE s203w1(
    IN funcao VARCHAR(10), IN tp_filtro INT, IN cd_prestador INT, IN cd_unidade INT,
    IN cd_especialidade INT, IN cd_atividade INT, IN cd_cidade INT, IN cd_estado INT,
    IN nm_bairro VARCHAR(100), IN fl_status VARCHAR(1), IN nm_prestador VARCHAR(100),
    IN tabela_cd_exame LONGTEXT, IN PageSize INT, IN PageNumber INT)
BEGIN
    DECLARE v_tamanho INT DEFAULT COALESCE(PageSize, 1000000000);
    DECLARE v_inicio INT DEFAULT (COALESCE(PageNumber, 1) - 1) * COALESCE(PageSize, 0);
    IF funcao = 'CE' THEN
        SELECT e.cd_especialidade, e.ds_especialidade, e.fl_status
          FROM prestador_especialidade e
         WHERE fl_status IS NULL OR e.fl_status = fl_status
         ORDER BY e.ds_especialidade
         LIMIT v_inicio, v_tamanho;
    ELSE
        SELECT u.cd_unidade, u.cd_prestador, p.nm_prestador, u.cd_atividade, u.cd_especialidade, s.ds_especialidade,
               u.nm_listagem, u.nm_referencia, u.nm_contato, u.email, u.nr_cnes, u.nr_cnpj, u.nr_cpf,
               u.ds_logradouro, u.nm_bairro, u.ds_numero, u.ds_complemento,
               CONCAT_WS(', ', u.ds_logradouro, u.ds_numero, u.ds_complemento, u.nm_bairro, c.nm_cidade, e.sgl_estado) AS endereco_completo,
               u.latitude, u.longitude, u.cep, u.cd_cidade, c.nm_cidade, c.cd_estado, e.sgl_estado, e.nm_estado,
               u.cd_tipo_atendimento,
               (SELECT GROUP_CONCAT(nm_dia_semana(h.cd_dia_atendimento) ORDER BY h.cd_dia_atendimento SEPARATOR ', ')
                  FROM prestador_unidade_horario h WHERE h.cd_unidade = u.cd_unidade) AS ds_dias_atendimento,
               u.nr_limite_exames_dia, u.observacoes, u.fl_status, u.fl_kit_impresso, u.matriz, u.setor, u.nsu_endereco,
               u.website, u.nr_tel, u.email_responsavel_prestador, u.fcm_id_responsavel_prestador, u.dt_ultima_visita,
               u.cd_integracao, u.cd_user_cadm, u.ts_user_cadm, u.cd_user_manu, u.ts_user_manu, u.nr_quantidade_atendimento
          FROM prestador_unidade u
          LEFT JOIN prestador p ON p.cd_prestador = u.cd_prestador
          LEFT JOIN prestador_especialidade s ON s.cd_especialidade = u.cd_especialidade
          LEFT JOIN cidade c ON c.cd_cidade = u.cd_cidade
          LEFT JOIN estado e ON e.cd_estado = c.cd_estado
         WHERE (funcao = 'K' AND u.cd_unidade = cd_unidade)
            OR (funcao <> 'K' AND ((cd_unidade IS NULL OR u.cd_unidade = cd_unidade)
           AND (cd_prestador IS NULL OR u.cd_prestador = cd_prestador)
           AND (cd_especialidade IS NULL OR u.cd_especialidade = cd_especialidade)
           AND (cd_atividade IS NULL OR u.cd_atividade = cd_atividade)
           AND (cd_cidade IS NULL OR u.cd_cidade = cd_cidade)
           AND (cd_estado IS NULL OR c.cd_estado = cd_estado)
           AND (nm_bairro IS NULL OR u.nm_bairro LIKE CONCAT('%', nm_bairro, '%'))
           AND (fl_status IS NULL OR u.fl_status = fl_status)
           AND (nm_prestador IS NULL OR p.nm_prestador LIKE CONCAT('%', nm_prestador, '%'))
           AND NOT EXISTS (SELECT 1 FROM JSON_TABLE(COALESCE(tabela_cd_exame, '[]'), '$[*]' COLUMNS (cd_exame INT PATH '$.cd_exame')) j
                            WHERE NOT EXISTS (SELECT 1 FROM prestador_unidade_exame x
                                               WHERE x.cd_unidade = u.cd_unidade AND x.cd_exame = j.cd_exame AND x.fl_status = 'A'))))
         ORDER BY u.nm_referencia, u.cd_unidade
         LIMIT v_inicio, v_tamanho;
    END IF;
END //

-- PrestadorUnidadeHorario: "SD" gives the service days and hours of a provider unit.
CREATE OR REPLACE PROCEDURE s209w1(IN funcao VARCHAR(10), IN cd_unidade INT)
BEGIN
    SELECT h.cd_unidade, h.cd_dia_atendimento, nm_dia_semana(h.cd_dia_atendimento) AS nm_dia_atendimento,
           h.horario_abertura, h.horario_fechamento, h.horario_intervalo_inicio, h.horario_intervalo_fim,
           h.cd_user_manu, h.ts_user_manu
      FROM prestador_unidade_horario h
     WHERE cd_unidade IS NULL OR h.cd_unidade = cd_unidade
     ORDER BY h.cd_unidade, h.cd_dia_atendimento;
END //

-- PrestadorProdutoServico.Save: "IA" inserts the offer when cd_produto_unidade is 0, else
-- changes it like "U" (the fields sent; the risk grades and cities become the rows of
-- tabela_grau_de_risco and tabela_cidade). SaveProdutosFaltantes ("I" with a city and no unit)
-- records a product missing in a city.
CREATE OR REPLACE PROCEDURE s211m1(
    IN funcao VARCHAR(10), IN cd_produto_unidade INT, IN cd_produto INT, IN cd_unidade INT,
    IN tabela_grau_de_risco LONGTEXT, IN tabela_cidade LONGTEXT, IN qtd_vidas_min INT, IN qtd_vidas_max INT,
    IN nr_valor DECIMAL(12,2), IN nr_valor_visita DECIMAL(12,2), IN observacoes VARCHAR(500),
    IN fl_status VARCHAR(1), IN cd_idio VARCHAR(10), IN cd_cidade INT, IN cd_user_manu INT,
    IN ts_manu_appl VARCHAR(30), OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT,
    OUT request_id CHAR(36))
BEGIN
    DECLARE v_id INT DEFAULT COALESCE(cd_produto_unidade, 0);
    SET request_id = UUID();
    IF funcao IN ('I', 'IA') AND cd_unidade IS NULL THEN
        INSERT INTO prestador_produto_servico_faltante (cd_produto, cd_cidade, cd_user_manu, ts_user_manu)
        VALUES (cd_produto, cd_cidade, cd_user_manu, ts_manu_appl);
        SET return_code = 200, return_msgm = 'Produto faltante registrado.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'I' OR (funcao = 'IA' AND v_id = 0) THEN
        INSERT INTO prestador_produto_servico (cd_produto, cd_unidade, qtd_vidas_min, qtd_vidas_max, nr_valor,
                                               nr_valor_visita, observacoes, fl_status, cd_user_manu, ts_user_manu)
        VALUES (cd_produto, cd_unidade, qtd_vidas_min, qtd_vidas_max, nr_valor, nr_valor_visita, observacoes,
                COALESCE(fl_status, 'A'), cd_user_manu, ts_manu_appl);
        SET v_id = LAST_INSERT_ID();
        SET return_code = 200, return_msgm = 'Registro incluído.', return_id = v_id;
    ELSEIF funcao IN ('IA', 'U') THEN
        UPDATE prestador_produto_servico p
           SET p.cd_produto = COALESCE(NULLIF(cd_produto, 0), p.cd_produto),
               p.cd_unidade = COALESCE(NULLIF(cd_unidade, 0), p.cd_unidade),
               p.qtd_vidas_min = COALESCE(qtd_vidas_min, p.qtd_vidas_min),
               p.qtd_vidas_max = COALESCE(qtd_vidas_max, p.qtd_vidas_max),
               p.nr_valor = COALESCE(nr_valor, p.nr_valor),
               p.nr_valor_visita = COALESCE(nr_valor_visita, p.nr_valor_visita),
               p.observacoes = COALESCE(observacoes, p.observacoes),
               p.fl_status = COALESCE(fl_status, p.fl_status),
               p.cd_user_manu = cd_user_manu, p.ts_user_manu = ts_manu_appl
         WHERE p.cd_produto_unidade = v_id;
        IF ROW_COUNT() = 0 AND NOT EXISTS (SELECT 1 FROM prestador_produto_servico p WHERE p.cd_produto_unidade = v_id) THEN
            SET v_id = 0;
            SET return_code = 404, return_msgm = 'Registro não encontrado.', return_id = 0;
        ELSE
            SET return_code = 200, return_msgm = 'Registro alterado.', return_id = v_id;
        END IF;
    ELSE
        SET v_id = 0;
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
    IF v_id > 0 AND cd_unidade IS NOT NULL THEN
        DELETE FROM prestador_produto_servico_grau_risco WHERE prestador_produto_servico_grau_risco.cd_produto_unidade = v_id;
        INSERT IGNORE INTO prestador_produto_servico_grau_risco (cd_produto_unidade, nr_grau_risco, cd_user_manu, ts_user_manu)
        SELECT v_id, j.nr_grau_risco, cd_user_manu, ts_manu_appl
          FROM JSON_TABLE(COALESCE(tabela_grau_de_risco, '[]'), '$[*]' COLUMNS (nr_grau_risco INT PATH '$.nr_grau_risco')) j;
        DELETE FROM prestador_produto_servico_cidade WHERE prestador_produto_servico_cidade.cd_produto_unidade = v_id;
        INSERT IGNORE INTO prestador_produto_servico_cidade (cd_produto_unidade, cd_cidade, cd_user_manu, ts_user_manu)
        SELECT v_id, j.cd_cidade, cd_user_manu, ts_manu_appl
          FROM JSON_TABLE(COALESCE(tabela_cidade, '[]'), '$[*]' COLUMNS (cd_cidade INT PATH '$.cd_cidade')) j;
    END IF;
END //

-- PrestadorProdutoServico: the offers by filter ("K": the one of cd_produto_unidade), then their
-- units, their products, their cities and their risk grades.
CREATE OR REPLACE PROCEDURE s211w1(
    IN funcao VARCHAR(10), IN cd_produto_unidade INT, IN cd_produto INT, IN cd_prestador INT,
    IN cd_unidade INT, IN nr_vidas INT, IN nr_grau_risco INT, IN cd_estado INT, IN cd_cidade INT,
    IN fl_status VARCHAR(1), IN cd_idio VARCHAR(10))
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmp_oferta AS
    SELECT o.cd_produto_unidade, o.cd_produto, o.cd_produto AS cd_produto_servico, u.cd_prestador, o.cd_unidade,
           u.nm_referencia AS nm_unidade_prestador, o.qtd_vidas_min, o.qtd_vidas_max, o.nr_valor, o.nr_valor_visita,
           o.fl_status, IF(o.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status, o.observacoes, o.cd_user_manu, o.ts_user_manu
      FROM prestador_produto_servico o
      LEFT JOIN prestador_unidade u ON u.cd_unidade = o.cd_unidade
     WHERE (funcao = 'K' AND o.cd_produto_unidade = cd_produto_unidade)
        OR (funcao <> 'K' AND ((cd_produto_unidade IS NULL OR o.cd_produto_unidade = cd_produto_unidade)
       AND (cd_produto IS NULL OR o.cd_produto = cd_produto)
       AND (cd_prestador IS NULL OR u.cd_prestador = cd_prestador)
       AND (cd_unidade IS NULL OR o.cd_unidade = cd_unidade)
       AND (nr_vidas IS NULL OR nr_vidas BETWEEN COALESCE(o.qtd_vidas_min, 0) AND COALESCE(o.qtd_vidas_max, nr_vidas))
       AND (nr_grau_risco IS NULL OR EXISTS (SELECT 1 FROM prestador_produto_servico_grau_risco g
                                              WHERE g.cd_produto_unidade = o.cd_produto_unidade AND g.nr_grau_risco = nr_grau_risco))
       AND (cd_cidade IS NULL OR EXISTS (SELECT 1 FROM prestador_produto_servico_cidade c
                                          WHERE c.cd_produto_unidade = o.cd_produto_unidade AND c.cd_cidade = cd_cidade))
       AND (cd_estado IS NULL OR EXISTS (SELECT 1 FROM prestador_produto_servico_cidade c JOIN cidade m ON m.cd_cidade = c.cd_cidade
                                          WHERE c.cd_produto_unidade = o.cd_produto_unidade AND m.cd_estado = cd_estado))
       AND (fl_status IS NULL OR o.fl_status = fl_status)));

    SELECT * FROM tmp_oferta ORDER BY cd_produto_unidade;
    SELECT u.*, p.nm_prestador
      FROM prestador_unidade u
      LEFT JOIN prestador p ON p.cd_prestador = u.cd_prestador
     WHERE u.cd_unidade IN (SELECT t.cd_unidade FROM tmp_oferta t);
    SELECT s.*, IF(s.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status
      FROM produto_servico s
     WHERE s.cd_produto_servico IN (SELECT t.cd_produto FROM tmp_oferta t);
    SELECT c.cd_produto_unidade, c.cd_cidade
      FROM prestador_produto_servico_cidade c
     WHERE c.cd_produto_unidade IN (SELECT t.cd_produto_unidade FROM tmp_oferta t)
     ORDER BY c.cd_produto_unidade, c.cd_cidade;
    SELECT g.cd_produto_unidade, g.nr_grau_risco
      FROM prestador_produto_servico_grau_risco g
     WHERE g.cd_produto_unidade IN (SELECT t.cd_produto_unidade FROM tmp_oferta t)
     ORDER BY g.cd_produto_unidade, g.nr_grau_risco;
    DROP TEMPORARY TABLE tmp_oferta;
END //

-- PrestadorProdutoServicoGrauRisco: the risk grades of one offer.
CREATE OR REPLACE PROCEDURE s212w1(IN funcao VARCHAR(10), IN cd_produto_unidade INT, IN cd_idio VARCHAR(10))
BEGIN
    SELECT g.cd_produto_unidade, g.nr_grau_risco, g.cd_user_manu, g.ts_user_manu
      FROM prestador_produto_servico_grau_risco g
     WHERE g.cd_produto_unidade = cd_produto_unidade
     ORDER BY g.nr_grau_risco;
END //

-- PrestadorProdutoServicoCidade: the cities of one offer, then those cities.
CREATE OR REPLACE PROCEDURE s213w1(IN funcao VARCHAR(10), IN cd_produto_unidade INT, IN cd_idio VARCHAR(10))
BEGIN
    SELECT c.cd_produto_unidade, c.cd_cidade, c.cd_user_manu, c.ts_user_manu
      FROM prestador_produto_servico_cidade c
     WHERE c.cd_produto_unidade = cd_produto_unidade
     ORDER BY c.cd_cidade;
    SELECT m.cd_cidade, m.cd_estado, e.sgl_estado, e.nm_estado, m.nm_cidade, m.cd_ibge, m.fl_capital
      FROM prestador_produto_servico_cidade c
      JOIN cidade m ON m.cd_cidade = c.cd_cidade
      LEFT JOIN estado e ON e.cd_estado = m.cd_estado
     WHERE c.cd_produto_unidade = cd_produto_unidade
     ORDER BY m.cd_cidade;
END //

-- PrestadorExame: "S" lists the exam catalogue by filter; "K" gives one exam by cd_exame or
-- cod_esocial, or by cd_exame_oferecido the exam that a provider unit does, with its unit,
-- provider and price.
CREATE OR REPLACE PROCEDURE s216w1(
    IN funcao VARCHAR(10), IN tp_filtro INT, IN cd_exame INT, IN cd_exame_oferecido INT,
    IN cod_esocial VARCHAR(10), IN fl_status VARCHAR(1), IN ds_exame VARCHAR(150),
    IN PageSize INT, IN PageNumber INT, IN cd_idio VARCHAR(10))
BEGIN
    DECLARE v_tamanho INT DEFAULT COALESCE(PageSize, 1000000000);
    DECLARE v_inicio INT DEFAULT (COALESCE(PageNumber, 1) - 1) * COALESCE(PageSize, 0);
    IF funcao = 'K' THEN
        SELECT x.cd_exame_oferecido, e.cd_exame, x.cd_unidade, u.cd_prestador, p.nm_prestador, u.nm_referencia,
               e.ds_exame, e.cod_esocial, e.ds_exame_esocial, e.ds_apelido, e.cid, e.ds_preparativos,
               COALESCE(x.nr_dias_resultado, e.nr_dias_resultado) AS nr_dias_resultado, x.valor,
               u.cd_cidade, c.cd_estado, COALESCE(x.fl_status, e.fl_status) AS fl_status
          FROM prestador_exame e
          LEFT JOIN prestador_unidade_exame x ON x.cd_exame = e.cd_exame AND x.cd_exame_oferecido = cd_exame_oferecido
          LEFT JOIN prestador_unidade u ON u.cd_unidade = x.cd_unidade
          LEFT JOIN cidade c ON c.cd_cidade = u.cd_cidade
          LEFT JOIN prestador p ON p.cd_prestador = u.cd_prestador
         WHERE (cd_exame IS NULL OR e.cd_exame = cd_exame)
           AND (cod_esocial IS NULL OR e.cod_esocial = cod_esocial)
           AND (cd_exame_oferecido IS NULL OR x.cd_exame_oferecido IS NOT NULL)
           AND COALESCE(cd_exame, cod_esocial, cd_exame_oferecido) IS NOT NULL
         LIMIT 1;
    ELSE
        SELECT e.cd_exame, e.ds_exame, e.cod_esocial, e.ds_exame_esocial, e.ds_apelido, e.cid, e.ds_preparativos,
               e.nr_dias_resultado, e.fl_status
          FROM prestador_exame e
         WHERE (cd_exame IS NULL OR e.cd_exame = cd_exame)
           AND (fl_status IS NULL OR e.fl_status = fl_status)
           AND (ds_exame IS NULL OR e.ds_exame LIKE CONCAT('%', ds_exame, '%'))
         ORDER BY e.ds_exame
         LIMIT v_inicio, v_tamanho;
    END IF;
END //

-- PrestadorExame.SaveExamesFaltantes: "I" records an exam missing in a city.
CREATE OR REPLACE PROCEDURE s217m1(
    IN funcao VARCHAR(10), IN cd_exame INT, IN cd_cidade INT, IN cd_user_manu INT, IN ts_manu_appl VARCHAR(30),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    IF funcao = 'I' THEN
        INSERT INTO prestador_exame_faltante (cd_exame, cd_cidade, cd_user_manu, ts_user_manu)
        VALUES (cd_exame, cd_cidade, cd_user_manu, ts_manu_appl);
        SET return_code = 200, return_msgm = 'Exame faltante registrado.', return_id = LAST_INSERT_ID();
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- PrestadorLotePagamento.Save: "I" adds a payment lot (a new guid unless one is sent) with the
-- exams, services and products of its tables; "U" changes the lot of cd_lote_pagamento or
-- guid_lote_pagamento and its rows become those of the tables.
CREATE OR REPLACE PROCEDURE s260m1(
    IN funcao VARCHAR(10), IN cd_lote_pagamento INT, IN guid_lote_pagamento CHAR(36), IN fl_status VARCHAR(1),
    IN tabela_exame_lote LONGTEXT, IN tabela_servico_lote LONGTEXT, IN tabela_produto_lote LONGTEXT,
    IN nr_exame_recebivel INT, IN nr_servico_recebivel INT, IN nr_produto_recebivel INT,
    IN valor_fixo DECIMAL(12,2), IN valor_recebivel DECIMAL(12,2), IN valor_tarifa DECIMAL(12,2),
    IN valor_imposto DECIMAL(12,2), IN valor_total DECIMAL(12,2), IN pc_tarifa_fechamento DECIMAL(7,4),
    IN pc_imposto_fechamento DECIMAL(7,4), IN cd_prestador INT, IN cd_unidade INT, IN cd_user_manu INT,
    IN ts_manu_appl VARCHAR(30), IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_id INT;
    IF funcao = 'I' THEN
        INSERT INTO prestador_lote_pagamento (guid_lote_pagamento, cd_prestador, cd_unidade, fl_status,
               valor_fixo, pc_tarifa_fechamento, valor_tarifa, pc_imposto_fechamento, valor_imposto, valor_recebivel,
               valor_total, nr_servico_recebivel, nr_exame_recebivel, nr_produto_recebivel, cd_user_manu, ts_user_manu)
        VALUES (COALESCE(guid_lote_pagamento, UUID()), cd_prestador, cd_unidade, COALESCE(fl_status, 'A'),
               COALESCE(valor_fixo, 0), COALESCE(pc_tarifa_fechamento, 0), COALESCE(valor_tarifa, 0),
               COALESCE(pc_imposto_fechamento, 0), COALESCE(valor_imposto, 0), COALESCE(valor_recebivel, 0),
               COALESCE(valor_total, 0), COALESCE(nr_servico_recebivel, 0), COALESCE(nr_exame_recebivel, 0),
               COALESCE(nr_produto_recebivel, 0), cd_user_manu, ts_manu_appl);
        SET v_id = LAST_INSERT_ID();
        SET return_code = 200, return_msgm = 'Lote de pagamento incluído.', return_id = v_id;
    ELSEIF funcao = 'U' THEN
        SELECT l.cd_lote_pagamento INTO v_id FROM prestador_lote_pagamento l
         WHERE l.cd_lote_pagamento = cd_lote_pagamento OR l.guid_lote_pagamento = guid_lote_pagamento LIMIT 1;
        UPDATE prestador_lote_pagamento l
           SET l.fl_status = COALESCE(fl_status, l.fl_status),
               l.cd_prestador = COALESCE(cd_prestador, l.cd_prestador), l.cd_unidade = COALESCE(cd_unidade, l.cd_unidade),
               l.valor_fixo = COALESCE(valor_fixo, l.valor_fixo),
               l.pc_tarifa_fechamento = COALESCE(pc_tarifa_fechamento, l.pc_tarifa_fechamento),
               l.valor_tarifa = COALESCE(valor_tarifa, l.valor_tarifa),
               l.pc_imposto_fechamento = COALESCE(pc_imposto_fechamento, l.pc_imposto_fechamento),
               l.valor_imposto = COALESCE(valor_imposto, l.valor_imposto),
               l.valor_recebivel = COALESCE(valor_recebivel, l.valor_recebivel),
               l.valor_total = COALESCE(valor_total, l.valor_total),
               l.nr_servico_recebivel = COALESCE(nr_servico_recebivel, l.nr_servico_recebivel),
               l.nr_exame_recebivel = COALESCE(nr_exame_recebivel, l.nr_exame_recebivel),
               l.nr_produto_recebivel = COALESCE(nr_produto_recebivel, l.nr_produto_recebivel),
               l.cd_user_manu = cd_user_manu, l.ts_user_manu = ts_manu_appl
         WHERE l.cd_lote_pagamento = v_id;
        SET return_code = IF(v_id IS NULL, 404, 200),
            return_msgm = IF(v_id IS NULL, 'Registro não encontrado.', 'Lote de pagamento alterado.'),
            return_id = COALESCE(v_id, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
    IF v_id IS NOT NULL THEN
        DELETE FROM prestador_lote_exame WHERE prestador_lote_exame.cd_lote_pagamento = v_id;
        DELETE FROM prestador_lote_servico WHERE prestador_lote_servico.cd_lote_pagamento = v_id;
        DELETE FROM prestador_lote_produto WHERE prestador_lote_produto.cd_lote_pagamento = v_id;
        INSERT INTO prestador_lote_exame (cd_lote_pagamento, cd_exame)
        SELECT v_id, j.cd_exame FROM JSON_TABLE(COALESCE(tabela_exame_lote, '[]'), '$[*]' COLUMNS (cd_exame INT PATH '$.cd_exame')) j;
        INSERT INTO prestador_lote_servico (cd_lote_pagamento, cd_servico)
        SELECT v_id, j.cd_servico FROM JSON_TABLE(COALESCE(tabela_servico_lote, '[]'), '$[*]' COLUMNS (cd_servico INT PATH '$.cd_servico')) j;
        INSERT INTO prestador_lote_produto (cd_lote_pagamento, cd_produto)
        SELECT v_id, j.cd_produto FROM JSON_TABLE(COALESCE(tabela_produto_lote, '[]'), '$[*]' COLUMNS (cd_produto INT PATH '$.cd_produto')) j;
    END IF;
END //

-- PrestadorLotePagamento.Update: "U" changes the fields sent of the lot of cd_lote_pagamento or
-- guid_lote_pagamento (its status, payment and invoice data).
CREATE OR REPLACE PROCEDURE s260m2(
    IN funcao VARCHAR(10), IN cd_lote_pagamento INT, IN guid_lote_pagamento CHAR(36), IN fl_status VARCHAR(1),
    IN nr_exame_recebivel INT, IN nr_servico_recebivel INT, IN nr_produto_recebivel INT,
    IN valor_recebivel DECIMAL(12,2), IN valor_tarifa DECIMAL(12,2), IN valor_imposto DECIMAL(12,2),
    IN valor_total DECIMAL(12,2), IN pc_tarifa_fechamento DECIMAL(7,4), IN pc_imposto_fechamento DECIMAL(7,4),
    IN cd_tipo_doc_pagamento INT, IN nr_nota_fiscal INT, IN dt_emissao_nota_fiscal DATETIME, IN dt_pagamento DATETIME,
    IN ds_observacao VARCHAR(500), IN cd_prestador INT, IN cd_unidade INT, IN cd_user_manu INT,
    IN ts_manu_appl VARCHAR(30), IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_id INT;
    IF funcao = 'U' THEN
        SELECT l.cd_lote_pagamento INTO v_id FROM prestador_lote_pagamento l
         WHERE l.cd_lote_pagamento = cd_lote_pagamento OR l.guid_lote_pagamento = guid_lote_pagamento LIMIT 1;
        UPDATE prestador_lote_pagamento l
           SET l.fl_status = COALESCE(fl_status, l.fl_status),
               l.nr_exame_recebivel = COALESCE(nr_exame_recebivel, l.nr_exame_recebivel),
               l.nr_servico_recebivel = COALESCE(nr_servico_recebivel, l.nr_servico_recebivel),
               l.nr_produto_recebivel = COALESCE(nr_produto_recebivel, l.nr_produto_recebivel),
               l.valor_recebivel = COALESCE(valor_recebivel, l.valor_recebivel),
               l.valor_tarifa = COALESCE(valor_tarifa, l.valor_tarifa),
               l.valor_imposto = COALESCE(valor_imposto, l.valor_imposto),
               l.valor_total = COALESCE(valor_total, l.valor_total),
               l.pc_tarifa_fechamento = COALESCE(pc_tarifa_fechamento, l.pc_tarifa_fechamento),
               l.pc_imposto_fechamento = COALESCE(pc_imposto_fechamento, l.pc_imposto_fechamento),
               l.cd_tipo_doc_pagamento = COALESCE(cd_tipo_doc_pagamento, l.cd_tipo_doc_pagamento),
               l.nr_nota_fiscal = COALESCE(nr_nota_fiscal, l.nr_nota_fiscal),
               l.dt_emissao_nota_fiscal = COALESCE(dt_emissao_nota_fiscal, l.dt_emissao_nota_fiscal),
               l.dt_pagamento = COALESCE(dt_pagamento, l.dt_pagamento),
               l.ds_observacao = COALESCE(ds_observacao, l.ds_observacao),
               l.cd_prestador = COALESCE(cd_prestador, l.cd_prestador), l.cd_unidade = COALESCE(cd_unidade, l.cd_unidade),
               l.cd_user_manu = cd_user_manu, l.ts_user_manu = ts_manu_appl
         WHERE l.cd_lote_pagamento = v_id;
        SET return_code = IF(v_id IS NULL, 404, 200),
            return_msgm = IF(v_id IS NULL, 'Registro não encontrado.', 'Lote de pagamento alterado.'),
            return_id = COALESCE(v_id, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- PrestadorLotePagamento.BuscaPrestadorLotePagamentoPendenteDadosBancarios: the lots (of
-- cd_prestador, when sent), then their providers, the providers' subscriptions and the users of
-- those subscriptions, each with the provider it answers for.
CREATE OR REPLACE PROCEDURE s260w1(IN funcao VARCHAR(10), IN cd_prestador INT)
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmp_lote AS
    SELECT l.cd_lote_pagamento, l.guid_lote_pagamento, l.dt_pagamento, l.cd_tipo_doc_pagamento, l.nr_nota_fiscal,
           l.dt_emissao_nota_fiscal, l.fl_status, l.valor_fixo, l.pc_tarifa_fechamento, l.valor_tarifa,
           l.pc_imposto_fechamento, l.valor_imposto, l.valor_recebivel, l.valor_total, l.nr_servico_recebivel,
           l.nr_exame_recebivel, l.nr_produto_recebivel, l.cd_prestador, l.cd_unidade, l.ds_observacao,
           l.cd_user_manu, l.ts_user_manu, u.nm_usuario, p.nm_prestador
      FROM prestador_lote_pagamento l
      LEFT JOIN prestador p ON p.cd_prestador = l.cd_prestador
      LEFT JOIN usuario u ON u.cd_usuario = l.cd_user_manu
     WHERE cd_prestador IS NULL OR l.cd_prestador = cd_prestador;

    SELECT * FROM tmp_lote ORDER BY cd_lote_pagamento;
    SELECT p.cd_prestador, p.nm_prestador, p.cd_assinatura
      FROM prestador p WHERE p.cd_prestador IN (SELECT t.cd_prestador FROM tmp_lote t);
    SELECT a.cd_assinatura, a.fl_status, a.cd_usuario_titular, a.guid_assinatura, a.cd_tabela_preco, a.cd_sistema,
           a.cd_tipo_assinatura, a.dt_validade, a.fl_producao_esocial, a.cd_idioma
      FROM assinatura a
     WHERE a.cd_assinatura IN (SELECT p.cd_assinatura FROM prestador p JOIN tmp_lote t ON t.cd_prestador = p.cd_prestador);
    SELECT u.cd_usuario, u.nm_usuario, u.nm_login, u.ds_email, u.ds_telefone, u.fcm_id, u.cd_assinatura, p.cd_prestador, u.fl_status
      FROM usuario u
      JOIN prestador p ON p.cd_assinatura = u.cd_assinatura
     WHERE p.cd_prestador IN (SELECT t.cd_prestador FROM tmp_lote t)
     ORDER BY u.cd_usuario;
    DROP TEMPORARY TABLE tmp_lote;
END //

-- Ambulatorio.Save: "I" adds a clinic (active unless a status is sent); "U" changes the fields
-- it is sent and keeps the others.
CREATE OR REPLACE PROCEDURE s420m1(
    IN funcao VARCHAR(10), IN cd_ambulatorio INT, IN cd_assinatura INT, IN nm_referencia VARCHAR(100),
    IN nm_contato VARCHAR(100), IN email VARCHAR(100), IN nr_cnes VARCHAR(20), IN ds_logradouro VARCHAR(150),
    IN nm_bairro VARCHAR(100), IN ds_numero VARCHAR(20), IN ds_complemento VARCHAR(100), IN latitude VARCHAR(30),
    IN longitude VARCHAR(30), IN cep VARCHAR(9), IN cd_cidade INT, IN cd_estado INT, IN cd_tipo_atendimento INT,
    IN cd_tipo_local INT, IN nr_quantidade_atendimento INT, IN ds_instrucao_atendimento VARCHAR(500),
    IN fl_status VARCHAR(1), IN fl_kit_impresso VARCHAR(1), IN website VARCHAR(150), IN nr_tel VARCHAR(20),
    IN cd_user_manu INT, IN ts_user_manu DATETIME,
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_alterados INT;
    IF funcao = 'I' THEN
        INSERT INTO ambulatorio (cd_assinatura, nm_referencia, nm_contato, email, nr_cnes, ds_logradouro, nm_bairro,
               ds_numero, ds_complemento, latitude, longitude, cep, cd_cidade, cd_estado, cd_tipo_atendimento,
               cd_tipo_local, nr_quantidade_atendimento, ds_instrucao_atendimento, fl_status, fl_kit_impresso,
               website, nr_tel, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_assinatura, nm_referencia, nm_contato, email, nr_cnes, ds_logradouro, nm_bairro,
               ds_numero, ds_complemento, latitude, longitude, cep, cd_cidade, cd_estado, cd_tipo_atendimento,
               cd_tipo_local, nr_quantidade_atendimento, ds_instrucao_atendimento, COALESCE(fl_status, 'A'),
               fl_kit_impresso, website, nr_tel, cd_user_manu, COALESCE(ts_user_manu, NOW()), cd_user_manu,
               COALESCE(ts_user_manu, NOW()));
        SET return_code = 200, return_msgm = 'Ambulatório incluído.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' THEN
        UPDATE ambulatorio a
           SET a.cd_assinatura = COALESCE(NULLIF(cd_assinatura, 0), a.cd_assinatura),
               a.nm_referencia = COALESCE(nm_referencia, a.nm_referencia),
               a.nm_contato = COALESCE(nm_contato, a.nm_contato),
               a.email = COALESCE(email, a.email),
               a.nr_cnes = COALESCE(nr_cnes, a.nr_cnes),
               a.ds_logradouro = COALESCE(ds_logradouro, a.ds_logradouro),
               a.nm_bairro = COALESCE(nm_bairro, a.nm_bairro),
               a.ds_numero = COALESCE(ds_numero, a.ds_numero),
               a.ds_complemento = COALESCE(ds_complemento, a.ds_complemento),
               a.latitude = COALESCE(latitude, a.latitude),
               a.longitude = COALESCE(longitude, a.longitude),
               a.cep = COALESCE(cep, a.cep),
               a.cd_cidade = COALESCE(cd_cidade, a.cd_cidade),
               a.cd_estado = COALESCE(cd_estado, a.cd_estado),
               a.cd_tipo_atendimento = COALESCE(cd_tipo_atendimento, a.cd_tipo_atendimento),
               a.cd_tipo_local = COALESCE(cd_tipo_local, a.cd_tipo_local),
               a.nr_quantidade_atendimento = COALESCE(nr_quantidade_atendimento, a.nr_quantidade_atendimento),
               a.ds_instrucao_atendimento = COALESCE(ds_instrucao_atendimento, a.ds_instrucao_atendimento),
               a.fl_status = COALESCE(fl_status, a.fl_status),
               a.fl_kit_impresso = COALESCE(fl_kit_impresso, a.fl_kit_impresso),
               a.website = COALESCE(website, a.website),
               a.nr_tel = COALESCE(nr_tel, a.nr_tel),
               a.cd_user_manu = cd_user_manu,
               a.ts_user_manu = COALESCE(ts_user_manu, NOW())
         WHERE a.cd_ambulatorio = cd_ambulatorio;
        SET v_alterados = ROW_COUNT();
        SET return_code = IF(v_alterados > 0, 200, 404),
            return_msgm = IF(v_alterados > 0, 'Ambulatório alterado.', 'Registro não encontrado.'),
            return_id = COALESCE(cd_ambulatorio, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- Ambulatorio: "S" lists the clinics by filter (cd_usuario: those of the user's subscription;
-- tabela_cd_exame: only clinics that do every exam listed), "K" gives the clinic of
-- cd_ambulatorio; then the opening days and hours of the clinics listed.
CREATE OR REPLACE PROCEDURE s420w1(
    IN funcao VARCHAR(10), IN cd_ambulatorio INT, IN cd_assinatura INT, IN cd_usuario INT, IN cd_cidade INT,
    IN cd_estado INT, IN fl_status VARCHAR(1), IN nm_referencia VARCHAR(100), IN tabela_cd_exame LONGTEXT)
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmp_ambulatorio AS
    SELECT a.cd_ambulatorio, a.cd_assinatura, a.nm_referencia, a.nm_contato, a.email, a.nr_cnes, a.ds_logradouro,
           a.nm_bairro, a.ds_numero, a.ds_complemento,
           CONCAT_WS(', ', a.ds_logradouro, a.ds_numero, a.ds_complemento, a.nm_bairro, c.nm_cidade, e.sgl_estado) AS endereco_completo,
           a.latitude, a.longitude, a.cep, a.cd_cidade, a.cd_estado, a.cd_tipo_local, a.cd_tipo_atendimento,
           a.ds_instrucao_atendimento, a.nr_limite_exames_dia,
           (SELECT GROUP_CONCAT(nm_dia_semana(h.cd_dia_atendimento) ORDER BY h.cd_dia_atendimento SEPARATOR ', ')
              FROM ambulatorio_horario h WHERE h.cd_ambulatorio = a.cd_ambulatorio) AS ds_dias_atendimento,
           a.fl_status, IF(a.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status, a.fl_kit_impresso, a.website, a.nr_tel,
           a.nr_quantidade_atendimento, a.cd_integracao,
           (SELECT GROUP_CONCAT(x.cd_exame ORDER BY x.cd_exame SEPARATOR '|') FROM ambulatorio_exame x
             WHERE x.cd_ambulatorio = a.cd_ambulatorio AND x.fl_status = 'A') AS cd_exames_realiza,
           (SELECT GROUP_CONCAT(pe.ds_exame ORDER BY x.cd_exame SEPARATOR ', ') FROM ambulatorio_exame x
              JOIN prestador_exame pe ON pe.cd_exame = x.cd_exame
             WHERE x.cd_ambulatorio = a.cd_ambulatorio AND x.fl_status = 'A') AS ds_exames_realiza,
           a.cd_user_cadm, uc.nm_usuario AS nm_user_cadm, a.ts_user_cadm, a.cd_user_manu, um.nm_usuario AS nm_user_manu, a.ts_user_manu
      FROM ambulatorio a
      LEFT JOIN cidade c ON c.cd_cidade = a.cd_cidade
      LEFT JOIN estado e ON e.cd_estado = c.cd_estado
      LEFT JOIN usuario uc ON uc.cd_usuario = a.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = a.cd_user_manu
     WHERE (cd_ambulatorio IS NULL OR a.cd_ambulatorio = cd_ambulatorio)
       AND (funcao = 'K' OR ((cd_assinatura IS NULL OR a.cd_assinatura = cd_assinatura)
       AND (cd_usuario IS NULL OR a.cd_assinatura = (SELECT us.cd_assinatura FROM usuario us WHERE us.cd_usuario = cd_usuario))
       AND (cd_cidade IS NULL OR a.cd_cidade = cd_cidade)
       AND (cd_estado IS NULL OR a.cd_estado = cd_estado)
       AND (fl_status IS NULL OR a.fl_status = fl_status)
       AND (nm_referencia IS NULL OR a.nm_referencia LIKE CONCAT('%', nm_referencia, '%'))
       AND NOT EXISTS (SELECT 1 FROM JSON_TABLE(COALESCE(tabela_cd_exame, '[]'), '$[*]' COLUMNS (cd_exame INT PATH '$.cd_exame')) j
                        WHERE NOT EXISTS (SELECT 1 FROM ambulatorio_exame x
                                           WHERE x.cd_ambulatorio = a.cd_ambulatorio AND x.cd_exame = j.cd_exame AND x.fl_status = 'A'))));

    SELECT * FROM tmp_ambulatorio ORDER BY nm_referencia, cd_ambulatorio;
    SELECT h.cd_ambulatorio, h.cd_dia_atendimento, nm_dia_semana(h.cd_dia_atendimento) AS nm_dia_atendimento,
           h.horario_abertura, h.horario_fechamento, h.horario_intervalo_inicio, h.horario_intervalo_fim,
           h.cd_user_manu, h.ts_user_manu
      FROM ambulatorio_horario h
     WHERE h.cd_ambulatorio IN (SELECT t.cd_ambulatorio FROM tmp_ambulatorio t)
     ORDER BY h.cd_ambulatorio, h.cd_dia_atendimento;
    DROP TEMPORARY TABLE tmp_ambulatorio;
END //

-- AmbulatorioHorario.SaveDiasAtendimento: "I" or "U" makes the clinic's opening days and hours
-- those of tabela_dias.
CREATE OR REPLACE PROCEDURE s425m1(
    IN funcao VARCHAR(10), IN cd_ambulatorio INT, IN tabela_dias LONGTEXT, IN cd_user_manu INT,
    IN ts_user_manu VARCHAR(30), OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    IF COALESCE(funcao, '') NOT IN ('I', 'U') THEN
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    ELSEIF NOT EXISTS (SELECT 1 FROM ambulatorio a WHERE a.cd_ambulatorio = cd_ambulatorio) THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.', return_id = 0;
    ELSE
        DELETE FROM ambulatorio_horario WHERE ambulatorio_horario.cd_ambulatorio = cd_ambulatorio;
        INSERT INTO ambulatorio_horario (cd_ambulatorio, cd_dia_atendimento, horario_abertura, horario_fechamento,
                                         horario_intervalo_inicio, horario_intervalo_fim, cd_user_manu, ts_user_manu)
        SELECT cd_ambulatorio, j.cd_dia_atendimento, j.horario_abertura, j.horario_fechamento,
               j.horario_intervalo_inicio, j.horario_intervalo_fim, cd_user_manu, ts_user_manu
          FROM JSON_TABLE(COALESCE(tabela_dias, '[]'), '$[*]' COLUMNS (
               cd_dia_atendimento INT PATH '$.cd_dia_atendimento', horario_abertura TIME PATH '$.horario_abertura',
               horario_fechamento TIME PATH '$.horario_fechamento', horario_intervalo_inicio TIME PATH '$.horario_intervalo_inicio',
               horario_intervalo_fim TIME PATH '$.horario_intervalo_fim')) j;
        SET return_code = 200, return_msgm = 'Dias de atendimento gravados.', return_id = cd_ambulatorio;
    END IF;
END //

-- AmbulatorioHorario: "SD" gives the opening days and hours of a clinic.
CREATE OR REPLACE PROCEDURE s425w1(IN funcao VARCHAR(10), IN cd_ambulatorio INT)
BEGIN
    SELECT h.cd_ambulatorio, h.cd_dia_atendimento, nm_dia_semana(h.cd_dia_atendimento) AS nm_dia_atendimento,
           h.horario_abertura, h.horario_fechamento, h.horario_intervalo_inicio, h.horario_intervalo_fim,
           h.cd_user_manu, h.ts_user_manu
      FROM ambulatorio_horario h
     WHERE cd_ambulatorio IS NULL OR h.cd_ambulatorio = cd_ambulatorio
     ORDER BY h.cd_ambulatorio, h.cd_dia_atendimento;
END //

-- AmbulatorioExame.Save: "I" adds an exam to a clinic (active unless a status is sent); "U"
-- changes the fields it is sent of cd_exame_oferecido and keeps the others.
CREATE OR REPLACE PROCEDURE s429m1(
    IN funcao VARCHAR(10), IN cd_ambulatorio INT, IN nr_dias_resultado INT, IN cd_exame_oferecido INT,
    IN cd_exame INT, IN valor DECIMAL(12,2), IN ds_preparativos VARCHAR(500), IN fl_status VARCHAR(1),
    IN cd_user_manu INT, IN ts_manu_appl VARCHAR(30),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_alterados INT;
    IF funcao = 'I' THEN
        INSERT INTO ambulatorio_exame (cd_ambulatorio, cd_exame, nr_dias_resultado, valor, ds_preparativos, fl_status,
                                       cd_user_manu, ts_user_manu)
        VALUES (cd_ambulatorio, cd_exame, COALESCE(nr_dias_resultado, 0), COALESCE(valor, 0), ds_preparativos,
                COALESCE(fl_status, 'A'), cd_user_manu, ts_manu_appl);
        SET return_code = 200, return_msgm = 'Exame incluído.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' THEN
        UPDATE ambulatorio_exame x
           SET x.cd_ambulatorio = COALESCE(cd_ambulatorio, x.cd_ambulatorio),
               x.cd_exame = COALESCE(cd_exame, x.cd_exame),
               x.nr_dias_resultado = COALESCE(nr_dias_resultado, x.nr_dias_resultado),
               x.valor = COALESCE(valor, x.valor),
               x.ds_preparativos = COALESCE(ds_preparativos, x.ds_preparativos),
               x.fl_status = COALESCE(fl_status, x.fl_status),
               x.cd_user_manu = cd_user_manu, x.ts_user_manu = ts_manu_appl
         WHERE x.cd_exame_oferecido = cd_exame_oferecido;
        SET v_alterados = ROW_COUNT();
        SET return_code = IF(v_alterados > 0, 200, 404),
            return_msgm = IF(v_alterados > 0, 'Exame alterado.', 'Registro não encontrado.'),
            return_id = COALESCE(cd_exame_oferecido, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- AmbulatorioExame: "S" lists the exams of the clinics by filter (pipe_exames: exam codes
-- joined by |), "K" gives the one of cd_exame_oferecido or of the clinic and exam.
CREATE OR REPLACE PROCEDURE s429w1(
    IN funcao VARCHAR(10), IN cd_exame_oferecido INT, IN cd_ambulatorio INT, IN cd_exame INT,
    IN pipe_exames VARCHAR(1000), IN fl_status VARCHAR(1), IN ds_exame VARCHAR(150))
BEGIN
    SELECT x.cd_exame_oferecido, x.cd_ambulatorio, a.nm_referencia, a.cd_assinatura, x.cd_exame, pe.ds_exame,
           pe.ds_exame_esocial, pe.ds_apelido, pe.cid, x.nr_dias_resultado, a.cd_cidade, a.cd_estado, x.valor,
           x.ds_preparativos, x.fl_status, IF(x.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status,
           x.cd_user_manu, x.ts_user_manu
      FROM ambulatorio_exame x
      LEFT JOIN ambulatorio a ON a.cd_ambulatorio = x.cd_ambulatorio
      LEFT JOIN prestador_exame pe ON pe.cd_exame = x.cd_exame
     WHERE (cd_exame_oferecido IS NULL OR x.cd_exame_oferecido = cd_exame_oferecido)
       AND (cd_ambulatorio IS NULL OR x.cd_ambulatorio = cd_ambulatorio)
       AND (cd_exame IS NULL OR x.cd_exame = cd_exame)
       AND (funcao = 'K' OR ((pipe_exames IS NULL OR FIND_IN_SET(x.cd_exame, REPLACE(pipe_exames, '|', ',')) > 0)
       AND (fl_status IS NULL OR x.fl_status = fl_status)
       AND (ds_exame IS NULL OR pe.ds_exame LIKE CONCAT('%', ds_exame, '%'))))
       AND (funcao <> 'K' OR COALESCE(cd_exame_oferecido, cd_ambulatorio, cd_exame) IS NOT NULL)
     ORDER BY x.cd_ambulatorio, pe.ds_exame, x.cd_exame_oferecido;
END //

-- ProdutoServico.Save: "I" adds a product or service (active unless a status is sent); "U"
-- changes the fields it is sent of cd_produto_servico and keeps the others.
CREATE OR REPLACE PROCEDURE s931m1(
    IN funcao VARCHAR(10), IN cd_produto_servico INT, IN cd_categoria_produto_servico INT,
    IN nm_produto_servico VARCHAR(100), IN ds_produto_servico VARCHAR(500), IN fl_status VARCHAR(1),
    IN fl_marketplace VARCHAR(1), IN fl_metragem_obrigatoria BOOLEAN, IN cd_user_manu INT,
    IN ts_manu_appl VARCHAR(30), IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_alterados INT;
    IF funcao = 'I' THEN
        INSERT INTO produto_servico (cd_categoria_produto_servico, nm_produto_servico, ds_produto_servico,
               fl_metragem_obrigatoria, fl_marketplace, fl_status, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (COALESCE(cd_categoria_produto_servico, 1), nm_produto_servico, ds_produto_servico,
               IF(fl_metragem_obrigatoria, 'S', 'N'), COALESCE(fl_marketplace, 'N'), COALESCE(fl_status, 'A'),
               cd_user_manu, ts_manu_appl, cd_user_manu, ts_manu_appl);
        SET return_code = 200, return_msgm = 'Produto incluído.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' THEN
        UPDATE produto_servico s
           SET s.cd_categoria_produto_servico = COALESCE(cd_categoria_produto_servico, s.cd_categoria_produto_servico),
               s.nm_produto_servico = COALESCE(nm_produto_servico, s.nm_produto_servico),
               s.ds_produto_servico = COALESCE(ds_produto_servico, s.ds_produto_servico),
               s.fl_metragem_obrigatoria = IF(fl_metragem_obrigatoria IS NULL, s.fl_metragem_obrigatoria, IF(fl_metragem_obrigatoria, 'S', 'N')),
               s.fl_marketplace = COALESCE(fl_marketplace, s.fl_marketplace),
               s.fl_status = COALESCE(fl_status, s.fl_status),
               s.cd_user_manu = cd_user_manu, s.ts_user_manu = ts_manu_appl
         WHERE s.cd_produto_servico = cd_produto_servico;
        SET v_alterados = ROW_COUNT();
        SET return_code = IF(v_alterados > 0, 200, 404),
            return_msgm = IF(v_alterados > 0, 'Produto alterado.', 'Registro não encontrado.'),
            return_id = COALESCE(cd_produto_servico, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- ProdutoServico: "S" lists the products and services by filter; "K" gives the first of the
-- category sent (SelectKey sends only the category).
CREATE OR REPLACE PROCEDURE s931w1(
    IN funcao VARCHAR(10), IN cd_categoria_produto_servico INT, IN fl_status VARCHAR(1),
    IN fl_marketplace VARCHAR(1), IN cd_idio VARCHAR(10))
BEGIN
    SELECT s.cd_produto_servico, s.cd_categoria_produto_servico, s.nm_produto_servico, s.ds_produto_servico,
           s.fl_metragem_obrigatoria, s.fl_marketplace, s.fl_status, IF(s.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status,
           s.cd_user_cadm, s.ts_user_cadm, s.cd_user_manu, s.ts_user_manu
      FROM produto_servico s
     WHERE (funcao = 'K' AND s.cd_categoria_produto_servico = cd_categoria_produto_servico)
        OR (funcao <> 'K' AND (cd_categoria_produto_servico IS NULL OR s.cd_categoria_produto_servico = cd_categoria_produto_servico)
            AND (fl_status IS NULL OR s.fl_status = fl_status) AND (fl_marketplace IS NULL OR s.fl_marketplace = fl_marketplace))
     ORDER BY IF(funcao = 'K', s.cd_produto_servico, 0), s.nm_produto_servico;
END //

DELIMITER ;

-- Sample data: the exam catalogue, two providers (of the sample subscription) with their units,
-- specialties, service days and the exams the units do.
REPLACE INTO prestador_exame (cd_exame, ds_exame, cod_esocial, ds_exame_esocial, ds_apelido, cid, ds_preparativos, nr_dias_resultado, fl_status) VALUES
    (1, 'Exame clínico', '0295', 'Avaliação clínica', 'ASO', NULL, NULL, 0, 'A'),
    (2, 'Audiometria tonal', '0281', 'Audiometria tonal ocupacional', 'Audio', NULL, 'Repouso auditivo de 14 horas.', 1, 'A'),
    (3, 'Acuidade visual', '0659', 'Acuidade visual', 'Visual', NULL, NULL, 0, 'A'),
    (4, 'Hemograma completo', '0693', 'Hemograma com contagem de plaquetas', 'Hemograma', NULL, 'Jejum de 4 horas.', 2, 'A'),
    (5, 'Espirometria', '0211', 'Espirometria', 'Espiro', NULL, NULL, 1, 'A'),
    (6, 'Eletrocardiograma', '0530', 'Eletrocardiograma', 'ECG', NULL, NULL, 1, 'I');
REPLACE INTO prestador (cd_prestador, nm_prestador, cd_assinatura, fl_status) VALUES
    (1, 'Clínica Saúde do Trabalho', 1, 'A'),
    (2, 'Laboratório Vida', 1, 'A');
REPLACE INTO prestador_especialidade (cd_especialidade, ds_especialidade, fl_status) VALUES
    (1, 'Medicina do trabalho', 'A'), (2, 'Análises clínicas', 'A'), (3, 'Fonoaudiologia', 'I');
REPLACE INTO prestador_unidade (cd_unidade, cd_prestador, cd_atividade, cd_especialidade, nm_listagem, nm_referencia, nm_contato, email, nr_cnpj,
    ds_logradouro, nm_bairro, ds_numero, cep, cd_cidade, cd_tipo_atendimento, nr_limite_exames_dia, fl_status, matriz, nr_tel) VALUES
    (1, 1, 1, 1, 'Saúde do Trabalho Centro', 'Clínica Centro', 'Paula Lima', 'centro@clinica.example', '11.222.333/0001-81',
     'Rua das Flores', 'Centro', '100', '01001-000', 1, 1, 40, 'A', 1, '(11) 3000-1000'),
    (2, 1, 1, 1, 'Saúde do Trabalho Norte', 'Clínica Norte', 'Rui Alves', 'norte@clinica.example', '11.222.333/0002-62',
     'Avenida Norte', 'Santana', '2000', '02012-000', 1, 1, 20, 'A', 0, '(11) 3000-2000'),
    (3, 2, 2, 2, 'Laboratório Vida', 'Laboratório Vida Sul', 'Ana Reis', 'sul@vida.example', '44.555.666/0001-10',
     'Rua do Sul', 'Vila Mariana', '50', '04101-000', 1, 2, 60, 'I', 1, '(11) 3000-3000');
REPLACE INTO prestador_unidade_horario (cd_unidade, cd_dia_atendimento, horario_abertura, horario_fechamento, horario_intervalo_inicio, horario_intervalo_fim) VALUES
    (1, 2, '07:00', '17:00', '12:00', '13:00'), (1, 3, '07:00', '17:00', '12:00', '13:00'), (1, 7, '08:00', '12:00', NULL, NULL),
    (2, 2, '08:00', '18:00', NULL, NULL);
REPLACE INTO prestador_unidade_exame (cd_exame_oferecido, cd_unidade, cd_exame, valor, nr_dias_resultado, fl_status) VALUES
    (1, 1, 1, 60.00, 0, 'A'), (2, 1, 2, 45.00, 1, 'A'), (3, 1, 3, 20.00, 0, 'A'), (4, 2, 1, 55.00, 0, 'A'), (5, 3, 4, 30.00, 2, 'A');
