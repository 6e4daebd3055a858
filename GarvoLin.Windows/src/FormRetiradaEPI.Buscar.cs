using GarvoLin.DAL;
using NITGEN.SDK.NBioBSP;
using System.ComponentModel;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;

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
    }
}
