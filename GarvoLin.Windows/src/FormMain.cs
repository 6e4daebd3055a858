using GarvoLin.DAL;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GarvoLin.Windows
{
    public partial class FormMain : Telerik.WinControls.UI.RadForm
    {
        /// <summary>
        /// The signed-in user, set by Program from FormLogin. The PPE forms receive it, and its
        /// unit picks the handouts listed here.
        /// </summary>
        public Usuario usuario;

        public FormMain()
        {
            InitializeComponent();
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            lblUsuario.Text = "Usuário: " + usuario.nm_usuario;
            LoadGridEmprestados();
        }

        /// <summary>
        /// Lists the unit's handouts that are still lent (status "E").
        /// </summary>
        private void LoadGridEmprestados()
        {
            EpiControle epi = new EpiControle
            {
                funcao = "S",
                fl_status = "E",
                cd_unidade = usuario.cd_unidade_prestador_principal
            };

            rgsEPIEmprestados.DataSource = new BindingList<EpiControle>(epi.Select());
            epi.Dispose();
        }

        private void btnRetiradaEPI_Click(object sender, EventArgs e)
        {
            using (var frm = new FormRetiradaEPI { usuario = usuario })
                frm.ShowDialog(this);

            LoadGridEmprestados();
        }

        private void btnEntregaEPI_Click(object sender, EventArgs e)
        {
            if (!(rgsEPIEmprestados.CurrentRow?.DataBoundItem is EpiControle epi))
            {
                MessageBox.Show("Selecione um EPI emprestado.", "Atenção - Garvolin");
                return;
            }

            using (var frm = new FormEntregaEPI { usuario = usuario, cd_epi_controle = epi.cd_epi_controle })
                frm.ShowDialog(this);

            LoadGridEmprestados();
        }
    }
}
