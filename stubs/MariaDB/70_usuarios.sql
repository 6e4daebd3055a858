-- Part of the stand-in for GarvoLin's SQL Server database, in MariaDB SQL, written from the
-- callers in GarvoLin.DAL: users, subscriptions and their customisation, card data, the Serpro
-- access data and the cache of CNPJ lookups, e-mail templates, the log of sends and the
-- suppressions (Usuario, Assinatura, AssinaturaCustomizacao, DadosCartao, DadosAcessoSerpro,
-- ConsultaCnpj, ConsultaSerpro, Mensageria, MensageriaEnvio, MensageriaSupressao).
-- usuario, usuario_sistema and assinatura come from garvolin.sql (the login s_aut_002w0 is there)
-- and are extended here. Loaded by start.sh after garvolin.sql; it can be loaded again.

ALTER TABLE assinatura
    MODIFY cd_assinatura INT NOT NULL AUTO_INCREMENT,
    ADD COLUMN IF NOT EXISTS cd_usuario_titular INT NULL,
    ADD COLUMN IF NOT EXISTS guid_assinatura CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS cd_tabela_preco INT NULL,
    ADD COLUMN IF NOT EXISTS cd_sistema INT NULL,
    ADD COLUMN IF NOT EXISTS cd_tipo_assinatura INT NULL,
    ADD COLUMN IF NOT EXISTS dt_validade DATETIME NULL,
    ADD COLUMN IF NOT EXISTS fl_producao_esocial CHAR(1) NULL,
    ADD COLUMN IF NOT EXISTS nm_pessoa VARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS nr_doc_faturamento VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS cd_idioma VARCHAR(10) NULL,
    ADD COLUMN IF NOT EXISTS cd_motivo_cancelamento INT NULL,
    ADD COLUMN IF NOT EXISTS cd_motivo_suspensao INT NULL,
    ADD COLUMN IF NOT EXISTS cd_user_cadm INT NULL,
    ADD COLUMN IF NOT EXISTS ts_user_cadm DATETIME NULL DEFAULT CURRENT_TIMESTAMP,
    ADD COLUMN IF NOT EXISTS cd_user_manu INT NULL,
    ADD COLUMN IF NOT EXISTS ts_user_manu VARCHAR(19) NULL;

ALTER TABLE usuario
    MODIFY cd_usuario INT NOT NULL AUTO_INCREMENT,
    ADD COLUMN IF NOT EXISTS cd_guid CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS cd_guid_confirma CHAR(36) NULL,
    ADD COLUMN IF NOT EXISTS ds_profissao_usuario VARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS nm_empresa_usuario VARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS cd_grupo_principal INT NULL,
    ADD COLUMN IF NOT EXISTS cd_empresa_principal INT NULL,
    ADD COLUMN IF NOT EXISTS cd_salt VARCHAR(64) NULL,
    ADD COLUMN IF NOT EXISTS nr_cpf VARCHAR(14) NULL,
    ADD COLUMN IF NOT EXISTS ds_email VARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS ds_telefone VARCHAR(20) NULL,
    ADD COLUMN IF NOT EXISTS fl_troca_pass CHAR(1) NULL,
    ADD COLUMN IF NOT EXISTS cd_perfil INT NULL,
    ADD COLUMN IF NOT EXISTS ds_perfil VARCHAR(60) NULL,
    ADD COLUMN IF NOT EXISTS cd_prestador INT NULL,
    ADD COLUMN IF NOT EXISTS fl_acesso_api CHAR(1) NULL,
    ADD COLUMN IF NOT EXISTS fl_alteracao_email CHAR(1) NULL,
    ADD COLUMN IF NOT EXISTS fl_convertido CHAR(1) NULL,
    ADD COLUMN IF NOT EXISTS ds_ip VARCHAR(50) NULL,
    ADD COLUMN IF NOT EXISTS fcm_id VARCHAR(255) NULL,
    ADD COLUMN IF NOT EXISTS ds_origem VARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS ds_meio VARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS ds_campanha VARCHAR(100) NULL,
    ADD COLUMN IF NOT EXISTS cd_passo_cadastro INT NULL,
    ADD COLUMN IF NOT EXISTS imagem_perfil LONGBLOB NULL,
    ADD COLUMN IF NOT EXISTS cd_user_cadm INT NULL,
    ADD COLUMN IF NOT EXISTS ts_user_cadm DATETIME NULL DEFAULT CURRENT_TIMESTAMP,
    ADD COLUMN IF NOT EXISTS cd_user_manu INT NULL,
    ADD COLUMN IF NOT EXISTS ts_user_manu VARCHAR(19) NULL;

-- Subscription types: a lookup with no write procedure (sample rows below).
CREATE TABLE IF NOT EXISTS tipo_assinatura (
    cd_tipo_assinatura INT PRIMARY KEY,
    ds_tipo_assinatura VARCHAR(60) NOT NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_sistema INT NULL
);

CREATE TABLE IF NOT EXISTS assinatura_customizacao (
    cd_assinatura_customizacao INT AUTO_INCREMENT PRIMARY KEY,
    cd_assinatura INT NOT NULL,
    nm_consultoria VARCHAR(100) NULL,
    ds_contato VARCHAR(255) NULL,
    logo LONGBLOB NULL,
    fl_logo_doc CHAR(1) NULL,
    fl_logo_cliente_doc CHAR(1) NULL,
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

CREATE TABLE IF NOT EXISTS dados_cartao (
    cd_dados_cartao INT AUTO_INCREMENT PRIMARY KEY,
    cd_usuario INT NULL,
    cd_assinatura INT NULL,
    cd_cartao VARCHAR(100) NULL,
    cd_cliente VARCHAR(100) NULL,
    nr_documento VARCHAR(20) NULL,
    fl_recorrencia TINYINT(1) NOT NULL DEFAULT 0,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

-- Serpro's access data, kept as system variable 3 (the bearer token that SaveBearerToken stores).
CREATE TABLE IF NOT EXISTS dados_acesso_serpro (
    cd_variavel INT PRIMARY KEY,
    consumerKey VARCHAR(100) NOT NULL,
    consumerSecret VARCHAR(100) NOT NULL,
    bearerToken VARCHAR(255) NULL,
    cd_user_manu INT NULL,
    ts_user_manu DATETIME NULL
);

-- The cache of CNPJ lookups (ConsultaCnpj), filled by ConsultaSerpro.ConsultaApi.
CREATE TABLE IF NOT EXISTS consulta_cnpj (
    cd_consulta_cnpj INT AUTO_INCREMENT PRIMARY KEY,
    cd_assinatura INT NULL,
    nm_razao_social VARCHAR(150) NULL,
    nm_fantasia VARCHAR(150) NULL,
    nr_cnpj VARCHAR(14) NOT NULL,
    cd_cnae VARCHAR(10) NULL,
    ds_logradouro VARCHAR(150) NULL,
    ds_numero VARCHAR(20) NULL,
    ds_complemento VARCHAR(100) NULL,
    ds_bairro VARCHAR(100) NULL,
    ds_cep VARCHAR(10) NULL,
    sgl_estado CHAR(2) NULL,
    nm_cidade VARCHAR(100) NULL,
    ds_email VARCHAR(150) NULL,
    ddd_telefone VARCHAR(4) NULL,
    ds_telefone VARCHAR(20) NULL,
    capital_social VARCHAR(30) NULL,
    dt_abertura DATETIME NULL,
    ds_tipo_estabelecimento VARCHAR(20) NULL,
    codigo_situacao_cadastral VARCHAR(10) NULL,
    data_situacao_cadastral VARCHAR(10) NULL,
    motivo_situacao_cadastral VARCHAR(100) NULL,
    dt_consulta DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    cd_user_cadm INT NULL,
    ts_user_cadm DATETIME NULL DEFAULT CURRENT_TIMESTAMP
);

-- E-mail templates (Mensageria.ModeloEmail): no write procedure, sample rows below.
CREATE TABLE IF NOT EXISTS modelo_email (
    cd_modelo_email INT PRIMARY KEY,
    cd_sistema INT NOT NULL DEFAULT 2,
    nm_referencia VARCHAR(100) NULL,
    ds_assunto VARCHAR(200) NULL,
    texto TEXT NULL,
    html TEXT NULL,
    ds_link VARCHAR(255) NULL,
    email_remetente VARCHAR(150) NULL,
    nome_remetente VARCHAR(100) NULL,
    cd_idioma VARCHAR(10) NULL,
    cd_user_cadmin INT NULL,
    ts_user_cadmin VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

-- Messaging flows (the nm_/ds_mensageria of a send): a lookup, sample rows below.
CREATE TABLE IF NOT EXISTS fluxo_mensageria (
    cd_fluxo_mensageria INT PRIMARY KEY,
    nm_mensageria VARCHAR(100) NOT NULL,
    ds_mensageria VARCHAR(255) NULL
);

CREATE TABLE IF NOT EXISTS mensageria_envio (
    cd_mensageria_envio INT AUTO_INCREMENT PRIMARY KEY,
    cd_fluxo_mensageria INT NULL,
    cd_assinatura INT NULL,
    cd_usuario INT NULL,
    cd_funcionario INT NULL,
    cd_unidade INT NULL,
    cd_prestador INT NULL,
    cd_documento INT NULL,
    email_destinatario VARCHAR(150) NULL,
    data_envio DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS mensageria_supressao (
    cd_mensageria_envio_supressao INT AUTO_INCREMENT PRIMARY KEY,
    cd_fluxo_mensageria INT NULL,
    cd_assinatura INT NULL,
    cd_usuario INT NULL,
    cd_funcionario INT NULL,
    cd_unidade INT NULL,
    cd_prestador INT NULL,
    cd_documento INT NULL,
    cd_motivo_supressao INT NULL,
    email_removido VARCHAR(150) NULL,
    ip_remocao VARCHAR(50) NULL,
    data_remocao DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //

-- Usuario.Save and SolicitaRecuperarSenha: "I" adds a user (and, when no subscription is sent,
-- a new one held by that user, of the type, expiry and status sent) and gives it access to
-- cd_sistema; "U" changes the fields sent (a new password only with the right current one when
-- cd_senha_atual is sent: else 114), with the subscription's type, expiry and status; "E" asks for
-- a new password for the user of ds_email or cd_guid (fl_troca_pass 'S').
CREATE OR REPLACE PROCEDURE s_aut_002m1(
    IN funcao VARCHAR(10), IN cd_sistema INT, IN cd_assinatura INT, IN cd_usuario INT,
    IN cd_tipo_assinatura INT, IN dt_validade_assinatura DATETIME, IN cd_senha VARCHAR(64),
    IN cd_salt VARCHAR(64), IN cd_senha_atual VARCHAR(64), IN cd_perfil INT, IN nm_usuario VARCHAR(100),
    IN nr_cpf VARCHAR(14), IN cd_guid CHAR(36), IN nm_login VARCHAR(100), IN ds_email VARCHAR(100),
    IN ds_telefone VARCHAR(20), IN ds_perfil VARCHAR(60), IN fl_status VARCHAR(1),
    IN fl_status_assinatura VARCHAR(1), IN ds_ip VARCHAR(50), IN fcm_id VARCHAR(255),
    IN cd_passo_cadastro INT, IN fl_acesso_api VARCHAR(1), IN ds_profissao_usuario VARCHAR(100),
    IN nm_empresa_usuario VARCHAR(100), IN fl_alteracao_email VARCHAR(1), IN fl_convertido VARCHAR(1),
    IN cd_guid_confirma CHAR(36), IN ds_origem VARCHAR(100), IN ds_meio VARCHAR(100),
    IN ds_campanha VARCHAR(100), IN cd_grupo_principal INT, IN cd_empresa_principal INT,
    IN cd_prestador INT, IN cd_unidade_prestador_principal INT, IN cd_user_manu INT,
    IN ts_manu_appl VARCHAR(19),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_id INT;
    DECLARE v_assinatura INT DEFAULT cd_assinatura;
    IF funcao = 'I' THEN
        IF v_assinatura IS NULL THEN
            INSERT INTO assinatura (fl_status, cd_sistema, cd_tipo_assinatura, dt_validade, cd_user_cadm)
            VALUES (COALESCE(fl_status_assinatura, 'A'), cd_sistema, cd_tipo_assinatura, dt_validade_assinatura, cd_user_manu);
            SET v_assinatura = LAST_INSERT_ID();
        END IF;
        INSERT INTO usuario (nm_usuario, nm_login, cd_senha, cd_salt, cd_assinatura, cd_unidade_prestador_principal,
                             fl_status, cd_guid, cd_guid_confirma, ds_profissao_usuario, nm_empresa_usuario,
                             cd_grupo_principal, cd_empresa_principal, nr_cpf, ds_email, ds_telefone, cd_perfil,
                             ds_perfil, cd_prestador, fl_acesso_api, fl_alteracao_email, fl_convertido, ds_ip,
                             fcm_id, ds_origem, ds_meio, ds_campanha, cd_passo_cadastro, cd_user_cadm,
                             cd_user_manu, ts_user_manu)
        VALUES (COALESCE(nm_usuario, ''), COALESCE(nm_login, ds_email), COALESCE(cd_senha, ''), cd_salt, v_assinatura,
                COALESCE(cd_unidade_prestador_principal, 0), COALESCE(fl_status, 'A'), COALESCE(cd_guid, UUID()),
                cd_guid_confirma, ds_profissao_usuario, nm_empresa_usuario, cd_grupo_principal, cd_empresa_principal,
                nr_cpf, ds_email, ds_telefone, cd_perfil, ds_perfil, cd_prestador, fl_acesso_api, fl_alteracao_email,
                fl_convertido, ds_ip, fcm_id, ds_origem, ds_meio, ds_campanha, cd_passo_cadastro, cd_user_manu,
                cd_user_manu, ts_manu_appl);
        SET v_id = LAST_INSERT_ID();
        IF cd_assinatura IS NULL THEN
            UPDATE assinatura a SET a.cd_usuario_titular = v_id WHERE a.cd_assinatura = v_assinatura;
        END IF;
        IF cd_sistema IS NOT NULL THEN
            INSERT IGNORE INTO usuario_sistema (cd_usuario, cd_sistema) VALUES (v_id, cd_sistema);
        END IF;
        SET return_code = 200, return_msgm = 'Usuário cadastrado.', return_id = v_id;
    ELSEIF funcao = 'U' THEN
        SELECT u.cd_usuario INTO v_id FROM usuario u WHERE u.cd_usuario = cd_usuario;
        IF v_id IS NULL THEN
            SET return_code = 404, return_msgm = 'Registro não encontrado.', return_id = 0;
        ELSEIF cd_senha_atual IS NOT NULL AND NOT EXISTS (SELECT 1 FROM usuario u WHERE u.cd_usuario = v_id AND u.cd_senha = cd_senha_atual) THEN
            SET return_code = 114, return_msgm = 'Senha atual inválida.', return_id = v_id;
        ELSE
            UPDATE usuario u
               SET u.nm_usuario = COALESCE(nm_usuario, u.nm_usuario), u.nm_login = COALESCE(nm_login, u.nm_login),
                   u.cd_senha = COALESCE(cd_senha, u.cd_senha), u.cd_salt = COALESCE(cd_salt, u.cd_salt),
                   u.cd_assinatura = COALESCE(cd_assinatura, u.cd_assinatura),
                   u.cd_unidade_prestador_principal = COALESCE(cd_unidade_prestador_principal, u.cd_unidade_prestador_principal),
                   u.fl_status = COALESCE(fl_status, u.fl_status), u.cd_guid = COALESCE(cd_guid, u.cd_guid),
                   u.cd_guid_confirma = COALESCE(cd_guid_confirma, u.cd_guid_confirma),
                   u.ds_profissao_usuario = COALESCE(ds_profissao_usuario, u.ds_profissao_usuario),
                   u.nm_empresa_usuario = COALESCE(nm_empresa_usuario, u.nm_empresa_usuario),
                   u.cd_grupo_principal = COALESCE(cd_grupo_principal, u.cd_grupo_principal),
                   u.cd_empresa_principal = COALESCE(cd_empresa_principal, u.cd_empresa_principal),
                   u.nr_cpf = COALESCE(nr_cpf, u.nr_cpf), u.ds_email = COALESCE(ds_email, u.ds_email),
                   u.ds_telefone = COALESCE(ds_telefone, u.ds_telefone), u.cd_perfil = COALESCE(cd_perfil, u.cd_perfil),
                   u.ds_perfil = COALESCE(ds_perfil, u.ds_perfil), u.cd_prestador = COALESCE(cd_prestador, u.cd_prestador),
                   u.fl_acesso_api = COALESCE(fl_acesso_api, u.fl_acesso_api),
                   u.fl_alteracao_email = COALESCE(fl_alteracao_email, u.fl_alteracao_email),
                   u.fl_convertido = COALESCE(fl_convertido, u.fl_convertido), u.ds_ip = COALESCE(ds_ip, u.ds_ip),
                   u.fcm_id = COALESCE(fcm_id, u.fcm_id), u.ds_origem = COALESCE(ds_origem, u.ds_origem),
                   u.ds_meio = COALESCE(ds_meio, u.ds_meio), u.ds_campanha = COALESCE(ds_campanha, u.ds_campanha),
                   u.cd_passo_cadastro = COALESCE(cd_passo_cadastro, u.cd_passo_cadastro),
                   u.cd_user_manu = cd_user_manu, u.ts_user_manu = ts_manu_appl
             WHERE u.cd_usuario = v_id;
            UPDATE assinatura a JOIN usuario u ON u.cd_assinatura = a.cd_assinatura
               SET a.fl_status = COALESCE(fl_status_assinatura, a.fl_status),
                   a.cd_tipo_assinatura = COALESCE(cd_tipo_assinatura, a.cd_tipo_assinatura),
                   a.dt_validade = COALESCE(dt_validade_assinatura, a.dt_validade)
             WHERE u.cd_usuario = v_id;
            IF cd_sistema IS NOT NULL THEN
                INSERT IGNORE INTO usuario_sistema (cd_usuario, cd_sistema) VALUES (v_id, cd_sistema);
            END IF;
            SET return_code = 200, return_msgm = 'Usuário alterado.', return_id = v_id;
        END IF;
    ELSEIF funcao = 'E' THEN
        SELECT u.cd_usuario INTO v_id FROM usuario u
         WHERE u.cd_guid = cd_guid OR u.ds_email = ds_email OR u.nm_login = ds_email LIMIT 1;
        UPDATE usuario u SET u.fl_troca_pass = 'S' WHERE u.cd_usuario = v_id;
        SET return_code = IF(v_id IS NULL, 404, 200),
            return_msgm = IF(v_id IS NULL, 'Registro não encontrado.', 'Recuperação de senha solicitada.'),
            return_id = COALESCE(v_id, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- Usuario.SaveImagem: "IA" stores the profile image of cd_usuario.
CREATE OR REPLACE PROCEDURE s_aut_002m2(
    IN funcao VARCHAR(10), IN cd_usuario INT, IN imagem LONGBLOB,
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    IF funcao = 'IA' THEN
        UPDATE usuario u SET u.imagem_perfil = imagem WHERE u.cd_usuario = cd_usuario;
        SET return_code = IF(ROW_COUNT() > 0, 200, 404),
            return_msgm = IF(return_code = 200, 'Imagem gravada.', 'Registro não encontrado.'),
            return_id = cd_usuario;
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- Usuario.Select, SelectSimples, SelectKey: "S" the users that match the filters, paged when
-- asked; "K" the user of cd_usuario or cd_guid. Then each user's subscription (with cd_usuario)
-- and the types of those subscriptions.
CREATE OR REPLACE PROCEDURE s_aut_002w1(
    IN funcao VARCHAR(10), IN tp_filtro SMALLINT, IN cd_assinatura INT, IN cd_usuario INT, IN cd_perfil INT,
    IN nm_usuario VARCHAR(100), IN nr_cpf VARCHAR(14), IN cd_guid CHAR(36), IN nm_login VARCHAR(100),
    IN ds_email VARCHAR(100), IN ds_perfil VARCHAR(60), IN fl_status VARCHAR(1),
    IN fl_status_assinatura VARCHAR(1), IN PageSize SMALLINT, IN PageNumber SMALLINT, IN cd_idioma VARCHAR(10))
BEGIN
    DECLARE v_linhas INT DEFAULT COALESCE(PageSize, 2147483647);
    DECLARE v_pular INT DEFAULT COALESCE((PageNumber - 1) * PageSize, 0);
    CREATE OR REPLACE TEMPORARY TABLE tmp_usuario AS
    SELECT u.cd_usuario, u.cd_guid, u.cd_guid_confirma, u.nm_usuario, u.ds_profissao_usuario, u.nm_empresa_usuario,
           u.cd_grupo_principal, u.cd_empresa_principal, u.cd_unidade_prestador_principal, u.nm_login, u.cd_salt,
           u.nr_cpf, u.ds_email, u.ds_telefone, u.qt_senha_errada, u.ts_senha_errada, u.fl_troca_pass, u.cd_assinatura,
           a.cd_tipo_assinatura, t.ds_tipo_assinatura, a.fl_status AS fl_status_assinatura,
           a.dt_validade AS dt_validade_assinatura, a.cd_usuario_titular AS cd_usuario_titular_assinatura,
           u.cd_prestador, u.fl_status, u.fl_acesso_api, u.fl_alteracao_email, u.fl_email_valido, u.fl_convertido,
           u.cd_perfil, u.ds_perfil, u.ds_ip, u.fcm_id, u.cd_passo_cadastro, u.ds_origem, u.ds_meio, u.ds_campanha,
           u.imagem_perfil, u.cd_user_cadm, u.ts_user_cadm, u.cd_user_manu, u.ts_user_manu
      FROM usuario u
      LEFT JOIN assinatura a ON a.cd_assinatura = u.cd_assinatura
      LEFT JOIN tipo_assinatura t ON t.cd_tipo_assinatura = a.cd_tipo_assinatura
     WHERE IF(funcao = 'K', u.cd_usuario = cd_usuario OR u.cd_guid = cd_guid,
              (cd_usuario IS NULL OR u.cd_usuario = cd_usuario)
          AND (cd_assinatura IS NULL OR u.cd_assinatura = cd_assinatura)
          AND (cd_perfil IS NULL OR u.cd_perfil = cd_perfil)
          AND (nm_usuario IS NULL OR u.nm_usuario LIKE CONCAT('%', nm_usuario, '%'))
          AND (nr_cpf IS NULL OR u.nr_cpf = nr_cpf)
          AND (cd_guid IS NULL OR u.cd_guid = cd_guid)
          AND (nm_login IS NULL OR u.nm_login = nm_login)
          AND (ds_email IS NULL OR u.ds_email = ds_email)
          AND (ds_perfil IS NULL OR u.ds_perfil LIKE CONCAT('%', ds_perfil, '%'))
          AND (fl_status IS NULL OR u.fl_status = fl_status)
          AND (fl_status_assinatura IS NULL OR a.fl_status = fl_status_assinatura))
     ORDER BY u.nm_usuario, u.cd_usuario
     LIMIT v_linhas OFFSET v_pular;

    SELECT * FROM tmp_usuario ORDER BY nm_usuario, cd_usuario;
    SELECT u.cd_usuario, a.cd_assinatura, a.cd_usuario_titular, a.dt_validade, a.cd_sistema, a.cd_tipo_assinatura,
           t.ds_tipo_assinatura, a.fl_status
      FROM tmp_usuario u
      JOIN assinatura a ON a.cd_assinatura = u.cd_assinatura
      LEFT JOIN tipo_assinatura t ON t.cd_tipo_assinatura = a.cd_tipo_assinatura;
    SELECT t.cd_tipo_assinatura, t.ds_tipo_assinatura, t.fl_status, t.cd_sistema
      FROM tipo_assinatura t
     WHERE t.cd_tipo_assinatura IN (SELECT u.cd_tipo_assinatura FROM tmp_usuario u);
    DROP TEMPORARY TABLE tmp_usuario;
END //

-- Assinatura.Select and SelectKey: "S" the subscriptions that match the filters (the holder's
-- name, e-mail and CPF; dt_inicio/dt_final on the date it was made); "K" the one of
-- cd_assinatura or of the user cd_usuario.
CREATE OR REPLACE PROCEDURE s_aut_990w1(
    IN funcao VARCHAR(10), IN tp_filtro SMALLINT, IN cd_assinatura INT, IN cd_usuario INT, IN cd_tipo_assinatura INT,
    IN cd_sistema INT, IN nm_usuario VARCHAR(100), IN fl_status VARCHAR(1), IN ds_email VARCHAR(100),
    IN nm_pessoa VARCHAR(100), IN nr_cpf VARCHAR(14), IN nr_doc_faturamento VARCHAR(20),
    IN dt_inicio DATETIME, IN dt_final DATETIME)
BEGIN
    SELECT a.cd_assinatura, a.cd_usuario_titular, a.cd_usuario_titular AS cd_usuario, a.guid_assinatura,
           a.cd_tabela_preco, u.nm_usuario, u.nm_login, u.ds_email, u.nr_cpf AS nr_cpf_us, u.ds_telefone, a.dt_validade,
           a.cd_sistema, a.cd_tipo_assinatura, t.ds_tipo_assinatura, a.fl_status,
           CASE a.fl_status WHEN 'A' THEN 'Ativa' WHEN 'S' THEN 'Suspensa' WHEN 'C' THEN 'Cancelada' END AS ds_status,
           a.fl_producao_esocial, a.nm_pessoa, a.nr_doc_faturamento, a.cd_idioma, a.cd_motivo_cancelamento,
           a.cd_motivo_suspensao, a.cd_user_cadm, a.ts_user_cadm, a.cd_user_manu, um.nm_usuario AS nm_user_manu,
           a.ts_user_manu, (SELECT COUNT(*) FROM usuario x WHERE x.cd_assinatura = a.cd_assinatura) AS qtd_usuarios
      FROM assinatura a
      LEFT JOIN usuario u ON u.cd_usuario = a.cd_usuario_titular
      LEFT JOIN usuario um ON um.cd_usuario = a.cd_user_manu
      LEFT JOIN tipo_assinatura t ON t.cd_tipo_assinatura = a.cd_tipo_assinatura
     WHERE IF(funcao = 'K', a.cd_assinatura = cd_assinatura
                  OR a.cd_assinatura = (SELECT x.cd_assinatura FROM usuario x WHERE x.cd_usuario = cd_usuario),
              (cd_assinatura IS NULL OR a.cd_assinatura = cd_assinatura)
          AND (cd_tipo_assinatura IS NULL OR a.cd_tipo_assinatura = cd_tipo_assinatura)
          AND (cd_sistema IS NULL OR a.cd_sistema = cd_sistema)
          AND (nm_usuario IS NULL OR u.nm_usuario LIKE CONCAT('%', nm_usuario, '%'))
          AND (fl_status IS NULL OR a.fl_status = fl_status)
          AND (ds_email IS NULL OR u.ds_email = ds_email)
          AND (nm_pessoa IS NULL OR a.nm_pessoa LIKE CONCAT('%', nm_pessoa, '%'))
          AND (nr_cpf IS NULL OR u.nr_cpf = nr_cpf)
          AND (nr_doc_faturamento IS NULL OR a.nr_doc_faturamento = nr_doc_faturamento)
          AND (dt_inicio IS NULL OR a.ts_user_cadm >= dt_inicio)
          AND (dt_final IS NULL OR a.ts_user_cadm <= dt_final))
     ORDER BY a.cd_assinatura;
END //

-- Assinatura.SelectCompleto: the subscriptions (all, or cd_assinatura's) as Select gives them,
-- then their users as Usuario.Select gives them (its later sets are not read).
CREATE OR REPLACE PROCEDURE s_aut_990w2(IN funcao VARCHAR(10), IN cd_assinatura INT, IN cd_idio VARCHAR(10))
BEGIN
    CALL s_aut_990w1('S', NULL, cd_assinatura, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL);
    CALL s_aut_002w1('S', NULL, cd_assinatura, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL);
END //

-- Assinatura.Save: "I" adds a subscription held by cd_usuario (active unless a status is sent);
-- "U" changes the fields sent (a status 'S' or 'C' with its reason suspends or cancels it);
-- nm_usuario, when sent, is the holder's name.
CREATE OR REPLACE PROCEDURE s_aut_990m1(
    IN funcao VARCHAR(10), IN cd_usuario INT, IN cd_assinatura INT, IN cd_tabela_preco INT,
    IN nm_usuario VARCHAR(100), IN fl_status VARCHAR(1), IN fl_producao_esocial VARCHAR(1),
    IN cd_idio VARCHAR(10), IN cd_motivo_cancelamento INT, IN cd_motivo_suspensao INT,
    IN cd_user_manu INT, IN ts_manu_appl VARCHAR(19),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    IF funcao = 'I' THEN
        INSERT INTO assinatura (cd_usuario_titular, guid_assinatura, cd_tabela_preco, fl_status, fl_producao_esocial,
                                cd_idioma, cd_motivo_cancelamento, cd_motivo_suspensao, cd_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_usuario, UUID(), cd_tabela_preco, COALESCE(fl_status, 'A'), fl_producao_esocial, cd_idio,
                cd_motivo_cancelamento, cd_motivo_suspensao, cd_user_manu, cd_user_manu, ts_manu_appl);
        SET return_code = 200, return_msgm = 'Assinatura cadastrada.', return_id = LAST_INSERT_ID();
        UPDATE usuario u SET u.nm_usuario = nm_usuario WHERE u.cd_usuario = cd_usuario AND nm_usuario IS NOT NULL;
    ELSEIF funcao = 'U' THEN
        UPDATE assinatura a
           SET a.cd_usuario_titular = COALESCE(cd_usuario, a.cd_usuario_titular),
               a.cd_tabela_preco = COALESCE(cd_tabela_preco, a.cd_tabela_preco),
               a.fl_status = COALESCE(fl_status, a.fl_status),
               a.fl_producao_esocial = COALESCE(fl_producao_esocial, a.fl_producao_esocial),
               a.cd_idioma = COALESCE(cd_idio, a.cd_idioma),
               a.cd_motivo_cancelamento = COALESCE(cd_motivo_cancelamento, a.cd_motivo_cancelamento),
               a.cd_motivo_suspensao = COALESCE(cd_motivo_suspensao, a.cd_motivo_suspensao),
               a.cd_user_manu = cd_user_manu, a.ts_user_manu = ts_manu_appl
         WHERE a.cd_assinatura = cd_assinatura;
        SET return_code = IF(ROW_COUNT() > 0, 200, 404),
            return_msgm = IF(return_code = 200, 'Assinatura alterada.', 'Registro não encontrado.'),
            return_id = COALESCE(cd_assinatura, 0);
        UPDATE usuario u JOIN assinatura a ON a.cd_usuario_titular = u.cd_usuario
           SET u.nm_usuario = nm_usuario
         WHERE a.cd_assinatura = cd_assinatura AND nm_usuario IS NOT NULL;
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- AssinaturaCustomizacao: "S" by filter, "K" the one of cd_assinatura.
CREATE OR REPLACE PROCEDURE s_aut_950w1(
    IN funcao VARCHAR(10), IN cd_assinatura_customizacao INT, IN cd_assinatura INT, IN fl_logo_cliente_doc VARCHAR(1))
BEGIN
    SELECT c.cd_assinatura_customizacao, c.cd_assinatura, c.nm_consultoria, c.ds_contato, c.logo, c.fl_logo_doc,
           c.fl_logo_cliente_doc, c.cd_user_cadm, uc.nm_usuario AS nm_user_cadm, c.ts_user_cadm,
           c.cd_user_manu, um.nm_usuario AS nm_user_manu, c.ts_user_manu
      FROM assinatura_customizacao c
      LEFT JOIN usuario uc ON uc.cd_usuario = c.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = c.cd_user_manu
     WHERE IF(funcao = 'K', c.cd_assinatura = cd_assinatura,
              (cd_assinatura_customizacao IS NULL OR c.cd_assinatura_customizacao = cd_assinatura_customizacao)
          AND (cd_assinatura IS NULL OR c.cd_assinatura = cd_assinatura)
          AND (fl_logo_cliente_doc IS NULL OR c.fl_logo_cliente_doc = fl_logo_cliente_doc))
     ORDER BY c.cd_assinatura_customizacao;
END //

-- AssinaturaCustomizacao.Save: "I" adds one; "U" changes the fields sent of cd_assinatura_customizacao
-- (or, when that is not sent, of cd_assinatura's).
CREATE OR REPLACE PROCEDURE s_aut_950m1(
    IN funcao VARCHAR(10), IN cd_assinatura_customizacao INT, IN cd_assinatura INT, IN nm_consultoria VARCHAR(100),
    IN ds_contato VARCHAR(255), IN fl_logo_doc VARCHAR(1), IN fl_logo_cliente_doc VARCHAR(1), IN cd_user_manu INT,
    IN ts_manu_appl VARCHAR(19), IN logo LONGBLOB,
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_id INT;
    IF funcao = 'I' THEN
        INSERT INTO assinatura_customizacao (cd_assinatura, nm_consultoria, ds_contato, logo, fl_logo_doc,
                                             fl_logo_cliente_doc, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_assinatura, nm_consultoria, ds_contato, logo, fl_logo_doc, fl_logo_cliente_doc,
                cd_user_manu, ts_manu_appl, cd_user_manu, ts_manu_appl);
        SET return_code = 200, return_msgm = 'Customização cadastrada.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' THEN
        SELECT c.cd_assinatura_customizacao INTO v_id FROM assinatura_customizacao c
         WHERE COALESCE(c.cd_assinatura_customizacao = cd_assinatura_customizacao, c.cd_assinatura = cd_assinatura)
         LIMIT 1;
        UPDATE assinatura_customizacao c
           SET c.nm_consultoria = COALESCE(nm_consultoria, c.nm_consultoria),
               c.ds_contato = COALESCE(ds_contato, c.ds_contato), c.logo = COALESCE(logo, c.logo),
               c.fl_logo_doc = COALESCE(fl_logo_doc, c.fl_logo_doc),
               c.fl_logo_cliente_doc = COALESCE(fl_logo_cliente_doc, c.fl_logo_cliente_doc),
               c.cd_user_manu = COALESCE(cd_user_manu, c.cd_user_manu), c.ts_user_manu = COALESCE(ts_manu_appl, c.ts_user_manu)
         WHERE c.cd_assinatura_customizacao = v_id;
        SET return_code = IF(v_id IS NULL, 404, 200),
            return_msgm = IF(v_id IS NULL, 'Registro não encontrado.', 'Customização alterada.'),
            return_id = COALESCE(v_id, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- DadosCartao.SelectKey: "K" the latest card of cd_assinatura and of cd_usuario (0 = any).
CREATE OR REPLACE PROCEDURE s_aut_700w1(IN funcao VARCHAR(10), IN cd_assinatura INT, IN cd_usuario INT)
BEGIN
    SELECT d.cd_dados_cartao, d.cd_usuario, d.cd_assinatura, d.cd_cartao, d.cd_cliente, d.nr_documento,
           d.fl_recorrencia, d.fl_status, d.cd_user_manu, d.ts_user_manu
      FROM dados_cartao d
     WHERE (COALESCE(cd_assinatura, 0) = 0 OR d.cd_assinatura = cd_assinatura)
       AND (COALESCE(cd_usuario, 0) = 0 OR d.cd_usuario = cd_usuario)
     ORDER BY d.cd_dados_cartao DESC
     LIMIT 1;
END //

-- DadosCartao.Save: "I" adds the card of the user who saves it (cd_user_manu); "U" changes the
-- fields sent of cd_dados_cartao.
CREATE OR REPLACE PROCEDURE s_aut_700m1(
    IN funcao VARCHAR(10), IN cd_dados_cartao INT, IN cd_assinatura INT, IN cd_cartao VARCHAR(100),
    IN cd_cliente VARCHAR(100), IN nr_documento VARCHAR(20), IN fl_recorrencia TINYINT(1), IN fl_status VARCHAR(1),
    IN cd_user_manu INT, IN ts_manu_appl VARCHAR(19),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    IF funcao = 'I' THEN
        INSERT INTO dados_cartao (cd_usuario, cd_assinatura, cd_cartao, cd_cliente, nr_documento, fl_recorrencia,
                                  fl_status, cd_user_manu, ts_user_manu)
        VALUES (cd_user_manu, cd_assinatura, cd_cartao, cd_cliente, nr_documento, COALESCE(fl_recorrencia, 0),
                COALESCE(fl_status, 'A'), cd_user_manu, ts_manu_appl);
        SET return_code = 200, return_msgm = 'Cartão cadastrado.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' THEN
        UPDATE dados_cartao d
           SET d.cd_assinatura = COALESCE(cd_assinatura, d.cd_assinatura), d.cd_cartao = COALESCE(cd_cartao, d.cd_cartao),
               d.cd_cliente = COALESCE(cd_cliente, d.cd_cliente), d.nr_documento = COALESCE(nr_documento, d.nr_documento),
               d.fl_recorrencia = COALESCE(fl_recorrencia, d.fl_recorrencia), d.fl_status = COALESCE(fl_status, d.fl_status),
               d.cd_user_manu = COALESCE(cd_user_manu, d.cd_user_manu), d.ts_user_manu = COALESCE(ts_manu_appl, d.ts_user_manu)
         WHERE d.cd_dados_cartao = cd_dados_cartao;
        SET return_code = IF(ROW_COUNT() > 0, 200, 404),
            return_msgm = IF(return_code = 200, 'Cartão alterado.', 'Registro não encontrado.'),
            return_id = COALESCE(cd_dados_cartao, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- DadosAcessoSerpro.SelectKey: "KS" the consumer key, secret and stored bearer token.
CREATE OR REPLACE PROCEDURE s_aut_010w1(IN funcao VARCHAR(10))
BEGIN
    SELECT d.consumerKey, d.consumerSecret, d.bearerToken, d.cd_user_manu, d.ts_user_manu
      FROM dados_acesso_serpro d
     ORDER BY d.cd_variavel
     LIMIT 1;
END //

-- DadosAcessoSerpro.SaveBearerToken: "UV" stores valor_variavel as variable cd_variavel's token.
CREATE OR REPLACE PROCEDURE s_aut_010m1(
    IN funcao VARCHAR(10), IN cd_variavel INT, IN valor_variavel VARCHAR(255), IN cd_user_manu INT,
    IN ts_user_manu DATETIME, OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    IF funcao = 'UV' THEN
        UPDATE dados_acesso_serpro d
           SET d.bearerToken = valor_variavel, d.cd_user_manu = cd_user_manu, d.ts_user_manu = ts_user_manu
         WHERE d.cd_variavel = cd_variavel;
        SET return_code = IF(ROW_COUNT() > 0, 200, 404),
            return_msgm = IF(return_code = 200, 'Variável alterada.', 'Registro não encontrado.'),
            return_id = COALESCE(cd_variavel, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- ConsultaCnpj (cache of CNPJ lookups): "S" by filter and "K" by key give the rows as Empresa
-- reads them (CNAE, state and city from their tables); "KS" (ConsultaSerpro.SelectKey) gives the
-- latest lookup of nr_cnpj in the registry's shape: the company, its status, main CNAE, address,
-- city and phones.
CREATE OR REPLACE PROCEDURE s975w1(
    IN funcao VARCHAR(10), IN cd_consulta_cnpj INT, IN nr_cnpj VARCHAR(14), IN cd_assinatura INT, IN dt_consulta DATETIME)
BEGIN
    IF funcao = 'KS' THEN
        CREATE OR REPLACE TEMPORARY TABLE tmp_cnpj AS
        SELECT * FROM consulta_cnpj c WHERE c.nr_cnpj = nr_cnpj ORDER BY c.cd_consulta_cnpj DESC LIMIT 1;
        SELECT c.nr_cnpj AS ni, c.ds_tipo_estabelecimento AS tipoEstabelecimento, c.nm_razao_social AS nomeEmpresarial,
               c.nm_fantasia AS nomeFantasia, c.dt_abertura AS dataAbertura, c.ds_email AS correioEletronico,
               c.capital_social AS capitalSocial, c.cd_assinatura, c.cd_user_cadm,
               DATE_FORMAT(c.ts_user_cadm, '%Y-%m-%d %H:%i:%s') AS ts_user_cadm
          FROM tmp_cnpj c;
        SELECT c.codigo_situacao_cadastral AS codigo, c.data_situacao_cadastral AS data, c.motivo_situacao_cadastral AS motivo
          FROM tmp_cnpj c;
        SELECT c.cd_cnae AS codigo, n.ds_cnae AS descricao
          FROM tmp_cnpj c LEFT JOIN cnae n ON n.cd_cnae = c.cd_cnae WHERE c.cd_cnae IS NOT NULL;
        SELECT c.ds_logradouro AS logradouro, c.ds_numero AS numero, c.ds_complemento AS complemento, c.ds_cep AS cep,
               c.ds_bairro AS bairro, c.sgl_estado AS uf
          FROM tmp_cnpj c;
        SELECT c.nm_cidade AS descricao FROM tmp_cnpj c WHERE c.nm_cidade IS NOT NULL;
        SELECT c.ddd_telefone AS ddd, c.ds_telefone AS numero FROM tmp_cnpj c WHERE c.ds_telefone IS NOT NULL;
        DROP TEMPORARY TABLE tmp_cnpj;
    ELSE
        SELECT c.cd_consulta_cnpj, c.cd_assinatura, c.nm_razao_social, c.nm_fantasia, c.nr_cnpj, c.cd_cnae, n.ds_cnae,
               n.nr_grau_risco, c.ds_logradouro, c.ds_numero, c.ds_complemento, c.ds_bairro, c.ds_cep, es.cd_estado,
               c.sgl_estado, ci.cd_cidade, c.nm_cidade, c.ds_email, c.ddd_telefone, c.ds_telefone,
               c.dt_abertura AS dt_fundacao, c.dt_consulta
          FROM consulta_cnpj c
          LEFT JOIN cnae n ON n.cd_cnae = c.cd_cnae
          LEFT JOIN estado es ON es.sgl_estado = c.sgl_estado
          LEFT JOIN cidade ci ON ci.cd_estado = es.cd_estado AND ci.nm_cidade = c.nm_cidade
         WHERE (cd_consulta_cnpj IS NULL OR c.cd_consulta_cnpj = cd_consulta_cnpj)
           AND (nr_cnpj IS NULL OR c.nr_cnpj = nr_cnpj)
           AND (cd_assinatura IS NULL OR c.cd_assinatura = cd_assinatura)
           AND (funcao = 'K' OR dt_consulta IS NULL OR c.dt_consulta >= dt_consulta)
         ORDER BY c.cd_consulta_cnpj DESC;
    END IF;
END //

-- ConsultaCnpj.Save: "I" caches a lookup.
CREATE OR REPLACE PROCEDURE s975m1(
    IN funcao VARCHAR(10), IN cd_assinatura INT, IN nm_razao_social VARCHAR(150), IN nm_fantasia VARCHAR(150),
    IN nr_cnpj VARCHAR(14), IN ds_cep VARCHAR(10), IN cd_cnae VARCHAR(10), IN ds_logradouro VARCHAR(150),
    IN ds_numero VARCHAR(20), IN ds_complemento VARCHAR(100), IN ds_bairro VARCHAR(100), IN sgl_estado VARCHAR(2),
    IN nm_cidade VARCHAR(100), IN ds_email VARCHAR(150), IN ddd_telefone VARCHAR(4), IN ds_telefone VARCHAR(20),
    IN capital_social VARCHAR(30), IN dt_abertura DATETIME, IN ds_tipo_estabelecimento VARCHAR(20),
    IN codigo_situacao_cadastral VARCHAR(10), IN data_situacao_cadastral VARCHAR(10),
    IN motivo_situacao_cadastral VARCHAR(100), IN cd_user_cadm INT,
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    IF funcao = 'I' THEN
        INSERT INTO consulta_cnpj (cd_assinatura, nm_razao_social, nm_fantasia, nr_cnpj, ds_cep, cd_cnae, ds_logradouro,
                                   ds_numero, ds_complemento, ds_bairro, sgl_estado, nm_cidade, ds_email, ddd_telefone,
                                   ds_telefone, capital_social, dt_abertura, ds_tipo_estabelecimento,
                                   codigo_situacao_cadastral, data_situacao_cadastral, motivo_situacao_cadastral, cd_user_cadm)
        VALUES (cd_assinatura, nm_razao_social, nm_fantasia, nr_cnpj, ds_cep, cd_cnae, ds_logradouro, ds_numero,
                ds_complemento, ds_bairro, sgl_estado, nm_cidade, ds_email, ddd_telefone, ds_telefone, capital_social,
                dt_abertura, ds_tipo_estabelecimento, codigo_situacao_cadastral, data_situacao_cadastral,
                motivo_situacao_cadastral, cd_user_cadm);
        SET return_code = 200, return_msgm = 'Consulta gravada.', return_id = LAST_INSERT_ID();
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

-- Mensageria.ModeloEmail: "K" the template cd_modelo_email of cd_sistema.
CREATE OR REPLACE PROCEDURE s_aut_100w1(IN funcao VARCHAR(10), IN cd_sistema SMALLINT, IN cd_modelo_email VARCHAR(10))
BEGIN
    SELECT m.cd_modelo_email, m.cd_sistema, m.nm_referencia, m.ds_assunto, m.texto, m.html, m.ds_link,
           m.email_remetente, m.nome_remetente, m.cd_idioma, m.cd_user_cadmin, m.ts_user_cadmin, m.cd_user_manu, m.ts_user_manu
      FROM modelo_email m
     WHERE m.cd_modelo_email = cd_modelo_email AND (cd_sistema IS NULL OR m.cd_sistema = cd_sistema);
END //

-- Mensageria.Save: "I" logs the sends in tabela_mensageria_envios (JSON rows, see the provider).
CREATE OR REPLACE PROCEDURE s_aut_110m1(
    IN funcao VARCHAR(10), IN cd_sistema SMALLINT, IN tabela_mensageria_envios LONGTEXT,
    OUT return_code INT, OUT return_msgm VARCHAR(255))
BEGIN
    IF funcao = 'I' THEN
        INSERT INTO mensageria_envio (cd_fluxo_mensageria, cd_assinatura, cd_usuario, cd_funcionario, cd_unidade,
                                      cd_prestador, cd_documento, email_destinatario, data_envio)
        SELECT j.cd_fluxo_mensageria, j.cd_assinatura, j.cd_usuario, j.cd_funcionario, j.cd_unidade, j.cd_prestador,
               j.cd_documento, j.email_destinatario, IF(j.data_envio > '1900-01-01', j.data_envio, NOW())
          FROM JSON_TABLE(tabela_mensageria_envios, '$[*]' COLUMNS (
                   cd_fluxo_mensageria INT PATH '$.cd_fluxo_mensageria', cd_assinatura INT PATH '$.cd_assinatura',
                   cd_usuario INT PATH '$.cd_usuario', cd_funcionario INT PATH '$.cd_funcionario',
                   cd_unidade INT PATH '$.cd_unidade', cd_prestador INT PATH '$.cd_prestador',
                   cd_documento INT PATH '$.cd_documento', email_destinatario VARCHAR(150) PATH '$.email_destinatario',
                   data_envio DATETIME PATH '$.data_envio')) j;
        SET return_code = 200, return_msgm = 'Envios registrados.';
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;
END //

-- MensageriaEnvio: "S" the sends of a flow; "SF" the flows (of a send, when cd_mensageria_envio
-- is sent); "KF" one flow. Each row carries its flow's name and description.
CREATE OR REPLACE PROCEDURE s_aut_110w1(IN funcao VARCHAR(10), IN cd_mensageria_envio INT, IN cd_fluxo_mensageria INT)
BEGIN
    IF funcao IN ('SF', 'KF') THEN
        SELECT f.cd_fluxo_mensageria, f.nm_mensageria, f.ds_mensageria
          FROM fluxo_mensageria f
         WHERE (cd_fluxo_mensageria IS NULL OR f.cd_fluxo_mensageria = cd_fluxo_mensageria)
           AND (cd_mensageria_envio IS NULL OR f.cd_fluxo_mensageria =
                (SELECT e.cd_fluxo_mensageria FROM mensageria_envio e WHERE e.cd_mensageria_envio = cd_mensageria_envio))
         ORDER BY f.cd_fluxo_mensageria;
    ELSE
        SELECT e.*, f.nm_mensageria, f.ds_mensageria
          FROM mensageria_envio e
          LEFT JOIN fluxo_mensageria f ON f.cd_fluxo_mensageria = e.cd_fluxo_mensageria
         WHERE cd_fluxo_mensageria IS NULL OR e.cd_fluxo_mensageria = cd_fluxo_mensageria
         ORDER BY e.cd_mensageria_envio;
    END IF;
END //

-- MensageriaEnvio.SelectKey: "K" one send.
CREATE OR REPLACE PROCEDURE s_aut_s110w1(IN funcao VARCHAR(10), IN cd_mensageria_envio INT)
BEGIN
    SELECT e.*, f.nm_mensageria, f.ds_mensageria
      FROM mensageria_envio e
      LEFT JOIN fluxo_mensageria f ON f.cd_fluxo_mensageria = e.cd_fluxo_mensageria
     WHERE e.cd_mensageria_envio = cd_mensageria_envio;
END //

-- MensageriaSupressao: "S" the suppressions that match the filters.
CREATE OR REPLACE PROCEDURE s_aut_113w1(
    IN funcao VARCHAR(10), IN cd_mensageria_envio_supressao INT, IN cd_assinatura INT, IN cd_fluxo_mensageria INT,
    IN email_removido VARCHAR(150))
BEGIN
    SELECT s.*
      FROM mensageria_supressao s
     WHERE (cd_mensageria_envio_supressao IS NULL OR s.cd_mensageria_envio_supressao = cd_mensageria_envio_supressao)
       AND (cd_assinatura IS NULL OR s.cd_assinatura = cd_assinatura)
       AND (cd_fluxo_mensageria IS NULL OR s.cd_fluxo_mensageria = cd_fluxo_mensageria)
       AND (email_removido IS NULL OR s.email_removido = email_removido)
     ORDER BY s.cd_mensageria_envio_supressao;
END //

-- MensageriaSupressao.Save: "I" adds a suppression (removed now unless data_remocao is sent);
-- "U" changes the fields sent of cd_mensageria_envio_supressao.
CREATE OR REPLACE PROCEDURE s_aut_113m1(
    IN funcao VARCHAR(10), IN cd_mensageria_envio_supressao INT, IN cd_assinatura INT, IN cd_fluxo_mensageria INT,
    IN email_removido VARCHAR(150), IN ip_remocao VARCHAR(50), IN data_remocao DATETIME, IN cd_motivo_supressao INT,
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    IF funcao = 'I' THEN
        INSERT INTO mensageria_supressao (cd_assinatura, cd_fluxo_mensageria, email_removido, ip_remocao, data_remocao,
                                          cd_motivo_supressao)
        VALUES (cd_assinatura, cd_fluxo_mensageria, email_removido, ip_remocao, COALESCE(data_remocao, NOW()),
                cd_motivo_supressao);
        SET return_code = 200, return_msgm = 'Supressão cadastrada.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' THEN
        UPDATE mensageria_supressao s
           SET s.cd_assinatura = COALESCE(cd_assinatura, s.cd_assinatura),
               s.cd_fluxo_mensageria = COALESCE(cd_fluxo_mensageria, s.cd_fluxo_mensageria),
               s.email_removido = COALESCE(email_removido, s.email_removido),
               s.ip_remocao = COALESCE(ip_remocao, s.ip_remocao), s.data_remocao = COALESCE(data_remocao, s.data_remocao),
               s.cd_motivo_supressao = COALESCE(cd_motivo_supressao, s.cd_motivo_supressao)
         WHERE s.cd_mensageria_envio_supressao = cd_mensageria_envio_supressao;
        SET return_code = IF(ROW_COUNT() > 0, 200, 404),
            return_msgm = IF(return_code = 200, 'Supressão alterada.', 'Registro não encontrado.'),
            return_id = COALESCE(cd_mensageria_envio_supressao, 0);
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

DELIMITER ;

-- Sample data
REPLACE INTO tipo_assinatura (cd_tipo_assinatura, ds_tipo_assinatura, fl_status, cd_sistema) VALUES
    (1, 'Gratuita', 'A', 2), (2, 'Mensal', 'A', 2), (3, 'Anual', 'A', 2);
-- The consumer key and secret that the Serpro stand-in accepts (stubs/Serpro/dados.json); no token yet.
REPLACE INTO dados_acesso_serpro (cd_variavel, consumerKey, consumerSecret, bearerToken)
VALUES (3, 'chave-local-garvolin', 'segredo-local-garvolin', NULL);
REPLACE INTO fluxo_mensageria (cd_fluxo_mensageria, nm_mensageria, ds_mensageria) VALUES
    (1, 'Boas-vindas', 'Mensagem a quem acaba de se cadastrar'),
    (2, 'Recuperação de senha', 'Link para criar uma nova senha');
REPLACE INTO modelo_email (cd_modelo_email, cd_sistema, nm_referencia, ds_assunto, texto, html, email_remetente, nome_remetente, cd_idioma)
VALUES (1, 2, 'boas-vindas', 'Bem-vindo ao GarvoLin', 'Olá, [NOME]! Seu acesso está pronto.',
        '<p>Olá, [NOME]!</p><p>Seu acesso está pronto.</p><p>[LINK_OPTOUT]</p>', 'nao-responda@garvolin.com.br', 'GarvoLin', 'pt-BR');
