-- Sample data for the database stand-in (garvolin.sql), loaded by start.sh; loading it again
-- puts these rows back as they are here and leaves the handouts that were registered.
-- The sample user signs in as operador@empresa.example with the password Garvolin2026
-- (cd_senha holds what FormLogin sends: the upper-case MD5 of the password).
REPLACE INTO unidade (cd_unidade, nm_unidade) VALUES (1, 'Unidade Centro');
REPLACE INTO assinatura (cd_assinatura, fl_status) VALUES (1, 'A');
REPLACE INTO usuario (cd_usuario, nm_usuario, nm_login, cd_senha, cd_assinatura, cd_unidade_prestador_principal, fl_status, fl_email_valido, qt_senha_errada)
VALUES (1, 'Operador do Almoxarifado', 'operador@empresa.example', 'BDE668CD7257FBAA57F5337615437C8B', 1, 1, 'A', 1, 0);
REPLACE INTO usuario_sistema (cd_usuario, cd_sistema) VALUES (1, 2);

REPLACE INTO funcionario (cd_funcionario, cd_unidade, nm_funcionario, nr_matricula, fl_status) VALUES
    (1, 1, 'Joana Ribeiro', '1001', 'A'),
    (2, 1, 'Carlos Mendes', '1002', 'A'),
    (3, 1, 'Marta Souza', '1003', 'A');

-- Joana's right index finger: its template is the content of stubs/NBioBSP/dedo_joana.fir.
REPLACE INTO biometria (cd_registro_biometrico, cd_funcionario, ds_variacao_registro_biometrico, firData, Format, Purpose, DataLength, DataType, Length, Quality, Reserved, Version, fl_status)
VALUES (10, 1, 'indicador direito', 'dedo-indicador-direito-joana', 0, 1, 28, 0, 48, 80, 0, 1, 'A');

REPLACE INTO epi_almoxarifado (cd_epi_almoxarifado, cd_unidade, ds_epi, ca_epi, fl_status) VALUES
    (1, 1, 'Luva de vaqueta', '12345', 'A'),
    (2, 1, 'Óculos de proteção', '23456', 'A'),
    (3, 1, 'Protetor auricular', '34567', 'A');
-- Each stock item's quantity is the sum of its active lots.
REPLACE INTO epi_almoxarifado_item (cd_epi_almoxarifado_item, cd_epi_almoxarifado, ds_item, qtd_item, dt_validade, fl_status) VALUES
    (1, 1, 'Lote 1', 50, '2030-12-31', 'A'),
    (2, 2, 'Lote 1', 30, '2030-12-31', 'A'),
    (3, 3, 'Lote 1', 100, '2030-12-31', 'A');
