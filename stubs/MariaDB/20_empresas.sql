-- Part of the stand-in for GarvoLin's SQL Server database, in MariaDB SQL, written from the
-- callers in GarvoLin.DAL: groups, companies, units, workplaces, sectors, functions,
-- coordinating physicians and GHE (classes Grupo, Empresa, Unidade, Lotacao, Setor, Funcao,
-- MedicoCoordenador, Ghe; procedures s001 to s008 and s100). A company belongs to a group
-- (cd_grupo), a unit to a company (cd_empresa), sectors and functions to a company, a workplace
-- (lotacao) joins group, company, unit, sector and function, and a GHE belongs to a company and
-- unit with its employees in ghe_funcionario. Loaded by start.sh after garvolin.sql; it can be
-- loaded again.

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
