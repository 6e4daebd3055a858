-- Part of the stand-in for GarvoLin's SQL Server database, in MariaDB SQL, written from the
-- callers in GarvoLin.DAL: groups, companies, units, workplaces, sectors, functions,
-- coordinating physicians and GHE (classes Grupo, Empresa, Unidade, Lotacao, Setor, Funcao,
-- MedicoCoordenador, Ghe; procedures s001 to s008 and s100). A company belongs to a group
-- (cd_grupo), a unit to a company (cd_empresa), sectors and functions to a company, a workplace
-- (lotacao) joins group, company, unit, sector and function, and a GHE belongs to a company and
-- unit with its employees in ghe_funcionario. An employee's company, unit, sector and function
-- are the funcionario columns of the employees' area (30_funcionarios.sql). Loaded by start.sh
-- after garvolin.sql; it can be loaded again.

CREATE TABLE IF NOT EXISTS grupo (
    cd_grupo INT AUTO_INCREMENT PRIMARY KEY,
    nm_grupo VARCHAR(100) NULL,
    nm_razao_social VARCHAR(150) NULL,
    nr_cnpj VARCHAR(20) NULL,
    ds_nome_logo VARCHAR(150) NULL,
    logo LONGBLOB NULL,
    cd_assinatura INT NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS medico_coordenador (
    cd_medico_coordenador INT AUTO_INCREMENT PRIMARY KEY,
    nm_medico_coordenador VARCHAR(100) NULL,
    nr_crm VARCHAR(20) NULL,
    cd_estado SMALLINT NULL,
    nr_mtb VARCHAR(20) NULL,
    ds_telefone VARCHAR(30) NULL,
    nr_cpf VARCHAR(14) NULL,
    cd_assinatura INT NULL,
    cd_grupo INT NULL,
    cd_empresa INT NULL,
    cd_unidade INT NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS empresa (
    cd_empresa INT AUTO_INCREMENT PRIMARY KEY,
    cd_grupo INT NULL,
    cd_assinatura INT NULL,
    cd_tipo_inscricao INT NULL,
    cd_grupo_esocial INT NULL,
    nm_razao_social VARCHAR(150) NULL,
    nm_fantasia VARCHAR(150) NULL,
    nr_cnpj VARCHAR(20) NULL,
    cd_cnae VARCHAR(10) NULL,
    nr_grau_risco SMALLINT NULL,
    ds_logradouro VARCHAR(150) NULL,
    ds_numero VARCHAR(20) NULL,
    ds_complemento VARCHAR(100) NULL,
    ds_bairro VARCHAR(100) NULL,
    ds_cep VARCHAR(10) NULL,
    cd_estado SMALLINT NULL,
    cd_cidade SMALLINT NULL,
    ds_website VARCHAR(150) NULL,
    fl_matriz CHAR(1) NULL,
    fl_pendencia_financeira CHAR(1) NULL,
    fl_regra_padrao_pcmso TINYINT(1) NOT NULL DEFAULT 0,
    cd_medico_coordenador INT NULL,
    dt_fundacao DATETIME NULL,
    dt_relacionamento_inil DATETIME NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL
);

-- unidade comes from garvolin.sql (cd_unidade, nm_unidade); nm_unidade keeps the unit's name
-- for the other readers and follows nm_fantasia when a unit is saved here.
ALTER TABLE unidade MODIFY cd_unidade INT NOT NULL AUTO_INCREMENT;
ALTER TABLE unidade
    ADD COLUMN IF NOT EXISTS cd_empresa INT NULL,
    ADD COLUMN IF NOT EXISTS cd_assinatura INT NULL,
    ADD COLUMN IF NOT EXISTS cd_tipo_inscricao INT NULL,
    ADD COLUMN IF NOT EXISTS cd_interno_unidade VARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS nm_razao_social VARCHAR(150) NULL,
    ADD COLUMN IF NOT EXISTS nm_fantasia VARCHAR(150) NULL,
    ADD COLUMN IF NOT EXISTS nr_cnpj VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS cd_cnae VARCHAR(10) NULL,
    ADD COLUMN IF NOT EXISTS nr_grau_risco SMALLINT NULL,
    ADD COLUMN IF NOT EXISTS ds_cep VARCHAR(10) NULL,
    ADD COLUMN IF NOT EXISTS ds_logradouro VARCHAR(150) NULL,
    ADD COLUMN IF NOT EXISTS ds_numero VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS ds_complemento VARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS ds_bairro VARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS cd_estado SMALLINT NULL,
    ADD COLUMN IF NOT EXISTS cd_cidade SMALLINT NULL,
    ADD COLUMN IF NOT EXISTS cd_localAmb INT NULL,
    ADD COLUMN IF NOT EXISTS nm_gestor VARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS ds_email_gestor VARCHAR(150) NULL,
    ADD COLUMN IF NOT EXISTS nr_telefone_gestor VARCHAR(30) NULL,
    ADD COLUMN IF NOT EXISTS nr_cpf_responsavel VARCHAR(14) NULL,
    ADD COLUMN IF NOT EXISTS cd_medico_coordenador INT NULL,
    ADD COLUMN IF NOT EXISTS nr_vidas SMALLINT NULL,
    ADD COLUMN IF NOT EXISTS nr_andares INT NULL,
    ADD COLUMN IF NOT EXISTS nr_metro_quadrado DECIMAL(12,2) NULL,
    ADD COLUMN IF NOT EXISTS cd_tipo_edificacao INT NULL,
    ADD COLUMN IF NOT EXISTS cd_tipo_fechamento INT NULL,
    ADD COLUMN IF NOT EXISTS cd_tipo_piso INT NULL,
    ADD COLUMN IF NOT EXISTS cd_tipo_iluminacao INT NULL,
    ADD COLUMN IF NOT EXISTS cd_tipo_ventilacao INT NULL,
    ADD COLUMN IF NOT EXISTS fl_status CHAR(1) NOT NULL DEFAULT 'A',
    ADD COLUMN IF NOT EXISTS cd_user_manu INT NULL,
    ADD COLUMN IF NOT EXISTS ts_user_manu VARCHAR(30) NULL;

CREATE TABLE IF NOT EXISTS setor (
    cd_setor INT AUTO_INCREMENT PRIMARY KEY,
    cd_empresa INT NULL,
    nm_setor VARCHAR(100) NULL,
    ds_setor VARCHAR(500) NULL,
    cd_interno_setor VARCHAR(30) NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    fl_ds_setor_esocial CHAR(1) NULL,
    nr_altura_pe_direito DECIMAL(8,2) NULL,
    nr_metro_quadrado DECIMAL(12,2) NULL,
    cd_tipo_edificacao INT NULL,
    cd_tipo_fechamento INT NULL,
    cd_tipo_piso INT NULL,
    cd_tipo_iluminacao INT NULL,
    cd_tipo_ventilacao INT NULL,
    cd_tipo_cobertura INT NULL,
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(30) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS funcao (
    cd_funcao INT AUTO_INCREMENT PRIMARY KEY,
    cd_empresa INT NULL,
    nm_funcao VARCHAR(100) NULL,
    cd_cbo VARCHAR(10) NULL,
    ds_funcao VARCHAR(1000) NULL,
    cd_interno_funcao VARCHAR(30) NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(30) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL
);

-- A workplace: one row per period (cd_lotacao_historico); cd_lotacao names the workplace, whose
-- first period has the same number.
CREATE TABLE IF NOT EXISTS lotacao (
    cd_lotacao_historico INT AUTO_INCREMENT PRIMARY KEY,
    cd_lotacao INT NULL,
    cd_grupo INT NULL,
    cd_empresa INT NULL,
    cd_unidade INT NULL,
    cd_setor INT NULL,
    cd_funcao INT NULL,
    dt_inicio DATETIME NULL,
    dt_fim DATETIME NULL,
    cd_gfip VARCHAR(10) NULL,
    ds_funcao_ppp VARCHAR(1000) NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(30) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS ghe (
    cd_ghe INT AUTO_INCREMENT PRIMARY KEY,
    cd_empresa INT NULL,
    cd_unidade INT NULL,
    cd_interno_ghe VARCHAR(30) NULL,
    nm_referencia VARCHAR(150) NULL,
    ds_atividade VARCHAR(1000) NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    nr_altura_pe_direito DECIMAL(8,2) NULL,
    nr_metro_quadrado DECIMAL(12,2) NULL,
    cd_tipo_edificacao INT NULL,
    cd_tipo_fechamento INT NULL,
    cd_tipo_piso INT NULL,
    cd_tipo_iluminacao INT NULL,
    cd_tipo_ventilacao INT NULL,
    cd_tipo_cobertura INT NULL,
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(30) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL
);

-- The employees of a GHE (Ghe.SaveFuncionarioGhe); an employee is in one GHE at a time.
CREATE TABLE IF NOT EXISTS ghe_funcionario (
    cd_funcionario INT PRIMARY KEY,
    cd_ghe INT NOT NULL,
    dt_inicio_exposicao DATETIME NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(30) NULL
);

DELIMITER //

-- Grupo: "S" lists the groups by filter, "K" gives one; cd_usuario keeps the groups of that
-- user's subscription.
CREATE OR REPLACE PROCEDURE s001w1(
    IN funcao VARCHAR(10), IN cd_grupo INT, IN nm_grupo VARCHAR(100), IN fl_status VARCHAR(1),
    IN cd_assinatura INT, IN cd_usuario INT, IN cd_idio VARCHAR(10))
BEGIN
    SELECT g.cd_grupo, g.nm_grupo, g.nm_razao_social, g.nr_cnpj, g.ds_nome_logo, g.logo, g.cd_assinatura,
           (SELECT COUNT(*) FROM funcionario f WHERE f.cd_grupo = g.cd_grupo AND f.fl_status = 'A') AS nr_funcionarios,
           g.fl_status, IF(g.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status,
           g.cd_user_manu, g.ts_user_manu, um.nm_usuario AS nm_user_manu
      FROM grupo g
      LEFT JOIN usuario um ON um.cd_usuario = g.cd_user_manu
     WHERE (cd_grupo IS NULL OR g.cd_grupo = cd_grupo)
       AND (nm_grupo IS NULL OR g.nm_grupo LIKE CONCAT('%', nm_grupo, '%'))
       AND (fl_status IS NULL OR g.fl_status = fl_status)
       AND (cd_assinatura IS NULL OR g.cd_assinatura = cd_assinatura)
       AND (cd_usuario IS NULL OR g.cd_assinatura = (SELECT us.cd_assinatura FROM usuario us WHERE us.cd_usuario = cd_usuario))
     ORDER BY g.nm_grupo, g.cd_grupo;
END //

-- Grupo.Save: "I" adds a group, "U" changes the fields it is sent.
CREATE OR REPLACE PROCEDURE s001m1(
    IN funcao VARCHAR(10), IN cd_grupo INT, IN primeiro_grupo INT, IN nm_grupo VARCHAR(100),
    IN fl_status VARCHAR(1), IN nm_razao_social VARCHAR(150), IN nr_cnpj VARCHAR(20),
    IN ds_nome_logo VARCHAR(150), IN logo LONGBLOB, IN cd_assinatura INT, IN cd_usuario INT,
    IN cd_user_manu INT, IN ts_manu_appl VARCHAR(30), IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT, OUT request_id CHAR(36))
BEGIN
    SET request_id = UUID(), return_id = COALESCE(cd_grupo, 0);
    IF funcao = 'I' THEN
        INSERT INTO grupo (nm_grupo, nm_razao_social, nr_cnpj, ds_nome_logo, logo, cd_assinatura, fl_status, cd_user_manu, ts_user_manu)
        VALUES (nm_grupo, nm_razao_social, nr_cnpj, ds_nome_logo, logo, cd_assinatura, COALESCE(fl_status, 'A'), cd_user_manu, ts_manu_appl);
        SET return_code = 200, return_msgm = 'Grupo incluído.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' AND NOT EXISTS (SELECT 1 FROM grupo g WHERE g.cd_grupo = cd_grupo) THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.';
    ELSEIF funcao = 'U' THEN
        UPDATE grupo g
           SET g.nm_grupo = COALESCE(nm_grupo, g.nm_grupo),
               g.nm_razao_social = COALESCE(nm_razao_social, g.nm_razao_social),
               g.nr_cnpj = COALESCE(nr_cnpj, g.nr_cnpj),
               g.ds_nome_logo = COALESCE(ds_nome_logo, g.ds_nome_logo),
               g.logo = COALESCE(logo, g.logo),
               g.cd_assinatura = COALESCE(cd_assinatura, g.cd_assinatura),
               g.fl_status = COALESCE(fl_status, g.fl_status),
               g.cd_user_manu = cd_user_manu, g.ts_user_manu = ts_manu_appl
         WHERE g.cd_grupo = cd_grupo;
        SET return_code = 200, return_msgm = 'Grupo alterado.';
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;
END //

-- The coordinating physician that a company or unit is saved with (Empresa.Save, Unidade.Save):
-- with a CRM, cd_medico_coordenador 0 adds the physician, another id changes the fields sent;
-- v_id gives the physician's id (NULL without a CRM).
CREATE OR REPLACE PROCEDURE medico_coordenador_salvar(
    IN p_cd INT, IN p_nm VARCHAR(100), IN p_crm VARCHAR(20), IN p_estado SMALLINT, IN p_cpf VARCHAR(14),
    IN p_telefone VARCHAR(30), IN p_assinatura INT, IN p_grupo INT, IN p_empresa INT, IN p_unidade INT,
    IN p_user INT, IN p_ts VARCHAR(30), OUT v_id INT)
BEGIN
    SET v_id = NULL;
    IF p_crm IS NOT NULL AND COALESCE(p_cd, 0) = 0 THEN
        INSERT INTO medico_coordenador (nm_medico_coordenador, nr_crm, cd_estado, nr_cpf, ds_telefone, cd_assinatura,
                                        cd_grupo, cd_empresa, cd_unidade, cd_user_manu, ts_user_manu)
        VALUES (p_nm, p_crm, p_estado, p_cpf, p_telefone, p_assinatura, p_grupo, p_empresa, p_unidade, p_user, p_ts);
        SET v_id = LAST_INSERT_ID();
    ELSEIF p_crm IS NOT NULL THEN
        UPDATE medico_coordenador m
           SET m.nm_medico_coordenador = COALESCE(p_nm, m.nm_medico_coordenador), m.nr_crm = p_crm,
               m.cd_estado = COALESCE(p_estado, m.cd_estado), m.nr_cpf = COALESCE(p_cpf, m.nr_cpf),
               m.ds_telefone = COALESCE(p_telefone, m.ds_telefone)
         WHERE m.cd_medico_coordenador = p_cd;
        SET v_id = p_cd;
    END IF;
END //

-- Empresa: "S" lists the companies by filter (paged when PageSize is sent), "K" gives the
-- company of cd_empresa and/or nr_cnpj, "C" lists them for a combo (tp_filtro is taken and not
-- used; cd_usuario keeps the companies of that user's subscription); each row carries its group,
-- its coordinating physician and its certificate (certificado_empresa, 60_lotes.sql).
CREATE OR REPLACE PROCEDURE s002w1(
    IN funcao VARCHAR(10), IN tp_filtro INT, IN cd_grupo INT, IN cd_empresa INT, IN cd_cidade INT,
    IN fl_status VARCHAR(1), IN nr_cnpj VARCHAR(20), IN nm_fantasia VARCHAR(150),
    IN nm_razao_social VARCHAR(150), IN cd_assinatura INT, IN cd_usuario INT, IN PageSize INT,
    IN PageNumber INT, IN cd_idio VARCHAR(10))
BEGIN
    DECLARE v_lim INT DEFAULT COALESCE(PageSize, 2147483647);
    DECLARE v_off INT DEFAULT COALESCE(PageSize, 0) * (COALESCE(PageNumber, 1) - 1);
    SELECT e.cd_empresa, e.cd_grupo, g.nm_grupo, e.nm_razao_social, e.nm_fantasia, e.nr_cnpj,
           e.dt_fundacao, e.dt_relacionamento_inil, e.cd_cnae, c.ds_cnae, e.nr_grau_risco,
           e.ds_logradouro, e.ds_numero, e.ds_complemento, e.ds_bairro, e.ds_cep, e.cd_estado, es.sgl_estado,
           e.cd_cidade, ci.nm_cidade, e.ds_website, e.fl_matriz, e.fl_pendencia_financeira,
           e.cd_medico_coordenador, m.nm_medico_coordenador, m.nr_crm, em.sgl_estado AS uf_crm,
           m.cd_estado AS cd_estado_medico, em.sgl_estado AS sgl_estado_medico, m.nr_cpf AS nr_cpf_medico,
           m.ds_telefone, e.fl_status, IF(e.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status,
           e.fl_regra_padrao_pcmso, e.cd_assinatura, e.cd_tipo_inscricao, e.cd_grupo_esocial,
           (SELECT MAX(ce.cd_certificado) FROM certificado_empresa ce WHERE ce.cd_empresa = e.cd_empresa) AS cd_certificado,
           e.cd_user_manu, e.ts_user_manu, um.nm_usuario AS nm_user_manu
      FROM empresa e
      LEFT JOIN grupo g ON g.cd_grupo = e.cd_grupo
      LEFT JOIN cnae c ON c.cd_cnae = e.cd_cnae
      LEFT JOIN estado es ON es.cd_estado = e.cd_estado
      LEFT JOIN cidade ci ON ci.cd_cidade = e.cd_cidade
      LEFT JOIN medico_coordenador m ON m.cd_medico_coordenador = e.cd_medico_coordenador
      LEFT JOIN estado em ON em.cd_estado = m.cd_estado
      LEFT JOIN usuario um ON um.cd_usuario = e.cd_user_manu
     WHERE (cd_empresa IS NULL OR e.cd_empresa = cd_empresa)
       AND (nr_cnpj IS NULL OR e.nr_cnpj = nr_cnpj)
       AND (cd_assinatura IS NULL OR e.cd_assinatura = cd_assinatura)
       AND (cd_usuario IS NULL OR e.cd_assinatura = (SELECT us.cd_assinatura FROM usuario us WHERE us.cd_usuario = cd_usuario))
       AND (cd_grupo IS NULL OR e.cd_grupo = cd_grupo)
       AND (cd_cidade IS NULL OR e.cd_cidade = cd_cidade)
       AND (fl_status IS NULL OR e.fl_status = fl_status)
       AND (nm_fantasia IS NULL OR e.nm_fantasia LIKE CONCAT('%', nm_fantasia, '%'))
       AND (nm_razao_social IS NULL OR e.nm_razao_social LIKE CONCAT('%', nm_razao_social, '%'))
     ORDER BY e.nm_fantasia, e.cd_empresa
     LIMIT v_lim OFFSET v_off;
END //

-- Empresa.Save: "I" adds a company, "U" changes the fields it is sent (fl_regra_padrao_pcmso is
-- always sent); a physician with a CRM is added or changed and becomes the company's.
CREATE OR REPLACE PROCEDURE s002m1(
    IN funcao VARCHAR(10), IN cd_grupo INT, IN cd_assinatura INT, IN cd_empresa INT,
    IN cd_tipo_inscricao INT, IN cd_grupo_esocial INT, IN nm_fantasia VARCHAR(150), IN ds_cep VARCHAR(10),
    IN fl_matriz VARCHAR(1), IN fl_status VARCHAR(1), IN fl_regra_padrao_pcmso TINYINT(1),
    IN cd_user_manu INT, IN ts_manu_appl VARCHAR(30), IN nm_razao_social VARCHAR(150), IN nr_cnpj VARCHAR(20),
    IN cd_cnae VARCHAR(10), IN nr_grau_risco SMALLINT, IN ds_logradouro VARCHAR(150), IN ds_numero VARCHAR(20),
    IN ds_complemento VARCHAR(100), IN ds_bairro VARCHAR(100), IN cd_estado SMALLINT, IN cd_cidade SMALLINT,
    IN ds_website VARCHAR(150), IN cd_medico_coordenador INT, IN cd_estado_medico SMALLINT,
    IN nm_medico_coordenador VARCHAR(100), IN nr_crm VARCHAR(20), IN nr_cpf_medico VARCHAR(14),
    IN ds_telefone VARCHAR(30), IN dt_fundacao DATETIME, IN dt_relacionamento_inil DATETIME,
    IN fl_pendencia_financeira VARCHAR(1), IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT, OUT request_id CHAR(36))
BEGIN
    DECLARE v_medico INT;
    SET request_id = UUID(), return_id = COALESCE(cd_empresa, 0);
    IF funcao = 'I' THEN
        INSERT INTO empresa (cd_grupo, cd_assinatura, cd_tipo_inscricao, cd_grupo_esocial, nm_razao_social, nm_fantasia,
                             nr_cnpj, cd_cnae, nr_grau_risco, ds_logradouro, ds_numero, ds_complemento, ds_bairro, ds_cep,
                             cd_estado, cd_cidade, ds_website, fl_matriz, fl_pendencia_financeira, fl_regra_padrao_pcmso,
                             dt_fundacao, dt_relacionamento_inil, fl_status, cd_user_manu, ts_user_manu)
        VALUES (NULLIF(cd_grupo, 0), cd_assinatura, cd_tipo_inscricao, cd_grupo_esocial, nm_razao_social, nm_fantasia,
                nr_cnpj, cd_cnae, nr_grau_risco, ds_logradouro, ds_numero, ds_complemento, ds_bairro, ds_cep,
                cd_estado, cd_cidade, ds_website, fl_matriz, fl_pendencia_financeira, COALESCE(fl_regra_padrao_pcmso, 0),
                dt_fundacao, dt_relacionamento_inil, COALESCE(fl_status, 'A'), cd_user_manu, ts_manu_appl);
        SET return_id = LAST_INSERT_ID(), return_code = 200, return_msgm = 'Empresa incluída.';
    ELSEIF funcao = 'U' AND NOT EXISTS (SELECT 1 FROM empresa e WHERE e.cd_empresa = cd_empresa) THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.';
    ELSEIF funcao = 'U' THEN
        UPDATE empresa e
           SET e.cd_grupo = COALESCE(NULLIF(cd_grupo, 0), e.cd_grupo),
               e.cd_assinatura = COALESCE(cd_assinatura, e.cd_assinatura),
               e.cd_tipo_inscricao = COALESCE(cd_tipo_inscricao, e.cd_tipo_inscricao),
               e.cd_grupo_esocial = COALESCE(cd_grupo_esocial, e.cd_grupo_esocial),
               e.nm_razao_social = COALESCE(nm_razao_social, e.nm_razao_social),
               e.nm_fantasia = COALESCE(nm_fantasia, e.nm_fantasia),
               e.nr_cnpj = COALESCE(nr_cnpj, e.nr_cnpj),
               e.cd_cnae = COALESCE(cd_cnae, e.cd_cnae),
               e.nr_grau_risco = COALESCE(nr_grau_risco, e.nr_grau_risco),
               e.ds_logradouro = COALESCE(ds_logradouro, e.ds_logradouro),
               e.ds_numero = COALESCE(ds_numero, e.ds_numero),
               e.ds_complemento = COALESCE(ds_complemento, e.ds_complemento),
               e.ds_bairro = COALESCE(ds_bairro, e.ds_bairro),
               e.ds_cep = COALESCE(ds_cep, e.ds_cep),
               e.cd_estado = COALESCE(cd_estado, e.cd_estado),
               e.cd_cidade = COALESCE(cd_cidade, e.cd_cidade),
               e.ds_website = COALESCE(ds_website, e.ds_website),
               e.fl_matriz = COALESCE(fl_matriz, e.fl_matriz),
               e.fl_pendencia_financeira = COALESCE(fl_pendencia_financeira, e.fl_pendencia_financeira),
               e.fl_regra_padrao_pcmso = COALESCE(fl_regra_padrao_pcmso, e.fl_regra_padrao_pcmso),
               e.dt_fundacao = COALESCE(dt_fundacao, e.dt_fundacao),
               e.dt_relacionamento_inil = COALESCE(dt_relacionamento_inil, e.dt_relacionamento_inil),
               e.fl_status = COALESCE(fl_status, e.fl_status),
               e.cd_user_manu = cd_user_manu, e.ts_user_manu = ts_manu_appl
         WHERE e.cd_empresa = cd_empresa;
        SET return_code = 200, return_msgm = 'Empresa alterada.';
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;
    IF return_code = 200 AND nr_crm IS NOT NULL THEN
        CALL medico_coordenador_salvar(cd_medico_coordenador, nm_medico_coordenador, nr_crm, cd_estado_medico, nr_cpf_medico,
                                       ds_telefone, cd_assinatura, NULLIF(cd_grupo, 0), return_id, NULL, cd_user_manu, ts_manu_appl, v_medico);
        UPDATE empresa e SET e.cd_medico_coordenador = v_medico WHERE e.cd_empresa = return_id;
    END IF;
END //

-- Unidade: "S" lists the units by filter (paged when PageSize is sent), "K" gives the unit of the
-- keys sent, "C" lists them for a combo (cd_user_manu and tp_filtro are taken and not used); each
-- row carries its company, group and coordinating physician (the unit's, else the company's).
CREATE OR REPLACE PROCEDURE s003w1(
    IN funcao VARCHAR(10), IN tp_filtro INT, IN cd_unidade INT, IN cd_grupo INT, IN cd_empresa INT,
    IN fl_status VARCHAR(1), IN cd_cidade INT, IN cd_estado INT, IN cd_assinatura INT, IN nr_cnpj VARCHAR(20),
    IN nm_fantasia VARCHAR(150), IN cd_interno_unidade VARCHAR(30), IN cd_profissional_seguranca INT,
    IN cd_medico_coordenador INT, IN PageSize INT, IN PageNumber INT, IN cd_idio VARCHAR(10), IN cd_user_manu INT)
BEGIN
    DECLARE v_lim INT DEFAULT COALESCE(PageSize, 2147483647);
    DECLARE v_off INT DEFAULT COALESCE(PageSize, 0) * (COALESCE(PageNumber, 1) - 1);
    SELECT u.cd_unidade, u.cd_empresa, e.nm_fantasia AS nm_fantasia_empresa, e.nr_cnpj AS nr_cnpj_empresa,
           e.cd_grupo, g.nm_grupo, u.nm_razao_social, COALESCE(u.nm_fantasia, u.nm_unidade) AS nm_fantasia, u.nr_cnpj,
           u.cd_cnae, c.ds_cnae, u.nr_grau_risco, u.ds_logradouro, u.ds_numero, u.ds_complemento, u.ds_bairro, u.ds_cep,
           u.cd_estado, es.sgl_estado, u.cd_cidade, ci.nm_cidade, u.nr_vidas, u.fl_status,
           IF(u.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status, u.nm_gestor, u.ds_email_gestor, u.nr_telefone_gestor,
           u.nr_cpf_responsavel, e.cd_medico_coordenador AS cd_medico_coordenador_empresa, m.cd_medico_coordenador,
           m.nm_medico_coordenador, m.nr_crm, em.sgl_estado AS uf_crm, m.cd_estado AS cd_estado_medico,
           m.nr_cpf AS nr_cpf_medico, m.ds_telefone, u.cd_assinatura, u.cd_interno_unidade, u.cd_localAmb,
           u.cd_tipo_inscricao, u.nr_andares, u.nr_metro_quadrado, u.cd_tipo_edificacao, u.cd_tipo_fechamento,
           u.cd_tipo_piso, u.cd_tipo_iluminacao, u.cd_tipo_ventilacao,
           u.cd_user_manu, u.ts_user_manu, um.nm_usuario AS nm_user_manu
      FROM unidade u
      LEFT JOIN empresa e ON e.cd_empresa = u.cd_empresa
      LEFT JOIN grupo g ON g.cd_grupo = e.cd_grupo
      LEFT JOIN cnae c ON c.cd_cnae = u.cd_cnae
      LEFT JOIN estado es ON es.cd_estado = u.cd_estado
      LEFT JOIN cidade ci ON ci.cd_cidade = u.cd_cidade
      LEFT JOIN medico_coordenador m ON m.cd_medico_coordenador = COALESCE(u.cd_medico_coordenador, e.cd_medico_coordenador)
      LEFT JOIN estado em ON em.cd_estado = m.cd_estado
      LEFT JOIN usuario um ON um.cd_usuario = u.cd_user_manu
     WHERE (cd_unidade IS NULL OR u.cd_unidade = cd_unidade)
       AND (cd_empresa IS NULL OR u.cd_empresa = cd_empresa)
       AND (cd_grupo IS NULL OR e.cd_grupo = cd_grupo)
       AND (nr_cnpj IS NULL OR u.nr_cnpj = nr_cnpj)
       AND (cd_interno_unidade IS NULL OR u.cd_interno_unidade = cd_interno_unidade)
       AND (cd_assinatura IS NULL OR u.cd_assinatura = cd_assinatura)
       AND (fl_status IS NULL OR u.fl_status = fl_status)
       AND (cd_cidade IS NULL OR u.cd_cidade = cd_cidade)
       AND (cd_estado IS NULL OR u.cd_estado = cd_estado)
       AND (nm_fantasia IS NULL OR COALESCE(u.nm_fantasia, u.nm_unidade) LIKE CONCAT('%', nm_fantasia, '%'))
       AND (cd_medico_coordenador IS NULL OR m.cd_medico_coordenador = cd_medico_coordenador)
       AND (cd_profissional_seguranca IS NULL OR EXISTS (SELECT 1 FROM profissional_seguranca_unidade_hist h
             WHERE h.cd_unidade = u.cd_unidade AND h.cd_profissional_seguranca = cd_profissional_seguranca))
     ORDER BY COALESCE(u.nm_fantasia, u.nm_unidade), u.cd_unidade
     LIMIT v_lim OFFSET v_off;
END //

-- Unidade.Save: "I" adds a unit of cd_empresa, "U" changes the fields it is sent; a physician
-- with a CRM is added or changed and becomes the unit's. SaveDadosEdificacao: "UE" changes the
-- building details. nm_unidade follows the unit's trade name.
CREATE OR REPLACE PROCEDURE s003m1(
    IN funcao VARCHAR(10), IN cd_unidade INT, IN cd_assinatura INT, IN cd_tipo_inscricao INT, IN cd_empresa INT,
    IN cd_interno_unidade VARCHAR(30), IN nm_razao_social VARCHAR(150), IN nm_fantasia VARCHAR(150),
    IN nr_cnpj VARCHAR(20), IN cd_cnae VARCHAR(10), IN nr_grau_risco SMALLINT, IN ds_cep VARCHAR(10),
    IN ds_logradouro VARCHAR(150), IN ds_numero VARCHAR(20), IN ds_complemento VARCHAR(100), IN ds_bairro VARCHAR(100),
    IN cd_estado SMALLINT, IN cd_cidade SMALLINT, IN cd_localAmb INT, IN nm_gestor VARCHAR(100),
    IN ds_email_gestor VARCHAR(150), IN nr_telefone_gestor VARCHAR(30), IN nr_cpf_responsavel VARCHAR(14),
    IN cd_medico_coordenador INT, IN cd_grupo INT, IN cd_estado_medico SMALLINT, IN nm_medico_coordenador VARCHAR(100),
    IN nr_crm VARCHAR(20), IN nr_cpf_medico VARCHAR(14), IN ds_telefone VARCHAR(30), IN nr_vidas SMALLINT,
    IN fl_status VARCHAR(1), IN cd_user_manu INT, IN ts_manu_appl VARCHAR(30), IN nr_andares INT,
    IN nr_metro_quadrado DECIMAL(12,2), IN cd_tipo_edificacao INT, IN cd_tipo_iluminacao INT,
    IN cd_tipo_fechamento INT, IN cd_tipo_piso INT, IN cd_tipo_ventilacao INT, IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT, OUT request_id CHAR(36))
BEGIN
    DECLARE v_medico INT;
    SET request_id = UUID(), return_id = COALESCE(cd_unidade, 0);
    IF funcao = 'I' THEN
        INSERT INTO unidade (nm_unidade, cd_empresa, cd_assinatura, cd_tipo_inscricao, cd_interno_unidade, nm_razao_social,
                             nm_fantasia, nr_cnpj, cd_cnae, nr_grau_risco, ds_cep, ds_logradouro, ds_numero, ds_complemento,
                             ds_bairro, cd_estado, cd_cidade, cd_localAmb, nm_gestor, ds_email_gestor, nr_telefone_gestor,
                             nr_cpf_responsavel, nr_vidas, fl_status, cd_user_manu, ts_user_manu)
        VALUES (COALESCE(nm_fantasia, nm_razao_social, ''), NULLIF(cd_empresa, 0), cd_assinatura, cd_tipo_inscricao,
                cd_interno_unidade, nm_razao_social, nm_fantasia, nr_cnpj, cd_cnae, nr_grau_risco, ds_cep, ds_logradouro,
                ds_numero, ds_complemento, ds_bairro, cd_estado, cd_cidade, cd_localAmb, nm_gestor, ds_email_gestor,
                nr_telefone_gestor, nr_cpf_responsavel, nr_vidas, COALESCE(fl_status, 'A'), cd_user_manu, ts_manu_appl);
        SET return_id = LAST_INSERT_ID(), return_code = 200, return_msgm = 'Unidade incluída.';
    ELSEIF funcao IN ('U', 'UE') AND NOT EXISTS (SELECT 1 FROM unidade u WHERE u.cd_unidade = cd_unidade) THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.';
    ELSEIF funcao = 'U' THEN
        UPDATE unidade u
           SET u.cd_empresa = COALESCE(NULLIF(cd_empresa, 0), u.cd_empresa),
               u.cd_assinatura = COALESCE(cd_assinatura, u.cd_assinatura),
               u.cd_tipo_inscricao = COALESCE(cd_tipo_inscricao, u.cd_tipo_inscricao),
               u.cd_interno_unidade = COALESCE(cd_interno_unidade, u.cd_interno_unidade),
               u.nm_razao_social = COALESCE(nm_razao_social, u.nm_razao_social),
               u.nm_fantasia = COALESCE(nm_fantasia, u.nm_fantasia),
               u.nm_unidade = COALESCE(nm_fantasia, u.nm_unidade),
               u.nr_cnpj = COALESCE(nr_cnpj, u.nr_cnpj),
               u.cd_cnae = COALESCE(cd_cnae, u.cd_cnae),
               u.nr_grau_risco = COALESCE(nr_grau_risco, u.nr_grau_risco),
               u.ds_cep = COALESCE(ds_cep, u.ds_cep),
               u.ds_logradouro = COALESCE(ds_logradouro, u.ds_logradouro),
               u.ds_numero = COALESCE(ds_numero, u.ds_numero),
               u.ds_complemento = COALESCE(ds_complemento, u.ds_complemento),
               u.ds_bairro = COALESCE(ds_bairro, u.ds_bairro),
               u.cd_estado = COALESCE(cd_estado, u.cd_estado),
               u.cd_cidade = COALESCE(cd_cidade, u.cd_cidade),
               u.cd_localAmb = COALESCE(cd_localAmb, u.cd_localAmb),
               u.nm_gestor = COALESCE(nm_gestor, u.nm_gestor),
               u.ds_email_gestor = COALESCE(ds_email_gestor, u.ds_email_gestor),
               u.nr_telefone_gestor = COALESCE(nr_telefone_gestor, u.nr_telefone_gestor),
               u.nr_cpf_responsavel = COALESCE(nr_cpf_responsavel, u.nr_cpf_responsavel),
               u.nr_vidas = COALESCE(nr_vidas, u.nr_vidas),
               u.fl_status = COALESCE(fl_status, u.fl_status),
               u.cd_user_manu = cd_user_manu, u.ts_user_manu = ts_manu_appl
         WHERE u.cd_unidade = cd_unidade;
        SET return_code = 200, return_msgm = 'Unidade alterada.';
    ELSEIF funcao = 'UE' THEN
        UPDATE unidade u
           SET u.nr_andares = COALESCE(nr_andares, u.nr_andares),
               u.nr_metro_quadrado = COALESCE(nr_metro_quadrado, u.nr_metro_quadrado),
               u.cd_tipo_edificacao = COALESCE(cd_tipo_edificacao, u.cd_tipo_edificacao),
               u.cd_tipo_iluminacao = COALESCE(cd_tipo_iluminacao, u.cd_tipo_iluminacao),
               u.cd_tipo_fechamento = COALESCE(cd_tipo_fechamento, u.cd_tipo_fechamento),
               u.cd_tipo_piso = COALESCE(cd_tipo_piso, u.cd_tipo_piso),
               u.cd_tipo_ventilacao = COALESCE(cd_tipo_ventilacao, u.cd_tipo_ventilacao),
               u.cd_user_manu = cd_user_manu, u.ts_user_manu = ts_manu_appl
         WHERE u.cd_unidade = cd_unidade;
        SET return_code = 200, return_msgm = 'Dados da edificação alterados.';
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;
    IF return_code = 200 AND nr_crm IS NOT NULL THEN
        CALL medico_coordenador_salvar(cd_medico_coordenador, nm_medico_coordenador, nr_crm, cd_estado_medico, nr_cpf_medico,
                                       ds_telefone, cd_assinatura, cd_grupo,
                                       (SELECT u.cd_empresa FROM unidade u WHERE u.cd_unidade = return_id),
                                       return_id, cd_user_manu, ts_manu_appl, v_medico);
        UPDATE unidade u SET u.cd_medico_coordenador = v_medico WHERE u.cd_unidade = return_id;
    END IF;
END //

-- Setor: "S" lists the sectors by filter (paged when PageSize is sent), "K" gives the sector of
-- the keys sent, "C" lists them for a combo; a unit's sectors are those of its company.
CREATE OR REPLACE PROCEDURE s006w1(
    IN funcao VARCHAR(10), IN cd_setor INT, IN cd_unidade INT, IN cd_empresa INT, IN cd_grupo INT,
    IN nr_cnpj VARCHAR(20), IN cd_assinatura INT, IN nm_setor VARCHAR(100), IN cd_interno_setor VARCHAR(30),
    IN fl_status VARCHAR(1), IN PageSize INT, IN PageNumber INT, IN tp_filtro INT, IN cd_idio VARCHAR(10))
BEGIN
    DECLARE v_lim INT DEFAULT COALESCE(PageSize, 2147483647);
    DECLARE v_off INT DEFAULT COALESCE(PageSize, 0) * (COALESCE(PageNumber, 1) - 1);
    SELECT s.cd_setor, s.cd_empresa, e.nm_razao_social AS nm_empresa, e.cd_grupo, g.nm_grupo, e.nr_cnpj,
           cd_unidade AS cd_unidade, s.nm_setor, s.ds_setor, s.cd_interno_setor, s.fl_status,
           IF(s.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status, s.fl_ds_setor_esocial, e.cd_assinatura,
           s.cd_tipo_edificacao, s.cd_tipo_fechamento, s.cd_tipo_piso, s.cd_tipo_iluminacao, s.cd_tipo_ventilacao,
           s.cd_tipo_cobertura, s.nr_metro_quadrado, s.nr_altura_pe_direito,
           s.cd_user_cadm, uc.nm_usuario AS nm_user_cadm, s.ts_user_cadm,
           s.cd_user_manu, um.nm_usuario AS nm_user_manu, s.ts_user_manu
      FROM setor s
      LEFT JOIN empresa e ON e.cd_empresa = s.cd_empresa
      LEFT JOIN grupo g ON g.cd_grupo = e.cd_grupo
      LEFT JOIN usuario uc ON uc.cd_usuario = s.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = s.cd_user_manu
     WHERE (cd_setor IS NULL OR s.cd_setor = cd_setor)
       AND (cd_interno_setor IS NULL OR s.cd_interno_setor = cd_interno_setor)
       AND (cd_empresa IS NULL OR s.cd_empresa = cd_empresa)
       AND (cd_unidade IS NULL OR EXISTS (SELECT 1 FROM unidade u WHERE u.cd_unidade = cd_unidade AND u.cd_empresa = s.cd_empresa))
       AND (cd_grupo IS NULL OR e.cd_grupo = cd_grupo)
       AND (nr_cnpj IS NULL OR e.nr_cnpj = nr_cnpj)
       AND (cd_assinatura IS NULL OR e.cd_assinatura = cd_assinatura)
       AND (nm_setor IS NULL OR s.nm_setor LIKE CONCAT('%', nm_setor, '%'))
       AND (fl_status IS NULL OR s.fl_status = fl_status)
     ORDER BY s.nm_setor, s.cd_setor
     LIMIT v_lim OFFSET v_off;
END //

-- Setor.Save: "I" adds a sector of cd_empresa, "U" changes the fields it is sent.
CREATE OR REPLACE PROCEDURE s006m1(
    IN funcao VARCHAR(10), IN cd_empresa INT, IN cd_setor INT, IN nm_setor VARCHAR(100), IN ds_setor VARCHAR(500),
    IN cd_interno_setor VARCHAR(30), IN fl_status VARCHAR(1), IN fl_ds_setor_esocial VARCHAR(1),
    IN nr_altura_pe_direito DECIMAL(8,2), IN nr_metro_quadrado DECIMAL(12,2), IN cd_tipo_edificacao INT,
    IN cd_tipo_fechamento INT, IN cd_tipo_piso INT, IN cd_tipo_iluminacao INT, IN cd_tipo_ventilacao INT,
    IN cd_tipo_cobertura INT, IN cd_user_manu INT, IN ts_manu_appl VARCHAR(30), IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT, OUT request_id CHAR(36))
BEGIN
    SET request_id = UUID(), return_id = COALESCE(cd_setor, 0);
    IF funcao = 'I' THEN
        INSERT INTO setor (cd_empresa, nm_setor, ds_setor, cd_interno_setor, fl_status, fl_ds_setor_esocial,
                           nr_altura_pe_direito, nr_metro_quadrado, cd_tipo_edificacao, cd_tipo_fechamento, cd_tipo_piso,
                           cd_tipo_iluminacao, cd_tipo_ventilacao, cd_tipo_cobertura, cd_user_cadm, ts_user_cadm,
                           cd_user_manu, ts_user_manu)
        VALUES (cd_empresa, nm_setor, ds_setor, cd_interno_setor, COALESCE(fl_status, 'A'), fl_ds_setor_esocial,
                nr_altura_pe_direito, nr_metro_quadrado, cd_tipo_edificacao, cd_tipo_fechamento, cd_tipo_piso,
                cd_tipo_iluminacao, cd_tipo_ventilacao, cd_tipo_cobertura, cd_user_manu, ts_manu_appl,
                cd_user_manu, ts_manu_appl);
        SET return_id = LAST_INSERT_ID(), return_code = 200, return_msgm = 'Setor incluído.';
    ELSEIF funcao = 'U' AND NOT EXISTS (SELECT 1 FROM setor s WHERE s.cd_setor = cd_setor) THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.';
    ELSEIF funcao = 'U' THEN
        UPDATE setor s
           SET s.cd_empresa = COALESCE(cd_empresa, s.cd_empresa),
               s.nm_setor = COALESCE(nm_setor, s.nm_setor),
               s.ds_setor = COALESCE(ds_setor, s.ds_setor),
               s.cd_interno_setor = COALESCE(cd_interno_setor, s.cd_interno_setor),
               s.fl_status = COALESCE(fl_status, s.fl_status),
               s.fl_ds_setor_esocial = COALESCE(fl_ds_setor_esocial, s.fl_ds_setor_esocial),
               s.nr_altura_pe_direito = COALESCE(nr_altura_pe_direito, s.nr_altura_pe_direito),
               s.nr_metro_quadrado = COALESCE(nr_metro_quadrado, s.nr_metro_quadrado),
               s.cd_tipo_edificacao = COALESCE(cd_tipo_edificacao, s.cd_tipo_edificacao),
               s.cd_tipo_fechamento = COALESCE(cd_tipo_fechamento, s.cd_tipo_fechamento),
               s.cd_tipo_piso = COALESCE(cd_tipo_piso, s.cd_tipo_piso),
               s.cd_tipo_iluminacao = COALESCE(cd_tipo_iluminacao, s.cd_tipo_iluminacao),
               s.cd_tipo_ventilacao = COALESCE(cd_tipo_ventilacao, s.cd_tipo_ventilacao),
               s.cd_tipo_cobertura = COALESCE(cd_tipo_cobertura, s.cd_tipo_cobertura),
               s.cd_user_manu = cd_user_manu, s.ts_user_manu = ts_manu_appl
         WHERE s.cd_setor = cd_setor;
        SET return_code = 200, return_msgm = 'Setor alterado.';
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;
END //

-- Funcao: "S" lists the functions by filter (paged when PageSize is sent) with their number of
-- active employees, "K" gives the function of the keys sent, "C" lists them for a combo, "SN"
-- gives the number of active employees of cd_funcao in cd_unidade (0 = any unit). A unit's or
-- sector's functions are those of its company.
CREATE OR REPLACE PROCEDURE s007w1(
    IN funcao VARCHAR(10), IN cd_funcao INT, IN cd_grupo INT, IN cd_empresa INT, IN nr_cnpj VARCHAR(20),
    IN cd_unidade INT, IN cd_setor INT, IN cd_assinatura INT, IN nm_funcao VARCHAR(100),
    IN cd_interno_funcao VARCHAR(30), IN fl_status VARCHAR(1), IN PageSize INT, IN PageNumber INT,
    IN tp_filtro INT, IN cd_idio VARCHAR(10))
BEGIN
    DECLARE v_lim INT DEFAULT COALESCE(PageSize, 2147483647);
    DECLARE v_off INT DEFAULT COALESCE(PageSize, 0) * (COALESCE(PageNumber, 1) - 1);
    IF funcao = 'SN' THEN
        SELECT cd_funcao AS cd_funcao, COUNT(*) AS nr_funcionario
          FROM funcionario f
         WHERE f.cd_funcao = cd_funcao AND f.fl_status = 'A'
           AND (COALESCE(cd_unidade, 0) = 0 OR f.cd_unidade = cd_unidade);
    ELSE
        SELECT fn.cd_funcao, fn.nm_funcao, fn.cd_empresa, e.nm_razao_social AS nm_empresa, e.cd_grupo, g.nm_grupo,
               e.nr_cnpj, fn.cd_cbo, fn.ds_funcao, fn.cd_interno_funcao, fn.fl_status,
               IF(fn.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status, e.cd_assinatura,
               (SELECT COUNT(*) FROM funcionario f WHERE f.cd_funcao = fn.cd_funcao AND f.fl_status = 'A') AS nr_funcionario,
               fn.cd_user_cadm, uc.nm_usuario AS nm_user_cadm, fn.ts_user_cadm,
               fn.cd_user_manu, um.nm_usuario AS nm_user_manu, fn.ts_user_manu
          FROM funcao fn
          LEFT JOIN empresa e ON e.cd_empresa = fn.cd_empresa
          LEFT JOIN grupo g ON g.cd_grupo = e.cd_grupo
          LEFT JOIN usuario uc ON uc.cd_usuario = fn.cd_user_cadm
          LEFT JOIN usuario um ON um.cd_usuario = fn.cd_user_manu
         WHERE (cd_funcao IS NULL OR fn.cd_funcao = cd_funcao)
           AND (cd_interno_funcao IS NULL OR fn.cd_interno_funcao = cd_interno_funcao)
           AND (cd_empresa IS NULL OR fn.cd_empresa = cd_empresa)
           AND (cd_grupo IS NULL OR e.cd_grupo = cd_grupo)
           AND (nr_cnpj IS NULL OR e.nr_cnpj = nr_cnpj)
           AND (cd_unidade IS NULL OR EXISTS (SELECT 1 FROM unidade u WHERE u.cd_unidade = cd_unidade AND u.cd_empresa = fn.cd_empresa))
           AND (cd_setor IS NULL OR EXISTS (SELECT 1 FROM setor s WHERE s.cd_setor = cd_setor AND s.cd_empresa = fn.cd_empresa))
           AND (cd_assinatura IS NULL OR e.cd_assinatura = cd_assinatura)
           AND (nm_funcao IS NULL OR fn.nm_funcao LIKE CONCAT('%', nm_funcao, '%'))
           AND (fl_status IS NULL OR fn.fl_status = fl_status)
         ORDER BY fn.nm_funcao, fn.cd_funcao
         LIMIT v_lim OFFSET v_off;
    END IF;
END //

-- Funcao.Save: "I" adds a function of cd_empresa, "U" changes the fields it is sent.
CREATE OR REPLACE PROCEDURE s007m1(
    IN funcao VARCHAR(10), IN cd_funcao INT, IN cd_empresa INT, IN nm_funcao VARCHAR(100), IN cd_cbo VARCHAR(10),
    IN ds_funcao VARCHAR(1000), IN cd_interno_funcao VARCHAR(30), IN fl_status VARCHAR(1), IN cd_user_manu INT,
    IN ts_manu_appl VARCHAR(30), IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT, OUT request_id CHAR(36))
BEGIN
    SET request_id = UUID(), return_id = COALESCE(cd_funcao, 0);
    IF funcao = 'I' THEN
        INSERT INTO funcao (cd_empresa, nm_funcao, cd_cbo, ds_funcao, cd_interno_funcao, fl_status,
                            cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_empresa, nm_funcao, cd_cbo, ds_funcao, cd_interno_funcao, COALESCE(fl_status, 'A'),
                cd_user_manu, ts_manu_appl, cd_user_manu, ts_manu_appl);
        SET return_id = LAST_INSERT_ID(), return_code = 200, return_msgm = 'Função incluída.';
    ELSEIF funcao = 'U' AND NOT EXISTS (SELECT 1 FROM funcao fn WHERE fn.cd_funcao = cd_funcao) THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.';
    ELSEIF funcao = 'U' THEN
        UPDATE funcao fn
           SET fn.cd_empresa = COALESCE(cd_empresa, fn.cd_empresa),
               fn.nm_funcao = COALESCE(nm_funcao, fn.nm_funcao),
               fn.cd_cbo = COALESCE(cd_cbo, fn.cd_cbo),
               fn.ds_funcao = COALESCE(ds_funcao, fn.ds_funcao),
               fn.cd_interno_funcao = COALESCE(cd_interno_funcao, fn.cd_interno_funcao),
               fn.fl_status = COALESCE(fl_status, fn.fl_status),
               fn.cd_user_manu = cd_user_manu, fn.ts_user_manu = ts_manu_appl
         WHERE fn.cd_funcao = cd_funcao;
        SET return_code = 200, return_msgm = 'Função alterada.';
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;
END //

-- Lotacao: "S" lists the periods of cd_lotacao and/or of the workplaces of cd_funcionario (those
-- of the employee's unit, sector and function); "K" gives the period cd_lotacao_historico, or the
-- latest period of cd_lotacao (0 = not sent).
CREATE OR REPLACE PROCEDURE s005w1(
    IN funcao VARCHAR(10), IN cd_funcionario INT, IN cd_lotacao INT, IN cd_lotacao_historico INT)
BEGIN
    SET cd_lotacao = NULLIF(cd_lotacao, 0), cd_lotacao_historico = NULLIF(cd_lotacao_historico, 0);
    SELECT l.cd_lotacao, l.cd_lotacao_historico, cd_funcionario AS cd_funcionario, l.cd_grupo, g.nm_grupo,
           l.cd_empresa, e.nm_razao_social AS nm_empresa, e.nr_cnpj AS nr_inscricao_empresa, l.cd_unidade, u.nm_unidade,
           u.cd_interno_unidade, u.nr_cnpj AS nr_inscricao_unidade, l.cd_setor, s.nm_setor, s.cd_interno_setor,
           l.cd_funcao, fn.nm_funcao, fn.ds_funcao, l.ds_funcao_ppp, fn.cd_interno_funcao, fn.cd_cbo, l.cd_gfip,
           l.dt_inicio, l.dt_fim, l.fl_status, IF(l.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status, e.cd_assinatura,
           l.cd_user_cadm, uc.nm_usuario AS nm_user_cadm, l.ts_user_cadm,
           l.cd_user_manu, um.nm_usuario AS nm_user_manu, l.ts_user_manu
      FROM lotacao l
      LEFT JOIN grupo g ON g.cd_grupo = l.cd_grupo
      LEFT JOIN empresa e ON e.cd_empresa = l.cd_empresa
      LEFT JOIN unidade u ON u.cd_unidade = l.cd_unidade
      LEFT JOIN setor s ON s.cd_setor = l.cd_setor
      LEFT JOIN funcao fn ON fn.cd_funcao = l.cd_funcao
      LEFT JOIN usuario uc ON uc.cd_usuario = l.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = l.cd_user_manu
     WHERE (funcao = 'K' AND l.cd_lotacao_historico = COALESCE(cd_lotacao_historico,
               (SELECT MAX(h.cd_lotacao_historico) FROM lotacao h WHERE h.cd_lotacao = cd_lotacao)))
        OR (funcao <> 'K' AND (cd_lotacao IS NULL OR l.cd_lotacao = cd_lotacao)
            AND (cd_funcionario IS NULL OR EXISTS (SELECT 1 FROM funcionario f WHERE f.cd_funcionario = cd_funcionario
                 AND f.cd_unidade = l.cd_unidade AND f.cd_setor = l.cd_setor AND f.cd_funcao = l.cd_funcao)))
     ORDER BY l.cd_lotacao, l.dt_inicio, l.cd_lotacao_historico;
END //

-- Lotacao.Save: "I" adds a period (a new workplace, or a new period of cd_lotacao) and returns
-- its cd_lotacao_historico; "U" changes the fields it is sent in the period cd_lotacao_historico,
-- or in the latest period of cd_lotacao.
CREATE OR REPLACE PROCEDURE s005m1(
    IN funcao VARCHAR(10), IN cd_grupo INT, IN cd_empresa INT, IN cd_unidade INT, IN cd_setor INT, IN cd_funcao INT,
    IN cd_lotacao INT, IN cd_lotacao_historico INT, IN fl_status VARCHAR(1), IN cd_user_manu INT,
    IN ts_manu_appl VARCHAR(30), IN dt_fim DATETIME, IN dt_inicio DATETIME, IN cd_gfip VARCHAR(10),
    IN ds_funcao_ppp VARCHAR(1000), IN cd_idio VARCHAR(10),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT, OUT request_id CHAR(36))
BEGIN
    DECLARE v_hist INT;
    SET v_hist = COALESCE(cd_lotacao_historico, (SELECT MAX(h.cd_lotacao_historico) FROM lotacao h WHERE h.cd_lotacao = cd_lotacao));
    SET request_id = UUID(), return_id = COALESCE(v_hist, 0);
    IF funcao = 'I' THEN
        INSERT INTO lotacao (cd_lotacao, cd_grupo, cd_empresa, cd_unidade, cd_setor, cd_funcao, dt_inicio, dt_fim, cd_gfip,
                             ds_funcao_ppp, fl_status, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_lotacao, cd_grupo, cd_empresa, cd_unidade, cd_setor, cd_funcao, dt_inicio, dt_fim, cd_gfip,
                ds_funcao_ppp, COALESCE(fl_status, 'A'), cd_user_manu, ts_manu_appl, cd_user_manu, ts_manu_appl);
        SET return_id = LAST_INSERT_ID(), return_code = 200, return_msgm = 'Lotação incluída.';
        UPDATE lotacao l SET l.cd_lotacao = return_id WHERE l.cd_lotacao_historico = return_id AND l.cd_lotacao IS NULL;
    ELSEIF funcao = 'U' AND NOT EXISTS (SELECT 1 FROM lotacao l WHERE l.cd_lotacao_historico = v_hist) THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.';
    ELSEIF funcao = 'U' THEN
        UPDATE lotacao l
           SET l.cd_grupo = COALESCE(cd_grupo, l.cd_grupo),
               l.cd_empresa = COALESCE(cd_empresa, l.cd_empresa),
               l.cd_unidade = COALESCE(cd_unidade, l.cd_unidade),
               l.cd_setor = COALESCE(cd_setor, l.cd_setor),
               l.cd_funcao = COALESCE(cd_funcao, l.cd_funcao),
               l.dt_inicio = COALESCE(dt_inicio, l.dt_inicio),
               l.dt_fim = COALESCE(dt_fim, l.dt_fim),
               l.cd_gfip = COALESCE(cd_gfip, l.cd_gfip),
               l.ds_funcao_ppp = COALESCE(ds_funcao_ppp, l.ds_funcao_ppp),
               l.fl_status = COALESCE(fl_status, l.fl_status),
               l.cd_user_manu = cd_user_manu, l.ts_user_manu = ts_manu_appl
         WHERE l.cd_lotacao_historico = v_hist;
        SET return_code = 200, return_msgm = 'Lotação alterada.';
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;
END //

-- MedicoCoordenador: "S" lists the physicians by filter, "K" gives the one of the keys sent; a
-- company's (unit's) physician is one saved for it or the one it names, an employee's is its
-- unit's, else its company's.
CREATE OR REPLACE PROCEDURE s008w1(
    IN funcao VARCHAR(10), IN cd_medico_coordenador INT, IN uf_crm VARCHAR(2), IN nr_crm VARCHAR(20),
    IN nm_medico_coordenador VARCHAR(100), IN fl_status VARCHAR(1), IN cd_funcionario INT, IN cd_assinatura INT,
    IN cd_empresa INT, IN cd_unidade INT, IN cd_idio VARCHAR(10))
BEGIN
    SELECT m.cd_medico_coordenador, m.nm_medico_coordenador, m.cd_grupo, g.nm_grupo, m.cd_empresa,
           e.nr_cnpj AS nr_cnpj_empresa, m.cd_unidade, u.nr_cnpj AS nr_cnpj_unidade, u.cd_interno_unidade, m.nr_crm,
           es.sgl_estado AS uf_crm, m.cd_estado AS cd_estado_medico, m.nr_mtb, m.ds_telefone, m.fl_status,
           IF(m.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status, m.nr_cpf, m.cd_assinatura,
           cd_funcionario AS cd_funcionario, m.cd_user_manu, m.ts_user_manu, um.nm_usuario AS nm_user_manu
      FROM medico_coordenador m
      LEFT JOIN grupo g ON g.cd_grupo = m.cd_grupo
      LEFT JOIN empresa e ON e.cd_empresa = m.cd_empresa
      LEFT JOIN unidade u ON u.cd_unidade = m.cd_unidade
      LEFT JOIN estado es ON es.cd_estado = m.cd_estado
      LEFT JOIN usuario um ON um.cd_usuario = m.cd_user_manu
     WHERE (cd_medico_coordenador IS NULL OR m.cd_medico_coordenador = cd_medico_coordenador)
       AND (uf_crm IS NULL OR es.sgl_estado = uf_crm)
       AND (nr_crm IS NULL OR m.nr_crm = nr_crm)
       AND (nm_medico_coordenador IS NULL OR m.nm_medico_coordenador LIKE CONCAT('%', nm_medico_coordenador, '%'))
       AND (fl_status IS NULL OR m.fl_status = fl_status)
       AND (cd_assinatura IS NULL OR m.cd_assinatura = cd_assinatura)
       AND (cd_empresa IS NULL OR m.cd_empresa = cd_empresa OR EXISTS (SELECT 1 FROM empresa x
             WHERE x.cd_empresa = cd_empresa AND x.cd_medico_coordenador = m.cd_medico_coordenador))
       AND (cd_unidade IS NULL OR m.cd_unidade = cd_unidade OR EXISTS (SELECT 1 FROM unidade x
             WHERE x.cd_unidade = cd_unidade AND x.cd_medico_coordenador = m.cd_medico_coordenador))
       AND (cd_funcionario IS NULL OR EXISTS (SELECT 1 FROM funcionario f JOIN unidade x ON x.cd_unidade = f.cd_unidade
             LEFT JOIN empresa y ON y.cd_empresa = x.cd_empresa
             WHERE f.cd_funcionario = cd_funcionario AND COALESCE(x.cd_medico_coordenador, y.cd_medico_coordenador) = m.cd_medico_coordenador))
     ORDER BY m.nm_medico_coordenador, m.cd_medico_coordenador;
END //

-- MedicoCoordenador.Save: "I" adds a physician, "U" changes the fields it is sent.
CREATE OR REPLACE PROCEDURE s008m1(
    IN funcao VARCHAR(10), IN cd_medico_coordenador INT, IN nm_medico_coordenador VARCHAR(100), IN nr_crm VARCHAR(20),
    IN cd_estado SMALLINT, IN nr_mtb VARCHAR(20), IN ds_telefone VARCHAR(30), IN cd_assinatura INT, IN cd_grupo INT,
    IN cd_empresa INT, IN cd_unidade INT, IN fl_status VARCHAR(1), IN nr_cpf VARCHAR(14), IN cd_idio VARCHAR(10),
    IN cd_user_manu INT, IN ts_manu_appl VARCHAR(30),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT, OUT request_id CHAR(36))
BEGIN
    SET request_id = UUID(), return_id = COALESCE(cd_medico_coordenador, 0);
    IF funcao = 'I' THEN
        INSERT INTO medico_coordenador (nm_medico_coordenador, nr_crm, cd_estado, nr_mtb, ds_telefone, nr_cpf, cd_assinatura,
                                        cd_grupo, cd_empresa, cd_unidade, fl_status, cd_user_manu, ts_user_manu)
        VALUES (nm_medico_coordenador, nr_crm, cd_estado, nr_mtb, ds_telefone, nr_cpf, cd_assinatura,
                cd_grupo, cd_empresa, cd_unidade, COALESCE(fl_status, 'A'), cd_user_manu, ts_manu_appl);
        SET return_id = LAST_INSERT_ID(), return_code = 200, return_msgm = 'Médico coordenador incluído.';
    ELSEIF funcao = 'U' AND NOT EXISTS (SELECT 1 FROM medico_coordenador m WHERE m.cd_medico_coordenador = cd_medico_coordenador) THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.';
    ELSEIF funcao = 'U' THEN
        UPDATE medico_coordenador m
           SET m.nm_medico_coordenador = COALESCE(nm_medico_coordenador, m.nm_medico_coordenador),
               m.nr_crm = COALESCE(nr_crm, m.nr_crm),
               m.cd_estado = COALESCE(cd_estado, m.cd_estado),
               m.nr_mtb = COALESCE(nr_mtb, m.nr_mtb),
               m.ds_telefone = COALESCE(ds_telefone, m.ds_telefone),
               m.nr_cpf = COALESCE(nr_cpf, m.nr_cpf),
               m.cd_assinatura = COALESCE(cd_assinatura, m.cd_assinatura),
               m.cd_grupo = COALESCE(cd_grupo, m.cd_grupo),
               m.cd_empresa = COALESCE(cd_empresa, m.cd_empresa),
               m.cd_unidade = COALESCE(cd_unidade, m.cd_unidade),
               m.fl_status = COALESCE(fl_status, m.fl_status),
               m.cd_user_manu = cd_user_manu, m.ts_user_manu = ts_manu_appl
         WHERE m.cd_medico_coordenador = cd_medico_coordenador;
        SET return_code = 200, return_msgm = 'Médico coordenador alterado.';
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;
END //

-- Ghe: "S" lists the GHE by filter, "K" gives the one of cd_ghe, "SF" the one that cd_funcionario
-- is in (by company and unit alone when no employee is sent), with the employee's exposure date.
CREATE OR REPLACE PROCEDURE s100w1(
    IN funcao VARCHAR(10), IN cd_ghe INT, IN cd_empresa INT, IN cd_unidade INT, IN cd_funcionario INT,
    IN nm_referencia VARCHAR(150), IN fl_status VARCHAR(1), IN cd_assinatura INT)
BEGIN
    SELECT g.cd_ghe, gf.cd_funcionario, g.cd_interno_ghe, gf.dt_inicio_exposicao, e.cd_assinatura, g.cd_empresa,
           g.cd_unidade, u.nm_unidade, g.fl_status, IF(g.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status,
           g.nm_referencia, g.ds_atividade, (SELECT COUNT(*) FROM ghe_funcionario x WHERE x.cd_ghe = g.cd_ghe) AS nr_funcionario,
           g.cd_tipo_edificacao, g.cd_tipo_fechamento, g.cd_tipo_piso, g.cd_tipo_iluminacao, g.cd_tipo_ventilacao,
           g.cd_tipo_cobertura, g.nr_metro_quadrado, g.nr_altura_pe_direito,
           g.cd_user_cadm, g.ts_user_cadm, uc.nm_usuario AS nm_user_cadm, g.cd_user_manu, g.ts_user_manu, um.nm_usuario AS nm_user_manu
      FROM ghe g
      LEFT JOIN ghe_funcionario gf ON gf.cd_ghe = g.cd_ghe AND gf.cd_funcionario = cd_funcionario
      LEFT JOIN empresa e ON e.cd_empresa = g.cd_empresa
      LEFT JOIN unidade u ON u.cd_unidade = g.cd_unidade
      LEFT JOIN usuario uc ON uc.cd_usuario = g.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = g.cd_user_manu
     WHERE (cd_ghe IS NULL OR g.cd_ghe = cd_ghe)
       AND (cd_funcionario IS NULL OR gf.cd_funcionario IS NOT NULL)
       AND (cd_empresa IS NULL OR g.cd_empresa = cd_empresa)
       AND (cd_unidade IS NULL OR g.cd_unidade = cd_unidade)
       AND (nm_referencia IS NULL OR g.nm_referencia LIKE CONCAT('%', nm_referencia, '%'))
       AND (fl_status IS NULL OR g.fl_status = fl_status)
       AND (cd_assinatura IS NULL OR e.cd_assinatura = cd_assinatura)
     ORDER BY g.nm_referencia, g.cd_ghe;
END //

-- Ghe.SelectCompleto and SelectCompletoPerigosRiscos ("SC"): the GHE by filter, then their employees, the sectors and functions
-- of those employees, the employee statuses, and per GHE each sector and function with its
-- number of employees and the sector's building details.
CREATE OR REPLACE PROCEDURE s100w2(
    IN funcao VARCHAR(10), IN cd_ghe INT, IN cd_empresa INT, IN cd_unidade INT, IN nm_referencia VARCHAR(150),
    IN fl_status VARCHAR(1))
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmp_ghe AS
    SELECT g.cd_ghe, g.cd_interno_ghe, g.cd_empresa, g.cd_unidade, u.nm_unidade, g.fl_status,
           IF(g.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status, g.nm_referencia, g.ds_atividade,
           (SELECT COUNT(*) FROM ghe_funcionario x WHERE x.cd_ghe = g.cd_ghe) AS nr_funcionario,
           g.cd_tipo_edificacao, g.cd_tipo_fechamento, g.cd_tipo_piso, g.cd_tipo_iluminacao, g.cd_tipo_ventilacao,
           g.cd_tipo_cobertura, g.nr_metro_quadrado, g.nr_altura_pe_direito,
           g.cd_user_cadm, g.ts_user_cadm, g.cd_user_manu, g.ts_user_manu
      FROM ghe g
      LEFT JOIN unidade u ON u.cd_unidade = g.cd_unidade
     WHERE (cd_ghe IS NULL OR g.cd_ghe = cd_ghe)
       AND (cd_empresa IS NULL OR g.cd_empresa = cd_empresa)
       AND (cd_unidade IS NULL OR g.cd_unidade = cd_unidade)
       AND (nm_referencia IS NULL OR g.nm_referencia LIKE CONCAT('%', nm_referencia, '%'))
       AND (fl_status IS NULL OR g.fl_status = fl_status);

    SELECT t.* FROM tmp_ghe t ORDER BY t.nm_referencia, t.cd_ghe;
    CREATE OR REPLACE TEMPORARY TABLE tmp_ghe_funcionario AS
    SELECT f.cd_funcionario, f.nm_funcionario, f.nr_matricula, f.cd_unidade, f.cd_setor, f.cd_funcao, f.fl_status,
           gf.cd_ghe, gf.dt_inicio_exposicao
      FROM ghe_funcionario gf
      JOIN tmp_ghe t ON t.cd_ghe = gf.cd_ghe
      JOIN funcionario f ON f.cd_funcionario = gf.cd_funcionario;
    SELECT x.* FROM tmp_ghe_funcionario x ORDER BY x.nm_funcionario;
    SELECT s.cd_setor, s.cd_empresa, s.nm_setor, s.ds_setor, s.fl_status, s.nr_metro_quadrado, s.nr_altura_pe_direito
      FROM setor s WHERE s.cd_setor IN (SELECT x.cd_setor FROM tmp_ghe_funcionario x);
    SELECT fn.cd_funcao, fn.cd_empresa, fn.nm_funcao, fn.ds_funcao, fn.cd_cbo, fn.fl_status
      FROM funcao fn WHERE fn.cd_funcao IN (SELECT x.cd_funcao FROM tmp_ghe_funcionario x);
    SELECT 1 AS cd_status_funcionario, 'A' AS fl_status, 'Ativo' AS ds_status_funcionario
    UNION ALL SELECT 2, 'I', 'Inativo';
    SELECT x.cd_ghe, fn.cd_funcao, fn.nm_funcao, fn.ds_funcao, fn.cd_cbo, s.cd_setor, s.nm_setor, s.ds_setor,
           COUNT(*) AS nr_funcionario, s.nr_metro_quadrado, s.nr_altura_pe_direito
      FROM tmp_ghe_funcionario x
      LEFT JOIN funcao fn ON fn.cd_funcao = x.cd_funcao
      LEFT JOIN setor s ON s.cd_setor = x.cd_setor
     GROUP BY x.cd_ghe, fn.cd_funcao, fn.nm_funcao, fn.ds_funcao, fn.cd_cbo, s.cd_setor, s.nm_setor, s.ds_setor,
              s.nr_metro_quadrado, s.nr_altura_pe_direito
     ORDER BY x.cd_ghe, s.nm_setor, fn.nm_funcao;
    DROP TEMPORARY TABLE tmp_ghe_funcionario;
    DROP TEMPORARY TABLE tmp_ghe;
END //

-- Ghe.Save: "I" adds a GHE, "U" changes the fields it is sent; SaveFuncionarioGhe: "F" puts
-- cd_funcionario in the GHE cd_ghe from dt_inicio_exposicao (out of any other GHE).
CREATE OR REPLACE PROCEDURE s100m1(
    IN funcao VARCHAR(10), IN cd_ghe INT, IN cd_empresa INT, IN cd_unidade INT, IN cd_funcionario INT,
    IN fl_status VARCHAR(1), IN cd_interno_ghe VARCHAR(30), IN nm_referencia VARCHAR(150), IN ds_atividade VARCHAR(1000),
    IN nr_altura_pe_direito DECIMAL(8,2), IN nr_metro_quadrado DECIMAL(12,2), IN cd_tipo_edificacao INT,
    IN cd_tipo_fechamento INT, IN cd_tipo_piso INT, IN cd_tipo_iluminacao INT, IN cd_tipo_ventilacao INT,
    IN cd_tipo_cobertura INT, IN dt_inicio_exposicao DATETIME, IN cd_user_manu INT, IN ts_user_manu VARCHAR(30),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    SET return_id = COALESCE(cd_ghe, 0);
    IF funcao = 'I' THEN
        INSERT INTO ghe (cd_empresa, cd_unidade, cd_interno_ghe, nm_referencia, ds_atividade, fl_status, nr_altura_pe_direito,
                         nr_metro_quadrado, cd_tipo_edificacao, cd_tipo_fechamento, cd_tipo_piso, cd_tipo_iluminacao,
                         cd_tipo_ventilacao, cd_tipo_cobertura, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_empresa, cd_unidade, cd_interno_ghe, nm_referencia, ds_atividade, COALESCE(fl_status, 'A'), nr_altura_pe_direito,
                nr_metro_quadrado, cd_tipo_edificacao, cd_tipo_fechamento, cd_tipo_piso, cd_tipo_iluminacao,
                cd_tipo_ventilacao, cd_tipo_cobertura, cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu);
        SET return_id = LAST_INSERT_ID(), return_code = 200, return_msgm = 'GHE incluído.';
    ELSEIF funcao IN ('U', 'F') AND NOT EXISTS (SELECT 1 FROM ghe g WHERE g.cd_ghe = cd_ghe)
        OR funcao = 'F' AND NOT EXISTS (SELECT 1 FROM funcionario f WHERE f.cd_funcionario = cd_funcionario) THEN
        SET return_code = 404, return_msgm = 'Registro não encontrado.';
    ELSEIF funcao = 'U' THEN
        UPDATE ghe g
           SET g.cd_empresa = COALESCE(cd_empresa, g.cd_empresa),
               g.cd_unidade = COALESCE(cd_unidade, g.cd_unidade),
               g.cd_interno_ghe = COALESCE(cd_interno_ghe, g.cd_interno_ghe),
               g.nm_referencia = COALESCE(nm_referencia, g.nm_referencia),
               g.ds_atividade = COALESCE(ds_atividade, g.ds_atividade),
               g.fl_status = COALESCE(fl_status, g.fl_status),
               g.nr_altura_pe_direito = COALESCE(nr_altura_pe_direito, g.nr_altura_pe_direito),
               g.nr_metro_quadrado = COALESCE(nr_metro_quadrado, g.nr_metro_quadrado),
               g.cd_tipo_edificacao = COALESCE(cd_tipo_edificacao, g.cd_tipo_edificacao),
               g.cd_tipo_fechamento = COALESCE(cd_tipo_fechamento, g.cd_tipo_fechamento),
               g.cd_tipo_piso = COALESCE(cd_tipo_piso, g.cd_tipo_piso),
               g.cd_tipo_iluminacao = COALESCE(cd_tipo_iluminacao, g.cd_tipo_iluminacao),
               g.cd_tipo_ventilacao = COALESCE(cd_tipo_ventilacao, g.cd_tipo_ventilacao),
               g.cd_tipo_cobertura = COALESCE(cd_tipo_cobertura, g.cd_tipo_cobertura),
               g.cd_user_manu = cd_user_manu, g.ts_user_manu = ts_user_manu
         WHERE g.cd_ghe = cd_ghe;
        SET return_code = 200, return_msgm = 'GHE alterado.';
    ELSEIF funcao = 'F' THEN
        REPLACE INTO ghe_funcionario (cd_funcionario, cd_ghe, dt_inicio_exposicao, cd_user_manu, ts_user_manu)
        VALUES (cd_funcionario, cd_ghe, dt_inicio_exposicao, cd_user_manu, ts_user_manu);
        SET return_code = 200, return_msgm = 'Funcionário incluído no GHE.';
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;
END //

DELIMITER ;
