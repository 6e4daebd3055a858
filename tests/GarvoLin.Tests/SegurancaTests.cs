/*
 * Checks SecurityHelper's password hash, permission and user-type bit checks and random passwords,
 * SecurityDb's encryption round trip, and the connection string Conexao reads. Each test uses
 * fixed inputs and shares no state with the others.
 */
using GarvoLin.DAL;
using System;
using System.Linq;
using Xunit;

namespace GarvoLin.Tests
{
    public class SegurancaTests
    {
        [Fact]
        public void CreatePasswordHash_da_o_MD5_em_hexadecimal_maiusculo()
        {
            Assert.Equal("BDEF4F6BE6EB082C34E4175ECF13A11C", SecurityHelper.CreatePasswordHash("Garvolin2026"));
        }

        [Fact]
        public void CheckPermission_confere_o_bit_da_pagina_no_modulo_certo()
        {
            var seguranca = new SecurityHelper();
            // The module 10 entry holds 6. 4 & 6 = 4 is nonzero, so page bit 4 passes. 1 & 6 = 0
            // fails. Module 7 isn't in the list, so it fails whatever its bit.
            Assert.True(seguranca.CheckPermission("10,4", "5,1|10,6"));
            Assert.False(seguranca.CheckPermission("10,1", "5,1|10,6"));
            Assert.False(seguranca.CheckPermission("7,1", "5,1|10,6"));
        }

        [Fact]
        public void CheckTypeUser_confere_o_bit_do_tipo()
        {
            var seguranca = new SecurityHelper();
            // The same rule holds for types: 2 & 6 = 2 passes and 1 & 6 = 0 fails.
            Assert.True(seguranca.CheckTypeUser("2", "6"));
            Assert.False(seguranca.CheckTypeUser("1", "6"));
        }

        [Fact]
        public void CreateRandomPassword_usa_o_tamanho_e_os_caracteres_permitidos()
        {
            var senha = SecurityHelper.CreateRandomPassword(40);
            Assert.Equal(40, senha.Length);
            // Each of the 40 characters must come from this exact set, so a generator that emits
            // any other character fails the test.
            Assert.All(senha, c => Assert.Contains(c, "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNOPQRSTUVWXYZ0123456789!@$?"));
        }

        [Fact]
        public void SecurityDb_decifra_o_que_cifrou_e_recusa_chave_ou_texto_errado()
        {
            var db = new SecurityDb();
            var cifrado = db.Encrypt("Server=127.0.0.1;Database=x", "uma chave");
            Assert.Equal("Server=127.0.0.1;Database=x", db.Decrypt(cifrado, "uma chave"));
            // A wrong key must end in ArgumentException rather than in wrong text. So must input
            // that isn't Base64.
            Assert.Throws<ArgumentException>(() => db.Decrypt(cifrado, "outra chave"));
            Assert.Throws<ArgumentException>(() => db.Decrypt("isto não é base64", "uma chave"));
            // Keys of accented passwords are cut or padded by bytes: one under 24 characters that
            // reaches 24 bytes, and a short one.
            Assert.Equal("x", db.Decrypt(db.Encrypt("x", "Proteção de conexões 26"), "Proteção de conexões 26"));
            Assert.Equal("x", db.Decrypt(db.Encrypt("x", "Conexão segura"), "Conexão segura"));
        }

        [Fact]
        public void Conexao_devolve_a_string_decifrada_do_arquivo_de_configuracao()
        {
            // This passes only if the configuration file of the test run holds this exact string
            // in its encrypted form.
            Assert.Equal("Server=127.0.0.1;Port=3307;Database=garvolin;User ID=garvolin;Password=garvolin", Conexao.ObterStringDeConexao());
        }
    }
}
