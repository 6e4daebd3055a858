/*
 * Runs the data classes for users, subscriptions, their customizations, card data, CNPJ lookups,
 * e-mails and suppressions against a shared live database. It asserts the codes that Save returns:
 * 200 on success, 404 for a missing key and 114 for a refused password change. Each test tags the
 * rows it creates with a fresh marker from Marca. Searching by that marker then finds only that
 * run's rows, whatever earlier runs left. The lookup test changes the stored access settings for
 * the registry and puts back the key it spoils.
 */
using GarvoLin.DAL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace GarvoLin.Tests
{
    /// <summary>
    /// Users, subscriptions, card data, the CNPJ lookup and messaging, through their classes as a
    /// caller runs them. The lookup and the e-mails go to the Serpro and SendGrid stand-ins that
    /// tests/run.sh starts (the settings SerproUrl and SendGridHost of App.config).
    /// </summary>
    public class UsuarioTests
    {
        /// <summary>
        /// The first CNPJ must be known to the registry and the second unknown to it. The lookup
        /// test deletes both from the cache first, so every run starts with a real call.
        /// </summary>
        private const string Cnpj = "22333444000181", CnpjDesconhecido = "99888777000100";

        /// <summary>
        /// This makes a 14-character tag, "i14-" plus the first ten hex digits of a new GUID, so
        /// each call gives a distinct name and login.
        /// </summary>
        private static string Marca() { return "i14-" + Guid.NewGuid().ToString("N").Substring(0, 10); }

        /// <summary>
        /// Inserts a user with funcao "I", subscription type 2 valid for a year from today, and
        /// main unit 1. It asserts 200 and returns the new id. The login also serves as the e-mail.
        /// </summary>
        private static int NovoUsuario(string nome, string login, string senha = "x")
        {
            var ret = new Usuario { funcao = "I", nm_usuario = nome, nm_login = login, ds_email = login, cd_senha = senha, cd_sistema = 2,
                                    cd_tipo_assinatura = 2, dt_validade_assinatura = DateTime.Today.AddYears(1), cd_unidade_prestador_principal = 1 }.Save();
            Assert.Equal(200, ret.return_code);
            return ret.return_id;
        }

        [Fact]
        public void Usuario_salvo_listado_alterado_e_lido()
        {
            // Passwords are sent already hashed by CreatePasswordHash, so both the first password
            // and the new one are hashed here.
            string marca = Marca(), senha = SecurityHelper.CreatePasswordHash("Senha14"), nova = SecurityHelper.CreatePasswordHash("Nova14");
            int ana = NovoUsuario(marca + " Ana", marca + "-ana@empresa.example", senha);
            int bia = NovoUsuario(marca + " Bia", marca + "-bia@empresa.example", senha);

            // Select by nm_usuario matches the marker and gives both users in insertion order.
            // Each user comes with its own subscription, held by itself.
            var lista = new Usuario { nm_usuario = marca }.Select();
            Assert.Equal(new[] { ana, bia }, lista.Select(u => u.cd_usuario));
            Assert.Equal("Mensal", lista[0].ds_tipo_assinatura);
            Assert.Equal(new[] { lista[0].cd_assinatura, ana }, new[] { lista[0].Assinatura.cd_assinatura, lista[0].cd_usuario_titular_assinatura });
            // With page size 1, page 2 skips the first match, so only the second user is left.
            Assert.Equal(new[] { bia }, new Usuario { nm_usuario = marca, pa_PageSize = 1, pa_PageNumber = 2 }.SelectSimples().Select(u => u.cd_usuario));

            // A new password needs the current one; the other fields stay as they were.
            Assert.Equal(114, new Usuario { funcao = "U", cd_usuario = ana, cd_senha_atual = nova, cd_senha = nova }.Save().return_code);
            // With the right current password the change is accepted, and the phone and IP sent in
            // the same call are stored.
            Assert.Equal(200, new Usuario { funcao = "U", cd_usuario = ana, cd_senha_atual = senha, cd_senha = nova, ds_telefone = "11 4004-1414", ds_ip = "10.0.0.14" }.Save().return_code);
            // The image goes through its own method, which needs no funcao.
            Assert.Equal(200, new Usuario { cd_usuario = ana, imagem_perfil = new byte[] { 1, 4 } }.SaveImagem().return_code);
            var lido = new Usuario { cd_usuario = ana }.SelectKey();
            Assert.Equal(marca + " Ana", lido.nm_usuario);
            Assert.Equal(new[] { "11 4004-1414", "10.0.0.14" }, new[] { lido.ds_telefone, lido.ds_ip });
            Assert.Equal(new byte[] { 1, 4 }, lido.imagem_perfil);
            // With cd_usuario 0, SelectKey finds the user by cd_guid instead.
            Assert.Equal(ana, new Usuario { cd_usuario = 0, cd_guid = lido.cd_guid }.SelectKey().cd_usuario);
            // Login answers 0, not 200, on success. It accepts the new password here, so the
            // change took effect.
            Assert.Equal(0, new Usuario { nm_login = lido.nm_login, cd_senha = nova, cd_sistema = 2 }.Login().return_code);

            // A recovery request by e-mail returns 200 and the id of the user who owns that
            // address.
            var pedido = new Usuario { ds_email = lido.ds_email }.SolicitaRecuperarSenha();
            Assert.Equal(new[] { 200, ana }, new[] { pedido.return_code, pedido.return_id });

            // A user that doesn't exist.
            Assert.Equal(404, new Usuario { funcao = "U", cd_usuario = int.MaxValue, nm_usuario = "x" }.Save().return_code);
            // For a missing key SelectKey returns null, not an empty object.
            Assert.Null(new Usuario { cd_usuario = int.MaxValue }.SelectKey());
            // A recovery request for an address no user has answers 404.
            Assert.Equal(404, new Usuario { ds_email = marca + "-ninguem@empresa.example" }.SolicitaRecuperarSenha().return_code);
        }

        [Fact]
        public void Assinatura_e_sua_customizacao()
        {
            string marca = Marca();
            int titular = NovoUsuario(marca + " Titular", marca + "@empresa.example");
            // Two more subscriptions for the same holder, one on price table 1 with the eSocial
            // production flag "N" and one on table 2.
            int a1 = new Assinatura { funcao = "I", cd_usuario = titular, cd_tabela_preco = 1, fl_producao_esocial = "N", cd_user_manu = 1 }.Save().return_id;
            int a2 = new Assinatura { funcao = "I", cd_usuario = titular, cd_tabela_preco = 2, cd_user_manu = 1 }.Save().return_id;

            // The user's own subscription (made with the user) and the two added: all held by the user.
            var doUsuario = new Assinatura { cd_usuario = titular }.SelectKey();
            Assert.Equal("Mensal", doUsuario.ds_tipo_assinatura);
            var lista = new Assinatura { nm_usuario = marca }.Select();
            Assert.Equal(new[] { doUsuario.cd_assinatura, a1, a2 }, lista.Select(a => a.cd_assinatura));
            // Each list entry carries its holder's e-mail.
            Assert.Equal(marca + "@empresa.example", lista[1].ds_email);

            // Suspended, and the holder renamed.
            Assert.Equal(200, new Assinatura { funcao = "U", cd_assinatura = a2, fl_status = "S", cd_motivo_suspensao = 2, nm_usuario = marca + " Titular 2", cd_user_manu = 1 }.Save().return_code);
            // Saving with fl_status "S" and a suspension reason suspends a2 and renames its holder
            // in the same call. The read adds the status text and the name of user 1 from
            // cd_user_manu.
            var suspensa = new Assinatura { cd_assinatura = a2 }.SelectKey();
            Assert.Equal(new[] { "S", "Suspensa", marca + " Titular 2", "Operador do Almoxarifado" }, new[] { suspensa.fl_status, suspensa.ds_status, suspensa.nm_usuario, suspensa.nm_user_manu });
            // The update didn't send cd_tabela_preco, so the table set at insert is kept.
            Assert.Equal(2, suspensa.cd_tabela_preco);
            // Filtering by fl_status "A" leaves out the suspended subscription.
            Assert.Equal(new[] { doUsuario.cd_assinatura, a1 }, new Assinatura { nm_usuario = marca, fl_status = "A" }.Select().Select(a => a.cd_assinatura));

            // With its users, and as Select gives it.
            var completa = new Assinatura { cd_assinatura = doUsuario.cd_assinatura }.SelectCompleto().Single();
            // SelectCompleto also fills UsuariosResponsaveis. Here the holder is the only one.
            Assert.Equal(new[] { titular }, completa.UsuariosResponsaveis.Select(u => u.cd_usuario));
            Assert.Equal(doUsuario.guid_assinatura, completa.guid_assinatura);
            Assert.Equal(404, new Assinatura { funcao = "U", cd_assinatura = int.MaxValue, fl_status = "A" }.Save().return_code);

            // Only the first customization has a logo and sets both logo flags. The second sets
            // just fl_logo_cliente_doc.
            var c1 = new AssinaturaCustomizacao { funcao = "I", cd_assinatura = a1, nm_consultoria = marca + " Consultoria", logo = new byte[] { 7, 7 }, fl_logo_doc = "S", fl_logo_cliente_doc = "N", cd_user_manu = 1 }.Save();
            var c2 = new AssinaturaCustomizacao { funcao = "I", cd_assinatura = a2, nm_consultoria = marca + " Outra", fl_logo_cliente_doc = "S" }.Save();
            Assert.Equal(new[] { 200, 200 }, new[] { c1.return_code, c2.return_code });
            // Select combines the subscription and the flag as filters, giving the single id from
            // the second insert.
            Assert.Equal(new[] { c2.return_id }, new AssinaturaCustomizacao { cd_assinatura = a2, fl_logo_cliente_doc = "S" }.Select().Select(c => c.cd_assinatura_customizacao));
            // Changed by its subscription alone (no id sent): the other fields stay.
            Assert.Equal(c1.return_id, new AssinaturaCustomizacao { funcao = "U", cd_assinatura = a1, ds_contato = "contato@consultoria.example" }.Save().return_id);
            // SelectKey by subscription alone reads the name and logo flag from the insert
            // together with the contact added by the update.
            var custom = new AssinaturaCustomizacao { cd_assinatura = a1 }.SelectKey();
            Assert.Equal(new[] { marca + " Consultoria", "contato@consultoria.example", "S" }, new[] { custom.nm_consultoria, custom.ds_contato, custom.fl_logo_doc });
            Assert.Equal(new byte[] { 7, 7 }, custom.logo);
            // nm_user_cadm is the name of the user who created the row, user 1 here.
            Assert.Equal("Operador do Almoxarifado", new AssinaturaCustomizacao { cd_assinatura_customizacao = c1.return_id }.Select().Single().nm_user_cadm);
            Assert.Equal(404, new AssinaturaCustomizacao { funcao = "U", cd_assinatura_customizacao = int.MaxValue, ds_contato = "x" }.Save().return_code);
            Assert.Null(new AssinaturaCustomizacao { cd_assinatura = int.MaxValue }.SelectKey());
        }

        [Fact]
        public void Dados_do_cartao_por_assinatura_e_usuario()
        {
            // A subscription held by user 1, with two cards saved under it by users 1 and 2.
            int assinatura = new Assinatura { funcao = "I", cd_usuario = 1, cd_user_manu = 1 }.Save().return_id;
            var cartao1 = new DadosCartao { funcao = "I", cd_assinatura = assinatura, cd_cartao = "card_14a", cd_cliente = "cus_14", nr_documento = "12345678909", fl_recorrencia = true, cd_user_manu = 1 }.Save();
            var cartao2 = new DadosCartao { funcao = "I", cd_assinatura = assinatura, cd_cartao = "card_14b", cd_cliente = "cus_14", cd_user_manu = 2 }.Save();
            Assert.Equal(new[] { 200, 200 }, new[] { cartao1.return_code, cartao2.return_code });

            // Reading by subscription and user gives the card user 1 saved. Its status reads "A"
            // though the insert sent none.
            var lido = new DadosCartao { cd_assinatura = assinatura, cd_usuario = 1 }.SelectKey();
            Assert.Equal(new[] { "card_14a", "12345678909", "A" }, new[] { lido.cd_cartao, lido.nr_documento, lido.fl_status });
            Assert.True(lido.fl_recorrencia);
            // With no user given, the read returns card_14b, the one saved second.
            Assert.Equal("card_14b", new DadosCartao { cd_assinatura = assinatura }.SelectKey().cd_cartao);

            // The update sends only fl_status "I" for the first card. The read then shows the new
            // status with the card kept and fl_recorrencia back as false.
            Assert.Equal(200, new DadosCartao { funcao = "U", cd_dados_cartao = cartao1.return_id, fl_status = "I" }.Save().return_code);
            lido = new DadosCartao { cd_assinatura = assinatura, cd_usuario = 1 }.SelectKey();
            Assert.Equal(new[] { "card_14a", "I" }, new[] { lido.cd_cartao, lido.fl_status });
            Assert.False(lido.fl_recorrencia);
            Assert.Equal(404, new DadosCartao { funcao = "U", cd_dados_cartao = int.MaxValue, fl_status = "I" }.Save().return_code);
            // User 3 saved no card for this subscription, so nothing is read.
            Assert.Null(new DadosCartao { cd_assinatura = assinatura, cd_usuario = 3 }.SelectKey());
        }

        [Fact]
        public void Consulta_de_cnpj_vai_ao_Serpro_e_depois_ao_cache()
        {
            // A stored token the stand-in doesn't know: the lookup gets a new one and tries again.
            Apoio.Executar("DELETE FROM consulta_cnpj WHERE nr_cnpj IN (@Cnpj, @CnpjDesconhecido); UPDATE dados_acesso_serpro SET bearerToken = 'token-vencido' WHERE cd_variavel = 3",
                new { Cnpj, CnpjDesconhecido });

            // The answer from the registry keeps the seven-digit CNAE code and the phone list as
            // sent.
            var api = new ConsultaSerpro { ni = Cnpj, cd_assinatura = 1, cd_user_cadm = 1 }.ConsultaApi();
            Assert.Equal("CONSTRUTORA MODELO S.A.", api.nomeEmpresarial);
            Assert.Equal(new[] { "4120400", "BELO HORIZONTE", "32105500" }, new[] { api.cnaePrincipal.codigo, api.endereco.municipio.descricao, api.telefones[0].numero });
            // The token stored after the call must differ from the spoiled one, so the new token
            // was written back. The consumer key stays as configured.
            var acesso = new DadosAcessoSerpro().SelectKey();
            Assert.NotEqual("token-vencido", acesso.bearerToken);
            Assert.Equal("chave-local-garvolin", acesso.consumerKey);

            // Saved once; the second lookup comes from the cache (which keeps CNAE's first five digits,
            // described by the CNAE table).
            var cache = new ConsultaSerpro { ni = Cnpj }.ConsultaApi();
            // An answer from the cache is rebuilt from the saved row: the CNAE code is cut to five
            // digits with its description added, there is one phone, and situacaoCadastral.codigo
            // is "2".
            Assert.Equal(new[] { "CONSTRUTORA MODELO S.A.", "41204", "Construção de edifícios", "BELO HORIZONTE", "32105500", "2" },
                new[] { cache.nomeEmpresarial, cache.cnaePrincipal.codigo, cache.cnaePrincipal.descricao, cache.endereco.municipio.descricao, cache.telefones.Single().numero, cache.situacaoCadastral.codigo });
            Assert.Equal(new DateTime(2008, 7, 1), cache.dataAbertura);
            var salva = new ConsultaCnpj { nr_cnpj = Cnpj }.Select().Single();
            // The saved row keeps the trade name, the CNAE description, and the state and city as
            // short codes.
            Assert.Equal(new object[] { "MODELO OBRAS", "Construção de edifícios", (short)31, (short)8 }, new object[] { salva.nm_fantasia, salva.ds_cnae, salva.cd_estado, salva.cd_cidade });
            // SelectKey by CNPJ and subscription resolves the city code to its name.
            Assert.Equal("BELO HORIZONTE", new ConsultaCnpj { nr_cnpj = Cnpj, cd_assinatura = 1 }.SelectKey().nm_cidade);
            // The stored token is unchanged after the second lookup.
            Assert.Equal(acesso.bearerToken, new DadosAcessoSerpro().SelectKey().bearerToken);

            // A company the registry doesn't have: nothing, and nothing saved.
            Assert.Null(new ConsultaSerpro { ni = CnpjDesconhecido }.ConsultaApi());
            Assert.Empty(new ConsultaCnpj { nr_cnpj = CnpjDesconhecido }.Select());
            // An empty CNPJ also gives null without an error.
            Assert.Null(new ConsultaSerpro { ni = "" }.ConsultaApi());

            // A lookup that fails (the registry refuses the stored key) says so, unlike an unknown company.
            Apoio.Executar("UPDATE dados_acesso_serpro SET consumerKey = 'chave-recusada', bearerToken = NULL WHERE cd_variavel = 3");
            // With the key refused and no token to try, the lookup throws KeyNotFoundException.
            // The finally puts the key back so that later lookups work.
            try { Assert.Throws<KeyNotFoundException>(() => new ConsultaSerpro { ni = CnpjDesconhecido }.ConsultaApi()); }
            finally { Apoio.Executar("UPDATE dados_acesso_serpro SET consumerKey = 'chave-local-garvolin' WHERE cd_variavel = 3"); }
        }

        [Fact]
        public void Mensagem_de_modelo_chega_a_caixa_de_saida_e_envios_ficam_registrados()
        {
            // REPLACE leaves template 14001 the same on every run, whether or not an earlier run
            // already created it.
            Apoio.Executar(@"REPLACE INTO modelo_email (cd_modelo_email, cd_sistema, ds_assunto, texto, html)
                             VALUES (14001, 2, 'Aviso de teste', 'Olá [NOME], da [EMPRESA].', '<p>Olá [NOME], da [EMPRESA].</p>[LINK_OPTOUT]')");
            string marca = Marca();
            string[] para = { marca + "-ana@empresa.example", marca + "-bia@empresa.example" };
            // Five levels up from the test binaries; SENDGRID_OUTBOX takes precedence when set.
            var raiz = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..");
            var caixa = Environment.GetEnvironmentVariable("SENDGRID_OUTBOX") ?? Path.Combine(raiz, ".sendgrid", "outbox");

            // valorChave pairs each marker with its text by ";" and separates the pairs by "|".
            // [LINK_OPTOUT] gets no value but must still be gone from the sent mail.
            new Mensageria().Enviar(new Mensageria { cd_modelo_email = 14001, para = para, valorChave = "[NOME];Ana " + marca + "|[EMPRESA];Metal Exemplo" });
            // Reads every file in the outbox and picks the one naming the first address. Single
            // fails if more than one matches.
            var enviada = Directory.GetFiles(caixa).Select(File.ReadAllText).Single(t => t.Contains(marca + "-ana"));
            foreach (var esperado in para.Concat(new[] { "Aviso de teste", "<p>Olá Ana " + marca + ", da Metal Exemplo.</p>", "Olá Ana " + marca + ", da Metal Exemplo." }))
                Assert.Contains(esperado, enviada);
            foreach (var marcador in new[] { "[NOME]", "[EMPRESA]", "[LINK_OPTOUT]" })
                Assert.DoesNotContain(marcador, enviada);

            // With no recipient the mail API refuses the message: the send fails and nothing reaches the outbox.
            int antes = Directory.GetFiles(caixa).Length;
            Assert.Throws<InvalidOperationException>(() => new Mensageria().Enviar(new Mensageria { cd_modelo_email = 14001, valorChave = "[NOME];Ninguém" }));
            Assert.Equal(antes, Directory.GetFiles(caixa).Length);

            // The log of the two sends, by flow and by key, with the flow's name.
            Assert.Equal(200, new Mensageria().Save(para.Select(e => new MensageriaEnvio { cd_fluxo_mensageria = 1, cd_usuario = 1, email_destinatario = e }).ToList()));
            // Filtering by the marker keeps just this run's two records from the flow's log, in
            // the order they were saved.
            var envios = new MensageriaEnvio { cd_fluxo_mensageria = 1 }.Select().Where(e => e.email_destinatario.StartsWith(marca)).ToList();
            Assert.Equal(para, envios.Select(e => e.email_destinatario));
            // nm_mensageria is the flow's name, "Boas-vindas" for flow 1.
            Assert.Equal("Boas-vindas", envios[0].nm_mensageria);
            // data_envio was never sent, so it is filled on save. It must fall within the last
            // hour.
            Assert.True(envios[0].data_envio > DateTime.Now.AddHours(-1));
            Assert.Equal(para[1], new MensageriaEnvio { cd_mensageria_envio = envios[1].cd_mensageria_envio }.SelectKey().email_destinatario);
            // SelectFluxos by a send's key gives the flow it belongs to.
            Assert.Equal(new[] { 1 }, new MensageriaEnvio { cd_mensageria_envio = envios[1].cd_mensageria_envio }.SelectFluxos().Select(f => f.cd_fluxo_mensageria));
            Assert.Equal("Recuperação de senha", new MensageriaEnvio { cd_fluxo_mensageria = 2 }.SelectKeyFluxo().nm_mensageria);
            Assert.Null(new MensageriaEnvio { cd_mensageria_envio = int.MaxValue }.SelectKey());
        }

        [Fact]
        public void Supressao_de_envios_por_email_e_fluxo()
        {
            string email = Marca() + "@empresa.example";
            // Two suppressions of the same address, in flows 1 and 2. Only the first carries an IP
            // and a reason.
            var s1 = new MensageriaSupressao { funcao = "I", cd_fluxo_mensageria = 1, cd_assinatura = 1, email_removido = email, ip_remocao = "127.0.0.1", cd_motivo_supressao = 1 }.Save();
            var s2 = new MensageriaSupressao { funcao = "I", cd_fluxo_mensageria = 2, cd_assinatura = 1, email_removido = email }.Save();
            Assert.Equal(new[] { 200, 200 }, new[] { s1.return_code, s2.return_code });

            // Select by address returns both in insertion order. The ids are nullable here, hence
            // the int? arrays.
            Assert.Equal(new int?[] { s1.return_id, s2.return_id }, new MensageriaSupressao { email_removido = email }.Select().Select(s => s.cd_mensageria_envio_supressao));
            // The update sends only the new reason, and the subscription saved at insert stays.
            Assert.Equal(200, new MensageriaSupressao { funcao = "U", cd_mensageria_envio_supressao = s2.return_id, cd_motivo_supressao = 3 }.Save().return_code);
            var lida = new MensageriaSupressao { email_removido = email, cd_fluxo_mensageria = 2 }.Select().Single();
            Assert.Equal(new int?[] { s2.return_id, 3, 1 }, new[] { lida.cd_mensageria_envio_supressao, lida.cd_motivo_supressao, lida.cd_assinatura });
            // data_remocao is filled though the insert never sent it.
            Assert.NotNull(lida.data_remocao);
            Assert.Equal(404, new MensageriaSupressao { funcao = "U", cd_mensageria_envio_supressao = int.MaxValue, cd_motivo_supressao = 1 }.Save().return_code);
        }
    }
}
