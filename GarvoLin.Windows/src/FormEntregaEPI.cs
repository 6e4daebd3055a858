/*
 * Records the delivery of an employee's protective-equipment items, confirmed either by a
 * fingerprint check or without one. The caller sets cd_epi_controle and usuario before showing the
 * form. Load looks up that control record, loads the employee with their stored fingerprints, and
 * fills the grid with the employee's status E items, pre-ticking the one asked for. EntregaEPI
 * sends the flow to Verificar, which opens the reader and compares a live finger with the first
 * stored template. A match, or the no-fingerprint button, leads to SalvarEntrega, which updates
 * each ticked item through RegistrarEntrega; ListaEntregaMultipla is both the grid's data source
 * and the set every save reads.
 */
using GarvoLin.DAL;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace GarvoLin.Windows
{
    public partial class FormEntregaEPI : Telerik.WinControls.UI.RadForm
    {
        /// <summary>
        /// Reader handle created once in the constructor; Verificar opens the device, verifies
        /// against it and closes it on every call.
        /// </summary>
        NITGEN.SDK.NBioBSP.NBioAPI m_NBioAPI;
        NITGEN.SDK.NBioBSP.NBioAPI.Export m_Export;
        NITGEN.SDK.NBioBSP.NBioAPI.Type.WINDOW_OPTION m_WinOption;
        /// <summary>
        /// Options for the verify prompt; Verificar sets a popup style and the print colours on it
        /// before each check.
        /// </summary>
        NITGEN.SDK.NBioBSP.NBioAPI.Type.WINDOW_OPTION m_WinOptionVerify;
        /// <summary>
        /// Must be set by the caller before any save, because RegistrarEntrega stamps every update
        /// with its cd_usuario.
        /// </summary>
        public Usuario usuario;
        /// <summary>
        /// Filled in Load; its Biometrias list decides whether a fingerprint check can run at all.
        /// </summary>
        public Funcionario funcionario;
        /// <summary>
        /// Bound to the grid, so ticking a row changes fl_selecionado on these objects directly;
        /// every save reads the ticked items from here.
        /// </summary>
        BindingList<EpiControle> ListaEntregaMultipla;
        /// <summary>
        /// Key of the item the form was opened for; it must be set before Load, which looks it up
        /// and pre-ticks the matching row.
        /// </summary>
        public int cd_epi_controle;

        public FormEntregaEPI()
        {
            InitializeComponent();

            m_NBioAPI = new NITGEN.SDK.NBioBSP.NBioAPI();
            m_Export = new NITGEN.SDK.NBioBSP.NBioAPI.Export(m_NBioAPI);
            m_WinOptionVerify = new NITGEN.SDK.NBioBSP.NBioAPI.Type.WINDOW_OPTION();
            // Option2 is assigned here so that Verificar can write its fore and back colour bytes.
            m_WinOptionVerify.Option2 = new NITGEN.SDK.NBioBSP.NBioAPI.Type.WINDOW_OPTION_2();
        }       

        private void FormEntregaEPI_Load(object sender, EventArgs e)
        {
            // Only cd_funcionario is taken from this record, to find whose items to list.
            var controle = new EpiControle()
            {
                cd_epi_controle = cd_epi_controle
            }.SelectKey();

            var cd_funcionario = controle.cd_funcionario;

            // Loads the employee together with their stored biometries.
            funcionario = new Funcionario()
            {
                funcaoProc = "KG",
                cd_funcionario = cd_funcionario
            }.SelectDigitais();

            lblNomeFuncionario.Text = funcionario.nm_funcionario;

            // The fingerprint icon shows only when at least one template is stored.
            var digital = funcionario.Biometrias.FirstOrDefault();
            if (digital != null)
                picDigital.Visible = true;
            else
                picDigital.Visible = false;

            LoadGridItensEntrega();

        }
        private void LoadGridItensEntrega()
        {
            // Asks for this employee's items with status E; RegistrarEntrega later moves delivered
            // items to status D.
            EpiControle epi = new EpiControle();
            epi.funcao = "S";
            epi.fl_status = "E";
            epi.cd_funcionario = funcionario.cd_funcionario;

            // A new BindingList replaces any earlier one, so each call rebinds the grid to fresh
            // data.
            ListaEntregaMultipla = new BindingList<EpiControle>(epi.Select());
            epi.Dispose();

            // Ticks the row the form was opened for; if that key is not among the returned items,
            // nothing is pre-ticked.
            var itemSelecionado = ListaEntregaMultipla.FirstOrDefault(x => x.cd_epi_controle == cd_epi_controle);

            if (itemSelecionado != null)
                itemSelecionado.fl_selecionado = true;

            rgsEPIEntrega.DataSource = ListaEntregaMultipla;

            this.rgsEPIEntrega.Visible = true;

            // With a single listed item that is already ticked, delivery starts at once, without
            // the button. For example, one item whose key equals cd_epi_controle goes straight to
            // the fingerprint step.
            if(ListaEntregaMultipla.Count == 1 && ListaEntregaMultipla.Where(x => x.fl_selecionado).Count() == 1)
            {
                EntregaEPI();
            }
        }
        private void btnConfirmarEntregaEPI_Click(object sender, EventArgs e)
        {
            // At least one row must be ticked, because with zero ticked SalvarEntrega would save
            // nothing and still report success (0 of 0).
            if (ListaEntregaMultipla.Where(x => x.fl_selecionado).Count() == 0)
            {
                MessageBox.Show("É necessário ter pelo menos um EPI na lista de Entrega.", "Atenção - Garvolin");
                return;
            }

            EntregaEPI();
        }
     
        private void btnConfirmarSembiometria_Click(object sender, EventArgs e)
        {
            if (ListaEntregaMultipla.Where(x => x.fl_selecionado).Count() == 0)
            {
                MessageBox.Show("É necessário ter pelo menos um EPI na lista de Entrega.", "Atenção - Garvolin");
                return;
            }

            // int.MinValue fails the > 0 test in RegistrarEntrega, so no biometric record is
            // stored with these items.
            SalvarEntrega(int.MinValue);
        }

        private void EntregaEPI()
        {
            // Without a stored template no check can run, so the button for saving without a
            // fingerprint is offered instead.
            if (funcionario.Biometrias.Count <= 0)
            {
                MessageBox.Show("O funcionário não tem biometria cadastrada. Você ainda pode registrar a Entrega sem biometria.", "Atenção - Garvolin");
                btnConfirmarSembiometria.Visible = true;
                btnConfirmarSembiometria.Focus();
                return;
            }

            // The panel sits where the confirm button is while the reader prompt is active;
            // SalvarEntrega hides it again after a full save.
            panelBiometria.Visible = true;
            lblretorno.Text = "Por favor, coloque o dedo no leitor digital";

            Verificar();
        }
        protected void SalvarEntrega(int? cdRegistroBiometrico)
        {
            // Counted before saving, so it can be compared with how many saves got through.
            int qtd = ListaEntregaMultipla.Where(x => x.fl_selecionado).Count();

            int qtdRegistrado = 0;
            // An exception from a save stops the loop and is shown; the count tells how many
            // were registered.
            try
            {
                foreach (var f in ListaEntregaMultipla.Where(x => x.fl_selecionado))
                {
                    RegistrarEntrega(f.cd_epi_controle, cdRegistroBiometrico);
                    qtdRegistrado++;
                }
            }
            catch (Exception ex)
            {
                CriarAlerta("alerta", "Por favor", ex.Message);
            }

            // The list is emptied whether or not every save succeeded; it is reloaded from the
            // database only after a full success.
            ListaEntregaMultipla?.Clear();

            // For example, 3 ticked and 3 saved hides the prompts and reloads the grid, while 3
            // ticked and 2 saved reports that only 2 were registered.
            if (qtd == qtdRegistrado)
            {
                panelBiometria.Visible = false;
                btnConfirmarSembiometria.Visible = false;

                System.Windows.Forms.MessageBox.Show("A Entrega dos EPIs foi registrada com sucesso!", "Sucesso - Garvolin");
                LoadGridItensEntrega();

                // The form closes itself once the employee has no items left in the list.
                if(ListaEntregaMultipla.Count == 0)
                    this.Close();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Atenção, apenas " + qtdRegistrado.ToString() + " dos EPIs da lista tiveram a Entrega registrada. Verifique posteriormente na lista de emprestados.", "Atenção - Garvolin");
            }
        }
        /// <summary>
        /// Sends one update per item: status D, delivery time now, and the user and timestamp taken
        /// from usuario.
        /// </summary>
        protected void RegistrarEntrega(int cdEpiControle, int? cdRegistroBiometrico)
        {
            EpiControle epi = new EpiControle();
            epi.funcao = "U";
            epi.fl_status = "D";
            epi.dt_entrega = DateTime.Now;
            epi.cd_epi_controle = cdEpiControle;
            epi.cd_user_manu = usuario.cd_usuario;
            epi.ts_user_manu = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Null and non-positive ids, such as the int.MinValue passed for saves without a
            // fingerprint, leave cd_registro_biometrico unset.
            if(cdRegistroBiometrico > 0)
                epi.cd_registro_biometrico = cdRegistroBiometrico;
            epi.Save();
        }
        /// <summary>
        /// Any tipo other than "sucesso" keeps the warning image, and an empty or null title
        /// becomes "Alerta!".
        /// </summary>
        private void CriarAlerta(string tipo, string titulo, string texto)
        {
            radDesktopAlert.ContentImage = GarvoLin.Windows.Properties.Resources.warning_alert_16;
            if (tipo == "sucesso")
                radDesktopAlert.ContentImage = GarvoLin.Windows.Properties.Resources.sucess_alert_16;

            radDesktopAlert.CaptionText = string.IsNullOrEmpty(titulo) ? "Alerta!" : titulo;
            radDesktopAlert.ContentText = texto;
            radDesktopAlert.Show();
        }       
        /// <summary>
        /// Opens the reader on each call and closes it at the end, also when the verification or
        /// the save throws. If opening fails, the method returns before any verify or close.
        /// </summary>
        private void Verificar()
        {
            uint ret;
            ret = m_NBioAPI.OpenDevice(NITGEN.SDK.NBioBSP.NBioAPI.Type.DEVICE_ID.AUTO);
            if (ret != NITGEN.SDK.NBioBSP.NBioAPI.Error.NONE)
            {
                System.Windows.Forms.MessageBox.Show("Não foi possível iniciar o leitor biométrico. Verifique se está conectado ao computador.", "Atenção - Garvolin");
                return;
            }

            try
            {
                m_WinOptionVerify.WindowStyle = NITGEN.SDK.NBioBSP.NBioAPI.Type.WINDOW_STYLE.POPUP;
                string strForeColor = "000000";
                string strBackColor = "FFFFFF";

                // Each two-character hex pair becomes one colour byte, so "FF" gives 255 and the
                // prompt draws a black print on white.
                m_WinOptionVerify.Option2.FPForeColor[0] = Convert.ToByte(strForeColor.Substring(0, 2), 16);
                m_WinOptionVerify.Option2.FPForeColor[1] = Convert.ToByte(strForeColor.Substring(2, 2), 16);
                m_WinOptionVerify.Option2.FPForeColor[2] = Convert.ToByte(strForeColor.Substring(4, 2), 16);
                m_WinOptionVerify.Option2.FPBackColor[0] = Convert.ToByte(strBackColor.Substring(0, 2), 16);
                m_WinOptionVerify.Option2.FPBackColor[1] = Convert.ToByte(strBackColor.Substring(2, 2), 16);
                m_WinOptionVerify.Option2.FPBackColor[2] = Convert.ToByte(strBackColor.Substring(4, 2), 16);

                // Only the first stored template is checked; EntregaEPI makes sure the list is not
                // empty before this runs.
                var digital = funcionario.Biometrias.FirstOrDefault();

                lblretorno.Text = $"Por favor, coloque o {digital?.ds_variacao_registro_biometrico} no leitor digital";

                // Rebuilds the reader's FIR structure from the stored header fields and data, so
                // that Verify can compare a live capture against it.
                NITGEN.SDK.NBioBSP.NBioAPI.Type.FIR_HEADER header = new NITGEN.SDK.NBioBSP.NBioAPI.Type.FIR_HEADER()
                {
                    Purpose = Convert.ToUInt16(digital?.Purpose),
                    DataLength = Convert.ToUInt16(digital?.DataLength),
                    DataType = Convert.ToUInt16(digital?.DataType),
                    Length = Convert.ToUInt16(digital?.Length),
                    Quality = Convert.ToUInt16(digital?.Quality),
                    Reserved = Convert.ToUInt16(digital?.Reserved),
                    Version = Convert.ToUInt16(digital?.Version)
                };

                NITGEN.SDK.NBioBSP.NBioAPI.Type.FIR fir = new NITGEN.SDK.NBioBSP.NBioAPI.Type.FIR()
                {
                    Data = digital?.firData,
                    Format = Convert.ToUInt16(digital?.Format),
                    Header = header
                };

                uint ret2;
                bool verified;
                // Blocks while the popup waits for a finger; verified tells whether the capture
                // matched the stored template.
                ret2 = m_NBioAPI.Verify(fir, out verified, null, NITGEN.SDK.NBioBSP.NBioAPI.Type.TIMEOUT.DEFAULT, null, m_WinOptionVerify);
                // A reader error, as opposed to a plain mismatch, also offers saving without a
                // fingerprint.
                if (ret2 != NITGEN.SDK.NBioBSP.NBioAPI.Error.NONE)
                {
                    lblretorno.Text = "Digital não confere. Tente novamente";
                    btnConfirmarSembiometria.Visible = true;
                    btnConfirmarSembiometria.Focus();
                }
                else if (verified)
                {
                    // The matched template's record id is stored with each delivered item.
                    SalvarEntrega(digital?.cd_registro_biometrico);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("A digital não é válida.", "Atenção - Garvolin");
                    // Points the user back to the confirm button for another try, or to the
                    // no-fingerprint button beside it.
                    lblretorno.Text = "Clique em CONFIRMAR Entrega e tente novamente " + Environment.NewLine + "com o dedo " + digital?.ds_variacao_registro_biometrico + ". Ou clique ao " + Environment.NewLine + "lado para registrar a Entrega sem biometria.";
                    btnConfirmarSembiometria.Visible = true;
                    btnConfirmarSembiometria.Focus();
                }
            }
            finally
            {
                m_NBioAPI.CloseDevice(NITGEN.SDK.NBioBSP.NBioAPI.Type.DEVICE_ID.AUTO);
            }
        }

        private void resEPIEntregaValueChanged(object sender, EventArgs e)
        {
            // Commits the edit at once when the checkbox column is current, so the bound
            // fl_selecionado changes without leaving the cell.
            if (rgsEPIEntrega.CurrentColumn.Name == "chkSelecionado")
            {
                rgsEPIEntrega.EndEdit();
            }

            // Writes the row index and the new editor value to the console.
            if (rgsEPIEntrega.ActiveEditor is Telerik.WinControls.UI.RadCheckBoxEditor)
            {
                Console.WriteLine(rgsEPIEntrega.CurrentCell.RowIndex);
                Console.WriteLine(rgsEPIEntrega.ActiveEditor.Value);
            }
        }

        private void rgsEPIEntrega_CellClick(object sender, Telerik.WinControls.UI.GridViewCellEventArgs e)
        {
            // A click on any cell of a row flips that row's checkbox in column 0, and EndEdit
            // commits the change to the bound item.
            if ((bool)this.rgsEPIEntrega.CurrentRow.Cells[0].Value)
            {
                rgsEPIEntrega.CurrentRow.Cells[0].Value = false;
            }
            else
            {
                rgsEPIEntrega.CurrentRow.Cells[0].Value = true;
            }

            rgsEPIEntrega.EndEdit();
        }
    }
}
