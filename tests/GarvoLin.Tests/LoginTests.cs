/*
 * Drives FormLogin's private AuthenticateUser and its background worker's completion handler
 * through Apoio's reflection helpers, then checks the returned message and the form's usuario and
 * UsuarioAutenticado state. An empty string means the login succeeded, and every refusal comes
 * back as a user-facing message. Tests that need a particular refusal create their own users
 * through Apoio.CriarUsuario with ids in the 300s, each differing from a valid user in one
 * setting.
 */
using GarvoLin.DAL;
using GarvoLin.Windows;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Xunit;

namespace GarvoLin.Tests
{
    /// <summary>FormLogin's authentication as the login button runs it: hash, Usuario.Login, DBHelper, database.</summary>
    public class LoginTests
    {
        /// <summary>
        /// Looks up the private method by name and casts its result, so renaming AuthenticateUser
        /// or changing its return type breaks these tests at run time, not at compile time.
        /// </summary>
        private static string Autenticar(FormLogin frm, string email, string senha)
        {
            return (string)Apoio.Chamar(frm, "AuthenticateUser", email, senha);
        }

        [Fact]
        public void Usuario_de_exemplo_entra_e_traz_sua_unidade()
        {
            using (var frm = new FormLogin())
            {
                // The seeded user authenticates with an empty message, and the form keeps the
                // loaded row in usuario, including its main provider unit.
                Assert.Equal("", Autenticar(frm, "operador@empresa.example", "Garvolin2026"));
                Assert.Equal(1, frm.usuario.cd_usuario);
                Assert.Equal("Operador do Almoxarifado", frm.usuario.nm_usuario);
                Assert.Equal(1, frm.usuario.cd_unidade_prestador_principal);
            }
        }

        [Fact]
        public void Senha_errada_e_login_desconhecido_dao_suas_mensagens()
        {
            // User 301 is created with Apoio.SenhaTeste, so "outra" fails only on the password,
            // while the unknown login reaches the not-found branch; the two messages are asserted
            // to differ.
            Apoio.CriarUsuario(301, "errada@empresa.example");
            using (var frm = new FormLogin())
            {
                Assert.Equal("Usuário ou senha inválido(s).", Autenticar(frm, "errada@empresa.example", "outra"));
                Assert.Equal("Usuário não encontrado, por favor verifique", Autenticar(frm, "ninguem@empresa.example", Apoio.SenhaTeste));
            }
        }

        [Fact]
        public void Falha_do_trabalho_de_fundo_mostra_o_erro_e_libera_o_botao()
        {
            using (var frm = new FormLogin())
            {
                var entrar = Apoio.Campo<RadButton>(frm, "btnEntrar");
                // The button is disabled first, so the later assertion proves that the handler
                // re-enables it.
                entrar.Enabled = false;
                // The handler is called directly with an exception in Error and Cancelled false,
                // as the worker would report a failed job, so no real background work runs.
                Apoio.Chamar(frm, "backgroundWorker_RunWorkerCompleted", null, new RunWorkerCompletedEventArgs(null, new InvalidOperationException("Sem conexão"), false));
                Assert.Equal("Sem conexão", Apoio.Campo<Label>(frm, "lblRetorno").Text);
                Assert.True(entrar.Enabled);
                // A failed job never marks the form as authenticated.
                Assert.False(frm.UsuarioAutenticado);
            }
        }

        [Fact]
        public void Demais_codigos_de_retorno()
        {
            // Each user differs from a valid one in a single setting, so each message below comes
            // from one check; 302 starts with 14 stored wrong attempts.
            Apoio.CriarUsuario(302, "quase@empresa.example", erradas: 14);
            Apoio.CriarUsuario(303, "inativo@empresa.example", fl_status: "I");
            Apoio.CriarUsuario(304, "naoconfirmado@empresa.example", email_valido: 0);
            Apoio.CriarUsuario(305, "outrosistema@empresa.example", sistema: 1);
            Apoio.CriarUsuario(306, "suspenso@empresa.example", assinatura: 3);
            using (var frm = new FormLogin())
            {
                // The 15th wrong password blocks the user, and then the right one is refused too.
                Assert.StartsWith("Usuário bloqueado por 15 tentativas", Autenticar(frm, "quase@empresa.example", "outra"));
                // The block persists across calls on the same form, so the correct password gets
                // the same message.
                Assert.StartsWith("Usuário bloqueado por 15 tentativas", Autenticar(frm, "quase@empresa.example", Apoio.SenhaTeste));
                Assert.StartsWith("Usuário inativo", Autenticar(frm, "inativo@empresa.example", Apoio.SenhaTeste));
                Assert.Equal("Seu e-mail ainda não foi confirmado.", Autenticar(frm, "naoconfirmado@empresa.example", Apoio.SenhaTeste));
                Assert.StartsWith("Usuário não autorizado a acessar o sistema.", Autenticar(frm, "outrosistema@empresa.example", Apoio.SenhaTeste));
                Assert.StartsWith("Assinatura temporariamente suspensa.", Autenticar(frm, "suspenso@empresa.example", Apoio.SenhaTeste));
                // None of the refused logins loads a user name into usuario.
                Assert.Null(frm.usuario.nm_usuario);
            }
        }
    }
}
