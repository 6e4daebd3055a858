-- Part of the database stand-in for GarvoLin's SQL Server (garvolin.sql), in MariaDB SQL,
-- written from the callers in GarvoLin.DAL: the lookups (Estado, Cidade, Pais, Cbo, Cid, Cnae,
-- EPI, TipoExame, UnidadeMedidaRisco, Cep), their tables, read procedures and sample rows.
-- Loaded by start.sh after garvolin.sql; it can be loaded again. Language (cd_idio) and
-- tp_filtro are taken and not used; PageSize/PageNumber, when sent, page the rows; a "K" sent
-- without its key gives no row.

CREATE TABLE IF NOT EXISTS pais (
    cd_pais INT PRIMARY KEY, -- ISO 3166-1 numeric code
    nm_pais VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS estado (
    cd_estado INT PRIMARY KEY, -- the IBGE code
    cd_pais INT NOT NULL,
    nm_estado VARCHAR(100) NOT NULL,
    sgl_estado CHAR(2) NOT NULL,
    cd_ibge INT NOT NULL
);

CREATE TABLE IF NOT EXISTS cidade (
    cd_cidade INT PRIMARY KEY, -- an internal key (Empresa and Unidade read it as Int16); cd_ibge holds the IBGE code
    cd_estado INT NOT NULL,
    nm_cidade VARCHAR(100) NOT NULL,
    cd_ibge INT NOT NULL,
    fl_capital CHAR(1) NOT NULL DEFAULT 'N' -- S capital of its state
);

CREATE TABLE IF NOT EXISTS cbo (
    cd_cbo INT PRIMARY KEY,
    cd_familia_cbo INT NULL,
    nm_cbo VARCHAR(200) NOT NULL,
    nr_cbo VARCHAR(10) NOT NULL,
    nr_cbo_94 VARCHAR(10) NULL,
    nr_ciuo VARCHAR(10) NULL,
    sg_cbo VARCHAR(20) NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

CREATE TABLE IF NOT EXISTS cid (
    cd_cid VARCHAR(10) PRIMARY KEY,
    nm_cid VARCHAR(200) NOT NULL
);

CREATE TABLE IF NOT EXISTS cnae (
    cd_cnae VARCHAR(10) PRIMARY KEY, -- the class, five digits
    ds_secao VARCHAR(200) NULL,
    ds_cnae VARCHAR(200) NOT NULL,
    nr_grau_risco SMALLINT NOT NULL DEFAULT 1,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

CREATE TABLE IF NOT EXISTS epi (
    cd_epi INT PRIMARY KEY,
    cd_empresa INT NULL,
    ds_epi VARCHAR(100) NOT NULL,
    cd_tipo_epi INT NULL,
    fl_status CHAR(1) NOT NULL DEFAULT 'A',
    cd_user_cadm INT NULL,
    ts_user_cadm VARCHAR(19) NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

CREATE TABLE IF NOT EXISTS tipo_exame (
    cd_tipo_exame INT PRIMARY KEY,
    ds_tipo_exame VARCHAR(100) NOT NULL,
    cd_user_manu INT NULL,
    ts_user_manu VARCHAR(19) NULL
);

CREATE TABLE IF NOT EXISTS unidade_medida_risco (
    cd_unidade_medida INT PRIMARY KEY,
    ds_unidade_medida VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS cep (
    cep VARCHAR(8) PRIMARY KEY, -- digits only
    sigla_uf CHAR(2) NOT NULL,
    nm_localidade VARCHAR(100) NOT NULL,
    nm_bairro_inicial VARCHAR(100) NULL,
    nm_logradouro_compl VARCHAR(200) NULL,
    cd_cidade INT NULL
);

DELIMITER //

-- Estado: "S" lists the states by country and name, "K" gives the state of cd_estado and/or sgl_estado.
CREATE OR REPLACE PROCEDURE s_aut_998w1(
    IN funcao VARCHAR(10), IN tp_filtro INT, IN cd_estado INT, IN cd_pais INT, IN nm_estado VARCHAR(100),
    IN sgl_estado VARCHAR(2), IN PageSize INT, IN PageNumber INT, IN cd_idio VARCHAR(10))
BEGIN
    DECLARE v_limite INT DEFAULT COALESCE(PageSize, 1000000000);
    DECLARE v_inicio INT DEFAULT (COALESCE(PageNumber, 1) - 1) * v_limite;
    SELECT e.cd_estado, e.cd_pais, e.nm_estado, e.sgl_estado, e.cd_ibge
      FROM estado e
     WHERE (cd_estado IS NULL OR e.cd_estado = cd_estado)
       AND (sgl_estado IS NULL OR e.sgl_estado = sgl_estado)
       AND (funcao <> 'K' OR cd_estado IS NOT NULL OR sgl_estado IS NOT NULL)
       AND (funcao = 'K' OR ((cd_pais IS NULL OR e.cd_pais = cd_pais)
       AND (nm_estado IS NULL OR e.nm_estado LIKE CONCAT('%', nm_estado, '%'))))
     ORDER BY e.nm_estado
     LIMIT v_limite OFFSET v_inicio;
END //

-- Cidade: "S" lists the cities by state (key or abbreviation) and capital flag; "K" gives the
-- city of cd_cidade, or, with cd_cidade 0, the city of that name in the state sgl_estado.
CREATE OR REPLACE PROCEDURE s_aut_997w1(
    IN funcao VARCHAR(10), IN tp_filtro INT, IN cd_cidade INT, IN cd_estado INT, IN sgl_estado VARCHAR(2),
    IN nm_cidade VARCHAR(100), IN fl_capital VARCHAR(1), IN PageSize INT, IN PageNumber INT, IN cd_idio VARCHAR(10))
BEGIN
    DECLARE v_limite INT DEFAULT COALESCE(PageSize, 1000000000);
    DECLARE v_inicio INT DEFAULT (COALESCE(PageNumber, 1) - 1) * v_limite;
    SELECT c.cd_cidade, c.cd_estado, e.sgl_estado, e.nm_estado, c.nm_cidade, c.cd_ibge, c.fl_capital
      FROM cidade c
      JOIN estado e ON e.cd_estado = c.cd_estado
     WHERE (COALESCE(cd_cidade, 0) = 0 OR c.cd_cidade = cd_cidade)
       AND (funcao <> 'K' OR cd_cidade > 0 OR nm_cidade IS NOT NULL)
       AND (sgl_estado IS NULL OR e.sgl_estado = sgl_estado)
       AND (nm_cidade IS NULL OR c.nm_cidade = nm_cidade)
       AND (cd_estado IS NULL OR c.cd_estado = cd_estado)
       AND (fl_capital IS NULL OR c.fl_capital = fl_capital)
     ORDER BY c.nm_cidade
     LIMIT v_limite OFFSET v_inicio;
END //

-- Pais: "S" lists the countries by key and name, "K" gives one.
CREATE OR REPLACE PROCEDURE s806w1(
    IN funcao VARCHAR(10), IN tp_filtro INT, IN cd_pais INT, IN nm_pais VARCHAR(100),
    IN PageSize INT, IN PageNumber INT, IN cd_idio VARCHAR(10))
BEGIN
    DECLARE v_limite INT DEFAULT COALESCE(PageSize, 1000000000);
    DECLARE v_inicio INT DEFAULT (COALESCE(PageNumber, 1) - 1) * v_limite;
    SELECT p.cd_pais, p.nm_pais
      FROM pais p
     WHERE ((cd_pais IS NULL AND funcao <> 'K') OR p.cd_pais = cd_pais)
       AND (funcao = 'K' OR nm_pais IS NULL OR p.nm_pais LIKE CONCAT('%', nm_pais, '%'))
     ORDER BY p.nm_pais
     LIMIT v_limite OFFSET v_inicio;
END //

-- Cbo: "S" lists the occupations, "K" gives the one of nr_cbo.
CREATE OR REPLACE PROCEDURE s874w1(IN funcao VARCHAR(10), IN nr_cbo VARCHAR(10), IN cd_idio VARCHAR(10))
BEGIN
    SELECT c.cd_cbo, c.cd_familia_cbo, c.nm_cbo, c.nr_cbo, c.nr_cbo_94, c.nr_ciuo, c.sg_cbo, c.fl_status,
           c.cd_user_cadm, c.ts_user_cadm, c.cd_user_manu, c.ts_user_manu
      FROM cbo c
     WHERE (nr_cbo IS NULL AND funcao <> 'K') OR c.nr_cbo = nr_cbo
     ORDER BY c.nr_cbo;
END //

-- Cid: "S" lists the disease codes by code and name, "K" gives one.
CREATE OR REPLACE PROCEDURE s860w1(IN funcao VARCHAR(10), IN cd_cid VARCHAR(10), IN nm_cid VARCHAR(200), IN cd_idio VARCHAR(10))
BEGIN
    SELECT c.cd_cid, c.nm_cid
      FROM cid c
     WHERE ((cd_cid IS NULL AND funcao <> 'K') OR c.cd_cid = cd_cid)
       AND (funcao = 'K' OR nm_cid IS NULL OR c.nm_cid LIKE CONCAT('%', nm_cid, '%'))
     ORDER BY c.cd_cid;
END //

-- Cnae: "S" lists the activity classes, "K" gives the one of cd_cnae.
CREATE OR REPLACE PROCEDURE s908w1(IN funcao VARCHAR(10), IN cd_cnae VARCHAR(10), IN cd_idio VARCHAR(10))
BEGIN
    SELECT c.cd_cnae, c.ds_secao, c.ds_cnae, c.nr_grau_risco, c.fl_status, c.cd_user_manu, c.ts_user_manu
      FROM cnae c
     WHERE (cd_cnae IS NULL AND funcao <> 'K') OR c.cd_cnae = cd_cnae
     ORDER BY c.cd_cnae;
END //

-- EPI: "S" lists the equipment by key (0 = all), description and status; "K" gives one.
CREATE OR REPLACE PROCEDURE s920w1(IN funcao VARCHAR(10), IN cd_epi INT, IN ds_epi VARCHAR(100), IN fl_status VARCHAR(1))
BEGIN
    SELECT e.cd_epi, e.cd_empresa, e.ds_epi, e.cd_tipo_epi, e.fl_status,
           IF(e.fl_status = 'A', 'Ativo', 'Inativo') AS ds_status,
           e.cd_user_cadm, e.ts_user_cadm, uc.nm_usuario AS nm_user_cadm,
           e.cd_user_manu, e.ts_user_manu, um.nm_usuario AS nm_user_manu
      FROM epi e
      LEFT JOIN usuario uc ON uc.cd_usuario = e.cd_user_cadm
      LEFT JOIN usuario um ON um.cd_usuario = e.cd_user_manu
     WHERE (funcao = 'K' AND e.cd_epi = cd_epi)
        OR (funcao <> 'K' AND (COALESCE(cd_epi, 0) = 0 OR e.cd_epi = cd_epi)
            AND (ds_epi IS NULL OR e.ds_epi LIKE CONCAT('%', ds_epi, '%'))
            AND (fl_status IS NULL OR e.fl_status = fl_status))
     ORDER BY e.ds_epi;
END //

-- TipoExame: "C" (combo) lists the exam types.
CREATE OR REPLACE PROCEDURE s960w1(IN funcao VARCHAR(10), IN cd_idio VARCHAR(10))
BEGIN
    SELECT t.cd_tipo_exame, t.ds_tipo_exame, t.cd_user_manu, t.ts_user_manu
      FROM tipo_exame t
     ORDER BY t.cd_tipo_exame;
END //

-- UnidadeMedidaRisco: "S" lists the units by key, "K" gives the unit of cd_unidade_medida.
CREATE OR REPLACE PROCEDURE s917w1(
    IN funcao VARCHAR(10), IN tp_filtro INT, IN cd_unidade_medida INT, IN PageSize INT, IN PageNumber INT,
    IN cd_idio VARCHAR(10))
BEGIN
    DECLARE v_limite INT DEFAULT COALESCE(PageSize, 1000000000);
    DECLARE v_inicio INT DEFAULT (COALESCE(PageNumber, 1) - 1) * v_limite;
    SELECT u.cd_unidade_medida, u.ds_unidade_medida
      FROM unidade_medida_risco u
     WHERE (funcao = 'K' AND u.cd_unidade_medida = cd_unidade_medida)
        OR (funcao <> 'K' AND (cd_unidade_medida IS NULL OR u.cd_unidade_medida = cd_unidade_medida))
     ORDER BY u.cd_unidade_medida
     LIMIT v_limite OFFSET v_inicio;
END //

-- Cep: "PC" gives the address of a postal code (digits only), with its city and state.
CREATE OR REPLACE PROCEDURE sCEP_Consulta(IN funcao VARCHAR(10), IN cep VARCHAR(9))
BEGIN
    SELECT c.cep, c.sigla_uf, c.nm_localidade, c.nm_bairro_inicial, c.nm_logradouro_compl,
           m.cd_estado, c.cd_cidade, m.nm_cidade
      FROM cep c
      LEFT JOIN cidade m ON m.cd_cidade = c.cd_cidade
     WHERE c.cep = cep;
END //

DELIMITER ;

-- Sample data
REPLACE INTO pais (cd_pais, nm_pais) VALUES
    (32, 'Argentina'), (76, 'Brasil'), (152, 'Chile'), (276, 'Alemanha'), (600, 'Paraguai'),
    (620, 'Portugal'), (724, 'Espanha'), (840, 'Estados Unidos'), (858, 'Uruguai');

REPLACE INTO estado (cd_estado, cd_pais, nm_estado, sgl_estado, cd_ibge) VALUES
    (11, 76, 'Rondônia', 'RO', 11), (12, 76, 'Acre', 'AC', 12), (13, 76, 'Amazonas', 'AM', 13),
    (14, 76, 'Roraima', 'RR', 14), (15, 76, 'Pará', 'PA', 15), (16, 76, 'Amapá', 'AP', 16),
    (17, 76, 'Tocantins', 'TO', 17), (21, 76, 'Maranhão', 'MA', 21), (22, 76, 'Piauí', 'PI', 22),
    (23, 76, 'Ceará', 'CE', 23), (24, 76, 'Rio Grande do Norte', 'RN', 24), (25, 76, 'Paraíba', 'PB', 25),
    (26, 76, 'Pernambuco', 'PE', 26), (27, 76, 'Alagoas', 'AL', 27), (28, 76, 'Sergipe', 'SE', 28),
    (29, 76, 'Bahia', 'BA', 29), (31, 76, 'Minas Gerais', 'MG', 31), (32, 76, 'Espírito Santo', 'ES', 32),
    (33, 76, 'Rio de Janeiro', 'RJ', 33), (35, 76, 'São Paulo', 'SP', 35), (41, 76, 'Paraná', 'PR', 41),
    (42, 76, 'Santa Catarina', 'SC', 42), (43, 76, 'Rio Grande do Sul', 'RS', 43),
    (50, 76, 'Mato Grosso do Sul', 'MS', 50), (51, 76, 'Mato Grosso', 'MT', 51), (52, 76, 'Goiás', 'GO', 52),
    (53, 76, 'Distrito Federal', 'DF', 53);

REPLACE INTO cidade (cd_cidade, cd_estado, nm_cidade, cd_ibge, fl_capital) VALUES
    (1, 35, 'São Paulo', 3550308, 'S'), (2, 35, 'Campinas', 3509502, 'N'),
    (3, 35, 'Santos', 3548500, 'N'), (4, 35, 'Ribeirão Preto', 3543402, 'N'),
    (5, 35, 'São José dos Campos', 3549904, 'N'),
    (6, 33, 'Rio de Janeiro', 3304557, 'S'), (7, 33, 'Niterói', 3303302, 'N'),
    (8, 31, 'Belo Horizonte', 3106200, 'S'), (9, 31, 'Uberlândia', 3170206, 'N'),
    (10, 41, 'Curitiba', 4106902, 'S'), (11, 42, 'Florianópolis', 4205407, 'S'),
    (12, 43, 'Porto Alegre', 4314902, 'S'), (13, 29, 'Salvador', 2927408, 'S'),
    (14, 26, 'Recife', 2611606, 'S'), (15, 23, 'Fortaleza', 2304400, 'S'),
    (16, 13, 'Manaus', 1302603, 'S'), (17, 52, 'Goiânia', 5208707, 'S'),
    (18, 53, 'Brasília', 5300108, 'S');

REPLACE INTO cbo (cd_cbo, cd_familia_cbo, nm_cbo, nr_cbo, fl_status) VALUES
    (223505, 2235, 'Enfermeiro', '223505', 'A'),
    (225125, 2251, 'Médico clínico', '225125', 'A'),
    (225140, 2251, 'Médico do trabalho', '225140', 'A'),
    (322205, 3222, 'Técnico de enfermagem', '322205', 'A'),
    (351605, 3516, 'Técnico em segurança no trabalho', '351605', 'A'),
    (411010, 4110, 'Assistente administrativo', '411010', 'A'),
    (414105, 4141, 'Almoxarife', '414105', 'A'),
    (715210, 7152, 'Pedreiro', '715210', 'A'),
    (717020, 7170, 'Servente de obras', '717020', 'A');

REPLACE INTO cid (cd_cid, nm_cid) VALUES
    ('A09', 'Diarreia e gastroenterite de origem infecciosa presumível'),
    ('E11', 'Diabetes mellitus não-insulino-dependente'),
    ('F32', 'Episódio depressivo'),
    ('H83.3', 'Efeitos do ruído sobre o ouvido interno'),
    ('I10', 'Hipertensão essencial (primária)'),
    ('J00', 'Nasofaringite aguda [resfriado comum]'),
    ('J11', 'Influenza [gripe] devida a vírus não identificado'),
    ('M54.5', 'Dor lombar baixa'),
    ('Z00.0', 'Exame médico geral');

REPLACE INTO cnae (cd_cnae, ds_secao, ds_cnae, nr_grau_risco, fl_status) VALUES
    ('41204', 'Construção', 'Construção de edifícios', 3, 'A'),
    ('47113', 'Comércio; reparação de veículos automotores e motocicletas', 'Comércio varejista de mercadorias em geral, com predominância de produtos alimentícios - hipermercados e supermercados', 2, 'A'),
    ('49302', 'Transporte, armazenagem e correio', 'Transporte rodoviário de carga', 3, 'A'),
    ('56112', 'Alojamento e alimentação', 'Restaurantes e outros estabelecimentos de serviços de alimentação e bebidas', 2, 'A'),
    ('86101', 'Saúde humana e serviços sociais', 'Atividades de atendimento hospitalar', 3, 'A');

REPLACE INTO epi (cd_epi, ds_epi, fl_status, cd_user_cadm, ts_user_cadm) VALUES
    (1, 'Capacete de segurança', 'A', 1, '2026-01-05 08:00:00'),
    (2, 'Luva de vaqueta', 'A', 1, '2026-01-05 08:00:00'),
    (3, 'Óculos de proteção', 'A', 1, '2026-01-05 08:00:00'),
    (4, 'Protetor auricular tipo plug', 'A', 1, '2026-01-05 08:00:00'),
    (5, 'Respirador PFF2', 'A', 1, '2026-01-05 08:00:00'),
    (6, 'Máscara de tecido', 'I', 1, '2026-01-05 08:00:00');

REPLACE INTO tipo_exame (cd_tipo_exame, ds_tipo_exame) VALUES
    (1, 'Admissional'), (2, 'Periódico'), (3, 'Retorno ao trabalho'), (4, 'Mudança de risco ocupacional'),
    (5, 'Demissional');

REPLACE INTO unidade_medida_risco (cd_unidade_medida, ds_unidade_medida) VALUES
    (1, 'dB(A)'), (2, 'dB(C)'), (3, 'm/s²'), (4, 'ppm'), (5, 'mg/m³'), (6, 'f/cm³'), (7, '°C'), (8, 'mSv');

REPLACE INTO cep (cep, sigla_uf, nm_localidade, nm_bairro_inicial, nm_logradouro_compl, cd_cidade) VALUES
    ('01001000', 'SP', 'São Paulo', 'Sé', 'Praça da Sé - lado ímpar', 1),
    ('01310100', 'SP', 'São Paulo', 'Bela Vista', 'Avenida Paulista - até 610 - lado par', 1),
    ('70150900', 'DF', 'Brasília', 'Zona Cívico-Administrativa', 'Praça dos Três Poderes', 18);
