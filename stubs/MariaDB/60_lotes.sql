-- Part of the stand-in for GarvoLin's SQL Server database, in MariaDB SQL, written from the
-- callers in GarvoLin.DAL: event schedules (EventoCronograma), toxicology exams and draws
-- (ExameToxicologico, ExameToxicologicoSorteio, SorteioToxicologico), eSocial event lots and
-- their queries (Lote, LoteEvento, LoteConsulta) and certificates (Certificado,
-- CertificadoNotaFiscal). Table-valued parameters arrive as JSON text (see ProvedorMariaDB.cs)
-- and are read with JSON_TABLE. Display names come by LEFT JOIN from the tables of the other
-- areas (grupo, empresa, unidade, setor, funcao: 20_empresas.sql; funcionario: garvolin.sql and
-- 30_funcionarios.sql; usuario, assinatura). Loaded by start.sh after garvolin.sql and the files
-- before it; it can be loaded again.

CREATE TABLE IF NOT EXISTS evento_cronograma (
    cd_evento_cronograma INT AUTO_INCREMENT PRIMARY KEY,
    cd_unidade INT NULL,
    cd_plano_acao INT NULL,
    nm_referencia VARCHAR(200) NULL,
    dt_evento DATETIME NULL,
    ds_descricao TEXT NULL,
    ds_local VARCHAR(200) NULL,
    ds_link VARCHAR(500) NULL,
    fl_mensageria CHAR(1) NULL,
    fl_status CHAR(1) NULL,
    nm_responsavel VARCHAR(200) NULL,
    fl_signatario_func CHAR(1) NULL,
    nm_signatario_adicional VARCHAR(200) NULL,
    nr_carga_horaria INT NULL,
    dt_conclusao_evento DATETIME NULL,
    dt_validade_treinamento DATETIME NULL,
    ds_conteudo TEXT NULL,
    fl_pcmso CHAR(1) NULL,
    fl_pgr CHAR(1) NULL,
    cd_user_cadm INT NULL, ts_user_cadm VARCHAR(30) NULL, cd_user_manu INT NULL, ts_user_manu VARCHAR(30) NULL
);

-- Attendance of one employee at an event (EventoCronograma.SaveFuncionarioEventoCronograma).
CREATE TABLE IF NOT EXISTS evento_cronograma_funcionario (
    cd_evento_cronograma INT NOT NULL,
    cd_funcionario INT NOT NULL,
    fl_participou CHAR(1) NULL,
    cd_user_manu INT NULL, ts_user_manu VARCHAR(30) NULL,
    PRIMARY KEY (cd_evento_cronograma, cd_funcionario)
);

CREATE TABLE IF NOT EXISTS exame_toxicologico_sorteio (
    cd_sorteio_exame_toxicologico INT AUTO_INCREMENT PRIMARY KEY,
    cd_unidade INT NULL,
    dt_sorteio DATETIME NULL,
    ds_descricao VARCHAR(500) NULL,
    fl_status CHAR(1) NULL,
    cd_user_cadm INT NULL, ts_user_cadm VARCHAR(30) NULL, cd_user_manu INT NULL, ts_user_manu VARCHAR(30) NULL
);

-- An employee drawn in an exame_toxicologico_sorteio has his exam here, with the draw's key.
CREATE TABLE IF NOT EXISTS exame_toxicologico (
    cd_exame_toxicologico INT AUTO_INCREMENT PRIMARY KEY,
    cd_funcionario INT NULL,
    cd_sorteio_exame_toxicologico INT NULL,
    dt_realizacao DATETIME NULL,
    fl_status CHAR(1) NULL,
    cd_user_cadm INT NULL, ts_user_cadm VARCHAR(30) NULL, cd_user_manu INT NULL, ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS sorteio_toxicologico (
    cd_sorteio_toxicologico INT AUTO_INCREMENT PRIMARY KEY,
    guid_sorteio_toxicologico CHAR(36) NOT NULL,
    cd_assinatura INT NULL,
    cd_tipo_sorteio INT NULL,
    nm_referencia VARCHAR(200) NULL,
    cd_grupo INT NULL,
    cd_empresa INT NULL,
    cd_unidade INT NULL,
    cd_setor INT NULL,
    cd_funcao INT NULL,
    arquivo LONGBLOB NULL,
    ds_mimetype VARCHAR(100) NULL,
    dt_sorteio DATETIME NULL,
    fl_status CHAR(1) NULL,
    cd_user_cadm INT NULL, ts_user_cadm VARCHAR(30) NULL, cd_user_manu INT NULL, ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS sorteio_toxicologico_funcionario (
    cd_sorteio_toxicologico_funcionario INT AUTO_INCREMENT PRIMARY KEY,
    cd_sorteio_toxicologico INT NOT NULL,
    cd_funcionario INT NOT NULL,
    cd_lotacao INT NULL,
    fl_status CHAR(1) NULL,
    ds_motivo_exclusao VARCHAR(500) NULL,
    cd_user_manu INT NULL, ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS lote (
    cd_lote INT AUTO_INCREMENT PRIMARY KEY,
    cd_assinatura INT NULL,
    cd_empresa INT NULL,
    empTpInsc INT NULL,
    empNrInsc VARCHAR(20) NULL,
    transTpInsc INT NULL,
    transNrInsc VARCHAR(20) NULL,
    cdResposta INT NULL,
    descResposta VARCHAR(500) NULL,
    nr_eventos INT NULL,
    dhRecepcao DATETIME NULL,
    versaoAplicativoRecp VARCHAR(50) NULL,
    versaoAplicativoPro VARCHAR(50) NULL,
    protocoloEnvio VARCHAR(100) NULL,
    dt_proxima_consulta DATETIME NULL,
    fl_status CHAR(1) NULL,
    fl_ambiente CHAR(1) NULL,
    dt_geracao_lote DATETIME NULL,
    xml_lote LONGTEXT NULL,
    xml_retorno_lote LONGTEXT NULL,
    cd_user_cadm INT NULL, ts_user_cadm VARCHAR(30) NULL, cd_user_manu INT NULL, ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS lote_evento (
    cd_evento INT AUTO_INCREMENT PRIMARY KEY,
    id_evento VARCHAR(50) NULL,
    cd_origem INT NULL,
    cd_evento_origem INT NULL,
    cd_lote INT NULL,
    cd_tipo_evento INT NULL,
    cdResposta INT NULL,
    descResposta VARCHAR(500) NULL,
    nrRecibo VARCHAR(50) NULL,
    fl_status CHAR(1) NULL,
    xml_evento LONGTEXT NULL,
    cd_user_cadm INT NULL, ts_user_cadm VARCHAR(30) NULL, cd_user_manu INT NULL, ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS lote_ocorrencia (
    cd_lote_ocorrencia INT AUTO_INCREMENT PRIMARY KEY,
    cd_lote INT NOT NULL,
    codigo INT NULL,
    descricao VARCHAR(1000) NULL,
    tipo INT NULL,
    localizacao VARCHAR(500) NULL
);

CREATE TABLE IF NOT EXISTS lote_consulta (
    cd_lote_consulta INT AUTO_INCREMENT PRIMARY KEY,
    cd_lote INT NULL,
    cd_assinatura INT NULL,
    cd_empresa INT NULL,
    cdResposta INT NULL,
    descResposta VARCHAR(500) NULL,
    dhRecepcao DATETIME NULL,
    versaoAplicativoRecp VARCHAR(50) NULL,
    versaoAplicativoPro VARCHAR(50) NULL,
    protocoloEnvio VARCHAR(100) NULL,
    fl_status CHAR(1) NULL,
    fl_ambiente CHAR(1) NULL,
    xml_resposta LONGTEXT NULL,
    cd_user_cadm INT NULL, ts_user_cadm VARCHAR(30) NULL, cd_user_manu INT NULL, ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS lote_consulta_ocorrencia (
    cd_lote_consulta_ocorrencia INT AUTO_INCREMENT PRIMARY KEY,
    cd_lote_consulta INT NOT NULL,
    codigo INT NULL,
    descricao VARCHAR(1000) NULL,
    tipo INT NULL,
    localizacao VARCHAR(500) NULL
);

CREATE TABLE IF NOT EXISTS lote_consulta_evento_ocorrencia (
    cd_consulta_evento_ocorrencia INT AUTO_INCREMENT PRIMARY KEY,
    cd_lote_consulta INT NOT NULL,
    cd_lote INT NULL,
    cd_evento INT NULL,
    codigo INT NULL,
    descricao VARCHAR(1000) NULL,
    tipo INT NULL,
    localizacao VARCHAR(500) NULL
);

-- Status codes of the lots (the "CS" combo of Lote).
CREATE TABLE IF NOT EXISTS lote_status (
    fl_status CHAR(1) PRIMARY KEY,
    ds_status VARCHAR(60) NOT NULL
);

CREATE TABLE IF NOT EXISTS certificado (
    cd_certificado INT AUTO_INCREMENT PRIMARY KEY,
    cd_assinatura INT NULL,
    cd_usuario INT NULL,
    cd_senha VARCHAR(200) NULL,
    nm_referencia VARCHAR(200) NULL,
    nr_documento VARCHAR(20) NULL,
    cd_tipo_documento INT NULL,
    arquivo LONGBLOB NULL,
    assinatura_certificado LONGBLOB NULL,
    dt_validade DATETIME NULL,
    fl_status CHAR(1) NULL,
    fl_exclusivo_usuario CHAR(1) NULL,
    fl_transmissao_eSocial CHAR(1) NULL,
    fl_assinar_documento CHAR(1) NULL,
    cd_user_cadm INT NULL, ts_user_cadm VARCHAR(30) NULL, cd_user_manu INT NULL, ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS certificado_empresa (
    cd_certificado_empresa INT AUTO_INCREMENT PRIMARY KEY,
    cd_certificado INT NOT NULL,
    cd_empresa INT NOT NULL,
    cd_assinatura INT NULL,
    cd_user_manu INT NULL, ts_user_manu VARCHAR(30) NULL
);

CREATE TABLE IF NOT EXISTS certificado_nota_fiscal (
    cd_certificado_nota_fiscal INT AUTO_INCREMENT PRIMARY KEY,
    cd_senha VARCHAR(200) NULL,
    nm_referencia VARCHAR(200) NULL,
    nr_cnpj VARCHAR(20) NULL,
    arquivo LONGBLOB NULL,
    dt_validade DATETIME NULL,
    fl_status CHAR(1) NULL,
    cd_user_cadm INT NULL, ts_user_cadm VARCHAR(30) NULL, cd_user_manu INT NULL, ts_user_manu VARCHAR(30) NULL
);

DELIMITER //

-- EventoCronograma.Save: "I" adds an event, "U" changes the fields it is sent. With
-- cd_funcionario (SaveFuncionarioEventoCronograma, "I" or "U") it records that employee's
-- attendance (fl_participou) at the event.
CREATE OR REPLACE PROCEDURE s140m1(
    IN funcao VARCHAR(10), IN cd_evento_cronograma INT, IN cd_unidade INT, IN cd_funcionario INT,
    IN fl_participou VARCHAR(1), IN dt_evento DATETIME, IN fl_mensageria VARCHAR(1), IN fl_status VARCHAR(1),
    IN nm_referencia VARCHAR(200), IN ds_descricao TEXT, IN ds_local VARCHAR(200), IN ds_link VARCHAR(500),
    IN nm_responsavel VARCHAR(200), IN nm_signatario_adicional VARCHAR(200), IN ds_conteudo TEXT,
    IN nr_carga_horaria INT, IN dt_conclusao_evento DATETIME, IN dt_validade_treinamento DATETIME,
    IN fl_signatario_func VARCHAR(1), IN fl_pcmso VARCHAR(1), IN fl_pgr VARCHAR(1),
    IN cd_user_manu INT, IN ts_user_manu VARCHAR(30),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    SET return_code = 200, return_id = COALESCE(cd_evento_cronograma, 0);
    IF COALESCE(funcao, '') NOT IN ('I', 'U') THEN
        SET return_code = 400, return_msgm = 'Função inválida.';
    ELSEIF cd_funcionario IS NOT NULL THEN
        IF NOT EXISTS (SELECT 1 FROM evento_cronograma e WHERE e.cd_evento_cronograma = cd_evento_cronograma) THEN
            SET return_code = 404, return_msgm = 'Registro não encontrado.';
        ELSE
            INSERT INTO evento_cronograma_funcionario (cd_evento_cronograma, cd_funcionario, fl_participou, cd_user_manu, ts_user_manu)
            VALUES (cd_evento_cronograma, cd_funcionario, fl_participou, cd_user_manu, ts_user_manu)
            ON DUPLICATE KEY UPDATE fl_participou = VALUES(fl_participou), cd_user_manu = VALUES(cd_user_manu), ts_user_manu = VALUES(ts_user_manu);
            SET return_msgm = 'Participação registrada.';
        END IF;
    ELSEIF funcao = 'I' THEN
        INSERT INTO evento_cronograma (cd_unidade, dt_evento, fl_mensageria, fl_status, nm_referencia, ds_descricao, ds_local,
            ds_link, nm_responsavel, nm_signatario_adicional, ds_conteudo, nr_carga_horaria, dt_conclusao_evento,
            dt_validade_treinamento, fl_signatario_func, fl_pcmso, fl_pgr, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_unidade, dt_evento, fl_mensageria, COALESCE(fl_status, 'A'), nm_referencia, ds_descricao, ds_local,
            ds_link, nm_responsavel, nm_signatario_adicional, ds_conteudo, nr_carga_horaria, dt_conclusao_evento,
            dt_validade_treinamento, COALESCE(fl_signatario_func, 'N'), COALESCE(fl_pcmso, 'N'), COALESCE(fl_pgr, 'N'),
            cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu);
        SET return_msgm = 'Evento incluído.', return_id = LAST_INSERT_ID();
    ELSE
        UPDATE evento_cronograma e
           SET e.cd_unidade = COALESCE(cd_unidade, e.cd_unidade), e.dt_evento = COALESCE(dt_evento, e.dt_evento),
               e.fl_mensageria = COALESCE(fl_mensageria, e.fl_mensageria), e.fl_status = COALESCE(fl_status, e.fl_status),
               e.nm_referencia = COALESCE(nm_referencia, e.nm_referencia), e.ds_descricao = COALESCE(ds_descricao, e.ds_descricao),
               e.ds_local = COALESCE(ds_local, e.ds_local), e.ds_link = COALESCE(ds_link, e.ds_link),
               e.nm_responsavel = COALESCE(nm_responsavel, e.nm_responsavel),
               e.nm_signatario_adicional = COALESCE(nm_signatario_adicional, e.nm_signatario_adicional),
               e.ds_conteudo = COALESCE(ds_conteudo, e.ds_conteudo), e.nr_carga_horaria = COALESCE(nr_carga_horaria, e.nr_carga_horaria),
               e.dt_conclusao_evento = COALESCE(dt_conclusao_evento, e.dt_conclusao_evento),
               e.dt_validade_treinamento = COALESCE(dt_validade_treinamento, e.dt_validade_treinamento),
               e.fl_signatario_func = COALESCE(fl_signatario_func, e.fl_signatario_func),
               e.fl_pcmso = COALESCE(fl_pcmso, e.fl_pcmso), e.fl_pgr = COALESCE(fl_pgr, e.fl_pgr),
               e.cd_user_manu = cd_user_manu, e.ts_user_manu = ts_user_manu
         WHERE e.cd_evento_cronograma = cd_evento_cronograma;
        SET return_code = IF(ROW_COUNT() > 0, 200, 404);
        SET return_msgm = IF(return_code = 200, 'Evento alterado.', 'Registro não encontrado.');
    END IF;
END //

-- EventoCronograma: "S" lists events by filter (a date range with dt_evento_inicio/fim), "K"
-- gives one; then their employees. EventoCronogramaAgrupado: "SD" counts the events per date.
CREATE OR REPLACE PROCEDURE s140w1(
    IN funcao VARCHAR(10), IN cd_evento_cronograma INT, IN cd_plano_acao INT, IN cd_unidade INT,
    IN cd_empresa INT, IN nm_referencia VARCHAR(200), IN fl_status VARCHAR(1), IN dt_evento DATETIME,
    IN dt_evento_inicio DATETIME, IN dt_evento_fim DATETIME, IN cd_assinatura INT)
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmp_evento AS
    SELECT e.cd_evento_cronograma, un.cd_empresa, e.cd_unidade, un.nm_unidade, e.cd_plano_acao, e.nm_referencia, e.dt_evento,
           e.ds_descricao, e.ds_local, e.ds_link, e.fl_mensageria, e.fl_status, e.nm_responsavel, e.fl_signatario_func,
           e.nm_signatario_adicional, e.nr_carga_horaria, e.dt_conclusao_evento, e.dt_validade_treinamento,
           e.ds_conteudo, e.fl_pcmso, e.fl_pgr, e.cd_user_cadm, e.ts_user_cadm, uc.nm_usuario AS nm_user_cadm,
           e.cd_user_manu, e.ts_user_manu, um.nm_usuario AS nm_user_manu,
           (SELECT COUNT(*) FROM evento_cronograma_funcionario x WHERE x.cd_evento_cronograma = e.cd_evento_cronograma) AS nr_funcionario
      FROM evento_cronograma e
      LEFT JOIN unidade un ON un.cd_unidade = e.cd_unidade
      LEFT JOIN usuario uc ON uc.cd_usuario = e.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = e.cd_user_manu
     WHERE (cd_evento_cronograma IS NULL OR e.cd_evento_cronograma = cd_evento_cronograma)
       AND (funcao = 'K' OR ((cd_plano_acao IS NULL OR e.cd_plano_acao = cd_plano_acao)
       AND (cd_unidade IS NULL OR e.cd_unidade = cd_unidade)
       AND (cd_empresa IS NULL OR un.cd_empresa = cd_empresa)
       AND (cd_assinatura IS NULL OR un.cd_assinatura = cd_assinatura)
       AND (nm_referencia IS NULL OR e.nm_referencia LIKE CONCAT('%', nm_referencia, '%'))
       AND (fl_status IS NULL OR e.fl_status = fl_status)
       AND (dt_evento IS NULL OR DATE(e.dt_evento) = DATE(dt_evento))
       AND (dt_evento_inicio IS NULL OR e.dt_evento >= dt_evento_inicio)
       AND (dt_evento_fim IS NULL OR e.dt_evento <= dt_evento_fim)));

    IF funcao = 'SD' THEN
        SELECT t.cd_empresa, t.cd_unidade, CAST(t.dt_evento AS DATE) AS dt_evento, t.fl_status, COUNT(*) AS nr_eventos_data
          FROM tmp_evento t
         GROUP BY t.cd_empresa, t.cd_unidade, CAST(t.dt_evento AS DATE), t.fl_status
         ORDER BY 2, 3;
    ELSE
        SELECT * FROM tmp_evento t ORDER BY t.dt_evento, t.cd_evento_cronograma;
        SELECT x.cd_evento_cronograma, x.cd_funcionario, f.nm_funcionario, f.nr_matricula, x.fl_participou
          FROM evento_cronograma_funcionario x
          JOIN tmp_evento t ON t.cd_evento_cronograma = x.cd_evento_cronograma
          LEFT JOIN funcionario f ON f.cd_funcionario = x.cd_funcionario
         ORDER BY x.cd_evento_cronograma, f.nm_funcionario;
    END IF;
    DROP TEMPORARY TABLE tmp_evento;
END //

-- ExameToxicologico.Save: "I" adds an employee's exam, "U" changes its date and status.
CREATE OR REPLACE PROCEDURE s340m1(
    IN funcao VARCHAR(10), IN cd_exame_toxicologico INT, IN cd_funcionario INT, IN dt_realizacao DATETIME,
    IN fl_status VARCHAR(1), IN cd_user_manu INT, IN ts_user_manu VARCHAR(30),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    SET return_code = 200, return_id = COALESCE(cd_exame_toxicologico, 0);
    IF funcao = 'I' THEN
        INSERT INTO exame_toxicologico (cd_funcionario, dt_realizacao, fl_status, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_funcionario, dt_realizacao, COALESCE(fl_status, 'A'), cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu);
        SET return_msgm = 'Exame incluído.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' THEN
        UPDATE exame_toxicologico x
           SET x.cd_funcionario = COALESCE(cd_funcionario, x.cd_funcionario), x.dt_realizacao = COALESCE(dt_realizacao, x.dt_realizacao),
               x.fl_status = COALESCE(fl_status, x.fl_status), x.cd_user_manu = cd_user_manu, x.ts_user_manu = ts_user_manu
         WHERE x.cd_exame_toxicologico = cd_exame_toxicologico;
        SET return_code = IF(ROW_COUNT() > 0, 200, 404);
        SET return_msgm = IF(return_code = 200, 'Exame alterado.', 'Registro não encontrado.');
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;
END //

-- ExameToxicologico: "S" lists exams by filter (dt_inicio/dt_fim bound dt_realizacao), "K" gives
-- one; then the draws they belong to.
CREATE OR REPLACE PROCEDURE s340w1(
    IN funcao VARCHAR(10), IN cd_exame_toxicologico INT, IN cd_unidade INT, IN cd_empresa INT,
    IN fl_status VARCHAR(1), IN dt_realizacao DATETIME, IN dt_inicio DATETIME, IN dt_fim DATETIME)
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmp_exame AS
    SELECT x.cd_exame_toxicologico, x.cd_funcionario, un.cd_empresa, f.cd_unidade, x.cd_sorteio_exame_toxicologico, x.dt_realizacao,
           x.fl_status, x.cd_user_cadm, x.ts_user_cadm, uc.nm_usuario AS nm_user_cadm, x.cd_user_manu, x.ts_user_manu,
           um.nm_usuario AS nm_user_manu
      FROM exame_toxicologico x
      LEFT JOIN funcionario f ON f.cd_funcionario = x.cd_funcionario
      LEFT JOIN unidade un ON un.cd_unidade = f.cd_unidade
      LEFT JOIN usuario uc ON uc.cd_usuario = x.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = x.cd_user_manu
     WHERE (cd_exame_toxicologico IS NULL OR x.cd_exame_toxicologico = cd_exame_toxicologico)
       AND (funcao = 'K' OR ((cd_unidade IS NULL OR f.cd_unidade = cd_unidade)
       AND (cd_empresa IS NULL OR un.cd_empresa = cd_empresa)
       AND (fl_status IS NULL OR x.fl_status = fl_status)
       AND (dt_realizacao IS NULL OR DATE(x.dt_realizacao) = DATE(dt_realizacao))
       AND (dt_inicio IS NULL OR x.dt_realizacao >= dt_inicio)
       AND (dt_fim IS NULL OR x.dt_realizacao <= dt_fim)));

    SELECT * FROM tmp_exame t ORDER BY t.cd_exame_toxicologico;
    SELECT s.cd_sorteio_exame_toxicologico, un.cd_empresa, em.nm_razao_social AS nm_empresa, s.cd_unidade, un.nm_unidade,
           s.dt_sorteio, s.ds_descricao, s.fl_status, s.cd_user_cadm, s.ts_user_cadm, uc.nm_usuario AS nm_user_cadm,
           s.cd_user_manu, s.ts_user_manu, um.nm_usuario AS nm_user_manu
      FROM exame_toxicologico_sorteio s
      LEFT JOIN unidade un ON un.cd_unidade = s.cd_unidade
      LEFT JOIN empresa em ON em.cd_empresa = un.cd_empresa
      LEFT JOIN usuario uc ON uc.cd_usuario = s.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = s.cd_user_manu
     WHERE s.cd_sorteio_exame_toxicologico IN (SELECT t.cd_sorteio_exame_toxicologico FROM tmp_exame t);
    DROP TEMPORARY TABLE tmp_exame;
END //

-- ExameToxicologicoSorteio.Save: "I" adds a draw, "U" changes it. With cd_funcionario
-- (SaveFuncionarioExameToxicologicoSorteio, "I") the employee is drawn: his exam joins the draw.
CREATE OR REPLACE PROCEDURE s344m1(
    IN funcao VARCHAR(10), IN cd_sorteio_exame_toxicologico INT, IN cd_funcionario INT, IN cd_unidade INT,
    IN dt_sorteio DATETIME, IN fl_status VARCHAR(1), IN ds_descricao VARCHAR(500),
    IN cd_user_manu INT, IN ts_user_manu VARCHAR(30),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    SET return_code = 200, return_id = COALESCE(cd_sorteio_exame_toxicologico, 0);
    IF COALESCE(funcao, '') NOT IN ('I', 'U') THEN
        SET return_code = 400, return_msgm = 'Função inválida.';
    ELSEIF cd_funcionario IS NOT NULL THEN
        IF NOT EXISTS (SELECT 1 FROM exame_toxicologico_sorteio s WHERE s.cd_sorteio_exame_toxicologico = cd_sorteio_exame_toxicologico) THEN
            SET return_code = 404, return_msgm = 'Registro não encontrado.';
        ELSE
            INSERT INTO exame_toxicologico (cd_funcionario, cd_sorteio_exame_toxicologico, fl_status, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
            SELECT cd_funcionario, cd_sorteio_exame_toxicologico, 'A', cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu
             WHERE NOT EXISTS (SELECT 1 FROM exame_toxicologico x WHERE x.cd_funcionario = cd_funcionario
                                  AND x.cd_sorteio_exame_toxicologico = cd_sorteio_exame_toxicologico);
            SET return_msgm = 'Funcionário sorteado.', return_id = (SELECT MAX(x.cd_exame_toxicologico) FROM exame_toxicologico x
                WHERE x.cd_funcionario = cd_funcionario AND x.cd_sorteio_exame_toxicologico = cd_sorteio_exame_toxicologico);
        END IF;
    ELSEIF funcao = 'I' THEN
        INSERT INTO exame_toxicologico_sorteio (cd_unidade, dt_sorteio, ds_descricao, fl_status, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_unidade, COALESCE(dt_sorteio, NOW()), ds_descricao, COALESCE(fl_status, 'A'), cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu);
        SET return_msgm = 'Sorteio incluído.', return_id = LAST_INSERT_ID();
    ELSE
        UPDATE exame_toxicologico_sorteio s
           SET s.cd_unidade = COALESCE(cd_unidade, s.cd_unidade), s.dt_sorteio = COALESCE(dt_sorteio, s.dt_sorteio),
               s.ds_descricao = COALESCE(ds_descricao, s.ds_descricao), s.fl_status = COALESCE(fl_status, s.fl_status),
               s.cd_user_manu = cd_user_manu, s.ts_user_manu = ts_user_manu
         WHERE s.cd_sorteio_exame_toxicologico = cd_sorteio_exame_toxicologico;
        SET return_code = IF(ROW_COUNT() > 0, 200, 404);
        SET return_msgm = IF(return_code = 200, 'Sorteio alterado.', 'Registro não encontrado.');
    END IF;
END //

-- ExameToxicologicoSorteio: "S" lists draws by filter, "K" gives one; then their employees.
CREATE OR REPLACE PROCEDURE s344w1(
    IN funcao VARCHAR(10), IN cd_sorteio_exame_toxicologico INT, IN cd_unidade INT, IN cd_empresa INT,
    IN fl_status VARCHAR(1), IN dt_sorteio DATETIME)
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmp_sorteio AS
    SELECT s.cd_sorteio_exame_toxicologico, un.cd_empresa, em.nm_razao_social AS nm_empresa, s.cd_unidade, un.nm_unidade,
           s.dt_sorteio, s.ds_descricao, s.fl_status, s.cd_user_cadm, s.ts_user_cadm, uc.nm_usuario AS nm_user_cadm, s.cd_user_manu, s.ts_user_manu, um.nm_usuario AS nm_user_manu,
           (SELECT COUNT(*) FROM exame_toxicologico x WHERE x.cd_sorteio_exame_toxicologico = s.cd_sorteio_exame_toxicologico) AS nr_funcionario
      FROM exame_toxicologico_sorteio s
      LEFT JOIN unidade un ON un.cd_unidade = s.cd_unidade
      LEFT JOIN empresa em ON em.cd_empresa = un.cd_empresa
      LEFT JOIN usuario uc ON uc.cd_usuario = s.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = s.cd_user_manu
     WHERE (cd_sorteio_exame_toxicologico IS NULL OR s.cd_sorteio_exame_toxicologico = cd_sorteio_exame_toxicologico)
       AND (funcao = 'K' OR ((cd_unidade IS NULL OR s.cd_unidade = cd_unidade)
       AND (cd_empresa IS NULL OR un.cd_empresa = cd_empresa)
       AND (fl_status IS NULL OR s.fl_status = fl_status)
       AND (dt_sorteio IS NULL OR DATE(s.dt_sorteio) = DATE(dt_sorteio))));

    SELECT * FROM tmp_sorteio t ORDER BY t.dt_sorteio, t.cd_sorteio_exame_toxicologico;
    SELECT x.cd_sorteio_exame_toxicologico, x.cd_funcionario, f.nm_funcionario, f.nr_matricula, f.cd_unidade
      FROM exame_toxicologico x
      JOIN tmp_sorteio t ON t.cd_sorteio_exame_toxicologico = x.cd_sorteio_exame_toxicologico
      LEFT JOIN funcionario f ON f.cd_funcionario = x.cd_funcionario
     ORDER BY x.cd_sorteio_exame_toxicologico, f.nm_funcionario;
    DROP TEMPORARY TABLE tmp_sorteio;
END //

-- SorteioToxicologico.Save: "I" adds a draw (with a new guid, given back in request_id), "U"
-- changes the fields it is sent. The rows of tabela_sorteio_toxicologico_funcionario are the
-- drawn employees: fl_acao "D" removes the row of its key, a row with a key changes its status
-- and exclusion reason, a row without one is added.
CREATE OR REPLACE PROCEDURE s520m1(
    IN funcao VARCHAR(10), IN cd_sorteio_toxicologico INT, IN cd_assinatura INT, IN cd_tipo_sorteio INT,
    IN nm_referencia VARCHAR(200), IN cd_grupo INT, IN cd_empresa INT, IN cd_unidade INT, IN cd_setor INT,
    IN cd_funcao INT, IN arquivo LONGBLOB, IN ds_mimetype VARCHAR(100), IN dt_sorteio DATETIME, IN fl_status VARCHAR(1),
    IN tabela_sorteio_toxicologico_funcionario LONGTEXT, IN cd_user_manu INT, IN ts_user_manu VARCHAR(30),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT, OUT request_id CHAR(36))
BEGIN
    DECLARE v_id INT DEFAULT cd_sorteio_toxicologico;
    SET return_code = 200, return_id = COALESCE(v_id, 0);
    IF funcao = 'I' THEN
        INSERT INTO sorteio_toxicologico (guid_sorteio_toxicologico, cd_assinatura, cd_tipo_sorteio, nm_referencia, cd_grupo,
            cd_empresa, cd_unidade, cd_setor, cd_funcao, arquivo, ds_mimetype, dt_sorteio, fl_status,
            cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (UUID(), cd_assinatura, cd_tipo_sorteio, nm_referencia, cd_grupo, cd_empresa, cd_unidade, cd_setor, cd_funcao,
            arquivo, ds_mimetype, COALESCE(dt_sorteio, NOW()), COALESCE(fl_status, 'A'),
            cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu);
        SET v_id = LAST_INSERT_ID(), return_msgm = 'Sorteio incluído.', return_id = v_id;
    ELSEIF funcao = 'U' THEN
        UPDATE sorteio_toxicologico s
           SET s.cd_assinatura = COALESCE(cd_assinatura, s.cd_assinatura), s.cd_tipo_sorteio = COALESCE(cd_tipo_sorteio, s.cd_tipo_sorteio),
               s.nm_referencia = COALESCE(nm_referencia, s.nm_referencia), s.cd_grupo = COALESCE(cd_grupo, s.cd_grupo),
               s.cd_empresa = COALESCE(cd_empresa, s.cd_empresa), s.cd_unidade = COALESCE(cd_unidade, s.cd_unidade),
               s.cd_setor = COALESCE(cd_setor, s.cd_setor), s.cd_funcao = COALESCE(cd_funcao, s.cd_funcao),
               s.arquivo = COALESCE(arquivo, s.arquivo), s.ds_mimetype = COALESCE(ds_mimetype, s.ds_mimetype),
               s.dt_sorteio = COALESCE(dt_sorteio, s.dt_sorteio), s.fl_status = COALESCE(fl_status, s.fl_status),
               s.cd_user_manu = cd_user_manu, s.ts_user_manu = ts_user_manu
         WHERE s.cd_sorteio_toxicologico = v_id;
        IF ROW_COUNT() = 0 AND NOT EXISTS (SELECT 1 FROM sorteio_toxicologico s WHERE s.cd_sorteio_toxicologico = v_id) THEN
            SET return_code = 404, return_msgm = 'Registro não encontrado.';
        ELSE
            SET return_msgm = 'Sorteio alterado.';
        END IF;
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;

    IF return_code = 200 THEN
        CREATE OR REPLACE TEMPORARY TABLE tmp_funcionario AS
        SELECT * FROM JSON_TABLE(COALESCE(tabela_sorteio_toxicologico_funcionario, '[]'), '$[*]' COLUMNS (
            cd_sorteio_toxicologico_funcionario INT PATH '$.cd_sorteio_toxicologico_funcionario',
            cd_funcionario INT PATH '$.cd_funcionario', cd_lotacao INT PATH '$.cd_lotacao',
            fl_status VARCHAR(1) PATH '$.fl_status', ds_motivo_exclusao VARCHAR(500) PATH '$.ds_motivo_exclusao',
            fl_acao VARCHAR(1) PATH '$.fl_acao')) j;
        DELETE f FROM sorteio_toxicologico_funcionario f JOIN tmp_funcionario j
            ON j.cd_sorteio_toxicologico_funcionario = f.cd_sorteio_toxicologico_funcionario
         WHERE j.fl_acao = 'D' AND f.cd_sorteio_toxicologico = v_id;
        UPDATE sorteio_toxicologico_funcionario f JOIN tmp_funcionario j
            ON j.cd_sorteio_toxicologico_funcionario = f.cd_sorteio_toxicologico_funcionario
           SET f.fl_status = COALESCE(j.fl_status, f.fl_status), f.ds_motivo_exclusao = COALESCE(j.ds_motivo_exclusao, f.ds_motivo_exclusao),
               f.cd_user_manu = cd_user_manu, f.ts_user_manu = ts_user_manu
         WHERE f.cd_sorteio_toxicologico = v_id;
        INSERT INTO sorteio_toxicologico_funcionario (cd_sorteio_toxicologico, cd_funcionario, cd_lotacao, fl_status, ds_motivo_exclusao, cd_user_manu, ts_user_manu)
        SELECT v_id, j.cd_funcionario, j.cd_lotacao, COALESCE(j.fl_status, 'A'), j.ds_motivo_exclusao, cd_user_manu, ts_user_manu
          FROM tmp_funcionario j
         WHERE COALESCE(j.cd_sorteio_toxicologico_funcionario, 0) = 0 AND COALESCE(j.fl_acao, 'I') <> 'D';
        DROP TEMPORARY TABLE tmp_funcionario;
    END IF;
    SET request_id = (SELECT s.guid_sorteio_toxicologico FROM sorteio_toxicologico s WHERE s.cd_sorteio_toxicologico = v_id);
    SET request_id = COALESCE(request_id, '00000000-0000-0000-0000-000000000000');
END //

-- SorteioToxicologico: "S" lists draws by filter (dt_inicio/dt_fim bound dt_sorteio), "K" gives
-- the draw of the key or guid (with cd_funcionario, only when that employee was drawn, and only
-- his row); then the drawn employees.
CREATE OR REPLACE PROCEDURE s520w1(
    IN funcao VARCHAR(10), IN cd_sorteio_toxicologico INT, IN guid_sorteio_toxicologico CHAR(36), IN cd_funcionario INT,
    IN cd_assinatura INT, IN cd_empresa INT, IN cd_unidade INT, IN nm_referencia VARCHAR(200), IN fl_status VARCHAR(1),
    IN dt_inicio DATETIME, IN dt_fim DATETIME)
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmp_sorteio AS
    SELECT s.cd_sorteio_toxicologico, s.guid_sorteio_toxicologico, s.cd_assinatura, s.cd_tipo_sorteio, s.nm_referencia,
           s.cd_grupo, g.nm_grupo, s.cd_empresa, em.nm_razao_social AS nm_empresa, s.cd_unidade, un.nm_unidade,
           s.cd_setor, se.nm_setor, s.cd_funcao, fu.nm_funcao, s.arquivo, s.ds_mimetype,
           s.dt_sorteio, s.fl_status, s.cd_user_cadm, s.ts_user_cadm, uc.nm_usuario AS nm_user_cadm,
           s.cd_user_manu, s.ts_user_manu, um.nm_usuario AS nm_user_manu,
           (SELECT COUNT(*) FROM sorteio_toxicologico_funcionario x WHERE x.cd_sorteio_toxicologico = s.cd_sorteio_toxicologico) AS nr_funcionarios
      FROM sorteio_toxicologico s
      LEFT JOIN grupo g ON g.cd_grupo = s.cd_grupo
      LEFT JOIN empresa em ON em.cd_empresa = s.cd_empresa
      LEFT JOIN unidade un ON un.cd_unidade = s.cd_unidade
      LEFT JOIN setor se ON se.cd_setor = s.cd_setor
      LEFT JOIN funcao fu ON fu.cd_funcao = s.cd_funcao
      LEFT JOIN usuario uc ON uc.cd_usuario = s.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = s.cd_user_manu
     WHERE IF(funcao = 'K',
              (cd_sorteio_toxicologico IS NOT NULL OR guid_sorteio_toxicologico IS NOT NULL)
              AND (cd_sorteio_toxicologico IS NULL OR s.cd_sorteio_toxicologico = cd_sorteio_toxicologico)
              AND (guid_sorteio_toxicologico IS NULL OR s.guid_sorteio_toxicologico = guid_sorteio_toxicologico)
              AND (cd_funcionario IS NULL OR EXISTS (SELECT 1 FROM sorteio_toxicologico_funcionario x
                    WHERE x.cd_sorteio_toxicologico = s.cd_sorteio_toxicologico AND x.cd_funcionario = cd_funcionario)),
              (cd_assinatura IS NULL OR s.cd_assinatura = cd_assinatura)
              AND (cd_empresa IS NULL OR s.cd_empresa = cd_empresa)
              AND (cd_unidade IS NULL OR s.cd_unidade = cd_unidade)
              AND (nm_referencia IS NULL OR s.nm_referencia LIKE CONCAT('%', nm_referencia, '%'))
              AND (fl_status IS NULL OR s.fl_status = fl_status)
              AND (dt_inicio IS NULL OR s.dt_sorteio >= dt_inicio)
              AND (dt_fim IS NULL OR s.dt_sorteio <= dt_fim));

    SELECT * FROM tmp_sorteio t ORDER BY t.dt_sorteio, t.cd_sorteio_toxicologico;
    SELECT x.cd_sorteio_toxicologico_funcionario, x.cd_sorteio_toxicologico, x.cd_funcionario, f.nm_funcionario,
           f.nr_matricula, f.nr_cpf, x.cd_lotacao, fu.nm_funcao, x.fl_status, x.ds_motivo_exclusao, x.cd_user_manu, x.ts_user_manu,
           um.nm_usuario AS nm_user_manu
      FROM sorteio_toxicologico_funcionario x
      JOIN tmp_sorteio t ON t.cd_sorteio_toxicologico = x.cd_sorteio_toxicologico
      LEFT JOIN funcionario f ON f.cd_funcionario = x.cd_funcionario
      LEFT JOIN funcao fu ON fu.cd_funcao = f.cd_funcao
      LEFT JOIN usuario um ON um.cd_usuario = x.cd_user_manu
     WHERE funcao <> 'K' OR cd_funcionario IS NULL OR x.cd_funcionario = cd_funcionario
     ORDER BY x.cd_sorteio_toxicologico, f.nm_funcionario;
    DROP TEMPORARY TABLE tmp_sorteio;
END //

-- Lote.Save: "I" adds a lot (generated now), "U" changes the fields it is sent. The rows of
-- tabela_lote_eventos join the lot (a row with cd_evento moves that event into it and changes
-- what it is sent; one without is added); those of tabela_lote_ocorrencias are added to it.
-- dt_inicio and dt_final are filters of the readers and are not stored.
CREATE OR REPLACE PROCEDURE s450m1(
    IN funcao VARCHAR(10), IN cd_lote INT, IN cd_assinatura INT, IN cd_empresa INT, IN empTpInsc INT,
    IN empNrInsc VARCHAR(20), IN transTpInsc INT, IN transNrInsc VARCHAR(20), IN cdResposta INT, IN nr_eventos INT,
    IN descResposta VARCHAR(500), IN dhRecepcao DATETIME, IN versaoAplicativoRecp VARCHAR(50),
    IN versaoAplicativoPro VARCHAR(50), IN protocoloEnvio VARCHAR(100), IN dt_proxima_consulta DATETIME,
    IN fl_status VARCHAR(1), IN fl_ambiente VARCHAR(1), IN xml_lote LONGTEXT, IN xml_retorno_lote LONGTEXT,
    IN tabela_lote_eventos LONGTEXT, IN tabela_lote_ocorrencias LONGTEXT, IN dt_inicio DATETIME, IN dt_final DATETIME,
    IN cd_user_manu INT, IN ts_user_manu VARCHAR(30),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_id INT DEFAULT cd_lote;
    SET return_code = 200, return_id = COALESCE(v_id, 0);
    IF funcao = 'I' THEN
        INSERT INTO lote (cd_assinatura, cd_empresa, empTpInsc, empNrInsc, transTpInsc, transNrInsc, cdResposta, descResposta,
            nr_eventos, dhRecepcao, versaoAplicativoRecp, versaoAplicativoPro, protocoloEnvio, dt_proxima_consulta, fl_status,
            fl_ambiente, dt_geracao_lote, xml_lote, xml_retorno_lote, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_assinatura, cd_empresa, empTpInsc, empNrInsc, transTpInsc, transNrInsc, cdResposta, descResposta,
            nr_eventos, dhRecepcao, versaoAplicativoRecp, versaoAplicativoPro, protocoloEnvio, dt_proxima_consulta,
            COALESCE(fl_status, 'G'), fl_ambiente, NOW(), xml_lote, xml_retorno_lote, cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu);
        SET v_id = LAST_INSERT_ID(), return_msgm = 'Lote incluído.', return_id = v_id;
    ELSEIF funcao = 'U' THEN
        UPDATE lote l
           SET l.cd_assinatura = COALESCE(cd_assinatura, l.cd_assinatura), l.cd_empresa = COALESCE(cd_empresa, l.cd_empresa),
               l.empTpInsc = COALESCE(empTpInsc, l.empTpInsc), l.empNrInsc = COALESCE(empNrInsc, l.empNrInsc),
               l.transTpInsc = COALESCE(transTpInsc, l.transTpInsc), l.transNrInsc = COALESCE(transNrInsc, l.transNrInsc),
               l.cdResposta = COALESCE(cdResposta, l.cdResposta), l.descResposta = COALESCE(descResposta, l.descResposta),
               l.nr_eventos = COALESCE(nr_eventos, l.nr_eventos), l.dhRecepcao = COALESCE(dhRecepcao, l.dhRecepcao),
               l.versaoAplicativoRecp = COALESCE(versaoAplicativoRecp, l.versaoAplicativoRecp),
               l.versaoAplicativoPro = COALESCE(versaoAplicativoPro, l.versaoAplicativoPro),
               l.protocoloEnvio = COALESCE(protocoloEnvio, l.protocoloEnvio),
               l.dt_proxima_consulta = COALESCE(dt_proxima_consulta, l.dt_proxima_consulta),
               l.fl_status = COALESCE(fl_status, l.fl_status), l.fl_ambiente = COALESCE(fl_ambiente, l.fl_ambiente),
               l.xml_lote = COALESCE(xml_lote, l.xml_lote), l.xml_retorno_lote = COALESCE(xml_retorno_lote, l.xml_retorno_lote),
               l.cd_user_manu = cd_user_manu, l.ts_user_manu = ts_user_manu
         WHERE l.cd_lote = v_id;
        IF ROW_COUNT() = 0 AND NOT EXISTS (SELECT 1 FROM lote l WHERE l.cd_lote = v_id) THEN
            SET return_code = 404, return_msgm = 'Registro não encontrado.';
        ELSE
            SET return_msgm = 'Lote alterado.';
        END IF;
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;

    IF return_code = 200 THEN
        CREATE OR REPLACE TEMPORARY TABLE tmp_evento AS
        SELECT * FROM JSON_TABLE(COALESCE(tabela_lote_eventos, '[]'), '$[*]' COLUMNS (
            cd_evento INT PATH '$.cd_evento', id_evento VARCHAR(50) PATH '$.id_evento', cd_origem INT PATH '$.cd_origem',
            cd_evento_origem INT PATH '$.cd_evento_origem', cd_tipo_evento INT PATH '$.cd_tipo_evento',
            cdResposta INT PATH '$.cdResposta', descResposta VARCHAR(500) PATH '$.descResposta',
            nrRecibo VARCHAR(50) PATH '$.nrRecibo', fl_status VARCHAR(1) PATH '$.fl_status',
            xml_evento LONGTEXT PATH '$.xml_evento')) j;
        UPDATE lote_evento e JOIN tmp_evento j ON j.cd_evento = e.cd_evento
           SET e.cd_lote = v_id, e.id_evento = COALESCE(j.id_evento, e.id_evento), e.cd_origem = COALESCE(NULLIF(j.cd_origem, 0), e.cd_origem),
               e.cd_evento_origem = COALESCE(j.cd_evento_origem, e.cd_evento_origem),
               e.cd_tipo_evento = COALESCE(NULLIF(j.cd_tipo_evento, 0), e.cd_tipo_evento),
               e.cdResposta = COALESCE(NULLIF(j.cdResposta, 0), e.cdResposta), e.descResposta = COALESCE(j.descResposta, e.descResposta),
               e.nrRecibo = COALESCE(j.nrRecibo, e.nrRecibo), e.fl_status = COALESCE(j.fl_status, e.fl_status),
               e.xml_evento = COALESCE(j.xml_evento, e.xml_evento), e.cd_user_manu = cd_user_manu, e.ts_user_manu = ts_user_manu;
        INSERT INTO lote_evento (id_evento, cd_origem, cd_evento_origem, cd_lote, cd_tipo_evento, cdResposta, descResposta, nrRecibo,
            fl_status, xml_evento, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        SELECT j.id_evento, j.cd_origem, j.cd_evento_origem, v_id, j.cd_tipo_evento, NULLIF(j.cdResposta, 0), j.descResposta, j.nrRecibo,
               COALESCE(j.fl_status, 'G'), j.xml_evento, cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu
          FROM tmp_evento j
         WHERE COALESCE(j.cd_evento, 0) = 0;
        DROP TEMPORARY TABLE tmp_evento;

        INSERT INTO lote_ocorrencia (cd_lote, codigo, descricao, tipo, localizacao)
        SELECT v_id, j.codigo, j.descricao, j.tipo, j.localizacao
          FROM JSON_TABLE(COALESCE(tabela_lote_ocorrencias, '[]'), '$[*]' COLUMNS (
               cd_lote_ocorrencia INT PATH '$.cd_lote_ocorrencia', codigo INT PATH '$.codigo',
               descricao VARCHAR(1000) PATH '$.descricao', tipo INT PATH '$.tipo', localizacao VARCHAR(500) PATH '$.localizacao')) j
         WHERE COALESCE(j.cd_lote_ocorrencia, 0) = 0;
    END IF;
END //

-- Lote: "S" lists lots by filter (dt_inicio/dt_final bound dt_geracao_lote) and then their
-- events; "K" gives one lot, its events, its occurrences, its queries and their occurrences;
-- "CS" the status codes; "SAP" the lots sent and still awaiting processing (no answer yet, or
-- eSocial's 101 "aguardando processamento") whose next query is due.
CREATE OR REPLACE PROCEDURE s450w1(
    IN funcao VARCHAR(10), IN cd_lote INT, IN cd_assinatura INT, IN cd_empresa INT, IN fl_status VARCHAR(1),
    IN fl_ambiente VARCHAR(1), IN dt_inicio DATETIME, IN dt_final DATETIME)
BEGIN
    IF funcao = 'CS' THEN
        SELECT s.fl_status, s.ds_status FROM lote_status s ORDER BY s.ds_status;
    ELSE
        CREATE OR REPLACE TEMPORARY TABLE tmp_lote AS
        SELECT l.cd_lote, l.cd_assinatura, l.cd_empresa, em.nm_razao_social AS nm_empresa, em.cd_grupo, l.empTpInsc, l.empNrInsc, l.transTpInsc, l.transNrInsc,
               l.cdResposta, l.descResposta, l.nr_eventos, l.dhRecepcao, l.versaoAplicativoRecp, l.versaoAplicativoPro,
               l.protocoloEnvio, l.dt_proxima_consulta, l.fl_status, s.ds_status, l.fl_ambiente, l.dt_geracao_lote,
               l.xml_lote, l.xml_retorno_lote, l.cd_user_cadm, l.ts_user_cadm, uc.nm_usuario AS nm_user_cadm,
               l.cd_user_manu, l.ts_user_manu, um.nm_usuario AS nm_user_manu
          FROM lote l
          LEFT JOIN empresa em ON em.cd_empresa = l.cd_empresa
          LEFT JOIN lote_status s ON s.fl_status = l.fl_status
          LEFT JOIN usuario uc ON uc.cd_usuario = l.cd_user_cadm
          LEFT JOIN usuario um ON um.cd_usuario = l.cd_user_manu
         WHERE CASE funcao
               WHEN 'K' THEN l.cd_lote = cd_lote
               WHEN 'SAP' THEN l.protocoloEnvio IS NOT NULL AND COALESCE(l.cdResposta, 101) = 101
                           AND COALESCE(l.dt_proxima_consulta, NOW()) <= NOW()
                           AND (fl_ambiente IS NULL OR l.fl_ambiente = fl_ambiente)
               ELSE (cd_lote IS NULL OR l.cd_lote = cd_lote)
                AND (cd_assinatura IS NULL OR l.cd_assinatura = cd_assinatura)
                AND (cd_empresa IS NULL OR l.cd_empresa = cd_empresa)
                AND (fl_status IS NULL OR l.fl_status = fl_status)
                AND (fl_ambiente IS NULL OR l.fl_ambiente = fl_ambiente)
                AND (dt_inicio IS NULL OR l.dt_geracao_lote >= dt_inicio)
                AND (dt_final IS NULL OR l.dt_geracao_lote <= dt_final) END;

        SELECT * FROM tmp_lote t ORDER BY t.cd_lote;
        IF funcao IN ('S', 'K') THEN
            SELECT e.cd_evento, e.id_evento, e.cd_origem, e.cd_evento_origem, e.cd_lote, e.cd_tipo_evento, e.cdResposta,
                   e.descResposta, e.nrRecibo, e.fl_status, e.xml_evento, t.cd_assinatura, t.cd_grupo, g.nm_grupo,
                   t.cd_empresa, t.nm_empresa, t.dt_geracao_lote, e.cd_user_cadm, e.ts_user_cadm, uc.nm_usuario AS nm_user_cadm,
                   e.cd_user_manu, e.ts_user_manu, um.nm_usuario AS nm_user_manu
              FROM lote_evento e JOIN tmp_lote t ON t.cd_lote = e.cd_lote
              LEFT JOIN grupo g ON g.cd_grupo = t.cd_grupo
              LEFT JOIN usuario uc ON uc.cd_usuario = e.cd_user_cadm
              LEFT JOIN usuario um ON um.cd_usuario = e.cd_user_manu
             ORDER BY e.cd_lote, e.cd_evento;
        END IF;
        IF funcao = 'K' THEN
            SELECT o.cd_lote_ocorrencia, o.cd_lote, o.codigo, o.descricao, o.tipo, o.localizacao
              FROM lote_ocorrencia o WHERE o.cd_lote = cd_lote ORDER BY o.cd_lote_ocorrencia;
            SELECT c.cd_lote_consulta, c.cd_lote, c.cd_assinatura, c.cd_empresa, c.cdResposta, c.descResposta, c.dhRecepcao,
                   c.versaoAplicativoRecp, c.versaoAplicativoPro, c.protocoloEnvio, c.fl_status, c.fl_ambiente, c.xml_resposta,
                   c.cd_user_cadm, c.ts_user_cadm, uc.nm_usuario AS nm_user_cadm, c.cd_user_manu, c.ts_user_manu, um.nm_usuario AS nm_user_manu
              FROM lote_consulta c
              LEFT JOIN usuario uc ON uc.cd_usuario = c.cd_user_cadm
              LEFT JOIN usuario um ON um.cd_usuario = c.cd_user_manu
             WHERE c.cd_lote = cd_lote ORDER BY c.cd_lote_consulta;
            SELECT o.cd_lote_consulta_ocorrencia, o.cd_lote_consulta, o.codigo, o.descricao, o.tipo, o.localizacao
              FROM lote_consulta_ocorrencia o JOIN lote_consulta c ON c.cd_lote_consulta = o.cd_lote_consulta
             WHERE c.cd_lote = cd_lote ORDER BY o.cd_lote_consulta_ocorrencia;
        END IF;
        DROP TEMPORARY TABLE tmp_lote;
    END IF;
END //

-- LoteEvento.Save: "I" adds an event, "U" changes what it is sent; DeleteEvento ("DL") removes
-- the events that match every key it is sent (one event, a lot's events, a subscription's).
CREATE OR REPLACE PROCEDURE s455m1(
    IN funcao VARCHAR(10), IN cd_evento INT, IN cd_origem INT, IN cd_evento_origem INT, IN cd_lote INT,
    IN cd_assinatura INT, IN fl_status VARCHAR(1), IN cd_user_manu INT, IN ts_user_manu VARCHAR(30),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    SET return_code = 200, return_id = COALESCE(cd_evento, 0);
    IF funcao = 'I' THEN
        INSERT INTO lote_evento (cd_origem, cd_evento_origem, cd_lote, fl_status, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_origem, cd_evento_origem, cd_lote, COALESCE(fl_status, 'G'), cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu);
        SET return_msgm = 'Evento incluído.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' THEN
        UPDATE lote_evento e
           SET e.cd_origem = COALESCE(cd_origem, e.cd_origem), e.cd_evento_origem = COALESCE(cd_evento_origem, e.cd_evento_origem),
               e.cd_lote = COALESCE(cd_lote, e.cd_lote), e.fl_status = COALESCE(fl_status, e.fl_status),
               e.cd_user_manu = cd_user_manu, e.ts_user_manu = ts_user_manu
         WHERE e.cd_evento = cd_evento;
        SET return_code = IF(ROW_COUNT() > 0, 200, 404);
        SET return_msgm = IF(return_code = 200, 'Evento alterado.', 'Registro não encontrado.');
    ELSEIF funcao = 'DL' THEN
        DELETE e FROM lote_evento e LEFT JOIN lote l ON l.cd_lote = e.cd_lote
         WHERE COALESCE(cd_evento, cd_lote, cd_assinatura) IS NOT NULL
           AND (cd_evento IS NULL OR e.cd_evento = cd_evento)
           AND (cd_lote IS NULL OR e.cd_lote = cd_lote)
           AND (cd_assinatura IS NULL OR l.cd_assinatura = cd_assinatura);
        SET return_code = IF(ROW_COUNT() > 0, 200, 404);
        SET return_msgm = IF(return_code = 200, 'Evento excluído.', 'Registro não encontrado.');
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;
END //

-- LoteEvento: "S" lists events by filter, "K" gives the event of the key.
CREATE OR REPLACE PROCEDURE s455w1(
    IN funcao VARCHAR(10), IN cd_evento INT, IN cd_lote INT, IN cd_assinatura INT, IN fl_status VARCHAR(1))
BEGIN
    SELECT e.cd_evento, e.id_evento, e.cd_origem, e.cd_evento_origem, e.cd_lote, e.cd_tipo_evento, e.cdResposta,
           e.descResposta, e.nrRecibo, e.fl_status, e.xml_evento, l.cd_assinatura, em.cd_grupo, g.nm_grupo, l.cd_empresa,
           em.nm_razao_social AS nm_empresa, l.dt_geracao_lote,
           e.cd_user_cadm, e.ts_user_cadm, uc.nm_usuario AS nm_user_cadm, e.cd_user_manu, e.ts_user_manu, um.nm_usuario AS nm_user_manu
      FROM lote_evento e
      LEFT JOIN lote l ON l.cd_lote = e.cd_lote
      LEFT JOIN empresa em ON em.cd_empresa = l.cd_empresa
      LEFT JOIN grupo g ON g.cd_grupo = em.cd_grupo
      LEFT JOIN usuario uc ON uc.cd_usuario = e.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = e.cd_user_manu
     WHERE (cd_assinatura IS NULL OR l.cd_assinatura = cd_assinatura)
       AND IF(funcao = 'K', e.cd_evento = cd_evento,
              (cd_evento IS NULL OR e.cd_evento = cd_evento)
              AND (cd_lote IS NULL OR e.cd_lote = cd_lote)
              AND (fl_status IS NULL OR e.fl_status = fl_status))
     ORDER BY e.cd_evento;
END //

-- LoteConsulta.Save: "I" adds a query result, "U" changes what it is sent; the rows of both
-- tables are added to it (an event occurrence names its event by cd_evento).
CREATE OR REPLACE PROCEDURE s465m1(
    IN funcao VARCHAR(10), IN cd_lote INT, IN cd_lote_consulta INT, IN cd_assinatura INT, IN cd_empresa INT,
    IN cdResposta INT, IN descResposta VARCHAR(500), IN dhRecepcao DATETIME, IN versaoAplicativoRecp VARCHAR(50),
    IN versaoAplicativoPro VARCHAR(50), IN protocoloEnvio VARCHAR(100), IN fl_status VARCHAR(1), IN fl_ambiente VARCHAR(1),
    IN xml_resposta LONGTEXT, IN tabela_lote_consulta_ocorrencias LONGTEXT, IN tabela_lote_consulta_evento_ocorrencias LONGTEXT,
    IN cd_user_manu INT, IN ts_user_manu VARCHAR(30),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_id INT DEFAULT cd_lote_consulta;
    DECLARE v_lote INT;
    SET return_code = 200, return_id = COALESCE(v_id, 0);
    IF funcao = 'I' THEN
        INSERT INTO lote_consulta (cd_lote, cd_assinatura, cd_empresa, cdResposta, descResposta, dhRecepcao, versaoAplicativoRecp,
            versaoAplicativoPro, protocoloEnvio, fl_status, fl_ambiente, xml_resposta, cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_lote, cd_assinatura, cd_empresa, cdResposta, descResposta, dhRecepcao, versaoAplicativoRecp,
            versaoAplicativoPro, protocoloEnvio, COALESCE(fl_status, 'A'), fl_ambiente, xml_resposta, cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu);
        SET v_id = LAST_INSERT_ID(), return_msgm = 'Consulta incluída.', return_id = v_id;
    ELSEIF funcao = 'U' THEN
        UPDATE lote_consulta c
           SET c.cd_lote = COALESCE(cd_lote, c.cd_lote), c.cd_assinatura = COALESCE(cd_assinatura, c.cd_assinatura),
               c.cd_empresa = COALESCE(cd_empresa, c.cd_empresa), c.cdResposta = COALESCE(cdResposta, c.cdResposta),
               c.descResposta = COALESCE(descResposta, c.descResposta), c.dhRecepcao = COALESCE(dhRecepcao, c.dhRecepcao),
               c.versaoAplicativoRecp = COALESCE(versaoAplicativoRecp, c.versaoAplicativoRecp),
               c.versaoAplicativoPro = COALESCE(versaoAplicativoPro, c.versaoAplicativoPro),
               c.protocoloEnvio = COALESCE(protocoloEnvio, c.protocoloEnvio), c.fl_status = COALESCE(fl_status, c.fl_status),
               c.fl_ambiente = COALESCE(fl_ambiente, c.fl_ambiente), c.xml_resposta = COALESCE(xml_resposta, c.xml_resposta),
               c.cd_user_manu = cd_user_manu, c.ts_user_manu = ts_user_manu
         WHERE c.cd_lote_consulta = v_id;
        IF ROW_COUNT() = 0 AND NOT EXISTS (SELECT 1 FROM lote_consulta c WHERE c.cd_lote_consulta = v_id) THEN
            SET return_code = 404, return_msgm = 'Registro não encontrado.';
        ELSE
            SET return_msgm = 'Consulta alterada.';
        END IF;
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;

    IF return_code = 200 THEN
        SET v_lote = (SELECT c.cd_lote FROM lote_consulta c WHERE c.cd_lote_consulta = v_id);
        INSERT INTO lote_consulta_ocorrencia (cd_lote_consulta, codigo, descricao, tipo, localizacao)
        SELECT v_id, j.codigo, j.descricao, j.tipo, j.localizacao
          FROM JSON_TABLE(COALESCE(tabela_lote_consulta_ocorrencias, '[]'), '$[*]' COLUMNS (
               cd_lote_consulta_ocorrencia INT PATH '$.cd_lote_consulta_ocorrencia', codigo INT PATH '$.codigo',
               descricao VARCHAR(1000) PATH '$.descricao', tipo INT PATH '$.tipo', localizacao VARCHAR(500) PATH '$.localizacao')) j
         WHERE COALESCE(j.cd_lote_consulta_ocorrencia, 0) = 0;
        INSERT INTO lote_consulta_evento_ocorrencia (cd_lote_consulta, cd_lote, cd_evento, codigo, descricao, tipo, localizacao)
        SELECT v_id, v_lote, NULLIF(j.cd_evento, 0), j.codigo, j.descricao, j.tipo, j.localizacao
          FROM JSON_TABLE(COALESCE(tabela_lote_consulta_evento_ocorrencias, '[]'), '$[*]' COLUMNS (
               cd_consulta_evento_ocorrencia INT PATH '$.cd_consulta_evento_ocorrencia', cd_evento INT PATH '$.cd_evento',
               codigo INT PATH '$.codigo', descricao VARCHAR(1000) PATH '$.descricao',
               tipo INT PATH '$.tipo', localizacao VARCHAR(500) PATH '$.localizacao')) j
         WHERE COALESCE(j.cd_consulta_evento_ocorrencia, 0) = 0;
    END IF;
END //

-- LoteConsulta: "S" lists query results by filter, "K" gives one; then their occurrences and
-- their events' occurrences.
CREATE OR REPLACE PROCEDURE s465w1(
    IN funcao VARCHAR(10), IN cd_lote INT, IN cd_lote_consulta INT, IN cd_assinatura INT, IN cd_empresa INT,
    IN fl_status VARCHAR(1), IN fl_ambiente VARCHAR(1))
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmp_consulta AS
    SELECT c.cd_lote_consulta, c.cd_lote, c.cd_assinatura, c.cd_empresa, c.cdResposta, c.descResposta, c.dhRecepcao,
           c.versaoAplicativoRecp, c.versaoAplicativoPro, c.protocoloEnvio, c.fl_status, c.fl_ambiente, c.xml_resposta,
           c.cd_user_cadm, c.ts_user_cadm, uc.nm_usuario AS nm_user_cadm, c.cd_user_manu, c.ts_user_manu, um.nm_usuario AS nm_user_manu
      FROM lote_consulta c
      LEFT JOIN usuario uc ON uc.cd_usuario = c.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = c.cd_user_manu
     WHERE (cd_lote_consulta IS NULL OR c.cd_lote_consulta = cd_lote_consulta)
       AND (funcao = 'K' OR ((cd_lote IS NULL OR c.cd_lote = cd_lote)
       AND (cd_assinatura IS NULL OR c.cd_assinatura = cd_assinatura)
       AND (cd_empresa IS NULL OR c.cd_empresa = cd_empresa)
       AND (fl_status IS NULL OR c.fl_status = fl_status)
       AND (fl_ambiente IS NULL OR c.fl_ambiente = fl_ambiente)));

    SELECT * FROM tmp_consulta t ORDER BY t.cd_lote_consulta;
    SELECT o.cd_lote_consulta_ocorrencia, o.cd_lote_consulta, o.codigo, o.descricao, o.tipo, o.localizacao
      FROM lote_consulta_ocorrencia o JOIN tmp_consulta t ON t.cd_lote_consulta = o.cd_lote_consulta
     ORDER BY o.cd_lote_consulta_ocorrencia;
    SELECT o.cd_consulta_evento_ocorrencia, o.cd_evento, e.id_evento, o.cd_lote, o.cd_lote_consulta, o.codigo, o.descricao,
           o.tipo, o.localizacao
      FROM lote_consulta_evento_ocorrencia o JOIN tmp_consulta t ON t.cd_lote_consulta = o.cd_lote_consulta
      LEFT JOIN lote_evento e ON e.cd_evento = o.cd_evento
     ORDER BY o.cd_consulta_evento_ocorrencia;
    DROP TEMPORARY TABLE tmp_consulta;
END //

-- Certificado.Save: "I" adds a certificate, "U" changes what it is sent; the rows of
-- tabela_certificado_empresa link it to companies (fl_acao "D" removes the link of that
-- company, other rows add a link it lacks). Delete ("D") removes it and its links.
CREATE OR REPLACE PROCEDURE s480m1(
    IN funcao VARCHAR(10), IN cd_certificado INT, IN cd_usuario INT, IN cd_assinatura INT, IN nm_referencia VARCHAR(200),
    IN cd_tipo_documento INT, IN nr_documento VARCHAR(20), IN fl_status VARCHAR(1), IN dt_validade DATETIME,
    IN fl_exclusivo_usuario VARCHAR(1), IN fl_assinar_documento VARCHAR(1), IN fl_transmissao_eSocial VARCHAR(1),
    IN arquivo LONGBLOB, IN assinatura_certificado LONGBLOB, IN cd_senha VARCHAR(200), IN tabela_certificado_empresa LONGTEXT,
    IN cd_user_manu INT, IN ts_user_manu VARCHAR(30),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    DECLARE v_id INT DEFAULT cd_certificado;
    SET return_code = 200, return_id = COALESCE(v_id, 0);
    IF funcao = 'I' THEN
        INSERT INTO certificado (cd_assinatura, cd_usuario, cd_senha, nm_referencia, nr_documento, cd_tipo_documento, arquivo,
            assinatura_certificado, dt_validade, fl_status, fl_exclusivo_usuario, fl_transmissao_eSocial, fl_assinar_documento,
            cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_assinatura, cd_usuario, cd_senha, nm_referencia, nr_documento, cd_tipo_documento, arquivo,
            assinatura_certificado, dt_validade, COALESCE(fl_status, 'A'), COALESCE(fl_exclusivo_usuario, 'N'),
            COALESCE(fl_transmissao_eSocial, 'N'), COALESCE(fl_assinar_documento, 'N'), cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu);
        SET v_id = LAST_INSERT_ID(), return_msgm = 'Certificado incluído.', return_id = v_id;
    ELSEIF funcao = 'U' THEN
        UPDATE certificado c
           SET c.cd_assinatura = COALESCE(cd_assinatura, c.cd_assinatura), c.cd_usuario = COALESCE(cd_usuario, c.cd_usuario),
               c.cd_senha = COALESCE(cd_senha, c.cd_senha), c.nm_referencia = COALESCE(nm_referencia, c.nm_referencia),
               c.nr_documento = COALESCE(nr_documento, c.nr_documento), c.cd_tipo_documento = COALESCE(cd_tipo_documento, c.cd_tipo_documento),
               c.arquivo = COALESCE(arquivo, c.arquivo), c.assinatura_certificado = COALESCE(assinatura_certificado, c.assinatura_certificado),
               c.dt_validade = COALESCE(dt_validade, c.dt_validade), c.fl_status = COALESCE(fl_status, c.fl_status),
               c.fl_exclusivo_usuario = COALESCE(fl_exclusivo_usuario, c.fl_exclusivo_usuario),
               c.fl_transmissao_eSocial = COALESCE(fl_transmissao_eSocial, c.fl_transmissao_eSocial),
               c.fl_assinar_documento = COALESCE(fl_assinar_documento, c.fl_assinar_documento),
               c.cd_user_manu = cd_user_manu, c.ts_user_manu = ts_user_manu
         WHERE c.cd_certificado = v_id;
        IF ROW_COUNT() = 0 AND NOT EXISTS (SELECT 1 FROM certificado c WHERE c.cd_certificado = v_id) THEN
            SET return_code = 404, return_msgm = 'Registro não encontrado.';
        ELSE
            SET return_msgm = 'Certificado alterado.';
        END IF;
    ELSEIF funcao = 'D' THEN
        DELETE FROM certificado WHERE certificado.cd_certificado = v_id;
        SET return_code = IF(ROW_COUNT() > 0, 200, 404);
        SET return_msgm = IF(return_code = 200, 'Certificado excluído.', 'Registro não encontrado.');
        DELETE FROM certificado_empresa WHERE certificado_empresa.cd_certificado = v_id;
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;

    IF return_code = 200 AND funcao <> 'D' THEN
        CREATE OR REPLACE TEMPORARY TABLE tmp_empresa AS
        SELECT * FROM JSON_TABLE(COALESCE(tabela_certificado_empresa, '[]'), '$[*]' COLUMNS (
            cd_empresa INT PATH '$.cd_empresa', cd_assinatura INT PATH '$.cd_assinatura', fl_acao VARCHAR(1) PATH '$.fl_acao')) j;
        DELETE ce FROM certificado_empresa ce JOIN tmp_empresa j ON j.cd_empresa = ce.cd_empresa
         WHERE ce.cd_certificado = v_id AND j.fl_acao = 'D';
        INSERT INTO certificado_empresa (cd_certificado, cd_empresa, cd_assinatura, cd_user_manu, ts_user_manu)
        SELECT v_id, j.cd_empresa, COALESCE(NULLIF(j.cd_assinatura, 0), (SELECT c.cd_assinatura FROM certificado c WHERE c.cd_certificado = v_id)),
               cd_user_manu, ts_user_manu
          FROM tmp_empresa j
         WHERE COALESCE(j.fl_acao, 'I') <> 'D'
           AND NOT EXISTS (SELECT 1 FROM certificado_empresa ce WHERE ce.cd_certificado = v_id AND ce.cd_empresa = j.cd_empresa);
        DROP TEMPORARY TABLE tmp_empresa;
    END IF;
END //

-- Certificado: "S" lists certificates by filter (cd_empresa: those linked to it, with that
-- company's inscription), "K" gives the one of the key (and company); then their company links.
-- "S15": the active certificates that expire within 15 days, then their subscriptions, then
-- those subscriptions' users.
CREATE OR REPLACE PROCEDURE s480w1(
    IN funcao VARCHAR(10), IN cd_certificado INT, IN cd_assinatura INT, IN cd_empresa INT, IN nm_referencia VARCHAR(200),
    IN fl_status VARCHAR(1), IN fl_assinar_documento VARCHAR(1), IN fl_transmissao_eSocial VARCHAR(1))
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE tmp_certificado AS
    SELECT c.cd_certificado, c.cd_assinatura, c.cd_usuario, c.cd_senha, c.nm_referencia, c.nr_documento, c.cd_tipo_documento,
           c.arquivo, c.assinatura_certificado, c.dt_validade, c.fl_status, c.fl_exclusivo_usuario, c.fl_transmissao_eSocial,
           c.fl_assinar_documento, c.cd_user_cadm, c.ts_user_cadm, uc.nm_usuario AS nm_user_cadm, c.cd_user_manu, c.ts_user_manu,
           um.nm_usuario AS nm_user_manu, em.cd_empresa, em.cd_tipo_inscricao AS cd_tipo_inscricao_empresa, em.nr_cnpj AS nr_documento_empresa,
           (SELECT COUNT(*) FROM certificado_empresa ce WHERE ce.cd_certificado = c.cd_certificado) AS nr_empresas
      FROM certificado c
      LEFT JOIN empresa em ON em.cd_empresa = cd_empresa
      LEFT JOIN usuario uc ON uc.cd_usuario = c.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = c.cd_user_manu
     WHERE (cd_empresa IS NULL OR EXISTS (SELECT 1 FROM certificado_empresa ce WHERE ce.cd_certificado = c.cd_certificado AND ce.cd_empresa = cd_empresa))
       AND CASE funcao
           WHEN 'K' THEN (cd_certificado IS NULL OR c.cd_certificado = cd_certificado) AND COALESCE(cd_certificado, cd_empresa) IS NOT NULL
           WHEN 'S15' THEN c.fl_status = 'A' AND c.dt_validade BETWEEN NOW() AND NOW() + INTERVAL 15 DAY
           ELSE (cd_assinatura IS NULL OR c.cd_assinatura = cd_assinatura)
            AND (nm_referencia IS NULL OR c.nm_referencia LIKE CONCAT('%', nm_referencia, '%'))
            AND (fl_status IS NULL OR c.fl_status = fl_status)
            AND (fl_assinar_documento IS NULL OR c.fl_assinar_documento = fl_assinar_documento)
            AND (fl_transmissao_eSocial IS NULL OR c.fl_transmissao_eSocial = fl_transmissao_eSocial) END;

    SELECT * FROM tmp_certificado t ORDER BY t.nm_referencia, t.cd_certificado;
    IF funcao = 'S15' THEN
        SELECT a.cd_assinatura, a.fl_status FROM assinatura a
         WHERE a.cd_assinatura IN (SELECT t.cd_assinatura FROM tmp_certificado t);
        SELECT u.cd_usuario, u.nm_usuario, u.nm_login, u.ds_email, u.ds_telefone, u.fcm_id, u.cd_assinatura, u.fl_status FROM usuario u
         WHERE u.fl_status = 'A' AND u.cd_assinatura IN (SELECT t.cd_assinatura FROM tmp_certificado t);
    ELSE
        SELECT ce.cd_certificado_empresa, ce.cd_certificado, ce.cd_empresa, em.nm_fantasia, em.cd_grupo, g.nm_grupo,
               ce.cd_assinatura, ce.cd_user_manu, ce.ts_user_manu, um.nm_usuario AS nm_user_manu
          FROM certificado_empresa ce JOIN tmp_certificado t ON t.cd_certificado = ce.cd_certificado
          LEFT JOIN empresa em ON em.cd_empresa = ce.cd_empresa
          LEFT JOIN grupo g ON g.cd_grupo = em.cd_grupo
          LEFT JOIN usuario um ON um.cd_usuario = ce.cd_user_manu
         ORDER BY ce.cd_certificado, ce.cd_empresa;
    END IF;
    DROP TEMPORARY TABLE tmp_certificado;
END //

-- CertificadoNotaFiscal.Save: "I" adds an invoice certificate, "U" changes what it is sent;
-- Delete ("D") removes it.
CREATE OR REPLACE PROCEDURE s_aut_850m1(
    IN funcao VARCHAR(10), IN cd_certificado_nota_fiscal INT, IN nm_referencia VARCHAR(200), IN nr_cnpj VARCHAR(20),
    IN fl_status VARCHAR(1), IN dt_validade DATETIME, IN arquivo LONGBLOB, IN cd_senha VARCHAR(200),
    IN cd_user_manu INT, IN ts_user_manu VARCHAR(30),
    OUT return_code INT, OUT return_msgm VARCHAR(255), OUT return_id INT)
BEGIN
    SET return_code = 200, return_id = COALESCE(cd_certificado_nota_fiscal, 0);
    IF funcao = 'I' THEN
        INSERT INTO certificado_nota_fiscal (cd_senha, nm_referencia, nr_cnpj, arquivo, dt_validade, fl_status,
            cd_user_cadm, ts_user_cadm, cd_user_manu, ts_user_manu)
        VALUES (cd_senha, nm_referencia, nr_cnpj, arquivo, dt_validade, COALESCE(fl_status, 'A'),
            cd_user_manu, ts_user_manu, cd_user_manu, ts_user_manu);
        SET return_msgm = 'Certificado incluído.', return_id = LAST_INSERT_ID();
    ELSEIF funcao = 'U' THEN
        UPDATE certificado_nota_fiscal c
           SET c.cd_senha = COALESCE(cd_senha, c.cd_senha), c.nm_referencia = COALESCE(nm_referencia, c.nm_referencia),
               c.nr_cnpj = COALESCE(nr_cnpj, c.nr_cnpj), c.arquivo = COALESCE(arquivo, c.arquivo),
               c.dt_validade = COALESCE(dt_validade, c.dt_validade), c.fl_status = COALESCE(fl_status, c.fl_status),
               c.cd_user_manu = cd_user_manu, c.ts_user_manu = ts_user_manu
         WHERE c.cd_certificado_nota_fiscal = cd_certificado_nota_fiscal;
        SET return_code = IF(ROW_COUNT() > 0, 200, 404);
        SET return_msgm = IF(return_code = 200, 'Certificado alterado.', 'Registro não encontrado.');
    ELSEIF funcao = 'D' THEN
        DELETE c FROM certificado_nota_fiscal c WHERE c.cd_certificado_nota_fiscal = cd_certificado_nota_fiscal;
        SET return_code = IF(ROW_COUNT() > 0, 200, 404);
        SET return_msgm = IF(return_code = 200, 'Certificado excluído.', 'Registro não encontrado.');
    ELSE
        SET return_code = 400, return_msgm = 'Função inválida.';
    END IF;
END //

-- CertificadoNotaFiscal: "S" lists by filter, "K" gives the one of the key.
CREATE OR REPLACE PROCEDURE s_aut_850w1(
    IN funcao VARCHAR(10), IN cd_certificado_nota_fiscal INT, IN nm_referencia VARCHAR(200), IN fl_status VARCHAR(1))
BEGIN
    SELECT c.cd_certificado_nota_fiscal, c.cd_senha, c.nm_referencia, c.nr_cnpj, c.arquivo, c.dt_validade, c.fl_status,
           c.cd_user_cadm, c.ts_user_cadm, uc.nm_usuario AS nm_user_cadm, c.cd_user_manu, c.ts_user_manu, um.nm_usuario AS nm_user_manu
      FROM certificado_nota_fiscal c
      LEFT JOIN usuario uc ON uc.cd_usuario = c.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = c.cd_user_manu
     WHERE IF(funcao = 'K', c.cd_certificado_nota_fiscal = cd_certificado_nota_fiscal,
              (cd_certificado_nota_fiscal IS NULL OR c.cd_certificado_nota_fiscal = cd_certificado_nota_fiscal)
              AND (nm_referencia IS NULL OR c.nm_referencia LIKE CONCAT('%', nm_referencia, '%'))
              AND (fl_status IS NULL OR c.fl_status = fl_status))
     ORDER BY c.nm_referencia, c.cd_certificado_nota_fiscal;
END //

DELIMITER ;

-- Sample data
REPLACE INTO lote_status (fl_status, ds_status) VALUES
    ('G', 'Gerado'), ('E', 'Enviado'), ('P', 'Processado'), ('R', 'Rejeitado');
