using GarvoLin.DAL;
using GarvoLin.Windows;
using System;
using System.Linq;
using Telerik.WinControls.UI;
using Xunit;

namespace GarvoLin.Tests
{
    /// <summary>
    /// Employees, fingerprints, safety and health professionals, knowledge base and PPE stock
    /// through their entity classes as callers run them. Rows saved here carry the mark "(i10)"
    /// and are cleared before each test; rows put in directly use ids 10000-10999.
    /// </summary>
    public class FuncionarioTests
    {
        /// <summary>
        /// Appended to every name and title saved here. Both the name filters in the tests and the
        /// LIKE '%(i10)%' clauses in the constructor depend on this exact text, so changing it
        /// means changing that SQL as well.
        /// </summary>
        private const string Marca = "(i10)";
        /// <summary>
        /// Current time as text in the year-month-day hour:minute:second form passed to
        /// ts_user_manu.
        /// </summary>
        private static string Agora => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// xUnit builds a new instance per test, so this cleanup runs before each one. The order
        /// matters: epi_controle and biometria rows go before their funcionario rows, history
        /// before profissional_seguranca, and lots and loans before epi_almoxarifado. No deleted
        /// parent is left with rows pointing at it. REPLACE INTO keeps the fixed unit and employee
        /// 10000 present.
        /// </summary>
        public FuncionarioTests()
        {
            Apoio.Executar(@"
DELETE FROM epi_controle WHERE cd_funcionario IN (SELECT cd_funcionario FROM funcionario WHERE nm_funcionario LIKE '%(i10)%');
DELETE FROM biometria WHERE cd_funcionario IN (SELECT cd_funcionario FROM funcionario WHERE nm_funcionario LIKE '%(i10)%');
DELETE FROM funcionario WHERE nm_funcionario LIKE '%(i10)%';
DELETE FROM evento_cronograma_funcionario WHERE cd_evento_cronograma = 10000;
DELETE FROM profissional_seguranca_unidade_hist WHERE cd_profissional_seguranca IN (SELECT cd_profissional_seguranca FROM profissional_seguranca WHERE nm_profissional LIKE '%(i10)%');
DELETE FROM profissional_seguranca WHERE nm_profissional LIKE '%(i10)%';
DELETE FROM profissional_saude WHERE nm_profissional LIKE '%(i10)%';
DELETE FROM conhecimento WHERE ds_titulo LIKE '%(i10)%';
DELETE FROM epi_almoxarifado_item WHERE cd_epi_almoxarifado IN (SELECT cd_epi_almoxarifado FROM epi_almoxarifado WHERE cd_unidade = 10000);
DELETE FROM epi_controle WHERE cd_epi_almoxarifado IN (SELECT cd_epi_almoxarifado FROM epi_almoxarifado WHERE cd_unidade = 10000);
DELETE FROM epi_almoxarifado WHERE cd_unidade = 10000;
REPLACE INTO unidade (cd_unidade, nm_unidade, cd_assinatura) VALUES (10000, 'Unidade i10', 2);
REPLACE INTO funcionario (cd_funcionario, cd_unidade, nm_funcionario, nr_matricula, fl_status) VALUES (10000, 10000, 'Direto (i10)', '10000', 'A');");
        }

        /// <summary>
        /// Inserts a marked employee, in unit 2 unless told otherwise. It asserts a 200 code and a
        /// non-empty request_id before returning the new key.
        /// </summary>
        private static int NovoFuncionario(string nome, string matricula, int cd_unidade = 2)
        {
            var retorno = new Funcionario { funcaoProc = "I", cd_unidade = cd_unidade, nm_funcionario = nome + " " + Marca, nr_matricula = matricula,
                fl_sexo = "F", dt_admissao = DateTime.Today, cd_user_manu = 2, ts_user_manu = Agora }.Save();
            Assert.Equal(200, retorno.return_code);
            Assert.NotEqual(Guid.Empty, retorno.request_id);
            return retorno.return_id;
        }

        [Fact]
        public void Funcionario_salva_lista_altera_e_le_pela_chave()
        {
            int ana = NovoFuncionario("Ana", "i10-1");
            int beto = NovoFuncionario("Beto", "i10-2");

            // nm_funcionario works as a partial-name filter here. Passing only the mark lists
            // exactly the two marked employees, Ana then Beto, each joined to its unit and to the
            // Ativo status description.
            var lista = new Funcionario { cd_unidade = 2, nm_funcionario = Marca, fl_status = "A" }.Select();
            Assert.Equal(new[] { "Ana (i10)", "Beto (i10)" }, lista.Select(f => f.nm_funcionario));
            Assert.All(lista, f => { Assert.Equal(2, f.Unidade.cd_unidade); Assert.Equal("Ativo", f.Status.ds_status_funcionario); });
            // SelectComboStatus filtered by fl_status returns just that status; unfiltered it
            // returns both.
            Assert.Equal(new[] { "I" }, new Funcionario { fl_status = "I" }.SelectComboStatus().Select(s => s.fl_status));
            Assert.Equal(2, new Funcionario().SelectComboStatus().Count);

            // The update sends only the fields to change. The name and sex set at insert are still
            // read back, sex as its description.
            var alterado = new Funcionario { funcaoProc = "U", cd_funcionario = ana, nr_matricula = "i10-9", dt_proximo_exame = DateTime.Today.AddDays(10), cd_user_manu = 2, ts_user_manu = Agora }.Save();
            Assert.Equal(200, alterado.return_code);

            var lido = new Funcionario { cd_funcionario = ana }.SelectKey();
            Assert.Equal("Ana (i10)", lido.nm_funcionario);
            Assert.Equal("i10-9", lido.nr_matricula);
            Assert.Equal("Feminino", lido.ds_sexo);
            Assert.Equal(2, lido.Unidade.cd_unidade);
            Assert.Equal(lido.guid_funcionario, new Funcionario { guid_funcionario = lido.guid_funcionario }.SelectKeySimples().guid_funcionario);
            Assert.Equal(new[] { "Ana (i10)", "Beto (i10)" }, new Funcionario { fl_status = "A", nm_funcionario = Marca, cd_unidade = 2 }.SelectApi().Select(f => f.nm_funcionario));
            // A next-exam date 10 days away makes Ana the only marked employee due. She has no
            // exam records attached.
            var vencendo = new Funcionario { nm_funcionario = Marca }.BuscaFuncionariosVencimentoExame().Single();
            Assert.Equal(ana, vencendo.cd_funcionario);
            Assert.Empty(vencendo.Exames);
            // A training whose validity ends in 5 days, linked to Beto, makes him the only marked
            // employee with a training expiring.
            Apoio.Executar(@"REPLACE INTO evento_cronograma (cd_evento_cronograma, nm_referencia, dt_validade_treinamento) VALUES (10000, 'NR-35 i10', CURDATE() + INTERVAL 5 DAY);
                             REPLACE INTO evento_cronograma_funcionario (cd_evento_cronograma, cd_funcionario) VALUES (10000, @beto);", new { beto });
            var treinamento = new Funcionario { nm_funcionario = Marca }.BuscaFuncionariosTreinamentosVencendo().Single();
            Assert.Equal(beto, treinamento.cd_funcionario);
            Assert.Equal("NR-35 i10", treinamento.Eventos.Single().nm_referencia);

            // int.MaxValue serves as a key no row has.
            Assert.Null(new Funcionario { cd_funcionario = int.MaxValue }.SelectKey());
            Assert.Equal(404, new Funcionario { funcaoProc = "U", cd_funcionario = int.MaxValue, nm_funcionario = "x" }.Save().return_code);
        }

        [Fact]
        public void Biometria_registra_lista_altera_e_remove_as_digitais_do_funcionario()
        {
            // dedo is cd_variacao_registro_biometrico. Variation 1 reads back as "polegar direito"
            // and 7 as "indicador esquerdo", in that order.
            Biometria Digital(int dedo, string dados) => new Biometria { funcao = "I", cd_funcionario = 10000, cd_sistema = 3, cd_tipo_registro_biometrico = 1,
                cd_variacao_registro_biometrico = dedo, firData = System.Text.Encoding.ASCII.GetBytes(dados), Purpose = 1, Quality = 60, cd_user_manu = 2 };
            int polegar = Digital(1, "polegar-i10").Save().return_id;
            int indicador = Digital(7, "indicador-i10").Save().return_id;

            var lista = new Biometria { cd_funcionario = 10000, fl_status = "A" }.Select();
            Assert.Equal(new[] { "polegar direito", "indicador esquerdo" }, lista.Select(b => b.ds_variacao_registro_biometrico));

            // Updating only Quality leaves firData unchanged, as the bytes read back show.
            Assert.Equal(200, new Biometria { funcao = "U", cd_registro_biometrico = indicador, Quality = 90, cd_user_manu = 2 }.Save().return_code);
            var lido = new Biometria { cd_registro_biometrico = indicador }.SelectKey();
            Assert.Equal(90, lido.Quality);
            Assert.Equal("indicador-i10", System.Text.Encoding.ASCII.GetString(lido.firData));

            // After the delete, Select without a status filter and SelectDigitais both list only
            // the index finger (variation 7).
            Assert.Equal(200, new Biometria { funcao = "D", cd_registro_biometrico = polegar }.Save().return_code);
            Assert.Equal(new[] { indicador }, new Biometria { cd_funcionario = 10000 }.Select().Select(b => b.cd_registro_biometrico));
            Assert.Equal(new[] { 7 }, new Funcionario { cd_funcionario = 10000 }.SelectDigitais().Biometrias.Select(b => b.cd_variacao_registro_biometrico));

            // The deleted key reads as null and a second delete returns 404. An insert carrying
            // only imagem, without firData or variation, still returns 200.
            Assert.Null(new Biometria { cd_registro_biometrico = polegar }.SelectKey());
            Assert.Equal(404, new Biometria { funcao = "D", cd_registro_biometrico = polegar }.Save().return_code);
            Assert.Equal(200, new Biometria { funcao = "I", cd_funcionario = 10000, imagem = new byte[] { 1 }, cd_user_manu = 2 }.Save().return_code);
        }

        [Fact]
        public void Funcionario_com_digital_salva_pelas_classes_retira_EPI_com_o_dedo()
        {
            var usuario = Apoio.Entrar();
            int cd_funcionario = NovoFuncionario("Dora", "i10-3");
            byte[] dedo = System.Text.Encoding.ASCII.GetBytes("dedo-dora-i10");
            // This fingerprint is saved through the class rather than directly in the database.
            // Variation 2 shows as "indicador direito" once the form loads the employee.
            int cd_digital = new Biometria { funcao = "I", cd_funcionario = cd_funcionario, cd_variacao_registro_biometrico = 2, firData = dedo, Purpose = 1, cd_user_manu = 2 }.Save().return_id;

            // The sample is the same bytes as the stored firData, and the form accepts it as a
            // match.
            Apoio.Dedo(dedo);
            using (var frm = new FormRetiradaEPI { usuario = usuario })
            {
                frm.Show();
                var funcionarios = Apoio.Campo<RadDropDownList>(frm, "cbo_funcionarios");
                // Single also proves the new employee appears exactly once in the form's list.
                funcionarios.SelectedItem = funcionarios.Items.Cast<RadListDataItem>().Single(i => Equals(i.Value, cd_funcionario));
                Assert.True(Apoio.Campo<System.Windows.Forms.PictureBox>(frm, "picDigital").Visible);

                var epis = Apoio.Campo<RadDropDownList>(frm, "cbo_epi");
                epis.SelectedItem = epis.Items.Cast<RadListDataItem>().First(i => Equals(i["cd_epi_almoxarifado"], 201));
                Apoio.Campo<RadTextBox>(frm, "tbxQtdEpi").Text = "1";
                Apoio.Campo<RadTextBox>(frm, "tbxCA").Text = "111";
                Apoio.Chamar(frm, "btnIncluir_Click");
                Assert.Equal("indicador direito", frm.funcionario.Biometrias.Single().ds_variacao_registro_biometrico);
                Assert.Empty(Apoio.Mensagens(() => Apoio.Chamar(frm, "btnConfirmarRetiradaEPI_Click")));
                Assert.Equal("A retirada dos EPIs pelo funcionário foi registrada com sucesso!", Apoio.Campo<RadDesktopAlert>(frm, "radDesktopAlert").ContentText);
            }

            // Selecting by employee finds the one withdrawal, with status E and the key of the
            // fingerprint saved above.
            var salvo = new EpiControle { cd_funcionario = cd_funcionario }.Select().Single();
            Assert.Equal("E", salvo.fl_status);
            Assert.Equal(cd_digital, salvo.cd_registro_biometrico);
        }

        [Fact]
        public void ProfissionalSeguranca_salva_com_unidade_lista_altera_e_le_pela_chave()
        {
            // The engineer is saved with unit 2 and a start date. The technician is saved without
            // a unit.
            int eng = new ProfissionalSeguranca { funcao = "I", cd_assinatura = 2, cd_tipo_profissional = 1, nm_profissional = "Eng " + Marca, nr_cpf = "11122233344",
                cd_unidade = 2, dt_inicio_responsabilidade = DateTime.Today, cd_user_manu = 2, ts_user_manu = Agora }.Save().return_id;
            new ProfissionalSeguranca { funcao = "I", cd_assinatura = 2, cd_tipo_profissional = 2, nm_profissional = "Tec " + Marca, cd_user_manu = 2, ts_user_manu = Agora }.Save();

            var lista = new ProfissionalSeguranca { cd_assinatura = 2, nm_profissional = Marca }.Select();
            Assert.Equal(new[] { "Eng (i10)", "Tec (i10)" }, lista.Select(p => p.nm_profissional));
            // Filtering by employee 201 and the mark returns only the professional linked to unit
            // 2.
            Assert.Equal(new[] { eng }, new ProfissionalSeguranca { cd_funcionario = 201, nm_profissional = Marca }.Select().Select(p => p.cd_profissional_seguranca));

            Assert.Equal(200, new ProfissionalSeguranca { funcao = "U", cd_profissional_seguranca = eng, ds_email = "eng@i10.example", cd_user_manu = 2, ts_user_manu = Agora }.Save().return_code);
            // The update sent only ds_email. CPF, unit name, unit count of 1 and start date are
            // all read back unchanged.
            var lido = new ProfissionalSeguranca { cd_profissional_seguranca = eng }.SelectKey();
            Assert.Equal("eng@i10.example", lido.ds_email);
            Assert.Equal("11122233344", lido.nr_cpf);
            Assert.Equal("Unidade Teste", lido.nm_unidade);
            Assert.Equal(1, lido.nr_unidades);
            Assert.Equal(DateTime.Today, lido.dt_inicio_responsabilidade);

            Assert.Null(new ProfissionalSeguranca { cd_profissional_seguranca = int.MaxValue }.SelectKey());
            Assert.Equal(404, new ProfissionalSeguranca { funcao = "U", cd_profissional_seguranca = int.MaxValue }.Save().return_code);
        }

        [Fact]
        public void ProfissionalSaude_salva_lista_altera_e_le_pela_chave()
        {
            ProfissionalSaude Novo(string nome, int tipo) => new ProfissionalSaude { funcao = "I", cd_assinatura = 2, cd_tipo_profissional = tipo, fl_status = "A",
                nm_profissional = nome + " " + Marca, nr_conselho_classe = "12345", uf_conselho_classe = "SP", cd_user_manu = 2, ts_user_manu = Agora };
            int medica = Novo("Médica", 1).Save().return_id;
            Novo("Enfermeiro", 2).Save();

            // Filtering by cd_tipo_profissional 1 leaves out the nurse saved with type 2.
            Assert.Equal(new[] { "Médica (i10)" }, new ProfissionalSaude { cd_assinatura = 2, cd_tipo_profissional = 1, nm_profissional = Marca }.Select().Select(p => p.nm_profissional));

            Assert.Equal(200, new ProfissionalSaude { funcao = "U", cd_profissional_saude = medica, fl_status = "I", cd_user_manu = 2, ts_user_manu = Agora }.Save().return_code);
            var lida = new ProfissionalSaude { cd_profissional_saude = medica }.SelectKey();
            Assert.Equal("Inativo", lida.ds_status);
            Assert.Equal(1, lida.cd_tipo_profissional);
            Assert.Equal("Médica (i10)", lida.nm_profissional);
            Assert.Equal("Usuário Teste", lida.nm_user_manu);

            Assert.Null(new ProfissionalSaude { cd_profissional_saude = int.MaxValue }.SelectKey());
            Assert.Equal(404, new ProfissionalSaude { funcao = "U", cd_profissional_saude = int.MaxValue }.Save().return_code);
        }

        [Fact]
        public void Conhecimento_salva_busca_em_paginas_altera_e_le_pela_chave()
        {
            int primeiro = new Conhecimento { cd_conhecimento_categoria = 2, nr_ordem = 1, ds_titulo = "Retirada de EPI " + Marca, resumo = "Como registrar", cd_user_manu = 2, ts_user_manu = Agora }.Save().return_id;
            int segundo = new Conhecimento { cd_conhecimento_categoria = 2, nr_ordem = 2, ds_titulo = "Entrega de EPI " + Marca, texto = "Com a digital", cd_user_manu = 2, ts_user_manu = Agora }.Save().return_id;

            // The search text and category slug match both marked articles. With page size 1, page
            // 2 holds the second one, by nr_ordem 2. contagemBusca counts all matches across
            // pages, giving 2.
            var pagina = new Conhecimento { busca = Marca, slug_conhecimento_categoria = "controle-de-epi", pa_PageSize = 1, pa_PageNumber = 2 }.Select().Single();
            Assert.Equal(segundo, pagina.cd_conhecimento);
            Assert.Equal(2, pagina.contagemBusca);
            Assert.Equal("Controle de EPI", pagina.ds_conhecimento_categoria);

            // Only resumo changes; the title stays as inserted.
            Assert.Equal(200, new Conhecimento { funcao = "U", cd_conhecimento = primeiro, resumo = "Passo a passo", cd_user_manu = 2, ts_user_manu = Agora }.Save().return_code);
            var lido = new Conhecimento { cd_conhecimento = primeiro }.SelectKey();
            Assert.Equal("Passo a passo", lido.resumo);
            Assert.Equal("Retirada de EPI (i10)", lido.ds_titulo);
            Assert.Contains(new Conhecimento { fl_status = "A" }.SelectComboCategoria(), c => c.slug_conhecimento_categoria == "controle-de-epi");

            Assert.Null(new Conhecimento { cd_conhecimento = int.MaxValue }.SelectKey());
            Assert.Equal(404, new Conhecimento { funcao = "U", cd_conhecimento = int.MaxValue }.Save().return_code);
        }

        private static int NovoEpi(string ds_epi, string ca)
        {
            // Stock items are created in unit 10000 so the constructor's cleanup by unit removes
            // them and their lots and loans.
            return new EpiAlmoxarifado { funcao = "I", cd_unidade = 10000, ds_epi = ds_epi, ca_epi = ca, fl_status = "A", cd_user_manu = 2, ts_user_manu = Agora }.Save().return_id;
        }

        [Fact]
        public void EpiAlmoxarifado_salva_lista_altera_le_e_avisa_lotes_vencendo()
        {
            int luva = NovoEpi("Luva i10", "555");
            int mascara = NovoEpi("Máscara i10", "666");
            // A lot of 4 gloves expiring in 3 days falls inside the 7-day warning window. The mask
            // has no lot.
            Apoio.Executar("REPLACE INTO epi_almoxarifado_item (cd_epi_almoxarifado_item, cd_epi_almoxarifado, ds_item, qtd_item, dt_validade, fl_status) VALUES (10000, @luva, 'Lote i10', 4, CURDATE() + INTERVAL 3 DAY, 'A')", new { luva });

            Assert.Equal(new[] { "Luva i10", "Máscara i10" }, new EpiAlmoxarifado { cd_unidade = 10000, fl_status = "A" }.Select().Select(e => e.ds_epi));

            Assert.Equal(200, new EpiAlmoxarifado { funcao = "U", cd_epi_almoxarifado = mascara, ca_epi = "777", cd_user_manu = 2, ts_user_manu = Agora }.Save().return_code);
            var lida = new EpiAlmoxarifado { cd_epi_almoxarifado = mascara }.SelectKey();
            Assert.Equal("777", lida.ca_epi);
            Assert.Equal("Máscara i10", lida.ds_epi);
            // cd_assinatura 2 comes from unit 10000, which the constructor creates with that
            // value.
            Assert.Equal(2, lida.cd_assinatura);

            // The expiry search covers every unit, so it is narrowed to unit 10000. Only the glove
            // qualifies, carrying its lot, its unit and the responsible users of its assinatura.
            var vencendo = new EpiAlmoxarifado().BuscaEpiAlmoxarifadoVencimento7Dias().Single(e => e.cd_unidade == 10000);
            Assert.Equal(luva, vencendo.cd_epi_almoxarifado);
            Assert.Equal(new[] { "Lote i10" }, vencendo.EpiAlmoxarifadoItens.Select(i => i.ds_item));
            Assert.Equal(10000, vencendo.Unidade.cd_unidade);
            Assert.Contains(vencendo.Assinatura.UsuariosResponsaveis, u => u.nm_login == "teste@empresa.example");

            Assert.Null(new EpiAlmoxarifado { cd_epi_almoxarifado = int.MaxValue }.SelectKey());
            Assert.Equal(404, new EpiAlmoxarifado { funcao = "U", cd_epi_almoxarifado = int.MaxValue }.Save().return_code);
        }

        [Fact]
        public void EpiAlmoxarifadoItem_salva_lotes_lista_altera_e_le_pela_chave()
        {
            int luva = NovoEpi("Luva i10", "555");
            EpiAlmoxarifadoItem Lote(string ds, int dias) => new EpiAlmoxarifadoItem { funcao = "I", cd_epi_almoxarifado = luva, ds_item = ds, qtd_item = 5,
                dt_validade = DateTime.Today.AddDays(dias), fl_status = "A", cd_user_manu = 2, ts_user_manu = Agora };
            int curto = Lote("Lote curto", 10).Save().return_id;
            Lote("Lote longo", 400).Save();

            // A null dt_validade lists all lots. A date 30 days ahead keeps only lots expiring by
            // then: the 10-day lot, not the 400-day one.
            Assert.Equal(new[] { "Lote curto", "Lote longo" }, new EpiAlmoxarifadoItem { cd_epi_almoxarifado = luva, dt_validade = null }.Select().Select(i => i.ds_item));
            Assert.Equal(new[] { curto }, new EpiAlmoxarifadoItem { cd_epi_almoxarifado = luva, dt_validade = DateTime.Today.AddDays(30) }.Select().Select(i => i.cd_epi_almoxarifado_item));

            // The update sends only qtd_item. Status and validity date stay as inserted.
            Assert.Equal(200, new EpiAlmoxarifadoItem { funcao = "U", cd_epi_almoxarifado = luva, cd_epi_almoxarifado_item = curto, qtd_item = 2, cd_user_manu = 2 }.Save().return_code);
            var lido = new EpiAlmoxarifadoItem { cd_epi_almoxarifado = luva, cd_epi_almoxarifado_item = curto }.SelectKey();
            Assert.Equal(2, lido.qtd_item);
            Assert.Equal("A", lido.fl_status);
            Assert.Equal(DateTime.Today.AddDays(10), lido.dt_validade);
            // Stock totals come from lots and loans: the lots of 2 and 5 give 7, the loan takes 3,
            // and 7 minus 3 leaves 4 available.
            new EpiControle { funcao = "I", cd_funcionario = 10000, cd_epi_almoxarifado = luva, qtd_retirada = 3, dt_retirada = DateTime.Now, cd_user_manu = 2 }.Save();
            var estoque = new EpiAlmoxarifado { cd_epi_almoxarifado = luva }.SelectKey();
            Assert.Equal((7, 3, 4), (estoque.qtd_epi, estoque.qtd_emprestado, estoque.qtd_disponivel));

            Assert.Null(new EpiAlmoxarifadoItem { cd_epi_almoxarifado = luva, cd_epi_almoxarifado_item = int.MaxValue }.SelectKey());
            Assert.Equal(404, new EpiAlmoxarifadoItem { funcao = "U", cd_epi_almoxarifado = luva, cd_epi_almoxarifado_item = int.MaxValue }.Save().return_code);
        }

        [Fact]
        public void EpiControle_lista_por_periodo_e_recusa_chave_inexistente()
        {
            int luva = NovoEpi("Luva i10", "555");
            EpiControle Retirada(DateTime quando) => new EpiControle { funcao = "I", cd_funcionario = 10000, cd_epi_almoxarifado = luva, qtd_retirada = 1, dt_retirada = quando, cd_user_manu = 2 };
            int antiga = Retirada(DateTime.Today.AddDays(-40)).Save().return_id;
            int recente = Retirada(DateTime.Today.AddDays(-1)).Save().return_id;

            // The window runs from 7 days ago to today. The loan from 1 day ago is listed and the
            // one from 40 days ago is not. Employee, unit and registering-user names are joined
            // in.
            var periodo = new EpiControle { cd_epi_almoxarifado = luva, dt_inicio = DateTime.Today.AddDays(-7), dt_final = DateTime.Today }.Select();
            Assert.Equal(new[] { recente }, periodo.Select(e => e.cd_epi_controle));
            Assert.Equal("Direto (i10)", periodo[0].nm_funcionario);
            Assert.Equal("Unidade i10", periodo[0].nm_unidade);
            Assert.Equal("Usuário Teste", periodo[0].nm_user_cadm);

            // Marking the loan D with a delivery date reads back with the description "Devolvido".
            Assert.Equal(200, new EpiControle { funcao = "U", cd_epi_controle = antiga, fl_status = "D", dt_entrega = DateTime.Now, cd_user_manu = 2 }.Save().return_code);
            Assert.Equal("Devolvido", new EpiControle { cd_epi_controle = antiga }.SelectKey().ds_status);

            Assert.Null(new EpiControle { cd_epi_controle = int.MaxValue }.SelectKey());
            Assert.Equal(404, new EpiControle { funcao = "U", cd_epi_controle = int.MaxValue, fl_status = "D" }.Save().return_code);
        }
    }
}
