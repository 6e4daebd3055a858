-- Stand-in for GarvoLin's SQL Server database, in MariaDB SQL: the tables and the stored
-- procedures that the program's jobs call, written from their callers in GarvoLin.DAL (same
-- procedure and parameter names, the columns the entity classes read, the result sets in the
-- order the readers take them). MariaDB procedures have no defaults: the provider stand-in
-- passes NULL for each parameter a call leaves out, and the bodies below apply the default.
-- Loaded by start.sh; it can be loaded again.

CREATE TABLE IF NOT EXISTS unidade (
    cd_unidade INT PRIMARY KEY,
    nm_unidade VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS assinatura (
    cd_assinatura INT PRIMARY KEY,
    fl_status CHAR(1) NOT NULL DEFAULT 'A' -- A ativa, S suspensa
);

CREATE TABLE IF NOT EXISTS usuario (
    cd_usuario INT PRIMARY KEY,
    nm_usuario VARCHAR(100) NOT NULL,
    nm_login VARCHAR(100) NOT NULL UNIQUE,
    cd_senha VARCHAR(64) NOT NULL,
    cd_assinatura INT NOT NULL,
    cd_unidade_prestador_principal INT NOT NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    fl_email_valido TINYINT(1) NOT NULL DEFAULT 1,
    qt_senha_errada SMALLINT NOT NULL DEFAULT 0,
    ts_senha_errada DATETIME NULL
);

CREATE TABLE IF NOT EXISTS usuario_sistema (
    cd_usuario INT NOT NULL,
    cd_sistema INT NOT NULL,
    PRIMARY KEY (cd_usuario, cd_sistema)
);

CREATE TABLE IF NOT EXISTS funcionario (
    cd_funcionario INT PRIMARY KEY,
    cd_unidade INT NOT NULL,
    nm_funcionario VARCHAR(100) NOT NULL,
    nr_matricula VARCHAR(20) NOT NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A'
);

CREATE TABLE IF NOT EXISTS biometria (
    cd_registro_biometrico INT PRIMARY KEY,
    cd_funcionario INT NOT NULL,
    ds_variacao_registro_biometrico VARCHAR(60) NOT NULL,
    firData BLOB NOT NULL,
    Format INT NOT NULL DEFAULT 0,
    Purpose INT NOT NULL DEFAULT 0,
    DataLength INT NOT NULL DEFAULT 0,
    DataType INT NOT NULL DEFAULT 0,
    Length INT NOT NULL DEFAULT 0,
    Quality INT NOT NULL DEFAULT 0,
    Reserved INT NOT NULL DEFAULT 0,
    Version INT NOT NULL DEFAULT 0,
    fl_status CHAR(1) NOT NULL DEFAULT 'A'
);

CREATE TABLE IF NOT EXISTS epi_almoxarifado (
    cd_epi_almoxarifado INT PRIMARY KEY,
    cd_unidade INT NOT NULL,
    ds_epi VARCHAR(100) NOT NULL,
    ca_epi VARCHAR(20) NULL,
    qtd_epi INT NOT NULL DEFAULT 0,
    fl_status CHAR(1) NOT NULL DEFAULT 'A'
);

CREATE TABLE IF NOT EXISTS epi_controle (
    cd_epi_controle INT AUTO_INCREMENT PRIMARY KEY,
    cd_epi_almoxarifado INT NOT NULL,
    cd_funcionario INT NOT NULL,
    dt_retirada DATETIME NOT NULL,
    dt_entrega DATETIME NULL,
    qtd_retirada INT NOT NULL,
    ca_item VARCHAR(20) NULL,
    fl_status CHAR(1) NOT NULL, -- E emprestado, D devolvido
    cd_registro_biometrico INT NULL,
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

DELIMITER //

-- Usuario.Login: one row with return_code (0 signed in; 109 not found; 110 blocked after 15
-- wrong passwords; 114 wrong password, counted; 100 inactive; 605 e-mail not confirmed; 106 not
-- allowed on cd_sistema; 107 subscription suspended) and the user's data.
CREATE OR REPLACE PROCEDURE s_aut_002w0(
    IN funcao VARCHAR(10), IN cd_usuario INT, IN cd_sistema INT, IN nm_login VARCHAR(100),
    IN cd_senha VARCHAR(64), IN ds_ip VARCHAR(50), IN nm_browser VARCHAR(50), IN nm_os VARCHAR(50),
    IN fl_log_acesso VARCHAR(1))
BEGIN
    DECLARE v_cd_usuario INT;
    DECLARE v_erradas SMALLINT;
    DECLARE v_code INT DEFAULT 0;

    SELECT u.cd_usuario, u.qt_senha_errada INTO v_cd_usuario, v_erradas
      FROM usuario u
     WHERE u.nm_login = nm_login OR u.cd_usuario = cd_usuario
     LIMIT 1;

    IF v_cd_usuario IS NULL THEN
        SET v_code = 109;
    ELSEIF v_erradas >= 15 THEN
        SET v_code = 110;
    ELSEIF NOT EXISTS (SELECT 1 FROM usuario u WHERE u.cd_usuario = v_cd_usuario AND u.cd_senha = cd_senha) THEN
        UPDATE usuario u SET u.qt_senha_errada = u.qt_senha_errada + 1, u.ts_senha_errada = NOW()
         WHERE u.cd_usuario = v_cd_usuario;
        SET v_code = IF(v_erradas + 1 >= 15, 110, 114);
    ELSEIF EXISTS (SELECT 1 FROM usuario u WHERE u.cd_usuario = v_cd_usuario AND u.fl_status <> 'A') THEN
        SET v_code = 100;
    ELSEIF EXISTS (SELECT 1 FROM usuario u WHERE u.cd_usuario = v_cd_usuario AND u.fl_email_valido = 0) THEN
        SET v_code = 605;
    ELSEIF NOT EXISTS (SELECT 1 FROM usuario_sistema s WHERE s.cd_usuario = v_cd_usuario AND s.cd_sistema = COALESCE(cd_sistema, 1)) THEN
        SET v_code = 106;
    ELSEIF EXISTS (SELECT 1 FROM usuario u JOIN assinatura a ON a.cd_assinatura = u.cd_assinatura
                    WHERE u.cd_usuario = v_cd_usuario AND a.fl_status = 'S') THEN
        SET v_code = 107;
    ELSE
        UPDATE usuario u SET u.qt_senha_errada = 0 WHERE u.cd_usuario = v_cd_usuario;
    END IF;

    SELECT v_code AS return_code, IF(v_code = 0, 'OK', 'Acesso negado') AS return_msgm,
           u.cd_usuario, u.nm_usuario, u.nm_login, u.cd_assinatura, u.cd_unidade_prestador_principal, u.fl_status
      FROM (SELECT 1) x
      LEFT JOIN usuario u ON u.cd_usuario = v_cd_usuario AND v_code = 0;
END //

-- Funcionario (s010w2) and EpiAlmoxarifado (s440w1) are read by the procedures in 30_funcionarios.sql.

-- EpiControle: "S" lists handouts by filter, "K" gives one; each row carries the item's, the
-- employee's and the users' names.
CREATE OR REPLACE PROCEDURE s442w1(
    IN funcao VARCHAR(10), IN cd_epi_almoxarifado INT, IN cd_epi_controle INT, IN cd_funcionario INT,
    IN cd_unidade INT, IN fl_status VARCHAR(1), IN dt_inicio DATETIME, IN dt_final DATETIME)
BEGIN
    SELECT c.cd_epi_controle, c.cd_epi_almoxarifado, a.ds_epi, c.cd_funcionario, f.nm_funcionario,
           f.cd_unidade, u.nm_unidade, c.dt_retirada, c.dt_entrega, c.qtd_retirada, c.ca_item,
           c.fl_status, IF(c.fl_status = 'E', 'Emprestado', 'Devolvido') AS ds_status,
           c.cd_registro_biometrico, c.cd_user_cadm, c.ts_user_cadm, uc.nm_usuario AS nm_user_cadm,
           c.cd_user_manu, c.ts_user_manu, um.nm_usuario AS nm_user_manu
      FROM epi_controle c
      JOIN epi_almoxarifado a ON a.cd_epi_almoxarifado = c.cd_epi_almoxarifado
      JOIN funcionario f ON f.cd_funcionario = c.cd_funcionario
      LEFT JOIN unidade u ON u.cd_unidade = f.cd_unidade
      LEFT JOIN usuario uc ON uc.cd_usuario = c.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = c.cd_user_manu
     WHERE (cd_epi_controle IS NULL OR c.cd_epi_controle = cd_epi_controle)
       AND (funcao = 'K' OR ((cd_epi_almoxarifado IS NULL OR c.cd_epi_almoxarifado = cd_epi_almoxarifado)
       AND (cd_funcionario IS NULL OR c.cd_funcionario = cd_funcionario)
       AND (cd_unidade IS NULL OR f.cd_unidade = cd_unidade)
       AND (fl_status IS NULL OR c.fl_status = fl_status)
       AND (dt_inicio IS NULL OR c.dt_retirada >= dt_inicio)
       AND (dt_final IS NULL OR c.dt_retirada <= dt_final)))
     ORDER BY c.dt_retirada, c.cd_epi_controle;
END //

-- EpiControle.Save: "I" adds a handout, lent ("E") unless a status is sent; "U" changes the
-- fields it is sent and keeps the others.
CREATE OR REPLACE PROCEDURE s442m1(
    IN funcao VARCHAR(10), IN cd_epi_controle INT, IN cd_epi_almoxarifado INT, IN cd_funcionario INT,
    IN dt_retirada DATETIME, IN dt_entrega DATETIME, IN qtd_retirada INT, IN ca_item VARCHAR(20),
    IN cd_registro_biometrico INT, IN fl_status VARCHAR(1), IN cd_user_manu INT, IN ts_user_manu VARCHAR(19),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_alterados INT;
    IF funcao = 'I' THEN
        INSERT INTO epi_controle (cd_epi_almoxarifado, cd_funcionario, dt_retirada, dt_entrega, qtd_retirada,
                                  ca_item, fl_status, cd_registro_biometrico, cd_user_cadm, ts_user_cadm,
                                  cd_user_manu, ts_user_manu)
        VALUES (cd_epi_almoxarifado, cd_funcionario, COALESCE(dt_retirada, NOW()), dt_entrega, qtd_retirada,
                ca_item, COALESCE(fl_status, 'E'), cd_registro_biometrico, cd_user_manu, ts_user_manu,
                cd_user_manu, ts_user_manu);
        SET return_code = 200, return_msgm = 'Retirada registrada.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' THEN
        UPDATE epi_controle c
           SET c.cd_epi_almoxarifado = COALESCE(cd_epi_almoxarifado, c.cd_epi_almoxarifado),
               c.cd_funcionario = COALESCE(cd_funcionario, c.cd_funcionario),
               c.dt_retirada = COALESCE(dt_retirada, c.dt_retirada),
               c.dt_entrega = COALESCE(dt_entrega, c.dt_entrega),
               c.qtd_retirada = COALESCE(qtd_retirada, c.qtd_retirada),
               c.ca_item = COALESCE(ca_item, c.ca_item),
               c.fl_status = COALESCE(fl_status, c.fl_status),
               c.cd_registro_biometrico = COALESCE(cd_registro_biometrico, c.cd_registro_biometrico),
               c.cd_user_manu = cd_user_manu,
               c.ts_user_manu = ts_user_manu
         WHERE c.cd_epi_controle = cd_epi_controle;
        SET v_alterados = ROW_COUNT();
        SET return_code = IF(v_alterados > 0, 200, 404),
            return_msgm = IF(v_alterados > 0, 'Entrega registrada.', 'Registro não encontrado.'),
            return_id = cd_epi_controle;
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.', return_id = 0;
    END IF;
END //

DELIMITER ;
