namespace GarvoLin.Windows
{
    partial class FormEntregaEPI
    {
        /// <summary>
        /// Variável de designer necessária.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código gerado pelo Windows Form Designer

        /// <summary>
        /// Método necessário para suporte ao Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelDadosRetirada = new Telerik.WinControls.UI.RadPanel();
            this.tbxHora = new Telerik.WinControls.UI.RadTimePicker();
            this.tbxDataRetirada = new Telerik.WinControls.UI.RadDateTimePicker();
            this.radLabel6 = new Telerik.WinControls.UI.RadLabel();
            this.rgsEPIEntrega = new Telerik.WinControls.UI.RadGridView();
            this.chkSelecionado = new Telerik.WinControls.UI.GridViewCheckBoxColumn();
            this.colEpi = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            this.colQtd = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            this.colCA = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            this.colRetirada = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            this.radDesktopAlert = new Telerik.WinControls.UI.RadDesktopAlert(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.btnConfirmarRetiradaEPI = new Telerik.WinControls.UI.RadButton();
            this.panelBiometria = new Telerik.WinControls.UI.RadPanel();
            this.lblretorno = new System.Windows.Forms.Label();
            this.btnConfirmarSembiometria = new Telerik.WinControls.UI.RadButton();
            this.materialTheme = new Telerik.WinControls.Themes.MaterialTheme();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.lblNomeFuncionario = new Telerik.WinControls.UI.RadLabel();
            this.radLabel3 = new Telerik.WinControls.UI.RadLabel();
            this.picDigital = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.panelDadosRetirada)).BeginInit();
            this.panelDadosRetirada.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbxHora)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbxDataRetirada)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgsEPIEntrega)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgsEPIEntrega.MasterTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnConfirmarRetiradaEPI)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBiometria)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnConfirmarSembiometria)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblNomeFuncionario)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDigital)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // panelDadosRetirada
            // 
            this.panelDadosRetirada.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panelDadosRetirada.Controls.Add(this.tbxHora);
            this.panelDadosRetirada.Controls.Add(this.tbxDataRetirada);
            this.panelDadosRetirada.Controls.Add(this.radLabel6);
            this.panelDadosRetirada.Location = new System.Drawing.Point(6, 74);
            this.panelDadosRetirada.Name = "panelDadosRetirada";
            this.panelDadosRetirada.Size = new System.Drawing.Size(673, 39);
            this.panelDadosRetirada.TabIndex = 27;
            // 
            // tbxHora
            // 
            this.tbxHora.FormatString = "{0:t}";
            this.tbxHora.Location = new System.Drawing.Point(150, 9);
            this.tbxHora.MaskType = Telerik.WinControls.UI.MaskType.DateTime;
            this.tbxHora.Name = "tbxHora";
            this.tbxHora.Size = new System.Drawing.Size(159, 20);
            this.tbxHora.TabIndex = 31;
            this.tbxHora.TabStop = false;
            this.tbxHora.Text = "01/01/1900 00:00";
            this.tbxHora.ThemeName = "Material";
            this.tbxHora.ValueChanged += new System.EventHandler(this.resEPIEntregaValueChanged);
            // 
            // tbxDataRetirada
            // 
            this.tbxDataRetirada.FormatString = "{0:d}";
            this.tbxDataRetirada.Location = new System.Drawing.Point(326, 9);
            this.tbxDataRetirada.MaxDate = new System.DateTime(2100, 1, 1, 0, 0, 0, 0);
            this.tbxDataRetirada.MinDate = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.tbxDataRetirada.Name = "tbxDataRetirada";
            this.tbxDataRetirada.Size = new System.Drawing.Size(150, 20);
            this.tbxDataRetirada.TabIndex = 30;
            this.tbxDataRetirada.TabStop = false;
            this.tbxDataRetirada.Text = "07/04/2021";
            this.tbxDataRetirada.ThemeName = "Material";
            this.tbxDataRetirada.ValueChanged += new System.EventHandler(this.resEPIEntregaValueChanged);
            // 
            // radLabel6
            // 
            this.radLabel6.Location = new System.Drawing.Point(20, 12);
            this.radLabel6.Name = "radLabel6";
            this.radLabel6.Size = new System.Drawing.Size(92, 18);
            this.radLabel6.TabIndex = 29;
            this.radLabel6.Text = "Dt/Hora Entrega";
            // 
            // rgsEPIEntrega
            // 
            this.rgsEPIEntrega.AutoGenerateColumns = false;
            this.rgsEPIEntrega.AutoSizeRows = true;
            this.rgsEPIEntrega.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.chkSelecionado,
            this.colEpi,
            this.colQtd,
            this.colCA,
            this.colRetirada});
            this.rgsEPIEntrega.Location = new System.Drawing.Point(6, 119);
            this.rgsEPIEntrega.Name = "rgsEPIEntrega";
            this.rgsEPIEntrega.ReadOnly = true;
            // 
            // 
            // 
            this.rgsEPIEntrega.RootElement.ApplyShapeToControl = true;
            this.rgsEPIEntrega.ShowGroupPanel = false;
            this.rgsEPIEntrega.Size = new System.Drawing.Size(673, 169);
            this.rgsEPIEntrega.TabIndex = 28;
            this.rgsEPIEntrega.TabStop = false;
            this.rgsEPIEntrega.Text = "radGridView1";
            this.rgsEPIEntrega.ThemeName = "Material";
            this.rgsEPIEntrega.Visible = false;
            this.rgsEPIEntrega.ValueChanged += new System.EventHandler(this.resEPIEntregaValueChanged);
            this.rgsEPIEntrega.CellClick += new Telerik.WinControls.UI.GridViewCellEventHandler(this.rgsEPIEntrega_CellClick);
            // 
            // chkSelecionado
            // 
            this.chkSelecionado.FieldName = "fl_selecionado";
            this.chkSelecionado.HeaderText = "";
            this.chkSelecionado.Name = "chkSelecionado";
            this.chkSelecionado.Width = 30;
            // 
            // colEpi
            // 
            this.colEpi.FieldName = "ds_epi";
            this.colEpi.HeaderText = "EPI";
            this.colEpi.Name = "colEpi";
            this.colEpi.Width = 270;
            // 
            // colQtd
            // 
            this.colQtd.FieldName = "qtd_retirada";
            this.colQtd.HeaderText = "Quantidade";
            this.colQtd.Name = "colQtd";
            // 
            // colCA
            // 
            this.colCA.FieldName = "ca_item";
            this.colCA.HeaderText = "CA";
            this.colCA.Name = "colCA";
            // 
            // colRetirada
            // 
            this.colRetirada.FieldName = "dt_retirada";
            this.colRetirada.HeaderText = "Retirada";
            this.colRetirada.Name = "colRetirada";
            this.colRetirada.Width = 130;
            // 
            // radDesktopAlert
            // 
            this.radDesktopAlert.AutoCloseDelay = 5000;
            this.radDesktopAlert.FlyToControlDuration = 7000;
            this.radDesktopAlert.ShowAnimationDuration = 1;
            this.radDesktopAlert.ShowHideAnimation = Telerik.WinControls.UI.AlertAnimations.Custom;
            this.radDesktopAlert.ThemeName = "Material";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(26, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(222, 13);
            this.label1.TabIndex = 30;
            this.label1.Text = "EPIs a serem entregues a funcionário:  Nome";
            // 
            // btnConfirmarRetiradaEPI
            // 
            this.btnConfirmarRetiradaEPI.BackColor = System.Drawing.SystemColors.HotTrack;
            this.btnConfirmarRetiradaEPI.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnConfirmarRetiradaEPI.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.btnConfirmarRetiradaEPI.Location = new System.Drawing.Point(6, 299);
            this.btnConfirmarRetiradaEPI.Name = "btnConfirmarRetiradaEPI";
            this.btnConfirmarRetiradaEPI.Size = new System.Drawing.Size(673, 51);
            this.btnConfirmarRetiradaEPI.TabIndex = 33;
            this.btnConfirmarRetiradaEPI.Text = "Confirmar Entrega os X EPIs selecionados";
            this.btnConfirmarRetiradaEPI.ThemeName = "Material";
            this.btnConfirmarRetiradaEPI.Click += new System.EventHandler(this.btnConfirmarEntregaEPI_Click);
            // 
            // panelBiometria
            // 
            this.panelBiometria.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panelBiometria.BorderColor = System.Drawing.Color.Red;
            this.panelBiometria.Controls.Add(this.lblretorno);
            this.panelBiometria.Location = new System.Drawing.Point(6, 299);
            this.panelBiometria.Name = "panelBiometria";
            // 
            // 
            // 
            this.panelBiometria.RootElement.ApplyShapeToControl = true;
            this.panelBiometria.RootElement.BorderThickness = new System.Windows.Forms.Padding(2);
            this.panelBiometria.Size = new System.Drawing.Size(673, 53);
            this.panelBiometria.TabIndex = 36;
            this.panelBiometria.Visible = false;
            // 
            // lblretorno
            // 
            this.lblretorno.AutoEllipsis = true;
            this.lblretorno.AutoSize = true;
            this.lblretorno.Location = new System.Drawing.Point(4, 19);
            this.lblretorno.Name = "lblretorno";
            this.lblretorno.Size = new System.Drawing.Size(333, 13);
            this.lblretorno.TabIndex = 31;
            this.lblretorno.Text = "Por favor, coloque o dedo no leitor digital ou pressione o botão ao lado.";
            // 
            // btnConfirmarSembiometria
            // 
            this.btnConfirmarSembiometria.BackColor = System.Drawing.SystemColors.HotTrack;
            this.btnConfirmarSembiometria.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnConfirmarSembiometria.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.btnConfirmarSembiometria.Location = new System.Drawing.Point(537, 310);
            this.btnConfirmarSembiometria.Name = "btnConfirmarSembiometria";
            this.btnConfirmarSembiometria.Size = new System.Drawing.Size(126, 30);
            this.btnConfirmarSembiometria.TabIndex = 34;
            this.btnConfirmarSembiometria.Text = "Registrar EPI sem Digital";
            this.btnConfirmarSembiometria.ThemeName = "Material";
            this.btnConfirmarSembiometria.Visible = false;
            this.btnConfirmarSembiometria.Click += new System.EventHandler(this.btnConfirmarSembiometria_Click);
            // 
            // lblNomeFuncionario
            // 
            this.lblNomeFuncionario.AutoEllipsis = true;
            this.lblNomeFuncionario.Location = new System.Drawing.Point(245, 29);
            this.lblNomeFuncionario.Name = "lblNomeFuncionario";
            this.lblNomeFuncionario.ShowToolTip = true;
            this.lblNomeFuncionario.Size = new System.Drawing.Size(259, 18);
            this.lblNomeFuncionario.TabIndex = 37;
            this.lblNomeFuncionario.Text = "*****";
            // 
            // radLabel3
            // 
            this.radLabel3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.radLabel3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(151)))), ((int)(((byte)(177)))));
            this.radLabel3.Location = new System.Drawing.Point(12, 2);
            this.radLabel3.Name = "radLabel3";
            this.radLabel3.Size = new System.Drawing.Size(259, 18);
            this.radLabel3.TabIndex = 38;
            this.radLabel3.Text = "INFORMAÇÕES PARA ENTREGA DE EPI";
            // 
            // picDigital
            // 
            this.picDigital.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picDigital.Image = global::GarvoLin.Windows.Properties.Resources.impression;
            this.picDigital.Location = new System.Drawing.Point(638, 3);
            this.picDigital.Name = "picDigital";
            this.picDigital.Size = new System.Drawing.Size(38, 60);
            this.picDigital.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picDigital.TabIndex = 39;
            this.picDigital.TabStop = false;
            this.picDigital.Visible = false;
            // 
            // FormEntregaEPI
            // 
            this.AllowAero = false;
            this.AutoSizeInX = false;
            this.AutoSizeInY = false;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ClientSize = new System.Drawing.Size(685, 363);
            this.Controls.Add(this.picDigital);
            this.Controls.Add(this.radLabel3);
            this.Controls.Add(this.lblNomeFuncionario);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnConfirmarSembiometria);
            this.Controls.Add(this.panelBiometria);
            this.Controls.Add(this.btnConfirmarRetiradaEPI);
            this.Controls.Add(this.rgsEPIEntrega);
            this.Controls.Add(this.panelDadosRetirada);
            this.EnableAeroEffects = false;
            this.Name = "FormEntregaEPI";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormEntregaEPI";
            this.ThemeName = "Material";
            this.Load += new System.EventHandler(this.FormEntregaEPI_Load);
            ((System.ComponentModel.ISupportInitialize)(this.panelDadosRetirada)).EndInit();
            this.panelDadosRetirada.ResumeLayout(false);
            this.panelDadosRetirada.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbxHora)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbxDataRetirada)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgsEPIEntrega.MasterTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgsEPIEntrega)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnConfirmarRetiradaEPI)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBiometria)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnConfirmarSembiometria)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lblNomeFuncionario)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDigital)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        
        #endregion

        private Telerik.WinControls.UI.RadPanel panelDadosRetirada;
        private Telerik.WinControls.UI.RadTimePicker tbxHora;
        private Telerik.WinControls.UI.RadDateTimePicker tbxDataRetirada;
        private Telerik.WinControls.UI.RadLabel radLabel6;
        private Telerik.WinControls.UI.RadGridView rgsEPIEntrega;
        private Telerik.WinControls.UI.GridViewCheckBoxColumn chkSelecionado;
        private Telerik.WinControls.UI.GridViewTextBoxColumn colEpi;
        private Telerik.WinControls.UI.GridViewTextBoxColumn colQtd;
        private Telerik.WinControls.UI.GridViewTextBoxColumn colCA;
        private Telerik.WinControls.UI.GridViewTextBoxColumn colRetirada;
        private Telerik.WinControls.UI.RadDesktopAlert radDesktopAlert;
        private System.Windows.Forms.Label label1;
        private Telerik.WinControls.UI.RadButton btnConfirmarRetiradaEPI;
        private Telerik.WinControls.UI.RadPanel panelBiometria;
        private System.Windows.Forms.Label lblretorno;
        private Telerik.WinControls.UI.RadButton btnConfirmarSembiometria;
        private Telerik.WinControls.Themes.MaterialTheme materialTheme;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private Telerik.WinControls.UI.RadLabel lblNomeFuncionario;
        private Telerik.WinControls.UI.RadLabel radLabel3;
        private System.Windows.Forms.PictureBox picDigital;
    }
}
