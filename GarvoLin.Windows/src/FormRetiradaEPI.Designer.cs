namespace GarvoLin.Windows
{
    partial class FormRetiradaEPI
    {
        #region Código do designer

        private Telerik.WinControls.UI.RadPanel panelDadosRetirada;
        private Telerik.WinControls.UI.RadButton btnIncluir;
        private Telerik.WinControls.UI.RadTextBox tbxCA;
        private Telerik.WinControls.UI.RadTextBox tbxQtdEpi;
        private Telerik.WinControls.UI.RadLabel radLabel8;
        private Telerik.WinControls.UI.RadLabel radLabel7;
        private Telerik.WinControls.UI.RadTimePicker tbxHora;
        private Telerik.WinControls.UI.RadDateTimePicker tbxDataRetirada;
        private Telerik.WinControls.UI.RadLabel radLabel6;
        private Telerik.WinControls.UI.RadDropDownList cbo_funcionarios;
        private Telerik.WinControls.UI.RadDropDownList cbo_epi;
        private Telerik.WinControls.UI.RadGridView rgsEPIRetirada;
        private Telerik.WinControls.UI.RadDesktopAlert radDesktopAlert;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox imgFuncionario;
        private System.Windows.Forms.PictureBox pictureBox1;
        private Telerik.WinControls.UI.RadButton btnConfirmarRetiradaEPI;
        private Telerik.WinControls.UI.RadPanel panelBiometria;
        private System.Windows.Forms.Label lblretorno;
        private Telerik.WinControls.UI.RadButton btnConfirmarSembiometria;
        private Telerik.WinControls.Themes.MaterialTheme materialTheme;
        private System.Windows.Forms.PictureBox picDigital;
        /// <summary>
        /// Stays null when the designer registered no components, hence the null check in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposing is true only on an explicit Dispose call. Only then are the designer-owned
        /// components released before the base form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Código gerado pelo Windows Form Designer

        /// <summary>
        /// Método necessário para suporte ao Designer - não modifique 
        /// o conteúdo deste método com o editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imgFuncionario = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbo_funcionarios = new Telerik.WinControls.UI.RadDropDownList();
            this.picDigital = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.cbo_epi = new Telerik.WinControls.UI.RadDropDownList();
            this.panelDadosRetirada = new Telerik.WinControls.UI.RadPanel();
            this.radLabel6 = new Telerik.WinControls.UI.RadLabel();
            this.tbxDataRetirada = new Telerik.WinControls.UI.RadDateTimePicker();
            this.tbxHora = new Telerik.WinControls.UI.RadTimePicker();
            this.radLabel7 = new Telerik.WinControls.UI.RadLabel();
            this.tbxQtdEpi = new Telerik.WinControls.UI.RadTextBox();
            this.radLabel8 = new Telerik.WinControls.UI.RadLabel();
            this.tbxCA = new Telerik.WinControls.UI.RadTextBox();
            this.btnIncluir = new Telerik.WinControls.UI.RadButton();
            this.rgsEPIRetirada = new Telerik.WinControls.UI.RadGridView();
            this.colEpi = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            this.colQtd = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            this.colCA = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            this.colRetirada = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            this.btnConfirmarRetiradaEPI = new Telerik.WinControls.UI.RadButton();
            this.panelBiometria = new Telerik.WinControls.UI.RadPanel();
            this.lblretorno = new System.Windows.Forms.Label();
            this.btnConfirmarSembiometria = new Telerik.WinControls.UI.RadButton();
            this.radDesktopAlert = new Telerik.WinControls.UI.RadDesktopAlert(this.components);
            this.materialTheme = new Telerik.WinControls.Themes.MaterialTheme();
            ((System.ComponentModel.ISupportInitialize)(this.imgFuncionario)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDigital)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelDadosRetirada)).BeginInit();
            this.panelDadosRetirada.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rgsEPIRetirada)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBiometria)).BeginInit();
            this.panelBiometria.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // imgFuncionario
            // 
            this.imgFuncionario.Image = global::GarvoLin.Windows.Properties.Resources.profile;
            this.imgFuncionario.Location = new System.Drawing.Point(12, 30);
            this.imgFuncionario.Name = "imgFuncionario";
            this.imgFuncionario.Size = new System.Drawing.Size(24, 24);
            this.imgFuncionario.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.imgFuncionario.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(12, 8);
            this.label1.Name = "label1";
            this.label1.Text = "INFORMAÇÕES PARA RETIRADA DE EPI";
            // 
            // cbo_funcionarios
            // 
            this.cbo_funcionarios.Location = new System.Drawing.Point(44, 32);
            this.cbo_funcionarios.Name = "cbo_funcionarios";
            this.cbo_funcionarios.Size = new System.Drawing.Size(580, 24);
            this.cbo_funcionarios.TabIndex = 0;
            this.cbo_funcionarios.ThemeName = "Material";
            this.cbo_funcionarios.SelectedIndexChanged += new Telerik.WinControls.UI.Data.PositionChangedEventHandler(this.cbo_funcionarios_SelectedIndexChanged);
            // 
            // picDigital
            // 
            this.picDigital.Image = global::GarvoLin.Windows.Properties.Resources.dedo;
            this.picDigital.Location = new System.Drawing.Point(638, 3);
            this.picDigital.Name = "picDigital";
            this.picDigital.Size = new System.Drawing.Size(38, 60);
            this.picDigital.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picDigital.TabStop = false;
            this.picDigital.Visible = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::GarvoLin.Windows.Properties.Resources.epi;
            this.pictureBox1.Location = new System.Drawing.Point(12, 66);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(24, 24);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabStop = false;
            // 
            // cbo_epi
            // 
            this.cbo_epi.Location = new System.Drawing.Point(44, 68);
            this.cbo_epi.Name = "cbo_epi";
            this.cbo_epi.Size = new System.Drawing.Size(580, 24);
            this.cbo_epi.TabIndex = 1;
            this.cbo_epi.ThemeName = "Material";
            this.cbo_epi.SelectedIndexChanged += new Telerik.WinControls.UI.Data.PositionChangedEventHandler(this.cbo_epi_SelectedIndexChanged);
            // 
            // panelDadosRetirada
            // 
            this.panelDadosRetirada.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panelDadosRetirada.Controls.Add(this.radLabel6);
            this.panelDadosRetirada.Controls.Add(this.tbxDataRetirada);
            this.panelDadosRetirada.Controls.Add(this.tbxHora);
            this.panelDadosRetirada.Controls.Add(this.radLabel7);
            this.panelDadosRetirada.Controls.Add(this.tbxQtdEpi);
            this.panelDadosRetirada.Controls.Add(this.radLabel8);
            this.panelDadosRetirada.Controls.Add(this.tbxCA);
            this.panelDadosRetirada.Controls.Add(this.btnIncluir);
            this.panelDadosRetirada.Location = new System.Drawing.Point(6, 100);
            this.panelDadosRetirada.Name = "panelDadosRetirada";
            this.panelDadosRetirada.Size = new System.Drawing.Size(673, 72);
            this.panelDadosRetirada.TabIndex = 2;
            this.panelDadosRetirada.Visible = false;
            // 
            // radLabel6
            // 
            this.radLabel6.Location = new System.Drawing.Point(10, 10);
            this.radLabel6.Name = "radLabel6";
            this.radLabel6.Size = new System.Drawing.Size(100, 18);
            this.radLabel6.Text = "Dt/Hora Retirada";
            // 
            // tbxDataRetirada
            // 
            this.tbxDataRetirada.FormatString = "{0:d}";
            this.tbxDataRetirada.Location = new System.Drawing.Point(120, 8);
            this.tbxDataRetirada.Name = "tbxDataRetirada";
            this.tbxDataRetirada.Size = new System.Drawing.Size(130, 20);
            this.tbxDataRetirada.TabIndex = 0;
            this.tbxDataRetirada.ThemeName = "Material";
            // 
            // tbxHora
            // 
            this.tbxHora.FormatString = "{0:t}";
            this.tbxHora.Location = new System.Drawing.Point(260, 8);
            this.tbxHora.MaskType = Telerik.WinControls.UI.MaskType.DateTime;
            this.tbxHora.Name = "tbxHora";
            this.tbxHora.Size = new System.Drawing.Size(110, 20);
            this.tbxHora.TabIndex = 1;
            this.tbxHora.ThemeName = "Material";
            // 
            // radLabel7
            // 
            this.radLabel7.Location = new System.Drawing.Point(10, 42);
            this.radLabel7.Name = "radLabel7";
            this.radLabel7.Size = new System.Drawing.Size(100, 18);
            this.radLabel7.Text = "Quantidade";
            // 
            // tbxQtdEpi
            // 
            this.tbxQtdEpi.Location = new System.Drawing.Point(120, 40);
            this.tbxQtdEpi.Name = "tbxQtdEpi";
            this.tbxQtdEpi.Size = new System.Drawing.Size(80, 20);
            this.tbxQtdEpi.TabIndex = 2;
            this.tbxQtdEpi.ThemeName = "Material";
            // 
            // radLabel8
            // 
            this.radLabel8.Location = new System.Drawing.Point(220, 42);
            this.radLabel8.Name = "radLabel8";
            this.radLabel8.Size = new System.Drawing.Size(30, 18);
            this.radLabel8.Text = "CA";
            // 
            // tbxCA
            // 
            this.tbxCA.Location = new System.Drawing.Point(260, 40);
            this.tbxCA.Name = "tbxCA";
            this.tbxCA.Size = new System.Drawing.Size(110, 20);
            this.tbxCA.TabIndex = 3;
            this.tbxCA.ThemeName = "Material";
            // 
            // btnIncluir
            // 
            this.btnIncluir.BackColor = System.Drawing.SystemColors.HotTrack;
            this.btnIncluir.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnIncluir.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.btnIncluir.Location = new System.Drawing.Point(540, 18);
            this.btnIncluir.Name = "btnIncluir";
            this.btnIncluir.Size = new System.Drawing.Size(120, 36);
            this.btnIncluir.TabIndex = 4;
            this.btnIncluir.Text = "Incluir";
            this.btnIncluir.ThemeName = "Material";
            this.btnIncluir.Click += new System.EventHandler(this.btnIncluir_Click);
            // 
            // rgsEPIRetirada
            // 
            this.rgsEPIRetirada.AutoGenerateColumns = false;
            this.rgsEPIRetirada.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colEpi,
            this.colQtd,
            this.colCA,
            this.colRetirada});
            this.rgsEPIRetirada.Location = new System.Drawing.Point(6, 178);
            this.rgsEPIRetirada.Name = "rgsEPIRetirada";
            this.rgsEPIRetirada.ReadOnly = true;
            this.rgsEPIRetirada.ShowGroupPanel = false;
            this.rgsEPIRetirada.Size = new System.Drawing.Size(673, 150);
            this.rgsEPIRetirada.TabStop = false;
            this.rgsEPIRetirada.ThemeName = "Material";
            this.rgsEPIRetirada.Visible = false;
            // 
            // colEpi
            // 
            this.colEpi.FieldName = "ds_epi";
            this.colEpi.HeaderText = "EPI";
            this.colEpi.Name = "colEpi";
            this.colEpi.Width = 300;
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
            // btnConfirmarRetiradaEPI
            // 
            this.btnConfirmarRetiradaEPI.BackColor = System.Drawing.SystemColors.HotTrack;
            this.btnConfirmarRetiradaEPI.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnConfirmarRetiradaEPI.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.btnConfirmarRetiradaEPI.Location = new System.Drawing.Point(6, 334);
            this.btnConfirmarRetiradaEPI.Name = "btnConfirmarRetiradaEPI";
            this.btnConfirmarRetiradaEPI.Size = new System.Drawing.Size(673, 45);
            this.btnConfirmarRetiradaEPI.TabIndex = 3;
            this.btnConfirmarRetiradaEPI.Text = "Confirmar Retirada";
            this.btnConfirmarRetiradaEPI.ThemeName = "Material";
            this.btnConfirmarRetiradaEPI.Visible = false;
            this.btnConfirmarRetiradaEPI.Click += new System.EventHandler(this.btnConfirmarRetiradaEPI_Click);
            // 
            // panelBiometria
            // 
            this.panelBiometria.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.panelBiometria.BorderColor = System.Drawing.Color.Red;
            this.panelBiometria.Controls.Add(this.lblretorno);
            this.panelBiometria.Location = new System.Drawing.Point(6, 385);
            this.panelBiometria.Name = "panelBiometria";
            this.panelBiometria.Size = new System.Drawing.Size(520, 60);
            this.panelBiometria.Visible = false;
            // 
            // lblretorno
            // 
            this.lblretorno.AutoEllipsis = true;
            this.lblretorno.Location = new System.Drawing.Point(4, 6);
            this.lblretorno.Name = "lblretorno";
            this.lblretorno.Size = new System.Drawing.Size(510, 48);
            this.lblretorno.Text = "Por favor, coloque o dedo no leitor digital";
            // 
            // btnConfirmarSembiometria
            // 
            this.btnConfirmarSembiometria.BackColor = System.Drawing.SystemColors.HotTrack;
            this.btnConfirmarSembiometria.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnConfirmarSembiometria.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.btnConfirmarSembiometria.Location = new System.Drawing.Point(533, 385);
            this.btnConfirmarSembiometria.Name = "btnConfirmarSembiometria";
            this.btnConfirmarSembiometria.Size = new System.Drawing.Size(146, 60);
            this.btnConfirmarSembiometria.Text = "Registrar EPI sem Digital";
            this.btnConfirmarSembiometria.ThemeName = "Material";
            this.btnConfirmarSembiometria.Visible = false;
            this.btnConfirmarSembiometria.Click += new System.EventHandler(this.btnConfirmarSembiometria_Click);
            // 
            // radDesktopAlert
            // 
            this.radDesktopAlert.AutoCloseDelay = 5000;
            this.radDesktopAlert.ShowHideAnimation = Telerik.WinControls.UI.AlertAnimations.Custom;
            this.radDesktopAlert.ThemeName = "Material";
            // 
            // FormRetiradaEPI
            // 
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ClientSize = new System.Drawing.Size(685, 452);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.imgFuncionario);
            this.Controls.Add(this.cbo_funcionarios);
            this.Controls.Add(this.picDigital);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.cbo_epi);
            this.Controls.Add(this.panelDadosRetirada);
            this.Controls.Add(this.rgsEPIRetirada);
            this.Controls.Add(this.btnConfirmarRetiradaEPI);
            this.Controls.Add(this.panelBiometria);
            this.Controls.Add(this.btnConfirmarSembiometria);
            this.Name = "FormRetiradaEPI";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Retirada de EPI";
            this.ThemeName = "Material";
            this.Load += new System.EventHandler(this.FormRetiradaEPI_Load);
            ((System.ComponentModel.ISupportInitialize)(this.imgFuncionario)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picDigital)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelDadosRetirada)).EndInit();
            this.panelDadosRetirada.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rgsEPIRetirada)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBiometria)).EndInit();
            this.panelBiometria.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Telerik.WinControls.UI.GridViewTextBoxColumn colEpi;
        private Telerik.WinControls.UI.GridViewTextBoxColumn colQtd;
        private Telerik.WinControls.UI.GridViewTextBoxColumn colCA;
        private Telerik.WinControls.UI.GridViewTextBoxColumn colRetirada;
    }
}
