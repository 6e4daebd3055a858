/*
 * Records EPI withdrawals by employees. The user picks an employee and EPIs and builds a pending
 * list shown in a bound grid. The list is then confirmed either by a fingerprint check against the
 * employee's stored template or without biometrics. Choosing an employee loads that employee's
 * fingerprint records into the funcionario field, which the confirm step and Verificar read later.
 * Each list row is saved on its own through RegistrarRetirada, and ResetarTela empties the list
 * after a save or an employee change. The usuario field must be set before the form loads, because
 * both combo loaders and every save read it.
 */
using GarvoLin.DAL;
using NITGEN.SDK.NBioBSP;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GarvoLin.Windows
{
    public partial class FormRetiradaEPI : RadForm
    {
        //Leitor biometrico
        NBioAPI m_NBioAPI;
        /// <summary>
        /// Biometric SDK objects. m_NBioAPI opens the reader and runs verification, and
        /// m_WinOptionVerify sets the look of the verification popup that Verificar configures.
        /// </summary>
        NBioAPI.Export m_Export;
        NBioAPI.Type.WINDOW_OPTION m_WinOption;
        NBioAPI.Type.WINDOW_OPTION m_WinOptionVerify;

        /// <summary>
        /// Must be assigned by the caller before the form is shown: its unit filters both combos
        /// and its code is stamped on every saved row.
        /// </summary>
        public Usuario usuario;
        /// <summary>
        /// Replaced on every employee selection with a record carrying its Biometrias. The confirm
        /// handler and Verificar rely on it matching the employee currently selected.
        /// </summary>
        public Funcionario funcionario;

        /// <summary>
        /// Pending withdrawals not yet saved, bound to the grid. It stays null until the first
        /// Incluir click creates it, and the confirm buttons only become visible after that click.
        /// </summary>
        BindingList<EpiControle> ListaRetiradaMultipla;        

        public FormRetiradaEPI()
        {
            InitializeComponent();

            //Leitor biometrico
            m_NBioAPI = new NBioAPI();
            m_Export = new NBioAPI.Export(m_NBioAPI);
            m_WinOptionVerify = new NBioAPI.Type.WINDOW_OPTION();
            // Option2 is created here so that Verificar can write the popup's colour bytes into
            // its arrays.
            m_WinOptionVerify.Option2 = new NBioAPI.Type.WINDOW_OPTION_2();

        }

        private void FormRetiradaEPI_Load(object sender, EventArgs e)
        {
            // Both loaders read usuario, so they run here and not in the constructor, where the
            // field is still unset.
            this.LoadComboFuncionarios();
            this.LoadComboEPI();
            picDigital.Visible = false;

            cbo_funcionarios.Focus();
        }

        private void cbo_epi_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {

            this.panelDadosRetirada.Visible = false;
            // The panel is shown only for a real EPI. An empty id or "0" keeps the entry fields
            // hidden, so no quantity can be typed for a placeholder item.
            if (cbo_epi.SelectedItem != null && !string.IsNullOrEmpty(cbo_epi.SelectedItem["cd_epi_almoxarifado"].ToString()) && cbo_epi.SelectedItem["cd_epi_almoxarifado"].ToString() != "0")
            {
                this.panelDadosRetirada.Visible = true;
                // Date and time default to the current moment each time an EPI is chosen, and the
                // quantity and CA fields start empty.
                tbxDataRetirada.Value = DateTime.Now;
                tbxHora.Value = DateTime.Now;
                tbxQtdEpi.Text = tbxCA.Text = string.Empty;

                tbxQtdEpi.Focus();
            }

        }

        private void cbo_funcionarios_SelectedIndexChanged(object sender, Telerik.WinControls.UI.Data.PositionChangedEventArgs e)
        {
            picDigital.Visible = false;
            // The placeholder item added when the unit has no employees has no Value, so this
            // guard skips it.
            if (cbo_funcionarios.SelectedItem?.Value != null && cbo_funcionarios.SelectedItem.Value.ToString() != "0")
            {

                int cd_funcionario = Convert.ToInt32(cbo_funcionarios.SelectedItem.Value.ToString());
                // Fetches the chosen employee's fingerprint records. The fingerprint icon is shown
                // only when at least one exists.
                this.funcionario = new Funcionario { funcaoProc = "KG", cd_funcionario = cd_funcionario }.SelectDigitais();
                picDigital.Visible = this.funcionario.Biometrias.Any();

                // Changing the employee discards any pending list, so a list never mixes rows
                // meant for different employees.
                ResetarTela();
            }
        }

        private void btnIncluir_Click(object sender, EventArgs e)
        {
            // Checks run in this order and stop at the first failure: EPI, employee, a positive
            // integer quantity, then date and time. For example, a quantity of "0" or "abc" is
            // rejected before any row is built.
            if (cbo_epi.SelectedItem == null || string.IsNullOrEmpty(cbo_epi.SelectedItem["cd_epi_almoxarifado"].ToString()))
            {
                MessageBox.Show("Selecione um EPI.", "Atenção - Garvolin");
                return;
            }
            else if (cbo_funcionarios.SelectedItem == null || string.IsNullOrEmpty(cbo_funcionarios.SelectedItem.Value?.ToString()) || cbo_funcionarios.SelectedItem.Value.ToString() == "0")
            {
                MessageBox.Show("Selecione um Funcionário.", "Atenção - Garvolin");
                return;
            }
            else if (int.TryParse(tbxQtdEpi.Text, out int outVal) == false || outVal <= 0)
            {
                MessageBox.Show("Informe um valor numérico para a quantidade de EPIs.", "Atenção - Garvolin");
                return;
            }
            else if (tbxDataRetirada.Value == DateTime.MinValue)
            {
                MessageBox.Show("Informe a data da retirada de EPIs.", "Atenção - Garvolin");
                return;
            }
            else if (tbxHora.Value == DateTime.MinValue)
            {
                MessageBox.Show("Informe o horário da retirada de EPIs.");
                return;
            }

            try
            {

                if (ListaRetiradaMultipla == null)
                    ListaRetiradaMultipla = new BindingList<EpiControle>();

                // The time picker's value is nullable, so the time of day is carried as TimeSpan?
                // into the combined timestamp below.
                TimeSpan? horaSelecionada = tbxHora?.Value?.TimeOfDay;

                int cd_funcionario = Convert.ToInt32(cbo_funcionarios.SelectedItem.Value.ToString());
                int cd_epi_almoxarifado = Convert.ToInt32(cbo_epi.SelectedItem["cd_epi_almoxarifado"].ToString());
                string ds_epi = cbo_epi.SelectedItem["ds_epi"].ToString();
                int qtd_epi = Convert.ToInt32(tbxQtdEpi.Text);
                string cd_CA = tbxCA.Text;
                // The date part at midnight plus the chosen time of day gives one timestamp. For
                // example, the selected day with the time 14:30 becomes that day at 14:30.
                DateTime dt_retirada_epi = Convert.ToDateTime(tbxDataRetirada.Value.Date + horaSelecionada);

                // A row counts as a duplicate only when EPI, employee and CA text all match. The
                // same EPI with a different CA is accepted as a separate row.
                var duplicado = ListaRetiradaMultipla.Any(item =>
                    item.cd_epi_almoxarifado == cd_epi_almoxarifado &&
                    item.cd_funcionario == cd_funcionario &&
                    item.ca_item == cd_CA);

                if (duplicado)
                {
                    MessageBox.Show("Esse EPI já está registrado com esse CA na lista de retirada para esse(a) colaborador(a).", "Atenção - Garvolin");
                    return;
                }

                // Row ids are local to the pending list. Each new row takes the current maximum
                // plus one, so rows with ids 1 and 2 give the next row id 3. An empty list starts
                // at 1.
                int cd_epi_controle_max = 0;

                if (this.ListaRetiradaMultipla.Count > 0)
                    cd_epi_controle_max = ListaRetiradaMultipla.Max(x => x.cd_epi_controle);

                EpiControle epiControleMulti = new EpiControle
                {
                    cd_epi_controle = (cd_epi_controle_max + 1),
                    cd_funcionario = cd_funcionario,
                    ds_epi = ds_epi,
                    cd_epi_almoxarifado = cd_epi_almoxarifado,
                    qtd_retirada = qtd_epi,
                    ca_item = cd_CA,
                    dt_retirada = dt_retirada_epi
                };

                // Reassigning the grid's DataSource after each add keeps it bound to the same list
                // and makes it visible.
                ListaRetiradaMultipla.Add(epiControleMulti);
                LoadGridItensRetirada();

                // Clears only the entry fields. The employee and EPI selections stay, so several
                // items can be added for the same employee.
                this.panelDadosRetirada.Visible = true;
                tbxDataRetirada.Value = DateTime.Now;
                tbxHora.Value = DateTime.Now;
                tbxQtdEpi.Text = tbxCA.Text = string.Empty;


                //Mostra biometria ao clicar no botão inserir
                btnConfirmarRetiradaEPI.Visible = true;
                // Each new item hides the no-biometrics button again, so the user has to go back
                // through the fingerprint path before saving without it.
                btnConfirmarSembiometria.Visible = false;
                this.btnConfirmarRetiradaEPI.Focus();

            }
            catch (Exception ex)
            {
                this.CriarAlerta("alerta", "Por favor", ex.Message);
            }
        }

        private void LoadGridItensRetirada()
        {
            rgsEPIRetirada.DataSource = ListaRetiradaMultipla;
            rgsEPIRetirada.Visible = true;
        }

        private void btnConfirmarRetiradaEPI_Click(object sender, EventArgs e)
        {
            if (this.ListaRetiradaMultipla.Count == 0)
            {
                MessageBox.Show("É necessário ter pelo menos um EPI na lista de retirada.", "Atenção - Garvolin");
                return;
            }

            // Without a stored fingerprint, no reader is opened. The user is offered the save
            // without biometrics instead.
            if (funcionario.Biometrias.Count <= 0)
            {
                MessageBox.Show("O funcionário não tem biometria cadastrada. Você ainda pode registrar a retirada sem biometria.", "Atenção - Garvolin");
                btnConfirmarSembiometria.Visible = true;
                btnConfirmarSembiometria.Focus();
                return;
            }

            // Verificar runs synchronously and, on a match, saves and resets the screen before
            // this handler returns.
            this.panelBiometria.Visible = true;
            lblretorno.Text = "Por favor, coloque o dedo no leitor digital";
            Verificar();
        }

        private void btnConfirmarSembiometria_Click(object sender, EventArgs e)
        {
            if (this.ListaRetiradaMultipla.Count == 0)
            {
                MessageBox.Show("É necessário ter pelo menos um EPI na lista de retirada.", "Atenção - Garvolin");
                return;
            }

            // int.MinValue marks a save with no biometric record: RegistrarRetirada only sets the
            // record id when it is greater than zero.
            SalvarRetirada(int.MinValue);
            ResetarTela();
        }

        /// <summary>
        /// Saves the pending rows, then always empties the list. It reports full success only when
        /// every row was saved; otherwise it shows how many were. For example, with 3 rows and a
        /// failure on the second, the count stays at 1 and the message says only 1 was registered.
        /// </summary>
        protected void SalvarRetirada(int? cdRegistroBiometrico)
        {
            int countTotalLinhas = this.ListaRetiradaMultipla.Count;
            int countLinhasInseridas = 0;

            // Rows are saved one at a time. An exception from Save stops the loop and is shown;
            // the list is cleared all the same, so no saved row is saved again.
            try
            {
                foreach (EpiControle item in this.ListaRetiradaMultipla)
                {
                    this.RegistrarRetirada(item.cd_epi_almoxarifado, item.cd_funcionario, item.dt_retirada, item.qtd_retirada, item.ca_item, cdRegistroBiometrico);
                    countLinhasInseridas++;
                }
            }
            catch (Exception ex)
            {
                this.CriarAlerta("alerta", "Por favor", ex.Message);
            }

            this.ListaRetiradaMultipla?.Clear();
            tbxQtdEpi.Text = tbxCA.Text = string.Empty;

            if (countTotalLinhas == countLinhasInseridas)
            {
                // Selections are cleared only after a complete save. A partial save keeps the
                // employee and EPI so the user can check the state.
                cbo_funcionarios.SelectedIndex = -1;
                cbo_epi.SelectedIndex = -1;
                cbo_funcionarios.Text = "Selecione um funcionário";
                cbo_epi.Text = "Selecione um EPI";

                this.CriarAlerta("sucesso", "Sucesso", "A retirada dos EPIs pelo funcionário foi registrada com sucesso!");
            }
            else
            {
                MessageBox.Show("Atenção, apenas " + countLinhasInseridas + " dos EPIs da lista tiveram a retirada registrada. Verifique posteriormente na lista de emprestados.", "Atenção - Garvolin");
            }

        }

        /// <summary>
        /// Builds a fresh record from one pending row, stamped with the logged-in user and the
        /// current time in "yyyy-MM-dd HH:mm:ss" form, and saves it.
        /// </summary>
        protected void RegistrarRetirada(int cd_epi_almoxarifado, int cd_funcionario, DateTime dt_retirada, int qtd_retirada, string ca_item, int? cdRegistroBiometrico)
        {
            EpiControle epi = new EpiControle
            {
                funcao = "I",
                cd_epi_almoxarifado = cd_epi_almoxarifado,
                cd_funcionario = cd_funcionario,
                dt_retirada = dt_retirada,
                qtd_retirada = qtd_retirada,
                ca_item = ca_item,
                cd_user_manu = usuario.cd_usuario,
                ts_user_manu = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            };

            // A lifted comparison on int?: null and int.MinValue both fail it, so the biometric
            // link is set only for a positive record id from a successful match.
            if (cdRegistroBiometrico > 0)
                epi.cd_registro_biometrico = cdRegistroBiometrico;

            epi.Save();
        }

        private void LoadComboEPI()
        {
            // The list comes from the active EPIs of the user's main unit. The Select object is
            // disposed once the list has been read.
            cbo_epi.Items.Clear();

            EpiAlmoxarifado epiAlmoxarifado = new EpiAlmoxarifado
            {
                fl_status = "A",
                cd_unidade = usuario.cd_unidade_prestador_principal
            };

            var ListaEpiAlmoxarifado = epiAlmoxarifado.Select();
            epiAlmoxarifado.Dispose();

            cbo_epi.DataSource = ListaEpiAlmoxarifado;
            cbo_epi.ValueMember = "cd_epi_almoxarifado";
            cbo_epi.DisplayMember = "ds_epi";

            // With an empty source, a single text-only item is added so the combo tells the user
            // that nothing is available.
            if (ListaEpiAlmoxarifado.Count == 0)
            {
                cbo_epi.Items.Add(new RadListDataItem
                {
                    Text = "Não há EPIs na Unidade"
                });
            }

            cbo_epi.Text = "Selecione um EPI";
        }

        private void LoadComboFuncionarios()
        {
            cbo_funcionarios.Items.Clear();

            Funcionario funcionario = new Funcionario
            {
                fl_status = "A",
                cd_unidade = usuario.cd_unidade_prestador_principal
            };

            var listaFuncionarios = funcionario.Select();
            funcionario.Dispose();

            // Items are built by hand instead of bound, so each one carries the employee code as
            // Value. The selection handler and Incluir read that Value.
            foreach (var item in listaFuncionarios.Select(func => new RadListDataItem
            {
                Text = func.nm_funcionario + " - [Matrícula: " + func.nr_matricula + "]",
                Image = Properties.Resources.profile,
                Value = func.cd_funcionario
            }))
            {
                cbo_funcionarios.Items.Add(item);
            }

            if (listaFuncionarios.Count == 0)
            {
                cbo_funcionarios.Items.Add(new RadListDataItem
                {
                    Text = "Não há funcionários na Unidade"
                });
            }

            cbo_funcionarios.Text = "Selecione uma(a) colaborador(a)";
        }

        private void CriarAlerta(string tipo, string titulo, string texto)
        {
            // The warning icon is the default, and only the "sucesso" type switches to the success
            // icon. An empty or null title falls back to "Alerta!".
            radDesktopAlert.ContentImage = Properties.Resources.warning_alert_16;
            if (tipo == "sucesso")
                radDesktopAlert.ContentImage = Properties.Resources.sucess_alert_16;
            radDesktopAlert.CaptionText = string.IsNullOrEmpty(titulo) ? "Alerta!" : titulo;
            radDesktopAlert.ContentText = texto;
            radDesktopAlert.Show();
        }

        //metodo de verificação digital
        #region Leitor Digital
        private void Verificar()
        {
            // The reader is opened for each verification and closed at the end of the same branch,
            // even when the verification or the save throws, so a failed open never reaches
            // CloseDevice.
            uint nRet = m_NBioAPI.OpenDevice(NBioAPI.Type.DEVICE_ID.AUTO);
            if (nRet != NBioAPI.Error.NONE)
            {
                MessageBox.Show("Não foi possível iniciar o leitor biométrico. Verifique se está conectado ao computador.", "Atenção - Garvolin");
            }
            else
            {
                try
                {
                    m_WinOptionVerify.WindowStyle = NBioAPI.Type.WINDOW_STYLE.POPUP;

                    // Each hex pair is parsed in base 16 into one RGB byte: "000000" gives
                    // foreground 0,0,0 and "FFFFFF" gives background 255,255,255.
                    String strForeColor = "000000";
                    m_WinOptionVerify.Option2.FPForeColor[0] = Convert.ToByte(strForeColor.Substring(0, 2), 16);
                    m_WinOptionVerify.Option2.FPForeColor[1] = Convert.ToByte(strForeColor.Substring(2, 2), 16);
                    m_WinOptionVerify.Option2.FPForeColor[2] = Convert.ToByte(strForeColor.Substring(4, 2), 16);

                    String strBackColor = "FFFFFF";
                    m_WinOptionVerify.Option2.FPBackColor[0] = Convert.ToByte(strBackColor.Substring(0, 2), 16);
                    m_WinOptionVerify.Option2.FPBackColor[1] = Convert.ToByte(strBackColor.Substring(2, 2), 16);
                    m_WinOptionVerify.Option2.FPBackColor[2] = Convert.ToByte(strBackColor.Substring(4, 2), 16);

                    // Only the employee's first stored fingerprint is checked. Its finger
                    // description is shown so the user knows which finger to place.
                    Biometria digital = this.funcionario.Biometrias.FirstOrDefault();
                    this.lblretorno.Text = "Por favor, coloque o " + digital?.ds_variacao_registro_biometrico + " no leitor digital";

                   // Rebuilds the SDK template from the fields stored for that fingerprint, so
                   // Verify compares the live capture against it.
                   NBioAPI.Type.FIR_HEADER fir_header = new NBioAPI.Type.FIR_HEADER {
                       Purpose = Convert.ToUInt16(digital?.Purpose),
                       DataLength = Convert.ToUInt16(digital?.DataLength),
                       DataType = Convert.ToUInt16(digital?.DataType),
                       Length = Convert.ToUInt16(digital?.Length),
                       Quality = Convert.ToUInt16(digital?.Quality),
                       Reserved = Convert.ToUInt16(digital?.Reserved),
                       Version = Convert.ToUInt16(digital?.Version),
                   };

                   NBioAPI.Type.FIR FingerHidden = new NBioAPI.Type.FIR { 
                       Data = digital?.firData, 
                       Format = Convert.ToUInt16(digital?.Format),
                       Header = fir_header
                   };

                    uint uRet;
                    Boolean result;
                    // The call shows the SDK popup with the options above and blocks until a
                    // capture, a timeout or a cancel.
                    uRet = m_NBioAPI.Verify(FingerHidden, out result, null, NBioAPI.Type.TIMEOUT.DEFAULT, null, m_WinOptionVerify);

                    // Any SDK error, including a timeout or cancel, is shown as a mismatch and
                    // offers the save without biometrics. No data is written.
                    if (uRet != NBioAPI.Error.NONE)
                    {
                        lblretorno.Text = "Digital não confere. Tente novamente";
                        btnConfirmarSembiometria.Visible = true;
                        btnConfirmarSembiometria.Focus();
                    }
                    else
                    {
                        if (result)
                        {
                            // On a match, the saved rows are linked to the record id of the
                            // fingerprint that matched.
                            SalvarRetirada(digital?.cd_registro_biometrico);
                            ResetarTela();
                        }
                        else
                        {
                            // A clean call with no match leaves the pending list intact, so the
                            // user can confirm again or save without biometrics.
                            MessageBox.Show("A digital não é válida.", "Atenção - Garvolin");
                            this.lblretorno.Text = "Clique em CONFIRMAR RETIRADA e tente novamente " + Environment.NewLine +
                                                   "com o dedo " + digital?.ds_variacao_registro_biometrico+". Ou clique ao " + Environment.NewLine +
                                                   "lado para registrar a retirada sem biometria.";
                            this.btnConfirmarSembiometria.Visible = true;
                            this.btnConfirmarSembiometria.Focus();
                        }
                    }
                }
                finally
                {
                    m_NBioAPI.CloseDevice(NBioAPI.Type.DEVICE_ID.AUTO);
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns the form to its entry state: fresh date and time, empty fields, hidden grid and
        /// confirm controls, and an empty pending list. The employee and EPI selections are not
        /// touched here.
        /// </summary>
        private void ResetarTela()
        {
            this.panelDadosRetirada.Visible = true;
            tbxDataRetirada.Value = DateTime.Now;
            tbxHora.Value = DateTime.Now;
            tbxQtdEpi.Text = tbxCA.Text = string.Empty;

            this.rgsEPIRetirada.Visible = false;
            this.ListaRetiradaMultipla?.Clear();

            btnConfirmarRetiradaEPI.Visible = false;
            panelBiometria.Visible = false;
            btnConfirmarSembiometria.Visible = false;

            //Retira a mensagem da biometria
            this.lblretorno.Text = "Por favor, coloque o dedo no leitor digital";
        }

    }
}
