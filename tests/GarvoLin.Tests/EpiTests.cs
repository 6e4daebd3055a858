/*
 * Drives the PPE withdrawal and return forms the way a user would, reaching their private controls
 * and click handlers by name through Apoio, then checks the rows left in epi_controle. Each test
 * signs in with Apoio.Entrar and opens FormRetiradaEPI or FormEntregaEPI with that usuario. It
 * then fills controls, invokes handlers and asserts on the messages that Apoio.Mensagens collects,
 * on grid contents, and on what Salvos reads back. Apoio.Dedo sets the fingerprint sample the
 * confirm handlers will read, so it must be called before those handlers. Passing null makes the
 * reader fail to start.
 */
using GarvoLin.DAL;
using GarvoLin.Windows;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Xunit;

namespace GarvoLin.Tests
{
    /// <summary>
    /// The PPE jobs through the forms as FormMain opens them, signed in as the test user of unit 2
    /// (employee 201 has fingerprint 201 on file, 202 has none; items 201 and 202 are in stock).
    /// </summary>
    public class EpiTests
    {
        /// <summary>
        /// Row shape for reading epi_controle straight from the database through Apoio.Consultar,
        /// so assertions check stored columns rather than what the forms display. The nullable
        /// fields are the ones the tests expect empty, such as cd_registro_biometrico after a
        /// confirmation without fingerprint.
        /// </summary>
        public class Controle
        {
            public int cd_epi_controle { get; set; }
            public int cd_epi_almoxarifado { get; set; }
            public int cd_funcionario { get; set; }
            public int qtd_retirada { get; set; }
            public string ca_item { get; set; }
            public string fl_status { get; set; }
            public int? cd_registro_biometrico { get; set; }
            public DateTime? dt_entrega { get; set; }
        }

        /// <summary>
        /// Returns the saved rows of both test employees in ascending key order, which the tests
        /// use as the order the items were saved, so salvos[0] is the first item confirmed.
        /// </summary>
        private static Controle[] Salvos()
        {
            return Apoio.Consultar<Controle>("SELECT * FROM epi_controle WHERE cd_funcionario IN (201, 202) ORDER BY cd_epi_controle").ToArray();
        }

        /// <summary>
        /// Show runs before the selection so the form's load code has filled cbo_funcionarios.
        /// Selecting the item whose Value equals the employee code makes the form load that
        /// employee, and picDigital's visibility depends on it. First throws if the code is not in
        /// the list.
        /// </summary>
        private static FormRetiradaEPI AbrirRetirada(Usuario usuario, int cd_funcionario)
        {
            var frm = new FormRetiradaEPI { usuario = usuario };
            frm.Show();
            var funcionarios = Apoio.Campo<RadDropDownList>(frm, "cbo_funcionarios");
            funcionarios.SelectedItem = funcionarios.Items.Cast<RadListDataItem>().First(i => Equals(i.Value, cd_funcionario));
            return frm;
        }

        /// <summary>
        /// The PPE is matched on its cd_epi_almoxarifado column rather than its display text.
        /// Quantity and CA go in as raw text, so a test can feed an invalid value such as "dois"
        /// and see the form reject it.
        /// </summary>
        private static void Incluir(FormRetiradaEPI frm, int cd_epi_almoxarifado, string qtd, string ca)
        {
            var epis = Apoio.Campo<RadDropDownList>(frm, "cbo_epi");
            epis.SelectedItem = epis.Items.Cast<RadListDataItem>().First(i => Equals(i["cd_epi_almoxarifado"], cd_epi_almoxarifado));
            Apoio.Campo<RadTextBox>(frm, "tbxQtdEpi").Text = qtd;
            Apoio.Campo<RadTextBox>(frm, "tbxCA").Text = ca;
            Apoio.Chamar(frm, "btnIncluir_Click");
        }

        [Fact]
        public void Retirada_de_dois_itens_sem_biometria_fica_emprestada_e_aparece_no_FormMain()
        {
            var usuario = Apoio.Entrar();
            using (var frm = AbrirRetirada(usuario, 202))
            {
                Assert.True(Apoio.Campo<PictureBox>(frm, "picDigital").Visible == false);
                Incluir(frm, 201, "2", "111");
                Incluir(frm, 202, "1", "222");
                Assert.Equal(2, Apoio.Campo<RadGridView>(frm, "rgsEPIRetirada").Rows.Count);

                // Employee 202 has no fingerprint on file, so confirming does not save. It shows
                // exactly one warning and reveals the button for confirming without biometrics,
                // which the next step clicks.
                var mensagens = Apoio.Mensagens(() => Apoio.Chamar(frm, "btnConfirmarRetiradaEPI_Click"));
                Assert.StartsWith("O funcionário não tem biometria cadastrada.", mensagens.Single());
                Assert.True(Apoio.Campo<RadButton>(frm, "btnConfirmarSembiometria").Visible);
                Apoio.Chamar(frm, "btnConfirmarSembiometria_Click");

                Assert.Equal("A retirada dos EPIs pelo funcionário foi registrada com sucesso!", Apoio.Campo<RadDesktopAlert>(frm, "radDesktopAlert").ContentText);
                // A successful save empties the withdrawal grid.
                Assert.Equal(0, Apoio.Campo<RadGridView>(frm, "rgsEPIRetirada").Rows.Count);
            }

            var salvos = Salvos();
            // Rows keep the order the items were added: item 201 with quantity 2 and CA 111, then
            // item 202 with quantity 1 and CA 222. Status E marks a PPE still out, and no
            // fingerprint record is stored.
            Assert.Equal(new[] { 201, 202 }, salvos.Select(s => s.cd_epi_almoxarifado));
            Assert.All(salvos, s => { Assert.Equal("E", s.fl_status); Assert.Null(s.cd_registro_biometrico); });
            Assert.Equal(new[] { 2, 1 }, salvos.Select(s => s.qtd_retirada));
            Assert.Equal(new[] { "111", "222" }, salvos.Select(s => s.ca_item));

            // FormMain loads the loaned list on show, so both items must appear there by
            // description, in the same order as saved.
            using (var main = new FormMain { usuario = usuario })
            {
                main.Show();
                Assert.Equal("Usuário: Usuário Teste", Apoio.Campo<RadLabel>(main, "lblUsuario").Text);
                var lista = (BindingList<EpiControle>)Apoio.Campo<RadGridView>(main, "rgsEPIEmprestados").DataSource;
                Assert.Equal(new[] { "Capacete", "Bota" }, lista.Select(e => e.ds_epi));
                Assert.All(lista, e => Assert.Equal("Bruno Teste", e.nm_funcionario));
            }
        }

        [Fact]
        public void Retirada_com_o_dedo_certo_grava_o_registro_biometrico()
        {
            var usuario = Apoio.Entrar();
            // The sample is set before the form opens because the confirm handler reads it. It
            // matches employee 201's stored fingerprint, so confirming shows no message and the
            // row keeps fingerprint record 201.
            Apoio.Dedo(Apoio.DedoTeste);
            using (var frm = AbrirRetirada(usuario, 201))
            {
                Assert.True(Apoio.Campo<PictureBox>(frm, "picDigital").Visible);
                Incluir(frm, 201, "1", "111");
                Assert.Empty(Apoio.Mensagens(() => Apoio.Chamar(frm, "btnConfirmarRetiradaEPI_Click")));
            }

            var salvo = Salvos().Single();
            Assert.Equal("E", salvo.fl_status);
            Assert.Equal(201, salvo.cd_registro_biometrico);
        }

        [Fact]
        public void Incluir_recusa_dados_faltando_e_o_mesmo_EPI_com_o_mesmo_CA()
        {
            var usuario = Apoio.Entrar();
            using (var frm = AbrirRetirada(usuario, 202))
            {
                // Traced in order: "dois" is rejected as non-numeric. 2 with CA 111 is added. 3
                // with CA 111 is refused because the same PPE and CA are already listed, while 1
                // with CA 999 is accepted. A cleared PPE box asks for a PPE. With the employee box
                // cleared, even a valid PPE asks for an employee.
                var mensagens = Apoio.Mensagens(() =>
                {
                    Incluir(frm, 201, "dois", "111");
                    Incluir(frm, 201, "2", "111");
                    Incluir(frm, 201, "3", "111");
                    Incluir(frm, 201, "1", "999");
                    Apoio.Campo<RadDropDownList>(frm, "cbo_epi").SelectedIndex = -1;
                    Apoio.Chamar(frm, "btnIncluir_Click");
                    Apoio.Campo<RadDropDownList>(frm, "cbo_funcionarios").SelectedIndex = -1;
                    Incluir(frm, 202, "1", "222");
                });
                Assert.Equal(new[]
                {
                    "Informe um valor numérico para a quantidade de EPIs.",
                    "Esse EPI já está registrado com esse CA na lista de retirada para esse(a) colaborador(a).",
                    "Selecione um EPI.",
                    "Selecione um Funcionário."
                }, mensagens);
                var lista = (BindingList<EpiControle>)Apoio.Campo<RadGridView>(frm, "rgsEPIRetirada").DataSource;
                Assert.Equal(new[] { "111", "999" }, lista.Select(e => e.ca_item));
            }
        }

        [Fact]
        public void Unidade_sem_funcionarios_pede_um_funcionario()
        {
            // REPLACE INTO lets the test rerun. It creates unit 23001 with one PPE in stock and no
            // employees.
            Apoio.Executar("REPLACE INTO epi_almoxarifado (cd_epi_almoxarifado, cd_unidade, ds_epi, ca_epi, fl_status) VALUES (23001, 23001, 'Luva', '444', 'A')");
            using (var frm = new FormRetiradaEPI { usuario = new Usuario { cd_usuario = 2, cd_unidade_prestador_principal = 23001 } })
            {
                frm.Show();
                // Even with index 0 chosen in this unit's employee list, the form treats it as no
                // employee selected.
                Apoio.Campo<RadDropDownList>(frm, "cbo_funcionarios").SelectedIndex = 0;
                Assert.Equal(new[] { "Selecione um Funcionário." }, Apoio.Mensagens(() => Incluir(frm, 23001, "1", "444")));
            }
        }

        [Fact]
        public void Retirada_que_falha_no_meio_fica_com_o_que_salvou_e_avisa_quantos()
        {
            var usuario = Apoio.Entrar();
            using (var frm = AbrirRetirada(usuario, 202))
            {
                Incluir(frm, 201, "1", "111");
                // The 25-character CA is the input that makes the second save fail while the first
                // succeeds. The form reports how many were saved and clears the grid anyway, so
                // only CA 111 remains stored.
                Incluir(frm, 202, "1", new string('9', 25));
                var mensagens = Apoio.Mensagens(() => Apoio.Chamar(frm, "btnConfirmarSembiometria_Click"));
                Assert.Equal(new[] { "Atenção, apenas 1 dos EPIs da lista tiveram a retirada registrada. Verifique posteriormente na lista de emprestados." }, mensagens);
                Assert.Equal(0, Apoio.Campo<RadGridView>(frm, "rgsEPIRetirada").Rows.Count);
            }
            Assert.Equal(new[] { "111" }, Salvos().Select(s => s.ca_item));
        }

        [Fact]
        public void Dedo_errado_ou_leitor_ausente_nao_grava_e_oferece_registrar_sem_biometria()
        {
            var usuario = Apoio.Entrar();
            using (var frm = AbrirRetirada(usuario, 201))
            {
                Incluir(frm, 201, "1", "111");

                // An unrecognised 3-byte sample is rejected and the no-biometrics button is
                // offered. A null sample instead fails to start the reader. Neither path writes a
                // row.
                Apoio.Dedo(new byte[] { 1, 2, 3 });
                Assert.Equal(new[] { "A digital não é válida." }, Apoio.Mensagens(() => Apoio.Chamar(frm, "btnConfirmarRetiradaEPI_Click")));
                Assert.True(Apoio.Campo<RadButton>(frm, "btnConfirmarSembiometria").Visible);

                Apoio.Dedo(null);
                Assert.Equal(new[] { "Não foi possível iniciar o leitor biométrico. Verifique se está conectado ao computador." },
                    Apoio.Mensagens(() => Apoio.Chamar(frm, "btnConfirmarRetiradaEPI_Click")));
                Assert.Empty(Salvos());
            }
        }

        private static int Emprestar(int cd_funcionario, int cd_epi_almoxarifado)
        {
            return new EpiControle { funcao = "I", cd_funcionario = cd_funcionario, cd_epi_almoxarifado = cd_epi_almoxarifado, qtd_retirada = 1, dt_retirada = DateTime.Now, cd_user_manu = 2 }.Save().return_id;
        }

        [Fact]
        public void Entrega_do_item_escolhido_fica_devolvida_e_a_lista_recarrega()
        {
            var usuario = Apoio.Entrar();
            int escolhido = Emprestar(202, 201);
            int outro = Emprestar(202, 202);
            // The form is opened for one loan but lists every open loan of that employee. Only the
            // chosen loan is pre-ticked in column 0, as the next assertions show.
            using (var frm = new FormEntregaEPI { usuario = usuario, cd_epi_controle = escolhido })
            {
                frm.Show();
                Assert.Equal("Bruno Teste", Apoio.Campo<RadLabel>(frm, "lblNomeFuncionario").Text);
                var grade = Apoio.Campo<RadGridView>(frm, "rgsEPIEntrega");
                Assert.Equal(new[] { true, false }, grade.Rows.Cast<DataGridViewRow>().Select(r => (bool)r.Cells[0].Value));

                // Without a fingerprint the first confirm only warns. Confirming without
                // biometrics then saves, reloads the grid with the one loan still open and leaves
                // the form open.
                var mensagens = Apoio.Mensagens(() => Apoio.Chamar(frm, "btnConfirmarEntregaEPI_Click"));
                Assert.StartsWith("O funcionário não tem biometria cadastrada.", mensagens.Single());
                Assert.True(Apoio.Campo<RadButton>(frm, "btnConfirmarSembiometria").Visible);
                mensagens = Apoio.Mensagens(() => Apoio.Chamar(frm, "btnConfirmarSembiometria_Click"));
                Assert.Equal(new[] { "A Entrega dos EPIs foi registrada com sucesso!" }, mensagens);
                Assert.Equal(outro, ((BindingList<EpiControle>)grade.DataSource).Single().cd_epi_controle);
                Assert.True(frm.Visible);
            }

            // The chosen loan becomes D with today's delivery date. The other loan, saved second,
            // stays E.
            var salvos = Salvos();
            Assert.Equal("D", salvos[0].fl_status);
            Assert.Equal(DateTime.Today, salvos[0].dt_entrega?.Date);
            Assert.Equal("E", salvos[1].fl_status);
        }

        [Fact]
        public void Entrega_alterna_a_marca_no_clique_e_sem_marca_avisa()
        {
            var usuario = Apoio.Entrar();
            int escolhido = Emprestar(202, 201);
            Emprestar(202, 202);
            using (var frm = new FormEntregaEPI { usuario = usuario, cd_epi_controle = escolhido })
            {
                frm.Show();
                var grade = Apoio.Campo<RadGridView>(frm, "rgsEPIEntrega");
                // CurrentCell is set to the same cell the event names. Clicking the tick cell of
                // the pre-ticked row clears its mark, so nothing is selected.
                grade.CurrentCell = grade.Rows[0].Cells[1];
                Apoio.Chamar(frm, "rgsEPIEntrega_CellClick", grade, new GridViewCellEventArgs(0, 1));
                Assert.All((BindingList<EpiControle>)grade.DataSource, e => Assert.False(e.fl_selecionado));

                // With no marked row, confirming refuses with a message and every loan stays E.
                var mensagens = Apoio.Mensagens(() => Apoio.Chamar(frm, "btnConfirmarEntregaEPI_Click"));
                Assert.Equal(new[] { "É necessário ter pelo menos um EPI na lista de Entrega." }, mensagens);
            }
            Assert.All(Salvos(), s => Assert.Equal("E", s.fl_status));
        }

        [Fact]
        public void Entrega_de_unico_item_com_o_dedo_certo_confirma_ao_abrir_e_fecha()
        {
            var usuario = Apoio.Entrar();
            int escolhido = Emprestar(201, 201);
            Apoio.Dedo(Apoio.DedoTeste);
            var frm = new FormEntregaEPI { usuario = usuario, cd_epi_controle = escolhido };
            // With a single loan and the right finger set beforehand, showing the form confirms
            // the return without any click. DoEvents runs pending messages so that work finishes
            // inside Mensagens. The form ends hidden or disposed, and the row keeps fingerprint
            // record 201.
            var mensagens = Apoio.Mensagens(() => { frm.Show(); Application.DoEvents(); });
            Assert.Equal(new[] { "A Entrega dos EPIs foi registrada com sucesso!" }, mensagens);
            Assert.True(frm.IsDisposed || !frm.Visible);

            var salvo = Salvos().Single();
            Assert.Equal("D", salvo.fl_status);
            Assert.Equal(201, salvo.cd_registro_biometrico);
        }
    }
}
