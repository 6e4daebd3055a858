/*
 * These tests exercise the provider-side classes against the database. They read provider units,
 * opening days, specialties and exams, save products and the offers that tie a product to a unit
 * with risk degrees and cities, and record missing products and exams. They also save payment lots
 * with their exams, services and products, and outpatient clinics with their exams and opening
 * days. The reads rely on the fixed sample rows. Everything saved here carries marca in its name,
 * so each test can find its own rows without clearing earlier ones.
 */
using GarvoLin.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace GarvoLin.Tests
{
    /// <summary>
    /// Providers, their units and exams, products and services, payment lots and clinics on the
    /// database stand-in, through the entity classes as their callers run them. Reads of the
    /// provider units use the sample data of 50_prestadores.sql (units 1-3, exams 1-6); rows put in
    /// directly use ids 12000-12999; names saved through "I" carry a mark unique to the run.
    /// </summary>
    public class PrestadorTests
    {
        /// <summary>
        /// City codes used throughout the file. The reads show code 1 as São Paulo and code 2 as
        /// Campinas.
        /// </summary>
        private const int SaoPaulo = 1, Campinas = 2;
        /// <summary>
        /// Holds the first eight hex digits of a new Guid, so rows saved by earlier runs never
        /// match a filter on this run's mark.
        /// </summary>
        private static readonly string marca = "i12 " + Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void PrestadorUnidade_lista_por_filtro_e_exames_e_le_pela_chave()
        {
            // The filter combines provider name, status, state 35 and a list of exams. Only one
            // unit meets all of them, which the next line asserts.
            var lista = new PrestadorUnidade { nm_prestador = "Saúde do Trabalho", fl_status = "A", cd_estado = 35,
                tabela_exames = new List<TabelaCdExame> { new TabelaCdExame { cd_exame = 1 }, new TabelaCdExame { cd_exame = 2 } } }.Select();
            var unidade = Assert.Single(lista);
            Assert.Equal("Clínica Centro", unidade.nm_referencia);
            Assert.Equal("São Paulo", unidade.nm_cidade);
            Assert.Equal("SP", unidade.sgl_estado);
            // The unit's opening days are joined into one comma-separated string, in weekday
            // order.
            Assert.Equal("Segunda-feira, Terça-feira, Sábado", unidade.ds_dias_atendimento);

            // Provider 1's units are paged one per page, so page 2 holds its second unit.
            var pagina = new PrestadorUnidade { cd_prestador = 1 }.Select(pa_PageSize: 1, pa_PageNumber: 2);
            Assert.Equal("Clínica Norte", Assert.Single(pagina).nm_referencia);

            var chave = new PrestadorUnidade { cd_unidade = 3 }.SelectKey();
            Assert.Equal("Laboratório Vida", chave.nm_prestador);
            Assert.Equal("I", chave.fl_status);
            Assert.Null(new PrestadorUnidade { cd_unidade = 12999 }.SelectKey());

            // The combo lists each specialty of the active units once, in alphabetical order.
            var especialidades = new PrestadorUnidade { fl_status = "A" }.SelectComboEspecialidades();
            Assert.Equal(new[] { "Análises clínicas", "Medicina do trabalho" }, especialidades.Select(e => e.ds_especialidade));
        }

        [Fact]
        public void PrestadorUnidadeHorario_da_os_dias_da_unidade()
        {
            // The days come back in weekday order, each with its opening time and its break.
            var dias = new PrestadorUnidadeHorario { cd_unidade = 1 }.SelectDiasAtendimentoEndereco();
            Assert.Equal(new[] { "Segunda-feira", "Terça-feira", "Sábado" }, dias.Select(d => d.nm_dia_atendimento));
            Assert.Equal(new TimeSpan(7, 0, 0), dias[0].horario_abertura);
            Assert.Equal(new TimeSpan(12, 0, 0), dias[0].horario_intervalo_inicio);
            // The third day has no break, so its break start is null rather than a zero time.
            Assert.Null(dias[2].horario_intervalo_inicio);
            Assert.Empty(new PrestadorUnidadeHorario { cd_unidade = 12999 }.SelectDiasAtendimentoEndereco());
        }

        /// <summary>
        /// Saves a product and returns its id. The marketplace flag decides whether the marketplace
        /// filter below lists it.
        /// </summary>
        private static int NovoProduto(string nome, string marketplace)
        {
            var r = new ProdutoServico { funcao = "I", nm_produto_servico = nome, ds_produto_servico = "Teste", fl_marketplace = marketplace,
                cd_user_manu = 2, ts_user_manu = "2026-01-02 03:04:05" }.Save();
            Assert.Equal(200, r.return_code);
            return r.return_id;
        }

        /// <summary>
        /// Builds an offer of a product at a unit for 1 to 50 lives at 100. A null degree or city
        /// array sends a null list rather than an empty one. With funcao "U" and an existing
        /// cd_produto_unidade, the same helper performs the update.
        /// </summary>
        private static SqlExecutionRetn NovaOferta(int cd_produto, int cd_unidade, int[] graus, int[] cidades, string funcao = null, int cd_produto_unidade = 0)
        {
            return new PrestadorProdutoServico
            {
                funcao = funcao, cd_produto_unidade = cd_produto_unidade, cd_produto = cd_produto, cd_unidade = cd_unidade,
                qtd_vidas_min = 1, qtd_vidas_max = 50, nr_valor = 100m, fl_status = "A", cd_user_manu = 2, ts_user_manu = "2026-01-02 03:04:05",
                TabelaPrestadorUnidadeProdutoGrauRisco = graus?.Select(g => new TabelaPrestadorUnidadeProdutoGrauRisco { nr_grau_risco = g }).ToList(),
                TabelaPrestadorUnidadeProdutoCidade = cidades?.Select(c => new TabelaPrestadorUnidadeProdutoCidade { cd_cidade = c }).ToList()
            }.Save();
        }

        [Fact]
        public void ProdutoServico_grava_lista_altera_e_le_pela_categoria()
        {
            int a = NovoProduto("Produto A " + marca, "S"), b = NovoProduto("Produto B " + marca, "N");
            var marketplace = new ProdutoServico { fl_marketplace = "S" }.Select();
            Assert.Contains(marketplace, p => p.cd_produto_servico == a);
            Assert.DoesNotContain(marketplace, p => p.cd_produto_servico == b);

            // The update sends only the new name.
            var r = new ProdutoServico { funcao = "U", cd_produto_servico = b, nm_produto_servico = "Produto B2 " + marca }.Save();
            Assert.Equal(200, r.return_code);
            var salvo = new ProdutoServico().Select().Single(p => p.cd_produto_servico == b);
            Assert.Equal("Produto B2 " + marca, salvo.nm_produto_servico);
            Assert.Equal("Teste", salvo.ds_produto_servico);
            // fl_metragem_obrigatoria was never sent, yet it reads back as "N".
            Assert.Equal("N", salvo.fl_metragem_obrigatoria);

            // The category and the measurement flag are saved as sent, and kept by a change that doesn't send them.
            int c = new ProdutoServico { funcao = "I", nm_produto_servico = "Produto C " + marca, cd_categoria_produto_servico = 2, fl_metragem_obrigatoria = "S", cd_user_manu = 2 }.Save().return_id;
            new ProdutoServico { funcao = "U", cd_produto_servico = c, ds_produto_servico = "Alterado" }.Save();
            var lido = new ProdutoServico().Select().Single(p => p.cd_produto_servico == c);
            Assert.Equal(new object[] { 2, "S", "Alterado" }, new object[] { lido.cd_categoria_produto_servico, lido.fl_metragem_obrigatoria, lido.ds_produto_servico });

            // SelectKey by category returns a row of that category; an unknown category gives
            // null.
            Assert.Equal(1, new ProdutoServico { cd_categoria_produto_servico = 1 }.SelectKey().cd_categoria_produto_servico);
            Assert.Null(new ProdutoServico { cd_categoria_produto_servico = 12999 }.SelectKey());
            // No product has this key, so Save answers 404.
            Assert.Equal(404, new ProdutoServico { funcao = "U", cd_produto_servico = int.MaxValue }.Save().return_code);
        }

        [Fact]
        public void PrestadorProdutoServico_grava_com_graus_e_cidades_filtra_e_altera()
        {
            int produto = NovoProduto("Oferta " + marca, "N");
            // Offer r1 covers degrees 1 and 2 in both cities at unit 1. Offer r2 covers degree 3
            // in São Paulo at unit 2. The filters below separate the two.
            var r1 = NovaOferta(produto, 1, new[] { 1, 2 }, new[] { SaoPaulo, Campinas });
            var r2 = NovaOferta(produto, 2, new[] { 3 }, new[] { SaoPaulo });
            Assert.Equal(200, r1.return_code);
            // Save also returns a non-empty request_id along with the new id.
            Assert.NotEqual(Guid.Empty, r1.request_id);

            // Only r1 lists degree 2, so the degree filter returns it alone.
            var grau2 = new PrestadorProdutoServico { cd_produto = produto, nr_grau_risco = 2 }.Select();
            var oferta = Assert.Single(grau2);
            Assert.Equal(r1.return_id, oferta.cd_produto_unidade);
            // The offer comes with its unit, its product and its own degree and city rows.
            Assert.Equal(("Clínica Centro", "(11) 3000-1000"), (oferta.Unidade.nm_referencia, oferta.Unidade.nr_tel));
            Assert.Equal("Oferta " + marca, oferta.ProdutoServico.nm_produto_servico);
            Assert.Equal(new[] { 1, 2 }, oferta.TabelaPrestadorUnidadeProdutoGrauRisco.Select(g => g.nr_grau_risco));
            Assert.Equal(2, oferta.TabelaPrestadorUnidadeProdutoCidade.Count);
            Assert.Equal(r1.return_id, new PrestadorProdutoServico { cd_produto = produto, cd_cidade = Campinas }.Select().Single().cd_produto_unidade);
            // Both units are in state 35 and 10 lives falls within 1 to 50, so both offers match.
            Assert.Equal(2, new PrestadorProdutoServico { cd_produto = produto, cd_estado = 35, nr_vidas = 10 }.Select().Count);

            // Updating r2 with degree 4 and no cities replaces its degrees with 4 alone and leaves
            // it with no cities.
            Assert.Equal(200, NovaOferta(produto, 2, new[] { 4 }, null, "U", r2.return_id).return_code);
            var alterada = new PrestadorProdutoServico { cd_produto_unidade = r2.return_id }.SelectKey();
            Assert.Equal(new[] { 4 }, alterada.TabelaPrestadorUnidadeProdutoGrauRisco.Select(g => g.nr_grau_risco));
            Assert.Empty(alterada.TabelaPrestadorUnidadeProdutoCidade);
            Assert.Equal("Clínica Norte", alterada.Unidade.nm_referencia);

            Assert.Null(new PrestadorProdutoServico { cd_produto_unidade = int.MaxValue }.SelectKey());
            Assert.Equal(404, NovaOferta(produto, 2, null, null, "U", int.MaxValue).return_code);
            // SaveProdutosFaltantes records that the product is wanted in Campinas. The test
            // checks the saved row directly in its table.
            var faltante = new PrestadorProdutoServico { funcao = "I", cd_produto = produto, cd_cidade = Campinas, cd_user_manu = 2 }.SaveProdutosFaltantes();
            Assert.Equal(200, faltante.return_code);
            Assert.Equal(produto, Apoio.Consultar<int>("SELECT cd_produto FROM prestador_produto_servico_faltante WHERE cd_produto_faltante = @id", new { id = faltante.return_id }).Single());
        }

        [Fact]
        public void PrestadorProdutoServicoGrauRisco_e_Cidade_dao_as_linhas_da_oferta()
        {
            var r = NovaOferta(NovoProduto("Graus " + marca, "N"), 1, new[] { 3, 1 }, new[] { SaoPaulo, Campinas });
            var graus = new PrestadorProdutoServicoGrauRisco { cd_produto_unidade = r.return_id }.Select();
            // The degrees were sent as 3 then 1 but come back in ascending order.
            Assert.Equal(new[] { 1, 3 }, graus.Select(g => g.nr_grau_risco));
            var cidades = new PrestadorProdutoServicoCidade { cd_produto_unidade = r.return_id }.Select();
            // Each city row joins the city's name, state abbreviation and IBGE code.
            Assert.Equal(new[] { "São Paulo", "Campinas" }, cidades.Select(c => c.Cidade.nm_cidade));
            Assert.Equal(("SP", 3550308), (cidades[0].Cidade.sgl_estado, cidades[0].Cidade.cd_ibge));

            // With no offer given, the degree query returns nothing.
            Assert.Empty(new PrestadorProdutoServicoGrauRisco().Select());
            Assert.Empty(new PrestadorProdutoServicoCidade { cd_produto_unidade = int.MaxValue }.Select());
        }

        [Fact]
        public void PrestadorExame_lista_le_pela_chave_e_registra_exame_faltante()
        {
            // The description filter matches part of the text. The two matches come back in
            // alphabetical order.
            var lista = new PrestadorExame { ds_exame = "metria", fl_status = "A" }.Select();
            Assert.Equal(new[] { "Audiometria tonal", "Espirometria" }, lista.Select(e => e.ds_exame));
            // With page size 1, page 1 holds the first exam in alphabetical order.
            Assert.Equal("Acuidade visual", Assert.Single(new PrestadorExame { pa_PageSize = 1, pa_PageNumber = 1 }.Select()).ds_exame);

            // SelectKey finds the exam by its eSocial code.
            Assert.Equal(2, new PrestadorExame { cod_esocial = "0281" }.SelectKey().cd_exame);
            // Looked up by offered-exam id, the row also carries the provider's name, the price
            // and the state.
            var oferecido = new PrestadorExame { cd_exame_oferecido = 2 }.SelectKey();
            Assert.Equal("Audiometria tonal", oferecido.ds_exame);
            Assert.Equal("Clínica Saúde do Trabalho", oferecido.nm_prestador);
            Assert.Equal((45m, 35), (oferecido.valor, oferecido.cd_estado));
            Assert.Null(new PrestadorExame { cd_exame = 12999 }.SelectKey());

            // SaveExamesFaltantes records that exam 2 is wanted in Campinas and returns a positive
            // id.
            var r = new PrestadorExame { funcao = "I", cd_exame = 2, cd_cidade = Campinas, cd_user_manu = 2, ts_user_manu = "2026-01-02 03:04:05" }.SaveExamesFaltantes();
            Assert.Equal(200, r.return_code);
            Assert.True(r.return_id > 0);
            // A funcao other than the ones it handles makes SaveExamesFaltantes answer 400.
            Assert.Equal(400, new PrestadorExame { funcao = "X" }.SaveExamesFaltantes().return_code);
        }

        [Fact]
        public void PrestadorLotePagamento_grava_com_exames_lista_com_prestador_e_atualiza()
        {
            // A subscription, its user and a provider, all with id 12001, are put in directly. The
            // lot's provider then has a subscription and a responsible user for the search to
            // join.
            Apoio.Executar("REPLACE INTO assinatura (cd_assinatura, fl_status, dt_validade) VALUES (12001, 'A', '2027-01-31')");
            Apoio.Executar("REPLACE INTO usuario (cd_usuario, nm_usuario, nm_login, cd_senha, cd_assinatura, cd_unidade_prestador_principal, fl_status, ds_email) VALUES (12001, 'Responsável i12', 'resp.i12@example', 'x', 12001, 0, 'A', 'resp.i12@example')");
            Apoio.Executar("REPLACE INTO prestador (cd_prestador, nm_prestador, cd_assinatura) VALUES (12001, 'Prestador Teste i12', 12001)");
            var lote = new PrestadorLotePagamento
            {
                funcao = "I", cd_prestador = 12001, cd_unidade = 1, valor_total = 150.5m, nr_exame_recebivel = 2, nr_servico_recebivel = 1, cd_user_manu = 2,
                TabelaExames = new List<TabelaExames> { new TabelaExames { cd_exame = 1 }, new TabelaExames { cd_exame = 2 } },
                TabelaServicos = new List<TabelaServicos> { new TabelaServicos { cd_servico = 7 } }
            };
            // The insert saves the lot's exam and service lists along with the lot itself.
            var r1 = lote.Save();
            Assert.Equal(200, r1.return_code);
            Assert.Equal(new[] { 1, 2 }, Apoio.Consultar<int>("SELECT cd_exame FROM prestador_lote_exame WHERE cd_lote_pagamento = @id ORDER BY cd_exame", new { id = r1.return_id }));
            // The same object is saved again as an update. It keeps the lot's id and now adds a
            // product list.
            lote.funcao = "U";
            lote.cd_lote_pagamento = r1.return_id;
            lote.TabelaProdutos = new List<TabelaProdutos> { new TabelaProdutos { cd_produto = 5 } };
            Assert.Equal(r1.return_id, lote.Save().return_id);
            Assert.Equal(5, Apoio.Consultar<int>("SELECT cd_produto FROM prestador_lote_produto WHERE cd_lote_pagamento = @id", new { id = r1.return_id }).Single());

            // The search returns the provider's lots with the provider, its subscription and the
            // subscription's responsible users nested inside.
            var lista = new PrestadorLotePagamento { cd_prestador = 12001 }.BuscaPrestadorLotePagamentoPendenteDadosBancarios();
            var salvo = lista.Single(l => l.cd_lote_pagamento == r1.return_id);
            Assert.Equal(150.5m, salvo.valor_total);
            Assert.NotEqual(Guid.Empty, salvo.guid_lote_pagamento);
            Assert.Equal("Prestador Teste i12", salvo.nm_prestador);
            Assert.Equal(new DateTime(2027, 1, 31), salvo.Prestador.Assinatura.dt_validade);
            Assert.Equal("resp.i12@example", Assert.Single(salvo.Prestador.Assinatura.UsuariosResponsaveis).ds_email);

            var pago = new DateTime(2026, 3, 10);
            // Update finds the lot by guid and sets payment status, payment date and invoice
            // number. The total stays as it was saved.
            var u = new PrestadorLotePagamento { funcao = "U", guid_lote_pagamento = salvo.guid_lote_pagamento, fl_status = "P", dt_pagamento = pago, nr_nota_fiscal = 123 }.Update();
            Assert.Equal(200, u.return_code);
            var atualizado = new PrestadorLotePagamento { cd_prestador = 12001 }.BuscaPrestadorLotePagamentoPendenteDadosBancarios().Single(l => l.cd_lote_pagamento == r1.return_id);
            Assert.Equal(("P", pago, 123, 150.5m), (atualizado.fl_status, atualizado.dt_pagamento, atualizado.nr_nota_fiscal, atualizado.valor_total));

            // A guid no lot has makes Update answer 404.
            Assert.Equal(404, new PrestadorLotePagamento { funcao = "U", guid_lote_pagamento = Guid.NewGuid() }.Update().return_code);
        }

        private static int NovoAmbulatorio(string nome)
        {
            // Creates an active-looking clinic of subscription 1 in São Paulo. The same street,
            // number and phone come back in its composed address.
            var r = new Ambulatorio { funcao = "I", cd_assinatura = 1, nm_referencia = nome, nm_contato = "Contato", cd_cidade = SaoPaulo, cd_estado = 35,
                ds_logradouro = "Rua A", ds_numero = "1", nr_tel = "1111", cd_user_manu = 2, ts_user_manu = DateTime.Now }.Save();
            Assert.Equal(200, r.return_code);
            return r.return_id;
        }

        private static SqlExecutionRetn NovoExame(int cd_ambulatorio, int cd_exame, decimal valor)
        {
            return new AmbulatorioExame { funcao = "I", cd_ambulatorio = cd_ambulatorio, cd_exame = cd_exame, valor = valor, nr_dias_resultado = 1, cd_user_manu = 2 }.Save();
        }

        /// <summary>
        /// Builds one row per weekday code, each open from 8 to 17. Only code 2 gets a break, from
        /// 12 to 13.
        /// </summary>
        private static List<TabelaDiasAtendimento> Dias(params int[] dias)
        {
            return dias.Select(d => new TabelaDiasAtendimento { cd_dia_atendimento = d, horario_abertura = new TimeSpan(8, 0, 0), horario_fechamento = new TimeSpan(17, 0, 0),
                horario_intervalo_inicio = d == 2 ? new TimeSpan(12, 0, 0) : (TimeSpan?)null, horario_intervalo_fim = d == 2 ? new TimeSpan(13, 0, 0) : (TimeSpan?)null }).ToList();
        }

        [Fact]
        public void Ambulatorio_com_dois_exames_e_dias_de_atendimento_e_lido_de_volta()
        {
            // Clinic a will offer exams 1 and 2. Clinic b will offer only exam 1, so an exam
            // filter can tell them apart.
            int a = NovoAmbulatorio("Ambulatório A " + marca), b = NovoAmbulatorio("Ambulatório B " + marca);
            NovoExame(a, 1, 50m);
            NovoExame(a, 2, 40m);
            NovoExame(b, 1, 55m);
            Assert.Equal(200, new AmbulatorioHorario { funcao = "I", cd_ambulatorio = a, tabela_dias_atendimento = Dias(2, 4), cd_user_manu = 2 }.SaveDiasAtendimento().return_code);

            var busca = new Ambulatorio { nm_referencia = marca };
            // ToDataTable turns the exam list into the table that Select filters on.
            busca.TabelaExames = busca.ToDataTable(new[] { new TabelaCdExame { cd_exame = 1 }, new TabelaCdExame { cd_exame = 2 } });
            // Only clinic a both carries this run's mark and offers exams 1 and 2.
            var lista = busca.Select();
            var clinica = Assert.Single(lista);
            Assert.Equal(a, clinica.cd_ambulatorio);
            // The clinic's exam codes come joined by "|", and its day names by commas; codes 2 and
            // 4 give Monday and Wednesday.
            Assert.Equal("1|2", clinica.cd_exames_realiza);
            Assert.Equal("Segunda-feira, Quarta-feira", clinica.ds_dias_atendimento);
            Assert.Equal(new[] { 2, 4 }, clinica.AmbulatorioHorarios.Select(h => h.cd_dia_atendimento));
            // Without the exam filter, both clinics of this run match the name together with user
            // 1.
            Assert.Equal(2, new Ambulatorio { nm_referencia = marca, cd_usuario = 1 }.Select().Count);

            // The update changes only phone and status. The name and address stay as saved.
            Assert.Equal(200, new Ambulatorio { funcao = "U", cd_ambulatorio = b, nr_tel = "2222", fl_status = "I" }.Save().return_code);
            var lido = new Ambulatorio { cd_ambulatorio = b }.SelectKey();
            Assert.Equal(("2222", "I", "Ambulatório B " + marca, "Rua A, 1, São Paulo, SP"), (lido.nr_tel, lido.fl_status, lido.nm_referencia, lido.endereco_completo));
            // Clinic b never had opening days saved, so its list is empty.
            Assert.Empty(lido.AmbulatorioHorarios);
            Assert.Equal(2, new Ambulatorio { cd_ambulatorio = a }.SelectKey().AmbulatorioHorarios.Count);

            // Without cd_ambulatorio, the update finds no clinic and answers 404.
            Assert.Equal(404, new Ambulatorio { funcao = "U", nr_tel = "3" }.Save().return_code);
            Assert.Null(new Ambulatorio().SelectKey());
        }

        [Fact]
        public void AmbulatorioHorario_troca_os_dias_e_os_le()
        {
            int a = NovoAmbulatorio("Horário " + marca);
            var horario = new AmbulatorioHorario { funcao = "I", cd_ambulatorio = a, tabela_dias_atendimento = Dias(2, 3, 6), cd_user_manu = 2, ts_user_manu = "2026-01-02 03:04:05" };
            Assert.Equal(200, horario.SaveDiasAtendimento().return_code);
            // The same object is saved again as "U". The clinic's days become 2 and 7 alone,
            // replacing 2, 3 and 6, and return_id gives the clinic's id.
            horario.funcao = "U";
            horario.tabela_dias_atendimento = Dias(2, 7);
            Assert.Equal(a, horario.SaveDiasAtendimento().return_id);

            var dias = new AmbulatorioHorario { cd_ambulatorio = a }.Select();
            // Codes 2 and 7 read back as Monday and Saturday.
            Assert.Equal(new[] { "Segunda-feira", "Sábado" }, dias.Select(d => d.nm_dia_atendimento));
            Assert.Equal((new TimeSpan(8, 0, 0), new TimeSpan(12, 0, 0)), (dias[0].horario_abertura.Value, dias[0].horario_intervalo_inicio.Value));
            // Day 7 was built without a break, so its break start is null.
            Assert.Null(dias[1].horario_intervalo_inicio);

            // No clinic is named, so SaveDiasAtendimento answers 404.
            Assert.Equal(404, new AmbulatorioHorario { funcao = "I", tabela_dias_atendimento = Dias(2) }.SaveDiasAtendimento().return_code);
        }

        [Fact]
        public void AmbulatorioExame_grava_lista_altera_e_le_pela_chave()
        {
            int a = NovoAmbulatorio("Exames " + marca);
            var e1 = NovoExame(a, 1, 50m);
            var e2 = NovoExame(a, 4, 30m);
            // pipe_exames lists exam codes separated by "|". Of 4 and 5, the clinic offers only 4.
            var lista = new AmbulatorioExame { cd_ambulatorio = a, pipe_exames = "4|5" }.Select();
            Assert.Equal("Hemograma completo", Assert.Single(lista).ds_exame);
            Assert.Equal(2, new AmbulatorioExame { cd_ambulatorio = a, fl_status = "A" }.Select().Count);

            // The update finds the offered exam by its id and changes price, preparation and days
            // to result.
            Assert.Equal(200, new AmbulatorioExame { funcao = "U", cd_exame_oferecido = e2.return_id, valor = 35m, ds_preparativos = "Jejum", nr_dias_resultado = 3 }.Save().return_code);
            var lido = new AmbulatorioExame { cd_exame_oferecido = e2.return_id }.SelectKey();
            Assert.Equal((35m, "Jejum", 3, 4, "Exames " + marca), (lido.valor, lido.ds_preparativos, lido.nr_dias_resultado, lido.cd_exame, lido.nm_referencia));
            // SelectKey also finds an offered exam by clinic and exam together.
            Assert.Equal(e1.return_id, new AmbulatorioExame { cd_ambulatorio = a, cd_exame = 1 }.SelectKey().cd_exame_oferecido);

            Assert.Null(new AmbulatorioExame().SelectKey());
            // No offered exam has this id, so Save answers 404.
            Assert.Equal(404, new AmbulatorioExame { funcao = "U", cd_exame_oferecido = int.MaxValue }.Save().return_code);
        }
    }
}
