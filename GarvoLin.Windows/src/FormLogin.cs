/*
 * Collects a login and password and checks them off the form's thread. Entrar reads both fields
 * and starts the background worker, whose DoWork calls AuthenticateUser. AuthenticateUser hashes
 * the password, calls the data layer and turns the return code into a message, where an empty
 * message means success. RunWorkerCompleted then either marks the form authenticated and closes
 * it, or shows the message and re-enables the button. The caller reads UsuarioAutenticado and
 * usuario after the form has closed.
 */
using GarvoLin.DAL;
using System;
using System.Windows.Forms;

namespace GarvoLin.Windows
{
    public partial class FormLogin : Telerik.WinControls.UI.RadForm
    {
        /// <summary>
        /// Set only when AuthenticateUser returned an empty message; Program opens the main window
        /// only when this is true.
        /// </summary>
        public bool UsuarioAutenticado { get; private set; }
        /// <summary>
        /// Assigned on the worker thread by AuthenticateUser and read after the form closes; it
        /// holds the result of the last attempt, whether or not that attempt succeeded.
        /// </summary>
        public DAL.Usuario usuario;
        public FormLogin()
        {
            InitializeComponent();
            this.backgroundWorker.WorkerReportsProgress = true;
        }
        private void FormLogin_Load(object sender, EventArgs e)
        {
            toolStripProgressBar.Visible = false;
        }
        private void btnEntrar_Click(object sender, EventArgs e)
        {
            Entrar();
        }
        private void tbxEmail_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                Entrar();

        }
        private void tbxSenha_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                Entrar();
        }
        private void btnEntrar_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
                Entrar();
        }
        private void Entrar()
        {
            // The bar uses two steps: 1 while validating, 2 after a refused login, and 0 after a
            // cancel.
            toolStripProgressBar.Visible = true;
            toolStripStatusLabel.Visible = true;
            toolStripProgressBar.Maximum = 2;
            toolStripProgressBar.Value = 1;

            toolStripStatusLabel.Text = "Validando acesso...";

            // A second Enter or click while a check is running starts nothing; the button also
            // stays disabled until the result arrives.
            if (!backgroundWorker.IsBusy)
            {
                // The fields are read here, on the form's thread, and handed to the worker.
                string[] credenciais = { tbxEmail.Text, tbxSenha.Text };

                backgroundWorker.RunWorkerAsync(credenciais);
                btnEntrar.Enabled = false;
            }
        }
        private void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var credenciais = (string[])e.Argument;
            // The returned string is the outcome: empty for success, otherwise the text to show
            // the user.
            e.Result = AuthenticateUser(credenciais[0], credenciais[1]);
        }
        private void backgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                toolStripStatusLabel.Text = "Cancelado pelo usuário...";
                toolStripProgressBar.Value = 0;
            }
            else if (e.Error != null)
            {
                // A failed worker has no result: its error is shown and the button works again.
                lblRetorno.Text = e.Error.Message;
                lblRetorno.Visible = true;
                btnEntrar.Enabled = true;

                toolStripStatusLabel.Text = e.Error.Message;
            }
            else
            {
                // An empty result comes only from return code 0.
                if (String.IsNullOrEmpty(e.Result.ToString()))
                {
                    UsuarioAutenticado = true;
                    lblRetorno.Text = string.Empty;
                    lblRetorno.Visible = false;
                    toolStripStatusLabel.Text = "Conectado ";
                    Close();
                }
                else
                {
                    lblRetorno.Text = e.Result.ToString();
                    lblRetorno.Visible = true;
                    toolStripStatusLabel.Text = "Erro de acesso ";
                    toolStripProgressBar.Value = 2;
                    btnEntrar.Enabled = true;
                }
            }
        }
        /// <summary>
        /// Runs on the worker thread, so it touches no controls; any exception is caught and its
        /// message becomes the result, which counts as a refusal.
        /// </summary>
        private string AuthenticateUser(string pa_email, string pa_senha)
        {
            try
            {
                var xUsuario = new DAL.Usuario
                {
                    nm_login = pa_email,
                    cd_senha = SecurityHelper.CreatePasswordHash(pa_senha),
                    ds_ip = "0.0.0.WF",
                    cd_sistema = 2,
                    nm_os = "Windows",
                    nm_browser = "WinForms"
                };

                // Login fills return_code. For example, 114 maps to the invalid user or password
                // message, and any code not listed is shown together with its number.
                usuario = xUsuario.Login();

                switch (usuario.return_code)
                {
                    case 0:
                        return String.Empty;
                    case 605:
                        return "Seu e-mail ainda não foi confirmado.";
                    case 106:
                        return "Usuário não autorizado a acessar o sistema. Seu acesso pode ter sido cancelado. Solicite a reativação para suporte@empresa.example.";
                    case 107:
                        return "Assinatura temporariamente suspensa. Solicite a reativação na tela de login da plataforma web.";
                    case 109:
                        return "Usuário não encontrado, por favor verifique";
                    case 100:
                        return "Usuário inativo, entre em contato com o suporte@empresa.example";
                    case 110:
                        return "Usuário bloqueado por 15 tentativas de login com senha inválida, entre em contato com o suporte@empresa.example";
                    case 114:
                        return "Usuário ou senha inválido(s).";
                    default:
                        return "Não foi possível validar o acesso (código " + usuario.return_code + "). Tente novamente ou entre em contato com o suporte@empresa.example";
                }
            }
            catch (Exception ex)
            {
                return ex.Message ?? "";
            }
        }
        private void FormLogin_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling is tried only for a user close, and only when the worker is running and
            // accepts cancellation; RunWorkerCompleted then reports the cancel.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                if (this.backgroundWorker.IsBusy && this.backgroundWorker.WorkerSupportsCancellation)
                {
                    backgroundWorker.CancelAsync();
                    btnEntrar.Enabled = true;
                }
            }
        }
    }
}
