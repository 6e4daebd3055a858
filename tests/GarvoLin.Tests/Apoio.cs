/*
 * Seeds fixed rows of unit 2 once, in the static constructor, which runs before any member of
 * Apoio is first used. It then gives tests plain SQL through Dapper on the connection string the
 * program's DAL reads. Entrar and Dedo set the state that a login or reader test starts from: a
 * fresh sign-in with no handouts, and an environment variable naming a file of finger bytes.
 * Campo, Chamar and Mensagens reach a form's private fields and handlers and close the message
 * boxes it opens. Tests run one at a time because they share these rows and the process
 * environment.
 */
using Dapper;
using GarvoLin.DAL;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarvoLin.Tests
{
    /// <summary>
    /// Test data in the database stand-in (unit 2, apart from the sample data), direct SQL to set
    /// it up and to read what the jobs saved, and access to the forms' private members.
    /// </summary>
    public static class Apoio
    {
        public const string SenhaTeste = "Teste123";
        /// <summary>
        /// The same bytes are stored as the finger of biometric row 201, so Dedo(DedoTeste)
        /// presents employee 201's finger and any other bytes present a finger that no row holds.
        /// </summary>
        public static readonly byte[] DedoTeste = System.Text.Encoding.ASCII.GetBytes("dedo-teste-201");

        static Apoio()
        {
            // REPLACE overwrites rows with these keys, so a rerun on the same database restores
            // them; employee 203 and item 203 are inactive ('I') and subscription 3 has status
            // 'S', which gives tests their non-active cases.
            Executar(@"
REPLACE INTO unidade (cd_unidade, nm_unidade) VALUES (2, 'Unidade Teste');
REPLACE INTO assinatura (cd_assinatura, fl_status) VALUES (2, 'A'), (3, 'S');
REPLACE INTO funcionario (cd_funcionario, cd_unidade, nm_funcionario, nr_matricula, fl_status) VALUES (201, 2, 'Ana Teste', '2001', 'A'), (202, 2, 'Bruno Teste', '2002', 'A'), (203, 2, 'Inativo Teste', '2003', 'I');
REPLACE INTO biometria (cd_registro_biometrico, cd_funcionario, ds_variacao_registro_biometrico, firData, fl_status) VALUES (201, 201, 'polegar direito', @dedo, 'A');
REPLACE INTO epi_almoxarifado (cd_epi_almoxarifado, cd_unidade, ds_epi, ca_epi, fl_status) VALUES (201, 2, 'Capacete', '111', 'A'), (202, 2, 'Bota', '222', 'A'), (203, 2, 'Avental', '333', 'I');", new { dedo = DedoTeste });
            CriarUsuario(2, "teste@empresa.example");
        }

        public static string Conexao => GarvoLin.DAL.Conexao.ObterStringDeConexao();

        public static void Executar(string sql, object param = null)
        {
            using (var conexao = new MySqlConnection(Conexao))
                conexao.Execute(sql, param);
        }

        public static List<T> Consultar<T>(string sql, object param = null)
        {
            using (var conexao = new MySqlConnection(Conexao))
                return conexao.Query<T>(sql, param).AsList();
        }

        /// <summary>A user of unit 2 with the test password; the arguments change what Login checks.</summary>
        public static void CriarUsuario(int cd_usuario, string login, string fl_status = "A", int email_valido = 1, int assinatura = 2, int sistema = 2, int erradas = 0)
        {
            // The DELETE before the INSERT leaves the user with exactly one usuario_sistema row,
            // for the system given, even when an earlier call gave another system.
            Executar(@"REPLACE INTO usuario (cd_usuario, nm_usuario, nm_login, cd_senha, cd_assinatura, cd_unidade_prestador_principal, fl_status, fl_email_valido, qt_senha_errada)
                       VALUES (@cd_usuario, 'Usuário Teste', @login, @senha, @assinatura, 2, @fl_status, @email_valido, @erradas);
                       DELETE FROM usuario_sistema WHERE cd_usuario = @cd_usuario;
                       INSERT INTO usuario_sistema VALUES (@cd_usuario, @sistema);",
                new { cd_usuario, login, senha = SecurityHelper.CreatePasswordHash(SenhaTeste), assinatura, fl_status, email_valido, erradas, sistema });
        }

        /// <summary>Signs the test user in as the program does, and clears the test unit's handouts.</summary>
        public static Usuario Entrar()
        {
            // Only the handouts of employees 201 and 202 are removed, so a test starts with none
            // for them.
            Executar("DELETE FROM epi_controle WHERE cd_funcionario IN (201, 202)");
            return new Usuario { nm_login = "teste@empresa.example", cd_senha = SecurityHelper.CreatePasswordHash(SenhaTeste), cd_sistema = 2 }.Login();
        }

        /// <summary>Puts a finger with these bytes on the reader stand-in; null leaves no reader.</summary>
        public static void Dedo(byte[] dedo)
        {
            string arquivo = null;
            if (dedo != null)
            {
                arquivo = Path.GetTempFileName();
                File.WriteAllBytes(arquivo, dedo);
            }
            // A null value removes the variable, which is the no-reader case; each non-null call
            // writes a new temporary file.
            Environment.SetEnvironmentVariable("NBIOBSP_DEDO", arquivo);
        }

        public static T Campo<T>(object obj, string nome)
        {
            return (T)obj.GetType().GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);
        }

        public static object Chamar(object obj, string metodo, params object[] args)
        {
            var m = obj.GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            // When no arguments are given and the method takes two parameters, the call passes the
            // object itself and EventArgs.Empty, so a click handler can be run by name; the inner
            // exception is rethrown so a test sees the handler's own exception type.
            try { return m.Invoke(obj, args.Length == 0 && m.GetParameters().Length == 2 ? new object[] { obj, EventArgs.Empty } : args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        /// <summary>Runs the action, closing each message box it opens; returns their texts.</summary>
        public static List<string> Mensagens(Action acao)
        {
            var textos = new List<string>();
            var campo = typeof(Form).Assembly.GetType("System.Windows.Forms.MessageBox+MessageBoxForm")
                .GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            // The timer ticks on the UI thread, and MessageBox.Show runs its own modal message
            // loop, so Tick still fires during the action; closing the box lets Show return and
            // the action go on.
            var relogio = new Timer { Interval = 50 };
            relogio.Tick += (s, e) =>
            {
                foreach (var caixa in Application.OpenForms.Cast<Form>().Where(f => campo.DeclaringType.IsInstanceOfType(f)).ToList())
                {
                    textos.Add((string)campo.GetValue(caixa));
                    caixa.Close();
                }
            };
            relogio.Start();
            try { acao(); }
            finally { relogio.Dispose(); }
            return textos;
        }
    }
}
