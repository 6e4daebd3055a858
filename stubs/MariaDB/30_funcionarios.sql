-- Part of the stand-in for GarvoLin's SQL Server database, in MariaDB SQL, written from the
-- callers in GarvoLin.DAL: employees (Funcionario), fingerprints (Biometria), safety and health
-- professionals, knowledge base (Conhecimento) and PPE stock (EpiAlmoxarifado and its items).
-- Extends the tables of garvolin.sql that this area owns and holds the PPE forms' reads of
-- employees and stock (s010w2, s440w1), moved here from garvolin.sql; the display names come
-- from the companies area (20_empresas.sql), exams and trainings from 40_pedidos.sql and
-- 60_lotes.sql. Loaded by start.sh after garvolin.sql; it can be loaded again.

ALTER TABLE funcionario
    MODIFY cd_funcionario INT NOT NULL AUTO_INCREMENT,
    MODIFY cd_unidade INT NULL,
    MODIFY nr_matricula VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS guid_funcionario CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS cd_grupo INT NULL,
    ADD COLUMN IF NOT EXISTS cd_empresa INT NULL,
    ADD COLUMN IF NOT EXISTS cd_setor INT NULL,
    ADD COLUMN IF NOT EXISTS cd_funcao INT NULL,
    ADD COLUMN IF NOT EXISTS nr_cpf VARCHAR(14) NULL,
    ADD COLUMN IF NOT EXISTS dt_nascimento DATETIME NULL,
    ADD COLUMN IF NOT EXISTS dt_admissao DATETIME NULL,
    ADD COLUMN IF NOT EXISTS dt_ultimo_exame DATETIME NULL,
    ADD COLUMN IF NOT EXISTS dt_proximo_exame DATETIME NULL,
    ADD COLUMN IF NOT EXISTS fl_sexo CHAR(1) NULL,
    ADD COLUMN IF NOT EXISTS nr_nis VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS nr_ctps VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS fl_consentimento_lgpd CHAR(1) NULL,
    ADD COLUMN IF NOT EXISTS fl_gerar_evento CHAR(1) NULL,
    ADD COLUMN IF NOT EXISTS ds_email VARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS cd_categoria_trabalhador INT NULL,
    ADD COLUMN IF NOT EXISTS ds_br_pdh VARCHAR(10) NULL,
    ADD COLUMN IF NOT EXISTS ds_regime_revez VARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS cd_user_cadm INT NULL,
    ADD COLUMN IF NOT EXISTS ts_user_cadm VARCHAR(19) NULL,
    ADD COLUMN IF NOT EXISTS cd_user_manu INT NULL,
    ADD COLUMN IF NOT EXISTS ts_user_manu VARCHAR(19) NULL;

ALTER TABLE biometria
    MODIFY cd_registro_biometrico INT NOT NULL AUTO_INCREMENT,
    MODIFY cd_funcionario INT NULL,
    MODIFY ds_variacao_registro_biometrico VARCHAR(60) NULL,
    MODIFY firData BLOB NULL,
    ADD COLUMN IF NOT EXISTS cd_sistema INT NULL,
    ADD COLUMN IF NOT EXISTS cd_tipo_registro_biometrico INT NULL,
    ADD COLUMN IF NOT EXISTS cd_variacao_registro_biometrico INT NULL,
    ADD COLUMN IF NOT EXISTS cd_profissional_saude INT NULL,
    ADD COLUMN IF NOT EXISTS cd_profissional_seguranca INT NULL,
    ADD COLUMN IF NOT EXISTS cd_profissional_ambulatorio INT NULL,
    ADD COLUMN IF NOT EXISTS cd_usuario INT NULL,
    ADD COLUMN IF NOT EXISTS imagem LONGBLOB NULL,
    ADD COLUMN IF NOT EXISTS cd_user_cadm INT NULL,
    ADD COLUMN IF NOT EXISTS ts_user_cadm DATETIME NULL,
    ADD COLUMN IF NOT EXISTS cd_user_manu INT NULL,
    ADD COLUMN IF NOT EXISTS ts_user_manu DATETIME NULL;

ALTER TABLE epi_almoxarifado
    MODIFY cd_epi_almoxarifado INT NOT NULL AUTO_INCREMENT,
    ADD COLUMN IF NOT EXISTS cd_user_cadm INT NULL,
    ADD COLUMN IF NOT EXISTS ts_user_cadm VARCHAR(19) NULL,
    ADD COLUMN IF NOT EXISTS cd_user_manu INT NULL,
    ADD COLUMN IF NOT EXISTS ts_user_manu VARCHAR(19) NULL;

CREATE TABLE IF NOT EXISTS epi_almoxarifado_item (
    cd_epi_almoxarifado_item INT AUTO_INCREMENT PRIMARY KEY,
    cd_epi_almoxarifado INT NOT NULL,
    ds_item VARCHAR(100) NULL,
    qtd_item INT NOT NULL DEFAULT 0,
    dt_validade DATETIME NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

CREATE TABLE IF NOT EXISTS profissional_seguranca (
    cd_profissional_seguranca INT AUTO_INCREMENT PRIMARY KEY,
    cd_assinatura INT NULL,
    cd_tipo_profissional INT NULL,
    nm_profissional VARCHAR(100) NULL,
    ddd_nr INT NULL,
    nr_telefone VARCHAR(20) NULL,
    nr_rg VARCHAR(20) NULL,
    uf_rg CHAR(2) NULL,
    nr_cpf VARCHAR(14) NULL,
    cd_conselho_classe INT NULL,
    nr_conselho_classe VARCHAR(20) NULL,
    uf_conselho_classe CHAR(2) NULL,
    ds_email VARCHAR(100) NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    fl_padrao CHAR(1) NOT NULL DEFAULT 'N',
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

-- The units a safety professional answers for, and from when to when.
CREATE TABLE IF NOT EXISTS profissional_seguranca_unidade_hist (
    cd_profissional_seguranca_unidade_hist INT AUTO_INCREMENT PRIMARY KEY,
    cd_profissional_seguranca INT NOT NULL,
    cd_unidade INT NOT NULL,
    dt_inicio DATETIME NULL,
    dt_fim DATETIME NULL
);

CREATE TABLE IF NOT EXISTS profissional_saude (
    cd_profissional_saude INT AUTO_INCREMENT PRIMARY KEY,
    cd_assinatura INT NULL,
    cd_tipo_profissional INT NULL,
    nm_profissional VARCHAR(100) NULL,
    ddd_nr INT NULL,
    nr_telefone VARCHAR(20) NULL,
    nr_rg VARCHAR(20) NULL,
    uf_rg CHAR(2) NULL,
    nr_cpf VARCHAR(14) NULL,
    cd_conselho_classe INT NULL,
    nr_conselho_classe VARCHAR(20) NULL,
    uf_conselho_classe CHAR(2) NULL,
    ds_email VARCHAR(100) NULL,
    cd_usuario INT NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

CREATE TABLE IF NOT EXISTS conhecimento_categoria (
    cd_conhecimento_categoria INT PRIMARY KEY,
    ds_conhecimento_categoria VARCHAR(100) NOT NULL,
    slug_conhecimento_categoria VARCHAR(100) NOT NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A'
);

CREATE TABLE IF NOT EXISTS conhecimento (
    cd_conhecimento INT AUTO_INCREMENT PRIMARY KEY,
    cd_conhecimento_categoria INT NULL,
    nr_ordem INT NULL,
    slug VARCHAR(200) NULL,
    ds_titulo VARCHAR(200) NULL,
    ds_imagem VARCHAR(200) NULL,
    ds_imagem_sec VARCHAR(200) NULL,
    resumo TEXT NULL,
    texto TEXT NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    fl_exclusivo_premium CHAR(1) NOT NULL DEFAULT 'N',
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

-- An employee with the names of its group, company, unit, sector, function and GHE, as the
-- readers of Funcionario take them.
CREATE OR REPLACE VIEW funcionario_dados AS
SELECT f.*, IF(f.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status,
       CASE f.fl_sexo WHEN 'M' THEN 'Masculino' WHEN 'F' THEN 'Feminino' END AS ds_sexo,
       COALESCE(g.cd_assinatura, e.cd_assinatura, u.cd_assinatura) AS cd_assinatura,
       g.nm_grupo, e.nm_razao_social AS nm_empresa, e.nr_cnpj, u.nm_unidade, u.cd_interno_unidade,
       s.nm_setor, s.cd_interno_setor, fn.nm_funcao, fn.cd_interno_funcao,
       gf.cd_ghe, gh.nm_referencia AS nm_ghe, gf.dt_inicio_exposicao,
       uc.nm_usuario AS nm_user_cadm, um.nm_usuario AS nm_user_manu
  FROM funcionario f
  LEFT JOIN grupo g ON g.cd_grupo = f.cd_grupo
  LEFT JOIN empresa e ON e.cd_empresa = f.cd_empresa
  LEFT JOIN unidade u ON u.cd_unidade = f.cd_unidade
  LEFT JOIN setor s ON s.cd_setor = f.cd_setor
  LEFT JOIN funcao fn ON fn.cd_funcao = f.cd_funcao
  LEFT JOIN ghe_funcionario gf ON gf.cd_funcionario = f.cd_funcionario
  LEFT JOIN ghe gh ON gh.cd_ghe = gf.cd_ghe
  LEFT JOIN usuario uc ON uc.cd_usuario = f.cd_user_cadm
  LEFT JOIN usuario um ON um.cd_usuario = f.cd_user_manu;

DELIMITER //

-- Funcionario: "KG" gives one employee and then its fingerprints; every other code ("S" list,
-- "K" key, "SC" key without related rows) gives the employees that match the filters, then the
-- groups, companies, units, sectors and functions linked to them, and the statuses.
CREATE OR REPLACE PROCEDURE s010w2(
    IN funcao VARCHAR(10), IN tp_filtro SMALLINT, IN cd_funcionario INT, IN guid_funcionario CHAR(36), IN cd_grupo INT,
    IN cd_empresa INT, IN cd_unidade INT, IN cd_setor INT, IN cd_funcao INT, IN cd_assinatura INT,
    IN nm_funcionario VARCHAR(100), IN nr_cpf VARCHAR(14), IN nr_matricula VARCHAR(20),
    IN fl_status VARCHAR(1), IN cd_idio VARCHAR(10))
BEGIN
    IF funcao = 'KG' THEN
        SELECT f.* FROM funcionario_dados f WHERE f.cd_funcionario = cd_funcionario;
        SELECT b.* FROM biometria b
         WHERE b.cd_funcionario = cd_funcionario AND b.fl_status = 'A'
         ORDER BY b.cd_registro_biometrico;
    ELSE
        CREATE OR REPLACE TEMPORARY TABLE tmp_funcionario AS
        SELECT f.* FROM funcionario_dados f
         WHERE (cd_funcionario IS NULL OR f.cd_funcionario = cd_funcionario)
           AND (guid_funcionario IS NULL OR f.guid_funcionario = guid_funcionario)
           AND (cd_grupo IS NULL OR f.cd_grupo = cd_grupo)
           AND (cd_empresa IS NULL OR f.cd_empresa = cd_empresa)
           AND (cd_unidade IS NULL OR f.cd_unidade = cd_unidade)
           AND (cd_setor IS NULL OR f.cd_setor = cd_setor)
           AND (cd_funcao IS NULL OR f.cd_funcao = cd_funcao)
           AND (cd_assinatura IS NULL OR f.cd_assinatura = cd_assinatura)
           AND (fl_status IS NULL OR f.fl_status = fl_status)
           AND (nm_funcionario IS NULL OR f.nm_funcionario LIKE CONCAT('%', nm_funcionario, '%'))
           AND (nr_cpf IS NULL OR f.nr_cpf = nr_cpf)
           AND (nr_matricula IS NULL OR f.nr_matricula = nr_matricula);

        SELECT * FROM tmp_funcionario ORDER BY nm_funcionario;
        SELECT g.* FROM grupo g WHERE g.cd_grupo IN (SELECT t.cd_grupo FROM tmp_funcionario t);
        SELECT e.* FROM empresa e WHERE e.cd_empresa IN (SELECT t.cd_empresa FROM tmp_funcionario t);
        SELECT u.* FROM unidade u WHERE u.cd_unidade IN (SELECT t.cd_unidade FROM tmp_funcionario t);
        SELECT s.* FROM setor s WHERE s.cd_setor IN (SELECT t.cd_setor FROM tmp_funcionario t);
        SELECT fn.* FROM funcao fn WHERE fn.cd_funcao IN (SELECT t.cd_funcao FROM tmp_funcionario t);
        SELECT 1 AS cd_status_funcionario, 'A' AS fl_status, 'Ativo' AS ds_status, 'Ativo' AS ds_status_funcionario
        UNION ALL SELECT 2, 'I', 'Inativo', 'Inativo';
        DROP TEMPORARY TABLE tmp_funcionario;
    END IF;
END //

-- Funcionario: "S" lists employees by filter; "C" a short list for combos; "CS" the statuses;
-- "S45" the active employees whose next exam falls in the next 45 days, then their open exams
-- (orders area) and those exams' names; "S15T" the employees with a training that expires in
-- the next 15 days, then those trainings (40_pedidos.sql, 60_lotes.sql); each then with the
-- users of their subscriptions and their units.
CREATE OR REPLACE PROCEDURE s010w1(
    IN funcao VARCHAR(10), IN tp_filtro SMALLINT, IN cd_funcionario INT, IN cd_grupo INT, IN nm_grupo VARCHAR(100),
    IN cd_empresa INT, IN cd_unidade INT, IN cd_setor INT, IN cd_funcao INT, IN cd_assinatura INT,
    IN nm_funcionario VARCHAR(100), IN nr_cpf VARCHAR(14), IN fl_status VARCHAR(1), IN cd_idio VARCHAR(10))
BEGIN
    IF funcao = 'CS' THEN
        SELECT * FROM (SELECT 1 AS cd_status_funcionario, 'A' AS fl_status, 'Ativo' AS ds_status_funcionario
                       UNION ALL SELECT 2, 'I', 'Inativo') s
         WHERE fl_status IS NULL OR s.fl_status = fl_status;
    ELSE
        CREATE OR REPLACE TEMPORARY TABLE tmp_funcionario AS
        SELECT f.* FROM funcionario_dados f
         WHERE (cd_funcionario IS NULL OR f.cd_funcionario = cd_funcionario)
           AND (cd_grupo IS NULL OR f.cd_grupo = cd_grupo)
           AND (nm_grupo IS NULL OR f.nm_grupo LIKE CONCAT('%', nm_grupo, '%'))
           AND (cd_empresa IS NULL OR f.cd_empresa = cd_empresa)
           AND (cd_unidade IS NULL OR f.cd_unidade = cd_unidade)
           AND (cd_setor IS NULL OR f.cd_setor = cd_setor)
           AND (cd_funcao IS NULL OR f.cd_funcao = cd_funcao)
           AND (cd_assinatura IS NULL OR f.cd_assinatura = cd_assinatura)
           AND (nm_funcionario IS NULL OR f.nm_funcionario LIKE CONCAT('%', nm_funcionario, '%'))
           AND (nr_cpf IS NULL OR f.nr_cpf = nr_cpf)
           AND (fl_status IS NULL OR f.fl_status = fl_status)
           AND (funcao <> 'S45' OR (f.fl_status = 'A' AND f.dt_proximo_exame BETWEEN CURDATE() AND CURDATE() + INTERVAL 45 DAY))
           AND (funcao <> 'S15T' OR f.cd_funcionario IN (SELECT ef.cd_funcionario FROM evento_cronograma_funcionario ef
                 JOIN evento_cronograma ec ON ec.cd_evento_cronograma = ef.cd_evento_cronograma
                WHERE ec.dt_validade_treinamento BETWEEN CURDATE() AND CURDATE() + INTERVAL 15 DAY));

        IF funcao = 'C' THEN
            SELECT t.cd_funcionario, t.nm_funcionario, t.nr_matricula, t.fl_status FROM tmp_funcionario t ORDER BY t.nm_funcionario;
        ELSE
            SELECT * FROM tmp_funcionario ORDER BY nm_funcionario;
        END IF;
        IF funcao = 'S45' THEN
            CREATE OR REPLACE TEMPORARY TABLE tmp_exame AS
            SELECT e.*, g.cd_pedido, g.guid_guia, g.cd_funcionario FROM pedido_guia_exame e
              JOIN pedido_guia g ON g.cd_guia = e.cd_guia
             WHERE e.fl_status_exame = 'A' AND g.cd_funcionario IN (SELECT t.cd_funcionario FROM tmp_funcionario t);
            SELECT * FROM tmp_exame ORDER BY cd_pedido_guia_exame;
            SELECT p.* FROM prestador_exame p WHERE p.cd_exame IN (SELECT x.cd_exame FROM tmp_exame x);
            DROP TEMPORARY TABLE tmp_exame;
        ELSEIF funcao = 'S15T' THEN
            SELECT ec.*, ef.cd_funcionario FROM evento_cronograma ec
              JOIN evento_cronograma_funcionario ef ON ef.cd_evento_cronograma = ec.cd_evento_cronograma
             WHERE ec.dt_validade_treinamento BETWEEN CURDATE() AND CURDATE() + INTERVAL 15 DAY
               AND ef.cd_funcionario IN (SELECT t.cd_funcionario FROM tmp_funcionario t);
        END IF;
        IF funcao IN ('S45', 'S15T') THEN
            SELECT u.cd_usuario, u.nm_usuario, u.nm_login, u.cd_assinatura FROM usuario u
             WHERE u.cd_assinatura IN (SELECT t.cd_assinatura FROM tmp_funcionario t);
            SELECT u.* FROM unidade u WHERE u.cd_unidade IN (SELECT t.cd_unidade FROM tmp_funcionario t);
        END IF;
        DROP TEMPORARY TABLE tmp_funcionario;
    END IF;
END //

-- Funcionario.Save: "I" adds an employee (active unless a status is sent) and returns its id;
-- "U" changes the fields it is sent (ids of 0 are not sent) and keeps the others.
CREATE OR REPLACE PROCEDURE s010m1(
    IN funcao VARCHAR(10), IN cd_grupo INT, IN cd_empresa INT, IN cd_unidade INT, IN cd_setor INT, IN cd_funcao INT,
    IN cd_funcionario INT, IN nm_funcionario VARCHAR(100), IN nr_cpf VARCHAR(14), IN dt_admissao DATETIME,
    IN dt_nascimento DATETIME, IN fl_sexo VARCHAR(1), IN nr_matricula VARCHAR(20), IN nr_nis VARCHAR(20),
    IN nr_ctps VARCHAR(20), IN fl_consentimento_lgpd VARCHAR(1), IN fl_gerar_evento VARCHAR(1), IN ds_email VARCHAR(100),
    IN dt_ultimo_exame DATETIME, IN dt_proximo_exame DATETIME, IN fl_status VARCHAR(1), IN cd_categoria_trabalhador INT,
    IN ds_br_pdh VARCHAR(10), IN ds_regime_revez VARCHAR(100), IN cd_user_manu INT, IN ts_manu_appl VARCHAR(19),
    IN cd_idio VARCHAR(10), OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT, OUT request_id CHAR(36))
BEGIN
    SET request_id = UUID();
    IF funcao = 'I' THEN
        INSERT INTO funcionario (guid_funcionario, cd_grupo, cd_empresa, cd_unidade, cd_setor, cd_funcao, nm_funcionario,
               nr_cpf, dt_admissao, dt_nascimento, fl_sexo, nr_matricula, nr_nis, nr_ctps, fl_consentimento_lgpd,
               fl_gerar_evento, ds_email, dt_ultimo_exame, dt_proximo_exame, fl_status, cd_categoria_trabalhador,
               ds_br_pdh, ds_regime_revez, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (UUID(), NULLIF(cd_grupo, 0), NULLIF(cd_empresa, 0), NULLIF(cd_unidade, 0), NULLIF(cd_setor, 0),
                NULLIF(cd_funcao, 0), nm_funcionario, nr_cpf, dt_admissao, dt_nascimento, fl_sexo, nr_matricula, nr_nis,
                nr_ctps, fl_consentimento_lgpd, fl_gerar_evento, ds_email, dt_ultimo_exame, dt_proximo_exame,
                COALESCE(fl_status, 'A'), cd_categoria_trabalhador, ds_br_pdh, ds_regime_revez,
                cd_user_manu, ts_manu_appl, cd_user_manu, ts_manu_appl);
        SET return_code = 200, return_msgm = 'Funcionário cadastrado.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' AND EXISTS (SELECT 1 FROM funcionario f WHERE f.cd_funcionario = cd_funcionario) THEN
        UPDATE funcionario f
           SET f.cd_grupo = COALESCE(NULLIF(cd_grupo, 0), f.cd_grupo), f.cd_empresa = COALESCE(NULLIF(cd_empresa, 0), f.cd_empresa),
               f.cd_unidade = COALESCE(NULLIF(cd_unidade, 0), f.cd_unidade), f.cd_setor = COALESCE(NULLIF(cd_setor, 0), f.cd_setor),
               f.cd_funcao = COALESCE(NULLIF(cd_funcao, 0), f.cd_funcao),
               f.nm_funcionario = COALESCE(nm_funcionario, f.nm_funcionario), f.nr_cpf = COALESCE(nr_cpf, f.nr_cpf),
               f.dt_admissao = COALESCE(dt_admissao, f.dt_admissao), f.dt_nascimento = COALESCE(dt_nascimento, f.dt_nascimento),
               f.fl_sexo = COALESCE(fl_sexo, f.fl_sexo), f.nr_matricula = COALESCE(nr_matricula, f.nr_matricula),
               f.nr_nis = COALESCE(nr_nis, f.nr_nis), f.nr_ctps = COALESCE(nr_ctps, f.nr_ctps),
               f.fl_consentimento_lgpd = COALESCE(fl_consentimento_lgpd, f.fl_consentimento_lgpd),
               f.fl_gerar_evento = COALESCE(fl_gerar_evento, f.fl_gerar_evento), f.ds_email = COALESCE(ds_email, f.ds_email),
               f.dt_ultimo_exame = COALESCE(dt_ultimo_exame, f.dt_ultimo_exame),
               f.dt_proximo_exame = COALESCE(dt_proximo_exame, f.dt_proximo_exame), f.fl_status = COALESCE(fl_status, f.fl_status),
               f.cd_categoria_trabalhador = COALESCE(cd_categoria_trabalhador, f.cd_categoria_trabalhador),
               f.ds_br_pdh = COALESCE(ds_br_pdh, f.ds_br_pdh), f.ds_regime_revez = COALESCE(ds_regime_revez, f.ds_regime_revez),
               f.cd_user_manu = cd_user_manu, f.ts_user_manu = ts_manu_appl
         WHERE f.cd_funcionario = cd_funcionario;
        SET return_code = 200, return_msgm = 'Funcionário alterado.', return_id = cd_funcionario;
    ELSEIF funcao = 'U' THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.', return_id = 0;
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- EpiAlmoxarifado: "S" lists the stock items by filter, "K" gives one, each with its quantity
-- (the sum of its active lots), what is lent out and what has expired; "SV" the items with lots
-- expiring in the next 7 days, then those lots, the items' units, subscriptions and the
-- subscriptions' users.
CREATE OR REPLACE PROCEDURE s440w1(
    IN funcao VARCHAR(10), IN cd_epi_almoxarifado INT, IN cd_unidade INT, IN cd_assinatura INT,
    IN ds_epi VARCHAR(100), IN fl_status VARCHAR(1))
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmp_epi AS
    SELECT a.cd_epi_almoxarifado, a.cd_unidade, u.nm_unidade, a.ds_epi, a.ca_epi, a.fl_status,
           IF(a.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status, u.cd_empresa,
           COALESCE(u.cd_assinatura, e.cd_assinatura) AS cd_assinatura,
           (SELECT COALESCE(SUM(c.qtd_retirada), 0) FROM epi_controle c
             WHERE c.cd_epi_almoxarifado = a.cd_epi_almoxarifado AND c.fl_status = 'E') AS qtd_emprestado,
           (SELECT COALESCE(SUM(i.qtd_item), 0) FROM epi_almoxarifado_item i
             WHERE i.cd_epi_almoxarifado = a.cd_epi_almoxarifado AND i.fl_status = 'A') AS qtd_epi,
           (SELECT COALESCE(SUM(i.qtd_item), 0) FROM epi_almoxarifado_item i
             WHERE i.cd_epi_almoxarifado = a.cd_epi_almoxarifado AND i.fl_status = 'A' AND i.dt_validade < CURDATE()) AS qtd_vencido,
           a.cd_user_cadm, a.ts_user_cadm, uc.nm_usuario AS nm_user_cadm, a.cd_user_manu, a.ts_user_manu, um.nm_usuario AS nm_user_manu
      FROM epi_almoxarifado a
      LEFT JOIN unidade u ON u.cd_unidade = a.cd_unidade
      LEFT JOIN empresa e ON e.cd_empresa = u.cd_empresa
      LEFT JOIN usuario uc ON uc.cd_usuario = a.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = a.cd_user_manu
     WHERE (cd_epi_almoxarifado IS NULL OR a.cd_epi_almoxarifado = cd_epi_almoxarifado)
       AND (funcao = 'K' OR ((cd_unidade IS NULL OR a.cd_unidade = cd_unidade)
       AND (cd_assinatura IS NULL OR COALESCE(u.cd_assinatura, e.cd_assinatura) = cd_assinatura)
       AND (ds_epi IS NULL OR a.ds_epi LIKE CONCAT('%', ds_epi, '%'))
       AND (fl_status IS NULL OR a.fl_status = fl_status)))
       AND (funcao <> 'SV' OR EXISTS (SELECT 1 FROM epi_almoxarifado_item i WHERE i.cd_epi_almoxarifado = a.cd_epi_almoxarifado
             AND i.fl_status = 'A' AND i.dt_validade BETWEEN CURDATE() AND CURDATE() + INTERVAL 7 DAY));

    SELECT t.*, t.qtd_epi - t.qtd_emprestado - t.qtd_vencido AS qtd_disponivel FROM tmp_epi t ORDER BY t.ds_epi;
    IF funcao = 'SV' THEN
        SELECT i.* FROM epi_almoxarifado_item i
         WHERE i.fl_status = 'A' AND i.dt_validade BETWEEN CURDATE() AND CURDATE() + INTERVAL 7 DAY
           AND i.cd_epi_almoxarifado IN (SELECT t.cd_epi_almoxarifado FROM tmp_epi t);
        SELECT u.* FROM unidade u WHERE u.cd_unidade IN (SELECT t.cd_unidade FROM tmp_epi t);
        SELECT s.* FROM assinatura s WHERE s.cd_assinatura IN (SELECT t.cd_assinatura FROM tmp_epi t);
        SELECT u.cd_usuario, u.nm_usuario, u.nm_login, u.cd_assinatura FROM usuario u
         WHERE u.cd_assinatura IN (SELECT t.cd_assinatura FROM tmp_epi t);
    END IF;
    DROP TEMPORARY TABLE tmp_epi;
END //

-- EpiAlmoxarifado.Save: "I" adds a stock item, "U" changes the fields it is sent.
CREATE OR REPLACE PROCEDURE s440m1(
    IN funcao VARCHAR(10), IN cd_epi_almoxarifado INT, IN cd_unidade INT, IN ds_epi VARCHAR(100), IN ca_epi VARCHAR(20),
    IN fl_status VARCHAR(1), IN cd_user_manu INT, IN ts_user_manu VARCHAR(19),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    IF funcao = 'I' THEN
        INSERT INTO epi_almoxarifado (cd_unidade, ds_epi, ca_epi, fl_status, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_unidade, ds_epi, ca_epi, COALESCE(fl_status, 'A'), cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu);
        SET return_code = 200, return_msgm = 'EPI cadastrado.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' AND EXISTS (SELECT 1 FROM epi_almoxarifado a WHERE a.cd_epi_almoxarifado = cd_epi_almoxarifado) THEN
        UPDATE epi_almoxarifado a
           SET a.cd_unidade = COALESCE(cd_unidade, a.cd_unidade), a.ds_epi = COALESCE(ds_epi, a.ds_epi),
               a.ca_epi = COALESCE(ca_epi, a.ca_epi), a.fl_status = COALESCE(fl_status, a.fl_status),
               a.cd_user_manu = cd_user_manu, a.ts_user_manu = ts_user_manu
         WHERE a.cd_epi_almoxarifado = cd_epi_almoxarifado;
        SET return_code = 200, return_msgm = 'EPI alterado.', return_id = cd_epi_almoxarifado;
    ELSEIF funcao = 'U' THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.', return_id = 0;
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- Biometria: "S" lists the fingerprints by filter, "K" gives one.
CREATE OR REPLACE PROCEDURE s530w1(
    IN funcao VARCHAR(10), IN tp_filtro SMALLINT, IN cd_registro_biometrico INT,
    IN cd_tipo_registro_biometrico INT, IN cd_variacao_registro_biometrico INT, IN cd_funcionario INT,
    IN cd_profissional_saude INT, IN cd_profissional_seguranca INT, IN cd_profissional_ambulatorio INT,
    IN cd_usuario INT, IN cd_sistema INT, IN fl_status VARCHAR(1))
BEGIN
    SELECT b.*
      FROM biometria b
     WHERE (cd_registro_biometrico IS NULL OR b.cd_registro_biometrico = cd_registro_biometrico)
       AND (funcao = 'K' OR ((cd_tipo_registro_biometrico IS NULL OR b.cd_tipo_registro_biometrico = cd_tipo_registro_biometrico)
       AND (cd_variacao_registro_biometrico IS NULL OR b.cd_variacao_registro_biometrico = cd_variacao_registro_biometrico)
       AND (cd_funcionario IS NULL OR b.cd_funcionario = cd_funcionario)
       AND (cd_profissional_saude IS NULL OR b.cd_profissional_saude = cd_profissional_saude)
       AND (cd_profissional_seguranca IS NULL OR b.cd_profissional_seguranca = cd_profissional_seguranca)
       AND (cd_profissional_ambulatorio IS NULL OR b.cd_profissional_ambulatorio = cd_profissional_ambulatorio)
       AND (cd_usuario IS NULL OR b.cd_usuario = cd_usuario)
       AND (cd_sistema IS NULL OR b.cd_sistema = cd_sistema)
       AND (fl_status IS NULL OR b.fl_status = fl_status)))
     ORDER BY b.cd_registro_biometrico;
END //

-- Biometria.Save: "I" registers a fingerprint (the finger's name from its NITGEN finger id,
-- 1-5 right thumb to little finger, 6-10 left); "U" changes the fields it is sent; "D" removes
-- the fingerprint of the key, or without a key all of the employee's.
CREATE OR REPLACE PROCEDURE s530m1(
    IN funcao VARCHAR(10), IN cd_registro_biometrico INT, IN cd_tipo_registro_biometrico INT,
    IN cd_variacao_registro_biometrico INT, IN cd_funcionario INT, IN cd_profissional_saude INT,
    IN cd_profissional_seguranca INT, IN cd_profissional_ambulatorio INT, IN cd_usuario INT,
    IN cd_sistema INT, IN fl_status VARCHAR(1), IN imagem LONGBLOB, IN firData LONGBLOB, IN Format INT,
    IN Purpose INT, IN DataLength INT, IN DataType INT, IN Length INT, IN Quality INT, IN Reserved INT,
    IN Version INT, IN cd_idio VARCHAR(10), IN cd_user_manu INT,
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_dedo VARCHAR(60) DEFAULT ELT(cd_variacao_registro_biometrico, 'polegar direito', 'indicador direito',
        'médio direito', 'anelar direito', 'mínimo direito', 'polegar esquerdo', 'indicador esquerdo',
        'médio esquerdo', 'anelar esquerdo', 'mínimo esquerdo');
    IF funcao = 'I' THEN
        INSERT INTO biometria (cd_tipo_registro_biometrico, cd_variacao_registro_biometrico, ds_variacao_registro_biometrico,
                               cd_funcionario, cd_profissional_saude, cd_profissional_seguranca, cd_profissional_ambulatorio,
                               cd_usuario, cd_sistema, fl_status, imagem, firData, Format, Purpose, DataLength, DataType,
                               Length, Quality, Reserved, Version, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_tipo_registro_biometrico, cd_variacao_registro_biometrico, v_dedo, cd_funcionario, cd_profissional_saude,
                cd_profissional_seguranca, cd_profissional_ambulatorio, cd_usuario, cd_sistema, COALESCE(fl_status, 'A'),
                imagem, firData, COALESCE(Format, 0), COALESCE(Purpose, 0), COALESCE(DataLength, 0), COALESCE(DataType, 0),
                COALESCE(Length, 0), COALESCE(Quality, 0), COALESCE(Reserved, 0), COALESCE(Version, 0),
                cd_user_manu, NOW(), cd_user_manu, NOW());
        SET return_code = 200, return_msgm = 'Biometria registrada.', return_id = LAST_INSERT_ID();
    ELSEIF funcao IN ('U', 'D') AND NOT EXISTS (SELECT 1 FROM biometria b WHERE b.cd_registro_biometrico = cd_registro_biometrico
            OR (funcao = 'D' AND cd_registro_biometrico IS NULL AND b.cd_funcionario = cd_funcionario)) THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.', return_id = 0;
    ELSEIF funcao = 'U' THEN
        UPDATE biometria b
           SET b.cd_tipo_registro_biometrico = COALESCE(cd_tipo_registro_biometrico, b.cd_tipo_registro_biometrico),
               b.cd_variacao_registro_biometrico = COALESCE(cd_variacao_registro_biometrico, b.cd_variacao_registro_biometrico),
               b.ds_variacao_registro_biometrico = COALESCE(v_dedo, b.ds_variacao_registro_biometrico),
               b.cd_funcionario = COALESCE(cd_funcionario, b.cd_funcionario),
               b.cd_profissional_saude = COALESCE(cd_profissional_saude, b.cd_profissional_saude),
               b.cd_profissional_seguranca = COALESCE(cd_profissional_seguranca, b.cd_profissional_seguranca),
               b.cd_profissional_ambulatorio = COALESCE(cd_profissional_ambulatorio, b.cd_profissional_ambulatorio),
               b.cd_usuario = COALESCE(cd_usuario, b.cd_usuario),
               b.cd_sistema = COALESCE(cd_sistema, b.cd_sistema),
               b.fl_status = COALESCE(fl_status, b.fl_status),
               b.imagem = COALESCE(imagem, b.imagem),
               b.firData = COALESCE(firData, b.firData),
               b.Format = COALESCE(Format, b.Format), b.Purpose = COALESCE(Purpose, b.Purpose),
               b.DataLength = COALESCE(DataLength, b.DataLength), b.DataType = COALESCE(DataType, b.DataType),
               b.Length = COALESCE(Length, b.Length), b.Quality = COALESCE(Quality, b.Quality),
               b.Reserved = COALESCE(Reserved, b.Reserved), b.Version = COALESCE(Version, b.Version),
               b.cd_user_manu = cd_user_manu, b.ts_user_manu = NOW()
         WHERE b.cd_registro_biometrico = cd_registro_biometrico;
        SET return_code = 200, return_msgm = 'Biometria alterada.', return_id = cd_registro_biometrico;
    ELSEIF funcao = 'D' THEN
        DELETE b FROM biometria b
         WHERE b.cd_registro_biometrico = cd_registro_biometrico
            OR (cd_registro_biometrico IS NULL AND b.cd_funcionario = cd_funcionario);
        SET return_code = 200, return_msgm = 'Biometria removida.', return_id = COALESCE(cd_registro_biometrico, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- ProfissionalSeguranca: "S" lists the safety professionals by filter (cd_funcionario: those who
-- answer for the employee's unit), "K" gives one; each row with its latest unit and its group.
CREATE OR REPLACE PROCEDURE s095w1(
    IN funcao VARCHAR(10), IN cd_profissional_seguranca INT, IN cd_assinatura INT, IN cd_funcionario INT,
    IN nm_profissional VARCHAR(100), IN fl_status VARCHAR(1))
BEGIN
    SELECT p.*, IF(p.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status, IF(p.fl_padrao = 'S', 'Sim', 'Não') AS ds_padrao,
           h.cd_profissional_seguranca_unidade_hist, h.cd_unidade, u.nm_unidade, g.nm_grupo,
           h.dt_inicio AS dt_inicio_responsabilidade, h.dt_fim AS dt_fim_responsabilidade,
           (SELECT COUNT(*) FROM profissional_seguranca_unidade_hist x WHERE x.cd_profissional_seguranca = p.cd_profissional_seguranca) AS nr_unidades,
           uc.nm_usuario AS nm_user_cadm, um.nm_usuario AS nm_user_manu
      FROM profissional_seguranca p
      LEFT JOIN profissional_seguranca_unidade_hist h ON h.cd_profissional_seguranca_unidade_hist =
           (SELECT MAX(x.cd_profissional_seguranca_unidade_hist) FROM profissional_seguranca_unidade_hist x
             WHERE x.cd_profissional_seguranca = p.cd_profissional_seguranca)
      LEFT JOIN unidade u ON u.cd_unidade = h.cd_unidade
      LEFT JOIN empresa e ON e.cd_empresa = u.cd_empresa
      LEFT JOIN grupo g ON g.cd_grupo = e.cd_grupo
      LEFT JOIN usuario uc ON uc.cd_usuario = p.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = p.cd_user_manu
     WHERE (cd_profissional_seguranca IS NULL OR p.cd_profissional_seguranca = cd_profissional_seguranca)
       AND (funcao = 'K' OR ((cd_assinatura IS NULL OR p.cd_assinatura = cd_assinatura)
       AND (nm_profissional IS NULL OR p.nm_profissional LIKE CONCAT('%', nm_profissional, '%'))
       AND (fl_status IS NULL OR p.fl_status = fl_status)
       AND (cd_funcionario IS NULL OR EXISTS (SELECT 1 FROM profissional_seguranca_unidade_hist x
             JOIN funcionario f ON f.cd_unidade = x.cd_unidade
            WHERE x.cd_profissional_seguranca = p.cd_profissional_seguranca AND f.cd_funcionario = cd_funcionario))))
     ORDER BY p.nm_profissional;
END //

-- ProfissionalSeguranca.Save: "I" adds a professional, "U" changes the fields it is sent; with a
-- unit, each also records the unit it answers for (dt_inicio, dt_fim), or changes the unit
-- record of the key cd_profissional_seguranca_unidade_hist.
CREATE OR REPLACE PROCEDURE s095m1(
    IN funcao VARCHAR(10), IN cd_profissional_seguranca INT, IN cd_profissional_seguranca_unidade_hist INT,
    IN cd_assinatura INT, IN cd_tipo_profissional INT, IN nm_profissional VARCHAR(100), IN fl_status VARCHAR(1),
    IN fl_padrao VARCHAR(1), IN ddd_nr INT, IN nr_telefone VARCHAR(20), IN nr_rg VARCHAR(20), IN uf_rg VARCHAR(2),
    IN nr_cpf VARCHAR(14), IN cd_conselho_classe INT, IN nr_conselho_classe VARCHAR(20), IN uf_conselho_classe VARCHAR(2),
    IN ds_email VARCHAR(100), IN cd_unidade INT, IN dt_inicio DATETIME, IN dt_fim DATETIME, IN cd_user_manu INT,
    IN ts_manu_appl VARCHAR(19), OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_id INT DEFAULT cd_profissional_seguranca;
    IF funcao = 'I' THEN
        INSERT INTO profissional_seguranca (cd_assinatura, cd_tipo_profissional, nm_profissional, fl_status, fl_padrao, ddd_nr,
               nr_telefone, nr_rg, uf_rg, nr_cpf, cd_conselho_classe, nr_conselho_classe, uf_conselho_classe, ds_email,
               cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_assinatura, cd_tipo_profissional, nm_profissional, COALESCE(fl_status, 'A'), COALESCE(fl_padrao, 'N'), ddd_nr,
                nr_telefone, nr_rg, uf_rg, nr_cpf, cd_conselho_classe, nr_conselho_classe, uf_conselho_classe, ds_email,
                cd_user_manu, ts_manu_appl, cd_user_manu, ts_manu_appl);
        SET v_id = LAST_INSERT_ID(), return_code = 200, return_msgm = 'Profissional cadastrado.';
    ELSEIF funcao = 'U' AND EXISTS (SELECT 1 FROM profissional_seguranca p WHERE p.cd_profissional_seguranca = v_id) THEN
        UPDATE profissional_seguranca p
           SET p.cd_assinatura = COALESCE(cd_assinatura, p.cd_assinatura),
               p.cd_tipo_profissional = COALESCE(cd_tipo_profissional, p.cd_tipo_profissional),
               p.nm_profissional = COALESCE(nm_profissional, p.nm_profissional),
               p.fl_status = COALESCE(fl_status, p.fl_status), p.fl_padrao = COALESCE(fl_padrao, p.fl_padrao),
               p.ddd_nr = COALESCE(ddd_nr, p.ddd_nr), p.nr_telefone = COALESCE(nr_telefone, p.nr_telefone),
               p.nr_rg = COALESCE(nr_rg, p.nr_rg), p.uf_rg = COALESCE(uf_rg, p.uf_rg), p.nr_cpf = COALESCE(nr_cpf, p.nr_cpf),
               p.cd_conselho_classe = COALESCE(cd_conselho_classe, p.cd_conselho_classe),
               p.nr_conselho_classe = COALESCE(nr_conselho_classe, p.nr_conselho_classe),
               p.uf_conselho_classe = COALESCE(uf_conselho_classe, p.uf_conselho_classe),
               p.ds_email = COALESCE(ds_email, p.ds_email), p.cd_user_manu = cd_user_manu, p.ts_user_manu = ts_manu_appl
         WHERE p.cd_profissional_seguranca = v_id;
        SET return_code = 200, return_msgm = 'Profissional alterado.';
    ELSEIF funcao = 'U' THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.';
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;
    IF return_code = 200 AND cd_profissional_seguranca_unidade_hist IS NOT NULL THEN
        UPDATE profissional_seguranca_unidade_hist h
           SET h.cd_unidade = COALESCE(cd_unidade, h.cd_unidade), h.dt_inicio = COALESCE(dt_inicio, h.dt_inicio),
               h.dt_fim = COALESCE(dt_fim, h.dt_fim)
         WHERE h.cd_profissional_seguranca_unidade_hist = cd_profissional_seguranca_unidade_hist;
    ELSEIF return_code = 200 AND cd_unidade IS NOT NULL THEN
        INSERT INTO profissional_seguranca_unidade_hist (cd_profissional_seguranca, cd_unidade, dt_inicio, dt_fim)
        VALUES (v_id, cd_unidade, dt_inicio, dt_fim);
    END IF;
    SET return_id = COALESCE(v_id, 0);
END //

-- ProfissionalSaude: "S" lists the health professionals by filter, "K" gives one.
CREATE OR REPLACE PROCEDURE s435w1(
    IN funcao VARCHAR(10), IN cd_profissional_saude INT, IN cd_tipo_profissional INT, IN cd_assinatura INT,
    IN nm_profissional VARCHAR(100), IN fl_status VARCHAR(1))
BEGIN
    SELECT p.*, IF(p.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status,
           uc.nm_usuario AS nm_user_cadm, um.nm_usuario AS nm_user_manu
      FROM profissional_saude p
      LEFT JOIN usuario uc ON uc.cd_usuario = p.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = p.cd_user_manu
     WHERE (cd_profissional_saude IS NULL OR p.cd_profissional_saude = cd_profissional_saude)
       AND (funcao = 'K' OR ((cd_tipo_profissional IS NULL OR p.cd_tipo_profissional = cd_tipo_profissional)
       AND (cd_assinatura IS NULL OR p.cd_assinatura = cd_assinatura)
       AND (nm_profissional IS NULL OR p.nm_profissional LIKE CONCAT('%', nm_profissional, '%'))
       AND (fl_status IS NULL OR p.fl_status = fl_status)))
     ORDER BY p.nm_profissional;
END //

-- ProfissionalSaude.Save: "I" adds a professional, "U" changes the fields it is sent (the type,
-- always sent, keeps the old one when 0).
CREATE OR REPLACE PROCEDURE s435m1(
    IN funcao VARCHAR(10), IN cd_profissional_saude INT, IN cd_assinatura INT, IN cd_tipo_profissional INT,
    IN fl_status VARCHAR(1), IN nm_profissional VARCHAR(100), IN ddd_nr INT, IN nr_telefone VARCHAR(20),
    IN nr_rg VARCHAR(20), IN uf_rg VARCHAR(2), IN nr_cpf VARCHAR(14), IN cd_conselho_classe INT,
    IN nr_conselho_classe VARCHAR(20), IN uf_conselho_classe VARCHAR(2), IN ds_email VARCHAR(100), IN cd_usuario INT,
    IN cd_user_manu INT, IN ts_manu_appl VARCHAR(19), OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    IF funcao = 'I' THEN
        INSERT INTO profissional_saude (cd_assinatura, cd_tipo_profissional, nm_profissional, fl_status, ddd_nr, nr_telefone,
               nr_rg, uf_rg, nr_cpf, cd_conselho_classe, nr_conselho_classe, uf_conselho_classe, ds_email, cd_usuario,
               cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_assinatura, NULLIF(cd_tipo_profissional, 0), nm_profissional, COALESCE(fl_status, 'A'), ddd_nr, nr_telefone,
                nr_rg, uf_rg, nr_cpf, cd_conselho_classe, nr_conselho_classe, uf_conselho_classe, ds_email, cd_usuario,
                cd_user_manu, ts_manu_appl, cd_user_manu, ts_manu_appl);
        SET return_code = 200, return_msgm = 'Profissional cadastrado.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' AND EXISTS (SELECT 1 FROM profissional_saude p WHERE p.cd_profissional_saude = cd_profissional_saude) THEN
        UPDATE profissional_saude p
           SET p.cd_assinatura = COALESCE(cd_assinatura, p.cd_assinatura),
               p.cd_tipo_profissional = COALESCE(NULLIF(cd_tipo_profissional, 0), p.cd_tipo_profissional),
               p.nm_profissional = COALESCE(nm_profissional, p.nm_profissional), p.fl_status = COALESCE(fl_status, p.fl_status),
               p.ddd_nr = COALESCE(ddd_nr, p.ddd_nr), p.nr_telefone = COALESCE(nr_telefone, p.nr_telefone),
               p.nr_rg = COALESCE(nr_rg, p.nr_rg), p.uf_rg = COALESCE(uf_rg, p.uf_rg), p.nr_cpf = COALESCE(nr_cpf, p.nr_cpf),
               p.cd_conselho_classe = COALESCE(cd_conselho_classe, p.cd_conselho_classe),
               p.nr_conselho_classe = COALESCE(nr_conselho_classe, p.nr_conselho_classe),
               p.uf_conselho_classe = COALESCE(uf_conselho_classe, p.uf_conselho_classe),
               p.ds_email = COALESCE(ds_email, p.ds_email), p.cd_usuario = COALESCE(cd_usuario, p.cd_usuario),
               p.cd_user_manu = cd_user_manu, p.ts_user_manu = ts_manu_appl
         WHERE p.cd_profissional_saude = cd_profissional_saude;
        SET return_code = 200, return_msgm = 'Profissional alterado.', return_id = cd_profissional_saude;
    ELSEIF funcao = 'U' THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.', return_id = 0;
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- Conhecimento: "S" lists the articles by filter (busca: in title, summary or text), paged, with
-- the count of all that match; "K" gives one; "CC" lists the categories.
CREATE OR REPLACE PROCEDURE s510w1(
    IN funcao VARCHAR(10), IN cd_conhecimento INT, IN cd_conhecimento_categoria INT, IN busca VARCHAR(200),
    IN slug_conhecimento_categoria VARCHAR(100), IN fl_status VARCHAR(1), IN PageSize INT, IN PageNumber INT)
BEGIN
    DECLARE v_tamanho INT DEFAULT COALESCE(PageSize, 1000000);
    DECLARE v_inicio INT DEFAULT (COALESCE(PageNumber, 1) - 1) * v_tamanho;
    IF funcao = 'CC' THEN
        SELECT c.* FROM conhecimento_categoria c
         WHERE (fl_status IS NULL OR c.fl_status = fl_status)
         ORDER BY c.ds_conhecimento_categoria;
    ELSE
        SELECT k.*, IF(k.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status, c.ds_conhecimento_categoria,
               c.slug_conhecimento_categoria, COUNT(*) OVER () AS contagemBusca,
               uc.nm_usuario AS nm_user_cadm, um.nm_usuario AS nm_user_manu
          FROM conhecimento k
          LEFT JOIN conhecimento_categoria c ON c.cd_conhecimento_categoria = k.cd_conhecimento_categoria
          LEFT JOIN usuario uc ON uc.cd_usuario = k.cd_user_cadm
          LEFT JOIN usuario um ON um.cd_usuario = k.cd_user_manu
         WHERE (cd_conhecimento IS NULL OR k.cd_conhecimento = cd_conhecimento)
           AND (funcao = 'K' OR ((cd_conhecimento_categoria IS NULL OR k.cd_conhecimento_categoria = cd_conhecimento_categoria)
           AND (busca IS NULL OR CONCAT_WS(' ', k.ds_titulo, k.resumo, k.texto) LIKE CONCAT('%', busca, '%'))
           AND (slug_conhecimento_categoria IS NULL OR c.slug_conhecimento_categoria = slug_conhecimento_categoria)
           AND (fl_status IS NULL OR k.fl_status = fl_status)))
         ORDER BY k.nr_ordem, k.cd_conhecimento
         LIMIT v_inicio, v_tamanho;
    END IF;
END //

-- Conhecimento.Save: "I" adds an article, "U" changes the fields it is sent.
CREATE OR REPLACE PROCEDURE s510m1(
    IN funcao VARCHAR(10), IN cd_conhecimento INT, IN cd_conhecimento_categoria INT, IN nr_ordem INT,
    IN slug VARCHAR(200), IN ds_titulo VARCHAR(200), IN ds_imagem VARCHAR(200), IN ds_imagem_sec VARCHAR(200),
    IN resumo TEXT, IN texto TEXT, IN fl_status VARCHAR(1), IN fl_exclusivo_premium VARCHAR(1),
    IN cd_user_manu INT, IN ts_user_manu VARCHAR(19), OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    IF funcao = 'I' THEN
        INSERT INTO conhecimento (cd_conhecimento_categoria, nr_ordem, slug, ds_titulo, ds_imagem, ds_imagem_sec, resumo, texto,
               fl_status, fl_exclusivo_premium, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_conhecimento_categoria, nr_ordem, slug, ds_titulo, ds_imagem, ds_imagem_sec, resumo, texto,
                COALESCE(fl_status, 'A'), COALESCE(fl_exclusivo_premium, 'N'), cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu);
        SET return_code = 200, return_msgm = 'Artigo cadastrado.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' AND EXISTS (SELECT 1 FROM conhecimento k WHERE k.cd_conhecimento = cd_conhecimento) THEN
        UPDATE conhecimento k
           SET k.cd_conhecimento_categoria = COALESCE(cd_conhecimento_categoria, k.cd_conhecimento_categoria),
               k.nr_ordem = COALESCE(nr_ordem, k.nr_ordem), k.slug = COALESCE(slug, k.slug),
               k.ds_titulo = COALESCE(ds_titulo, k.ds_titulo), k.ds_imagem = COALESCE(ds_imagem, k.ds_imagem),
               k.ds_imagem_sec = COALESCE(ds_imagem_sec, k.ds_imagem_sec), k.resumo = COALESCE(resumo, k.resumo),
               k.texto = COALESCE(texto, k.texto), k.fl_status = COALESCE(fl_status, k.fl_status),
               k.fl_exclusivo_premium = COALESCE(fl_exclusivo_premium, k.fl_exclusivo_premium),
               k.cd_user_manu = cd_user_manu, k.ts_user_manu = ts_user_manu
         WHERE k.cd_conhecimento = cd_conhecimento;
        SET return_code = 200, return_msgm = 'Artigo alterado.', return_id = cd_conhecimento;
    ELSEIF funcao = 'U' THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.', return_id = 0;
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- EpiAlmoxarifadoItem: "S" lists a stock item's lots by filter (dt_validade: those that expire
-- by that date), "K" gives one.
CREATE OR REPLACE PROCEDURE s445w1(
    IN funcao VARCHAR(10), IN cd_epi_almoxarifado INT, IN cd_epi_almoxarifado_item INT, IN ds_item VARCHAR(100),
    IN dt_validade DATETIME, IN fl_status VARCHAR(1))
BEGIN
    SELECT i.* FROM epi_almoxarifado_item i
     WHERE (NULLIF(cd_epi_almoxarifado, 0) IS NULL OR i.cd_epi_almoxarifado = cd_epi_almoxarifado)
       AND (cd_epi_almoxarifado_item IS NULL OR i.cd_epi_almoxarifado_item = cd_epi_almoxarifado_item)
       AND (funcao = 'K' OR ((ds_item IS NULL OR i.ds_item LIKE CONCAT('%', ds_item, '%'))
       AND (dt_validade IS NULL OR i.dt_validade <= dt_validade)
       AND (fl_status IS NULL OR i.fl_status = fl_status)))
     ORDER BY i.dt_validade, i.cd_epi_almoxarifado_item;
END //

-- EpiAlmoxarifadoItem.Save: "I" adds a lot to a stock item, "U" changes the fields it is sent.
CREATE OR REPLACE PROCEDURE s445m1(
    IN funcao VARCHAR(10), IN cd_epi_almoxarifado INT, IN cd_epi_almoxarifado_item INT, IN ds_item VARCHAR(100),
    IN qtd_item INT, IN dt_validade DATETIME, IN fl_status VARCHAR(1), IN cd_user_manu INT, IN ts_user_manu VARCHAR(19),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    IF funcao = 'I' THEN
        INSERT INTO epi_almoxarifado_item (cd_epi_almoxarifado, ds_item, qtd_item, dt_validade, fl_status,
               cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_epi_almoxarifado, ds_item, COALESCE(qtd_item, 0), dt_validade, COALESCE(fl_status, 'A'),
                cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu);
        SET return_code = 200, return_msgm = 'Item cadastrado.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' AND EXISTS (SELECT 1 FROM epi_almoxarifado_item i WHERE i.cd_epi_almoxarifado_item = cd_epi_almoxarifado_item) THEN
        UPDATE epi_almoxarifado_item i
           SET i.cd_epi_almoxarifado = COALESCE(NULLIF(cd_epi_almoxarifado, 0), i.cd_epi_almoxarifado),
               i.ds_item = COALESCE(ds_item, i.ds_item), i.qtd_item = COALESCE(qtd_item, i.qtd_item),
               i.dt_validade = COALESCE(dt_validade, i.dt_validade), i.fl_status = COALESCE(fl_status, i.fl_status),
               i.cd_user_manu = cd_user_manu, i.ts_user_manu = ts_user_manu
         WHERE i.cd_epi_almoxarifado_item = cd_epi_almoxarifado_item;
        SET return_code = 200, return_msgm = 'Item alterado.', return_id = cd_epi_almoxarifado_item;
    ELSEIF funcao = 'U' THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.', return_id = 0;
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

DELIMITER ;

-- Sample data
REPLACE INTO conhecimento_categoria (cd_conhecimento_categoria, ds_conhecimento_categoria, slug_conhecimento_categoria, fl_status) VALUES
    (1, 'Primeiros passos', 'primeiros-passos', 'A'),
    (2, 'Controle de EPI', 'controle-de-epi', 'A');
