namespace GarvoLin.Windows
{
    partial class FormMain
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
            this.lblUsuario = new Telerik.WinControls.UI.RadLabel();
            this.btnRetiradaEPI = new Telerik.WinControls.UI.RadButton();
            this.radLabel3 = new Telerik.WinControls.UI.RadLabel();
            this.rgsEPIEmprestados = new Telerik.WinControls.UI.RadGridView();
            this.colFuncionario = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            this.colEpi = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            this.colQtd = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            this.colCA = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            this.colRetirada = new Telerik.WinControls.UI.GridViewTextBoxColumn();
            this.btnEntregaEPI = new Telerik.WinControls.UI.RadButton();
            ((System.ComponentModel.ISupportInitialize)(this.rgsEPIEmprestados)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // lblUsuario
            // 
            this.lblUsuario.Location = new System.Drawing.Point(12, 12);
            this.lblUsuario.Name = "lblUsuario";
            this.lblUsuario.Size = new System.Drawing.Size(480, 18);
            this.lblUsuario.Text = "Usuário:";
            // 
            // btnRetiradaEPI
            // 
            this.btnRetiradaEPI.BackColor = System.Drawing.SystemColors.HotTrack;
            this.btnRetiradaEPI.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRetiradaEPI.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.btnRetiradaEPI.Image = global::GarvoLin.Windows.Properties.Resources.icone_controle_epi;
            this.btnRetiradaEPI.Location = new System.Drawing.Point(12, 40);
            this.btnRetiradaEPI.Name = "btnRetiradaEPI";
            this.btnRetiradaEPI.Size = new System.Drawing.Size(200, 40);
            this.btnRetiradaEPI.TabIndex = 0;
            this.btnRetiradaEPI.Text = "Retirada de EPI";
            this.btnRetiradaEPI.ThemeName = "Material";
            this.btnRetiradaEPI.Click += new System.EventHandler(this.btnRetiradaEPI_Click);
            // 
            // radLabel3
            // 
            this.radLabel3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.radLabel3.Location = new System.Drawing.Point(12, 92);
            this.radLabel3.Name = "radLabel3";
            this.radLabel3.Size = new System.Drawing.Size(300, 18);
            this.radLabel3.Text = "EPIs EMPRESTADOS NA UNIDADE";
            // 
            // rgsEPIEmprestados
            // 
            this.rgsEPIEmprestados.AutoGenerateColumns = false;
            this.rgsEPIEmprestados.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colFuncionario,
            this.colEpi,
            this.colQtd,
            this.colCA,
            this.colRetirada});
            this.rgsEPIEmprestados.Location = new System.Drawing.Point(12, 114);
            this.rgsEPIEmprestados.MultiSelect = false;
            this.rgsEPIEmprestados.Name = "rgsEPIEmprestados";
            this.rgsEPIEmprestados.ReadOnly = true;
            this.rgsEPIEmprestados.ShowGroupPanel = false;
            this.rgsEPIEmprestados.Size = new System.Drawing.Size(760, 280);
            this.rgsEPIEmprestados.TabIndex = 1;
            this.rgsEPIEmprestados.ThemeName = "Material";
            // 
            // colFuncionario
            // 
            this.colFuncionario.FieldName = "nm_funcionario";
            this.colFuncionario.HeaderText = "Funcionário";
            this.colFuncionario.Name = "colFuncionario";
            this.colFuncionario.Width = 190;
            // 
            // colEpi
            // 
            this.colEpi.FieldName = "ds_epi";
            this.colEpi.HeaderText = "EPI";
            this.colEpi.Name = "colEpi";
            this.colEpi.Width = 190;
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
            // btnEntregaEPI
            // 
            this.btnEntregaEPI.BackColor = System.Drawing.SystemColors.HotTrack;
            this.btnEntregaEPI.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnEntregaEPI.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.btnEntregaEPI.Location = new System.Drawing.Point(12, 402);
            this.btnEntregaEPI.Name = "btnEntregaEPI";
            this.btnEntregaEPI.Size = new System.Drawing.Size(760, 40);
            this.btnEntregaEPI.TabIndex = 2;
            this.btnEntregaEPI.Text = "Entrega do EPI selecionado";
            this.btnEntregaEPI.ThemeName = "Material";
            this.btnEntregaEPI.Click += new System.EventHandler(this.btnEntregaEPI_Click);
            // 
            // FormMain
            // 
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ClientSize = new System.Drawing.Size(784, 454);
            this.Controls.Add(this.lblUsuario);
            this.Controls.Add(this.btnRetiradaEPI);
            this.Controls.Add(this.radLabel3);
            this.Controls.Add(this.rgsEPIEmprestados);
            this.Controls.Add(this.btnEntregaEPI);
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GarvoLin - Controle de EPI";
            this.ThemeName = "Material";
            this.Load += new System.EventHandler(this.FormMain_Load);
            ((System.ComponentModel.ISupportInitialize)(this.rgsEPIEmprestados)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private Telerik.WinControls.UI.RadLabel lblUsuario;
        private Telerik.WinControls.UI.RadButton btnRetiradaEPI;
        private Telerik.WinControls.UI.RadLabel radLabel3;
        private Telerik.WinControls.UI.RadGridView rgsEPIEmprestados;
        private Telerik.WinControls.UI.GridViewTextBoxColumn colFuncionario;
        private Telerik.WinControls.UI.GridViewTextBoxColumn colEpi;
        private Telerik.WinControls.UI.GridViewTextBoxColumn colQtd;
        private Telerik.WinControls.UI.GridViewTextBoxColumn colCA;
        private Telerik.WinControls.UI.GridViewTextBoxColumn colRetirada;
        private Telerik.WinControls.UI.RadButton btnEntregaEPI;
    }
}
