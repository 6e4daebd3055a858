/*
 * Runs the login window in its own message loop and, only after a successful login, starts a
 * second loop with the main window, handing it the authenticated user.
 */
using System;
using System.Windows.Forms;

namespace GarvoLin.Windows
{
    static class Program
    {
        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var frm = new FormLogin();
            Application.Run(frm);

            if (frm.UsuarioAutenticado)
            {
                Application.Run(new FormMain() { usuario = frm.usuario });
            }
        }
    }
}
