/*
 * Each test here clears its own rows, saves orders, guides, transactions and service orders
 * through the entity classes, then reads them back to check that the saved fields and joined names
 * come out as expected. Every test starts with Limpar, so the tests do not depend on the order
 * they run in. The helpers NovoPedido, NovaOs and NovoItem assert a 200 on every insert, so a
 * failed save stops the test at that point. Their return_id becomes the key for the later reads.
 * Ids that do not exist (int.MaxValue) check the 404 and null paths.
 */
using GarvoLin.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace GarvoLin.Tests
{
    /// <summary>
    /// Orders, their guides and exams, transactions and service orders through their classes'
    /// methods on the database stand-in. The orders of these tests belong to subscription 11001,
    /// their transactions to account 11001 and their service orders to provider unit 11001; each
    /// test clears those first. Employees 201 and 202 are Apoio's; exam 11001, provider unit 11001,
    /// clinic 11001, client unit 11001 with its coordinating physician and employee are put in here.
    /// </summary>
    public class PedidoTests
    {
        private const int Marca = 11001;
        private const string Agora = "2026-12-15 10:00:00";

        /// <summary>
        /// The REPLACE statements rewrite the fixed fixture rows, so a rerun finds them in the same
        /// state. The DELETEs remove child rows before their parents: exams before guides, guides
        /// before orders, and history, files and items before service orders. That way no remaining
        /// row points at a deleted one.
        /// </summary>
        private static void Limpar()
        {
            Apoio.Executar(@"
REPLACE INTO prestador_exame (cd_exame, ds_exame) VALUES (@m, 'Exame 11001');
REPLACE INTO prestador_unidade (cd_unidade, cd_prestador, nm_referencia, nm_listagem, ds_logradouro, ds_numero, cd_cidade, nr_tel, fl_kit_impresso)
    VALUES (@m, @m, 'Clínica 11001', 'Listagem 11001', 'Rua 11001', '1', 1, '1130001100', 'S');
REPLACE INTO medico_coordenador (cd_medico_coordenador, nm_medico_coordenador, ds_telefone) VALUES (@m, 'Dra. Coordenadora 11001', '1130001101');
REPLACE INTO unidade (cd_unidade, nm_unidade, nr_vidas, nr_grau_risco, cd_cnae, cd_cidade, ds_logradouro, ds_numero, nr_telefone_gestor, ds_email_gestor, cd_medico_coordenador)
    VALUES (@m, 'Unidade 11001', 12, 3, '41204', 2, 'Rua C', '3', '1930001102', 'unidade@11001.example', @m);
REPLACE INTO funcionario (cd_funcionario, cd_unidade, nm_funcionario, fl_status) VALUES (@m, @m, 'Caio 11001', 'A');
REPLACE INTO ambulatorio (cd_ambulatorio, nm_referencia) VALUES (@m, 'Ambulatório 11001');
DELETE e FROM pedido_guia_exame e JOIN pedido_guia g ON g.cd_guia = e.cd_guia JOIN pedido p ON p.cd_pedido = g.cd_pedido WHERE p.cd_assinatura = @m;
DELETE g FROM pedido_guia g JOIN pedido p ON p.cd_pedido = g.cd_pedido WHERE p.cd_assinatura = @m;
DELETE FROM pedido_transacao WHERE cd_conta_corrente = @m;
DELETE FROM pedido WHERE cd_assinatura = @m;
DELETE h FROM ordem_servico_item_historico h JOIN ordem_servico_item i ON i.cd_pedido_os_servico = h.cd_pedido_os_servico JOIN ordem_servico o ON o.cd_os = i.cd_os WHERE o.cd_unidade_prestador = @m;
DELETE a FROM ordem_servico_item_arquivo a JOIN ordem_servico_item i ON i.cd_pedido_os_servico = a.cd_pedido_os_servico JOIN ordem_servico o ON o.cd_os = i.cd_os WHERE o.cd_unidade_prestador = @m;
DELETE i FROM ordem_servico_item i JOIN ordem_servico o ON o.cd_os = i.cd_os WHERE o.cd_unidade_prestador = @m;
DELETE FROM ordem_servico WHERE cd_unidade_prestador = @m;", new { m = Marca });
        }

        /// <summary>
        /// Builds one guide row. Exam 0 and a null result are the defaults for rows where only the
        /// employee matters. The item date is always today.
        /// </summary>
        private static TabelaPedidoGuia Linha(int cd_funcionario, int cd_exame = 0, string fl_resultado = null, int ordExame = 0)
        {
            return new TabelaPedidoGuia { cd_funcionario = cd_funcionario, cd_exame = cd_exame, fl_resultado = fl_resultado, ordExame = ordExame, data_item_pedido = DateTime.Today };
        }

        /// <summary>An order of subscription 11001 with a guide for each employee, each with the exam.</summary>
        private static int NovoPedido(int cd_exame, params int[] funcionarios)
        {
            // Makes one TabelaPedidoGuia row per employee, all with the same exam. With no
            // employees the list is empty, and the order is saved without guides.
            var r = new PedidoGuia
            {
                funcao = "I", cd_assinatura = Marca, fl_pedido_interno = "S", valor_total = 150, cd_exame = cd_exame, cd_user_manu = 1,
                ts_user_manu = Agora, TabelaPedidoGuia = funcionarios.Select(f => Linha(f, cd_exame)).ToList()
            }.Save();
            Assert.Equal(200, r.return_code);
            // Save reports the new cd_pedido in return_id. Callers use it as the key for their
            // reads.
            return r.return_id;
        }

        private static int NovaOs(decimal valor, string ds_comentario)
        {
            // The service order belongs to provider unit 11001, which is how Limpar finds it again
            // on the next run.
            var r = new OrdemServico { funcao = "I", cd_unidade_prestador = Marca, valor = valor, ds_comentario = ds_comentario, cd_user_manu = 1, ts_user_manu = Agora }.Save();
            Assert.Equal(200, r.return_code);
            return r.return_id;
        }

        private static int NovoItem(int cd_os, decimal valor, string ds_observacao = null)
        {
            // Every item points at product 11001 and client unit 11001. The reads of the item
            // therefore get the unit data that Limpar puts in.
            var r = new OrdemServicoItem
            {
                funcao = "I", cd_os = cd_os, cd_produto_servico = Marca, cd_unidade = Marca, valor = valor, dt_previsao = new DateTime(2027, 1, 5),
                ds_observacao = ds_observacao, cd_user_manu = 1, ts_user_manu = Agora
            }.Save();
            Assert.Equal(200, r.return_code);
            return r.return_id;
        }

        [Fact]
        public void PedidoGuia_salva_pedido_de_duas_guias_com_exames_historico_e_toxicologico()
        {
            Limpar();
            int cd_pedido = NovoPedido(11001, 201, 202);
            // Selecting by cd_pedido gives one guide per employee, in the order the employees were
            // passed.
            var guias = new PedidoGuia { cd_pedido = cd_pedido }.Select();
            Assert.Equal(new[] { 201, 202 }, guias.Select(g => g.cd_funcionario));
            // Each guide reports its exam codes and its exam descriptions as strings.
            Assert.All(guias, g => Assert.Equal(new[] { "11001", "Exame 11001" }, new[] { g.cd_exames_guia, g.ds_exames_guia }));

            var agendamento = new DateTime(2027, 1, 10, 8, 0, 0);
            // With funcao "U", SaveGuia changes only the second guide (employee 202). It sets
            // status "G" and the scheduled time.
            var r = new PedidoGuia { funcao = "U", cd_guia = guias[1].cd_guia, fl_status = "G", dt_agendamento = agendamento, cd_user_manu = 1, ts_user_manu = Agora }.SaveGuia();
            Assert.Equal(200, r.return_code);
            var guia = new PedidoGuia { guid_guia = guias[1].guid_guia }.SelectKey();
            // The guide is looked up by its guid. The employee name comes from the row Apoio holds
            // for employee 202.
            Assert.Equal(new object[] { guias[1].cd_guia, "Bruno Teste", "G", agendamento }, new object[] { guia.cd_guia, guia.nm_funcionario, guia.fl_status, guia.dt_agendamento });
            // This order is for employee 11001, whose unit 11001 has coordinating physician 11001.
            // Setting the guide's provider unit directly lets Select join the clinic of unit
            // 11001.
            int naClinica = NovoPedido(11001, Marca);
            Apoio.Executar("UPDATE pedido_guia SET cd_prestador_unidade = @m WHERE cd_pedido = @naClinica", new { m = Marca, naClinica });
            guia = new PedidoGuia { cd_pedido = naClinica }.Select().Single();
            // endereco_unidade joins street, number, city and state with commas; city 1 comes out
            // as São Paulo. The coordinator's name and phone reach the guide through employee
            // 11001, then its unit, then that unit's coordinator.
            Assert.Equal(new object[] { "Rua 11001, 1, São Paulo, SP", "1130001100", "Listagem 11001", "S", Marca, "Dra. Coordenadora 11001", "1130001101" },
                new object[] { guia.endereco_unidade, guia.nr_tel_unidade, guia.nm_listagem, guia.fl_kit_impresso, guia.cd_medico_coordenador, guia.med_coordenador, guia.tel_med_coordenador });

            // SaveHistorico makes one guide per employee. Employee 201's two rows become one guide
            // with exams listed by ordExame, giving "11002,11003". Employee 202 gets a guide with
            // "11002" alone. Every guide gets the same dtAso.
            r = new PedidoGuia
            {
                cd_assinatura = Marca, dtAso = new DateTime(2026, 11, 30), resAso = 1, fl_apto_altura = "S", cd_user_manu = 1, ts_user_manu = Agora,
                TabelaPedidoGuia = new List<TabelaPedidoGuia> { Linha(201, 11002, "N", 1), Linha(201, 11003, "A", 2), Linha(202, 11002, "N", 1) }
            }.SaveHistorico();
            Assert.Equal(200, r.return_code);
            guias = new PedidoGuia { cd_pedido = r.return_id }.Select();
            Assert.Equal(new[] { "11002,11003", "11002" }, guias.Select(g => g.cd_exames_guia));
            Assert.All(guias, g => Assert.Equal(new DateTime(2026, 11, 30), g.dtAso));

            // SaveToxicologico saves an order with a single guide for the employee, carrying the
            // lab's CNPJ and the exam sequence.
            r = new PedidoGuia { cd_assinatura = Marca, cd_funcionario = 201, cnpjLab = "12345678000199", codSeqExame = "TX-11001", dtExame = new DateTime(2026, 12, 1), cd_user_manu = 1, ts_user_manu = Agora }.SaveToxicologico();
            Assert.Equal(200, r.return_code);
            guia = new PedidoGuia { cd_pedido = r.return_id }.Select().Single();
            Assert.Equal(new object[] { 201, "TX-11001", "12345678000199" }, new object[] { guia.cd_funcionario, guia.codSeqExame, guia.cnpjLab });

            // Without funcao, Save answers 400 and writes nothing.
            Assert.Equal(400, new PedidoGuia { cd_assinatura = Marca, TabelaPedidoGuia = new List<TabelaPedidoGuia> { Linha(201) } }.Save().return_code);
            // No guide has this key, so SaveGuia answers 404.
            Assert.Equal(404, new PedidoGuia { funcao = "U", cd_guia = int.MaxValue, fl_status = "G" }.SaveGuia().return_code);
        }

        [Fact]
        public void Pedido_le_o_pedido_com_guias_e_exames_altera_pedido_e_exame()
        {
            Limpar();
            int cd_pedido = NovoPedido(11001, 201, 202);
            // The name filter matches part of employee 202's name. The order still comes back
            // once, not once per guide.
            Assert.Equal(cd_pedido, new Pedido { cd_assinatura = Marca, nm_funcionario = "Bruno" }.Select().Single().cd_pedido);

            // SelectKey loads the order with its guides, each guide with its exams, and its
            // service orders, of which there are none here.
            var pedido = new Pedido { cd_pedido = cd_pedido }.SelectKey();
            Assert.Equal(new[] { 201, 202 }, pedido.Guias.Select(g => g.cd_funcionario));
            Assert.All(pedido.Guias, g => Assert.Equal(11001, g.Exames.Single().cd_exame));
            Assert.Empty(pedido.OSs);

            // Update finds the order by guid and changes only the fields sent.
            var r = new Pedido { funcao = "U", guid_pedido = pedido.guid_pedido, ds_observacao = "Pedido 11001", fl_status_transacao = "P", valor_total = 180, cd_user_manu = 1 }.Update();
            Assert.Equal(200, r.return_code);
            pedido = new Pedido { guid_pedido = pedido.guid_pedido }.SelectKey();
            Assert.Equal(new object[] { cd_pedido, "Pedido 11001", "P", 180m }, new object[] { pedido.cd_pedido, pedido.ds_observacao, pedido.fl_status_transacao, pedido.valor_total });

            // SelectExames filtered by subscription and employee returns only employee 202's
            // single exam row.
            var exame = new Pedido { cd_assinatura = Marca, cd_funcionario = 202 }.SelectExames().Single();
            Assert.Equal(new object[] { 11001, "Exame 11001", "Bruno Teste" }, new object[] { exame.cd_exame, exame.ds_exame, exame.nm_funcionario });
            // Both guides of the order hold exam 11001, so the eSocial query returns two rows.
            Assert.Equal(2, new Pedido { cd_assinatura = Marca, cd_exame = 11001 }.SelecteSocialApi().Count);

            var quando = new DateTime(2026, 12, 15, 9, 30, 0);
            // UpdateExame records the biometric registration on one guide exam. SelectKeyExame
            // reads it back together with the order it belongs to.
            r = new Pedido { cd_pedido_guia_exame = exame.cd_pedido_guia_exame, cd_registro_biometrico = 201, ts_registro_biometrico = quando, cd_user_manu = 1 }.UpdateExame();
            Assert.Equal(200, r.return_code);
            var lido = new Pedido { cd_pedido_guia_exame = exame.cd_pedido_guia_exame }.SelectKeyExame();
            Assert.Equal(new object[] { cd_pedido, 201, quando }, new object[] { lido.cd_pedido, lido.cd_registro_biometrico, lido.ts_registro_biometrico });

            // This toxicological order names an outpatient clinic and a provider unit. SelectKey
            // on Pedido fills the guide's nested UnidadePrestador and Ambulatorio with their
            // reference names.
            r = new PedidoGuia { cd_assinatura = Marca, cd_funcionario = 201, cd_ambulatorio = Marca, cd_prestador_unidade = Marca, cd_user_manu = 1, ts_user_manu = Agora }.SaveToxicologico();
            var guia = new Pedido { cd_pedido = r.return_id }.SelectKey().Guias.Single();
            Assert.Equal(new[] { "Clínica 11001", "Ambulatório 11001" }, new[] { guia.UnidadePrestador.nm_referencia, guia.Ambulatorio.nm_referencia });

            // With no key set, SelectKey returns null rather than an empty order.
            Assert.Null(new Pedido().SelectKey());
            Assert.Equal(404, new Pedido { funcao = "U", cd_pedido = int.MaxValue, ds_observacao = "x" }.Update().return_code);
            Assert.Equal(404, new Pedido { cd_pedido_guia_exame = int.MaxValue, cd_registro_biometrico = 201 }.UpdateExame().return_code);
        }

        [Fact]
        public void GuiaExame_lista_exames_da_guia_e_funcionarios_com_exame_nos_proximos_30_dias()
        {
            Limpar();
            // A user of subscription 11001 is put in so that the 30-day search can list it among
            // the responsible users.
            Apoio.Executar(@"REPLACE INTO usuario (cd_usuario, nm_usuario, nm_login, cd_senha, cd_assinatura, cd_unidade_prestador_principal)
                             VALUES (11001, 'Responsável Pedidos', 'pedidos11001@empresa.example', '-', 11001, 2)");
            // Both rows are for employee 201, so SaveHistorico makes a single guide with exams
            // 11002 and 11003.
            var r = new PedidoGuia { cd_assinatura = Marca, cd_user_manu = 1, ts_user_manu = Agora, TabelaPedidoGuia = new List<TabelaPedidoGuia> { Linha(201, 11002), Linha(201, 11003) } }.SaveHistorico();
            var guia = new PedidoGuia { cd_pedido = r.return_id }.Select().Single();
            // Scheduling ten days from today places the guide inside the 30-day window that the
            // search below uses.
            new PedidoGuia { funcao = "U", cd_guia = guia.cd_guia, dt_agendamento = DateTime.Today.AddDays(10), cd_user_manu = 1, ts_user_manu = Agora }.SaveGuia();

            Assert.Equal(new[] { 11002, 11003 }, new GuiaExame { cd_guia = guia.cd_guia }.Select().Select(e => e.cd_exame));
            // With page size 1, page 2 holds only the second exam of the guide.
            Assert.Equal(11003, new GuiaExame { cd_guia = guia.cd_guia, pa_PageSize = 1, pa_PageNumber = 2 }.Select().Single().cd_exame);

            // Other guides in the database may also fall within the window, so the test picks
            // employee 201 out of the result instead of expecting a single row.
            var ana = new GuiaExame().BuscaFuncionariosExameAgendado30Dias().Single(f => f.cd_funcionario == 201);
            Assert.Equal(new[] { "Ana Teste", "2001" }, new[] { ana.nm_funcionario, ana.nr_matricula });
            // The employee's guides carry their exams, two for this one.
            Assert.Equal(2, ana.Guias.Single(g => g.cd_guia == guia.cd_guia).Exames.Count);
            Assert.Contains(ana.UsuariosResponsaveis, u => u.cd_usuario == 11001);

            Assert.Empty(new GuiaExame { cd_guia = int.MaxValue }.Select());
        }

        [Fact]
        public void PedidoTransacao_salva_duas_transacoes_do_pedido_e_estorna_uma()
        {
            Limpar();
            // With no employees, the order has no guides. Here it serves only as the cd_pedido of
            // the transactions.
            int cd_pedido = NovoPedido(11001);
            // Builds a pending transaction of the order on account 11001. Only the gateway id and
            // the value change between the two calls.
            Func<string, decimal, PedidoTransacao> transacao = (gateway, valor) => new PedidoTransacao
            {
                funcao = "I", cd_pedido = cd_pedido, cd_conta_corrente = Marca, id_pedido_gateway = gateway, bandeira_cartao = "VISA", ultimos_digitos = "1234",
                fl_status = "P", cd_forma_pagamento_pedido = 1, valor = valor, cd_user_manu = 1, ts_user_manu = Agora
            };
            var a = transacao("gw-11001", 150).Save();
            var b = transacao("gw-11002", 50).Save();
            Assert.Equal(new[] { 200, 200 }, new[] { a.return_code, b.return_code });
            var lista = new PedidoTransacao { cd_conta_corrente = Marca }.Select();
            // Listing by account returns the transactions in the order they were saved.
            Assert.Equal(new[] { "gw-11001", "gw-11002" }, lista.Select(t => t.id_pedido_gateway));

            // The update finds the transaction by guid and marks it refunded. return_id then gives
            // back the transaction's own cd_transacao, the one b received.
            var estorno = new PedidoTransacao { funcao = "U", guid_transacao = lista[1].guid_transacao, fl_status = "C", fl_estorno = "S", valor_estorno = 50, valor = 50, cd_user_manu = 1, ts_user_manu = Agora }.Save();
            Assert.Equal(new[] { 200, b.return_id }, new[] { estorno.return_code, estorno.return_id });
            // Filtering by subscription finds the transaction through its order, which belongs to
            // subscription 11001.
            var lida = new PedidoTransacao { cd_assinatura = Marca }.Select().Single(t => t.cd_transacao == b.return_id);
            Assert.Equal(new object[] { "C", "S", 50m, 50m, "gw-11002", Marca }, new object[] { lida.fl_status, lida.fl_estorno, lida.valor_estorno, lida.valor, lida.id_pedido_gateway, lida.cd_assinatura });

            Assert.Equal(404, new PedidoTransacao { funcao = "U", cd_transacao = int.MaxValue, fl_status = "C" }.Save().return_code);

            // A subscription's payment, with no order, keeps its subscription.
            var pagamento = new PedidoTransacao { funcao = "I", cd_assinatura = Marca, cd_conta_corrente = Marca, id_pedido_gateway = "gw-11003", fl_status = "P", valor = 90, cd_user_manu = 1 }.Save();
            // This payment carries no cd_pedido. Its subscription can only come from the
            // cd_assinatura sent with it.
            Assert.Equal(Marca, new PedidoTransacao { cd_assinatura = Marca }.Select().Single(t => t.cd_transacao == pagamento.return_id).cd_assinatura);
        }

        [Fact]
        public void OrdemServico_salva_duas_ordens_lista_pagina_altera_e_le_com_seus_servicos()
        {
            Limpar();
            // Order a gets the two items below and order b none. Both belong to provider unit
            // 11001.
            int a = NovaOs(300, "OS 11001 A"), b = NovaOs(120, "OS 11001 B");
            NovoItem(a, 100);
            NovoItem(a, 200);
            // Listing by provider unit returns the orders in the order they were saved.
            Assert.Equal(new[] { a, b }, new OrdemServico { cd_unidade_prestador = Marca }.Select().Select(o => o.cd_os));
            // With page size 1, page 2 holds order b alone. Its Servicos list is empty because
            // only order a has items.
            var pagina = new OrdemServico { cd_unidade_prestador = Marca, pa_PageSize = 1, pa_PageNumber = 2 }.Select().Single();
            Assert.Equal(new object[] { b, "OS 11001 B", 0 }, new object[] { pagina.cd_os, pagina.ds_comentario, pagina.Servicos.Count });

            // The update sends status and rating only. The value and comment saved at insert stay
            // as they were, as the next assert shows.
            var r = new OrdemServico { funcao = "U", cd_os = a, fl_status = "F", nr_nota_atendimento = 5, cd_user_manu = 1, ts_user_manu = Agora }.Save();
            Assert.Equal(200, r.return_code);
            var os = new OrdemServico { cd_os = a }.SelectKey();
            Assert.Equal(new object[] { "F", 5, 300m, "OS 11001 A" }, new object[] { os.fl_status, os.nr_nota_atendimento, os.valor, os.ds_comentario });
            Assert.Equal(new[] { 100m, 200m }, os.Servicos.Select(s => s.valor));
            // Each service joins the provider unit's name, the client unit's name and lives, and
            // the name of the user with id 1.
            Assert.All(os.Servicos, s => Assert.Equal(new object[] { "Clínica 11001", "Unidade 11001", 12, "Operador do Almoxarifado" }, new object[] { s.nm_prestador_unidade, s.nm_unidade, s.nr_vidas, s.nm_user_manu }));
            // cd_prestador comes from provider unit 11001, which Limpar saves with cd_prestador
            // 11001.
            Assert.Equal(new object[] { Marca, "Clínica 11001" }, new object[] { os.cd_prestador, os.UnidadePrestador.nm_referencia });
            // The order is also found by guid together with the provider.
            Assert.Equal(a, new OrdemServico { guid_os = os.guid_os, cd_prestador = Marca }.SelectKey().cd_os);

            Assert.Null(new OrdemServico { cd_os = int.MaxValue }.SelectKey());
            Assert.Equal(404, new OrdemServico { funcao = "U", cd_os = int.MaxValue, fl_status = "F" }.Save().return_code);
        }

        [Fact]
        public void OrdemServicoItem_salva_dois_servicos_altera_cancela_e_guarda_arquivo()
        {
            Limpar();
            int cd_os = NovaOs(300, "OS 11001");
            int i1 = NovoItem(cd_os, 100, "primeiro"), i2 = NovoItem(cd_os, 200, "segundo");
            // Listing by service order returns both items in the order they were saved.
            Assert.Equal(new[] { i1, i2 }, new OrdemServicoItem { cd_os = cd_os }.Select().Select(s => s.cd_pedido_os_servico));

            var feito = new DateTime(2027, 1, 6, 14, 0, 0);
            // The update marks item i1 as done, with the time and the professional's name.
            var r = new OrdemServicoItem { funcao = "U", cd_pedido_os_servico = i1, fl_status = "R", dt_realizacao = feito, nm_profissional = "Dra. Teste", cd_user_manu = 1, ts_user_manu = Agora }.Save();
            Assert.Equal(200, r.return_code);
            var item = new OrdemServicoItem { cd_pedido_os_servico = i1 }.SelectKey();
            // The observation and value saved at insert survive the update, since it does not send
            // them.
            Assert.Equal(new object[] { "R", feito, "Dra. Teste", "primeiro", 100m, "Unidade 11001", Marca }, new object[] { item.fl_status, item.dt_realizacao, item.nm_profissional, item.ds_observacao, item.valor, item.nm_unidade, item.cd_prestador_unidade });
            // The client unit's data is joined in. The address comes out as street, number, city
            // and state, with city 2 giving Campinas.
            Assert.Equal(new object[] { 12, 3, "41204", 2, "Rua C, 3, Campinas, SP", "1930001102", "unidade@11001.example" },
                new object[] { item.nr_vidas, item.nr_grau_risco, item.cd_cnae, item.cd_cidade, item.endereco_unidade, item.tel_unidade, item.email_unidade });

            // CancelarServico takes the item and a reason. The next line shows the item then
            // listed under status "C".
            Assert.Equal(200, new OrdemServicoItem { cd_pedido_os_servico = i2, cd_motivo_cancelamento = 3, cd_user_manu = 1, ts_user_manu = Agora }.CancelarServico().return_code);
            Assert.Equal(i2, new OrdemServicoItem { cd_os = cd_os, fl_status = "C" }.Select().Single().cd_pedido_os_servico);

            var bytes = new byte[] { 1, 2, 3, 4 };
            r = new OrdemServicoItem { cd_pedido_os_servico = i1, nm_arquivo = "laudo.pdf", ds_mimetype = "application/pdf", nr_tamanho = 4, arquivo = bytes, cd_user_manu = 1 }.SaveArquivo();
            Assert.Equal(200, r.return_code);
            // Looked up by item, SelectKeyArquivo returns the file's metadata. Looked up by
            // cd_arquivo, it also returns the bytes.
            var arquivo = new OrdemServicoItem { cd_pedido_os_servico = i1 }.SelectKeyArquivo();
            Assert.Equal(new object[] { r.return_id, "laudo.pdf", 4 }, new object[] { arquivo.cd_arquivo, arquivo.nm_arquivo, arquivo.nr_tamanho });
            Assert.Equal(bytes, new OrdemServicoItem { cd_arquivo = r.return_id }.SelectKeyArquivo().arquivo);
            // DeleteArquivo removes the item's file, so the next lookup by item returns null.
            Assert.Equal(200, new OrdemServicoItem { cd_pedido_os_servico = i1 }.DeleteArquivo().return_code);
            Assert.Null(new OrdemServicoItem { cd_pedido_os_servico = i1 }.SelectKeyArquivo());

            // No item has this key, so CancelarServico answers 404.
            Assert.Equal(404, new OrdemServicoItem { cd_pedido_os_servico = int.MaxValue, cd_motivo_cancelamento = 3 }.CancelarServico().return_code);
        }

        [Fact]
        public void OrdemServicoItemHistorico_guarda_o_historico_do_servico()
        {
            Limpar();
            int item = NovoItem(NovaOs(300, "OS 11001"), 100);
            // Two history entries for the same item, saved in sequence.
            var a = new OrdemServicoItemHistorico { cd_pedido_os_servico = item, fl_status = "A", cd_user_manu = 1, ts_user_manu = Agora }.Save();
            var b = new OrdemServicoItemHistorico { cd_pedido_os_servico = item, fl_status = "R", ds_observacao = "Realizado", cd_user_manu = 1, ts_user_manu = Agora }.Save();
            Assert.Equal(new[] { 200, 200 }, new[] { a.return_code, b.return_code });

            // The item's history comes back in the order it was saved.
            Assert.Equal(new[] { "A", "R" }, new OrdemServicoItemHistorico { cd_pedido_os_servico = item }.Select().Select(h => h.fl_status));
            // The status filter keeps only the "R" entry, whose log id is the one Save returned.
            Assert.Equal(b.return_id, new OrdemServicoItemHistorico { cd_pedido_os_servico = item, fl_status = "R" }.Select().Single().cd_pedido_os_servico_log);
            var lido = new OrdemServicoItemHistorico { cd_pedido_os_servico_log = b.return_id }.SelectKey();
            // The author's name comes from the user with id 1. ts_user_cadm comes back as the same
            // text Agora sent.
            Assert.Equal(new object[] { item, "Realizado", "Operador do Almoxarifado", Agora }, new object[] { lido.cd_pedido_os_servico, lido.ds_observacao, lido.nm_user_cadm, lido.ts_user_cadm });

            // With no log id, SelectKey returns null.
            Assert.Null(new OrdemServicoItemHistorico().SelectKey());
        }
    }
}
