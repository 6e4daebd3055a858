/*
 * Each test creates its own rows with Save and funcao "I", names them with the instance's mark,
 * and lists them back filtered by that mark. This keeps rows from other tests or earlier runs out
 * of the lists, so the expected order is the order of saving. Save answers with a
 * SqlExecutionRetn: 200 with the new key on success, 404 when the row to update doesn't exist, and
 * 400 when no funcao is given. Key 9999 is deleted before each 404 case, so that case holds on any
 * database. NovaEmpresa and Estrutura build the parent rows the later tests hang their rows on.
 */
using GarvoLin.DAL;
using System;
using System.Linq;
using Xunit;

namespace GarvoLin.Tests
{
    /// <summary>
    /// Groups, companies, units, workplaces, sectors, functions, coordinating physicians and GHE
    /// through their own methods on the database stand-in: each saves two rows, lists them by a
    /// filter that its callers send, changes one and reads it back by key. Names carry a mark
    /// unique to the run; keys put in directly are in 9000-9999.
    /// </summary>
    public class EmpresaTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own eight hex digits
        /// after "EmpT".
        /// </summary>
        private readonly string marca = "EmpT" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Ticks has 18 digits for current dates, so characters 4 to 17 are its last 14:
        /// 639012345678901234 gives "12345678901234", a value that changes from tick to tick.
        /// </summary>
        private readonly string cnpj = DateTime.UtcNow.Ticks.ToString().Substring(4, 14);
        /// <summary>
        /// Saved as text in ts_user_manu, together with cd_user_manu 1.
        /// </summary>
        private const string Agora = "2026-01-10 08:00:00";

        /// <summary>
        /// A failed save shows its message in the assertion; success also needs a new key above
        /// zero and a non-empty request id.
        /// </summary>
        private static void Ok(SqlExecutionRetn r)
        {
            Assert.True(r.return_code == 200, r.return_msgm);
            Assert.True(r.return_id > 0);
            Assert.NotEqual(Guid.Empty, r.request_id);
        }

        [Fact]
        public void Grupo_salva_lista_altera_e_le_pela_chave()
        {
            // a names user 1 as its editor, which gives lista[0].nm_user_manu below.
            var a = new Grupo { funcao = "I", nm_grupo = marca + " A", nr_cnpj = "11222333000181", cd_assinatura = 2, cd_user_manu = 1, ts_user_manu = Agora }.Save();
            // b has no CNPJ, but it has a razão social and a three-byte logo, which are read back
            // after the update.
            var b = new Grupo { funcao = "I", nm_grupo = marca + " B", nm_razao_social = "Grupo B Ltda", cd_assinatura = 2, logo = new byte[] { 1, 2, 3 } }.Save();
            Ok(a); Ok(b);

            var lista = new Grupo { nm_grupo = marca, cd_assinatura = 2 }.Select();
            // Both rows of this mark, in the order they were saved.
            Assert.Equal(new[] { a.return_id, b.return_id }, lista.Select(g => g.cd_grupo));
            Assert.Equal("Operador do Almoxarifado", lista[0].nm_user_manu);
            Apoio.CriarUsuario(9001, "empt9001@teste.example"); // of subscription 2; user 1 is of subscription 1
            // This filters by user instead of by subscription: user 9001 belongs to subscription 2
            // and so sees both groups.
            Assert.Equal(2, new Grupo { nm_grupo = marca, cd_usuario = 9001 }.Select().Count);
            // User 1 belongs to subscription 1, so no group of subscription 2 is listed.
            Assert.Empty(new Grupo { nm_grupo = marca, cd_usuario = 1 }.Select());

            // The update sends only the key, the status and the CNPJ.
            Assert.Equal(200, new Grupo { funcao = "U", cd_grupo = b.return_id, fl_status = "I", nr_cnpj = "99888777000166" }.Save().return_code);
            var lido = new Grupo { cd_grupo = b.return_id }.SelectKey();
            // The name and razão social were not sent and are kept; ds_status "Inativo" comes from
            // fl_status "I".
            Assert.Equal(new object[] { marca + " B", "Grupo B Ltda", "99888777000166", "I", "Inativo" }, new object[] { lido.nm_grupo, lido.nm_razao_social, lido.nr_cnpj, lido.fl_status, lido.ds_status });
            Assert.Equal(new byte[] { 1, 2, 3 }, lido.logo);

            // Removing 9999 first makes sure the update finds no row, whatever an earlier run left
            // behind.
            Apoio.Executar("DELETE FROM grupo WHERE cd_grupo = 9999");
            Assert.Equal(404, new Grupo { funcao = "U", cd_grupo = 9999, nm_grupo = "x" }.Save().return_code);
            Assert.Null(new Grupo { cd_grupo = 9999 }.SelectKey());
            // A save with no funcao is refused with 400.
            Assert.Equal(400, new Grupo { nm_grupo = marca + " sem função" }.Save().return_code);
        }

        [Fact]
        public void Empresa_salva_com_medico_lista_altera_e_le_pela_chave()
        {
            var grupo = new Grupo { funcao = "I", nm_grupo = marca }.Save().return_id;
            // State 35 is SP, which the list reads back as uf_crm.
            var medico = new MedicoCoordenador { nm_medico_coordenador = "Dra. " + marca, nr_crm = "12345", cd_estado_medico = 35, nr_cpf = "12345678909", ds_telefone = "1133334444" };
            // Company a gets CNAE 41204 with risk grade 3 and city 2 (Campinas), and both are read
            // back in the list along with the physician saved with it.
            var a = new Empresa { funcao = "I", cd_grupo = grupo, cd_assinatura = 2, nm_razao_social = marca + " A Ltda", nm_fantasia = marca + " A", nr_cnpj = cnpj,
                Cnae = new Cnae { cd_cnae = "41204", nr_grau_risco = 3 }, cd_estado = 35, cd_cidade = 2, dt_fundacao = new DateTime(2001, 2, 3), MedicoCoordenador = medico }.Save();
            // b has no CNPJ, city or physician.
            var b = new Empresa { funcao = "I", cd_grupo = grupo, cd_assinatura = 2, nm_razao_social = marca + " B SA", nm_fantasia = marca + " B", fl_regra_padrao_pcmso = true }.Save();
            Ok(a); Ok(b);

            var lista = new Empresa { cd_grupo = grupo, nm_fantasia = marca }.Select();
            Assert.Equal(new[] { a.return_id, b.return_id }, lista.Select(e => e.cd_empresa));
            // nm_grupo is the group's name, which is the mark alone.
            Assert.Equal(new[] { marca, marca }, lista.Select(e => e.nm_grupo));
            // The cast is (short)3 because nr_grau_risco reads back as short, and Equals would not
            // treat int 3 as equal to short 3.
            Assert.Equal(new object[] { "Dra. " + marca, "12345", "SP", "Construção de edifícios", (short)3, "Campinas" }, new object[] { lista[0].nm_medico_coordenador, lista[0].nr_crm, lista[0].uf_crm, lista[0].ds_cnae, lista[0].nr_grau_risco, lista[0].nm_cidade });
            // Page 2 of size 1 holds the second row, b.
            Assert.Single(new Empresa { cd_grupo = grupo, pa_PageSize = 1, pa_PageNumber = 2 }.Select(), e => e.cd_empresa == b.return_id);
            Assert.Equal(2, new Empresa { cd_grupo = grupo, fl_status = "A" }.SelectCombo().Count);
            // User 1 belongs to subscription 1, so none of these companies is listed.
            Assert.Empty(new Empresa { cd_grupo = grupo, cd_usuario = 1 }.Select());

            // Only the CNPJ and status are sent; the read below shows the name and group kept.
            Assert.Equal(200, new Empresa { funcao = "U", cd_empresa = b.return_id, nr_cnpj = "99888777000166", fl_status = "I" }.Save().return_code);
            var lido = new Empresa { cd_empresa = b.return_id }.SelectKey();
            Assert.Equal(new object[] { marca + " B", "99888777000166", "I", grupo }, new object[] { lido.nm_fantasia, lido.nr_cnpj, lido.fl_status, lido.cd_grupo });
            // Certificate row 9001 is pointed at company a; REPLACE moves it from whichever
            // company an earlier run gave it.
            Apoio.Executar("REPLACE INTO certificado_empresa (cd_certificado_empresa, cd_certificado, cd_empresa) VALUES (9001, 9001, @empresa)", new { empresa = a.return_id });
            // CNPJ together with subscription works as a key; b never had this instance's CNPJ, so
            // only a matches.
            var porCnpj = new Empresa { nr_cnpj = cnpj, cd_assinatura = 2 }.SelectKey();
            // cd_certificado is read through certificado_empresa, and dt_fundacao comes back as it
            // was saved.
            Assert.Equal(new object[] { a.return_id, new DateTime(2001, 2, 3), 9001 }, new object[] { porCnpj.cd_empresa, porCnpj.dt_fundacao, porCnpj.cd_certificado });

            Apoio.Executar("DELETE FROM empresa WHERE cd_empresa = 9999");
            Assert.Equal(404, new Empresa { funcao = "U", cd_empresa = 9999 }.Save().return_code);
            Assert.Null(new Empresa { cd_empresa = 9999 }.SelectKey());
        }

        private int NovaEmpresa()
        {
            // Each call saves a new group under the mark with subscription 2 and a company in it
            // with the instance's CNPJ; only the company key is returned.
            var grupo = new Grupo { funcao = "I", nm_grupo = marca, cd_assinatura = 2 }.Save().return_id;
            return new Empresa { funcao = "I", cd_grupo = grupo, cd_assinatura = 2, nm_fantasia = marca, nm_razao_social = marca + " Ltda", nr_cnpj = cnpj }.Save().return_id;
        }

        [Fact]
        public void Unidade_salva_lista_altera_e_le_pela_chave()
        {
            var empresa = NovaEmpresa();
            // The physician's state 33 comes back as uf_crm "RJ" in the list.
            var a = new Unidade { funcao = "I", cd_empresa = empresa, cd_assinatura = 2, nm_fantasia = marca + " Norte", nr_cnpj = cnpj, cd_interno_unidade = "N1", cd_estado = 35, nr_vidas = 12,
                MedicoCoordenador = new MedicoCoordenador { nm_medico_coordenador = "Dr. " + marca, nr_crm = "777", cd_estado_medico = 33 } }.Save();
            var b = new Unidade { funcao = "I", cd_empresa = empresa, cd_assinatura = 2, nm_fantasia = marca + " Sul", nm_razao_social = marca + " Sul Ltda" }.Save();
            Ok(a); Ok(b);

            // Both units are still active at this point, so the 'A' filter keeps both.
            var lista = new Unidade { cd_empresa = empresa, fl_status = "A" }.Select();
            Assert.Equal(new[] { a.return_id, b.return_id }, lista.Select(u => u.cd_unidade));
            // nm_fantasia_empresa and nm_grupo are both the mark, because NovaEmpresa gave that
            // name to the company and the group; nr_vidas reads back as short, hence (short)12.
            Assert.Equal(new object[] { marca, marca, "SP", (short)12, "Dr. " + marca, "RJ" }, new object[] { lista[0].nm_fantasia_empresa, lista[0].nm_grupo, lista[0].sgl_estado, lista[0].nr_vidas, lista[0].nm_medico_coordenador, lista[0].uf_crm });
            Assert.Equal(2, new Unidade { cd_empresa = empresa }.SelectCombo().Count);

            Assert.Equal(200, new Unidade { funcao = "U", cd_unidade = b.return_id, cd_empresa = empresa, nm_gestor = "Gestora " + marca, fl_status = "I" }.Save().return_code);
            // SaveDadosEdificacao writes floors and area apart from Save; the read below shows
            // them next to the fields from the update and the name from the insert.
            Assert.Equal(200, new Unidade { cd_unidade = b.return_id, nr_andares = 3, nr_metro_quadrado = 250.5m }.SaveDadosEdificacao().return_code);
            var lido = new Unidade { cd_unidade = b.return_id }.SelectKey();
            Assert.Equal(new object[] { marca + " Sul", marca + " Sul Ltda", "Gestora " + marca, "I", 3, 250.5m }, new object[] { lido.nm_fantasia, lido.nm_razao_social, lido.nm_gestor, lido.fl_status, lido.nr_andares, lido.nr_metro_quadrado });
            // The internal code N1 within the company finds unit a.
            Assert.Equal(a.return_id, new Unidade { cd_interno_unidade = "N1", cd_empresa = empresa }.SelectKey().cd_unidade);

            Apoio.Executar("DELETE FROM unidade WHERE cd_unidade = 9999");
            Assert.Equal(404, new Unidade { funcao = "U", cd_unidade = 9999 }.Save().return_code);
            // SaveDadosEdificacao also answers 404 for a unit that doesn't exist.
            Assert.Equal(404, new Unidade { cd_unidade = 9999, nr_andares = 1 }.SaveDadosEdificacao().return_code);
        }

        [Fact]
        public void Setor_salva_lista_altera_e_le_pela_chave()
        {
            var empresa = NovaEmpresa();
            // The unit exists only so that the list below can filter by it.
            var unidade = new Unidade { funcao = "I", cd_empresa = empresa, nm_fantasia = marca }.Save().return_id;
            // Neither sector names a unit.
            var a = new Setor { funcao = "I", cd_empresa = empresa, nm_setor = marca + " Almoxarifado", cd_interno_setor = "S1", nr_metro_quadrado = 40m, cd_user_manu = 1, ts_user_manu = Agora }.Save();
            var b = new Setor { funcao = "I", cd_empresa = empresa, nm_setor = marca + " Produção", ds_setor = "Linha de montagem" }.Save();
            Ok(a); Ok(b);

            // Even so, the list by the unit of this company returns both sectors; only the company
            // links them to it.
            var lista = new Setor { cd_unidade = unidade, nm_setor = marca }.Select();
            Assert.Equal(new[] { a.return_id, b.return_id }, lista.Select(x => x.cd_setor));
            // nm_empresa is the razão social, the mark plus " Ltda"; a was saved by user 1, whose
            // name is read as nm_user_cadm.
            Assert.Equal(new object[] { marca + " Ltda", marca, "Operador do Almoxarifado" }, new object[] { lista[0].nm_empresa, lista[0].nm_grupo, lista[0].nm_user_cadm });
            Assert.Equal(2, new Setor { cd_empresa = empresa, fl_status = "A" }.SelectCombo().Count);

            Assert.Equal(200, new Setor { funcao = "U", cd_setor = b.return_id, fl_status = "I", nr_altura_pe_direito = 3.5m }.Save().return_code);
            // Here SelectKey is given funcao "K" and subscription 2 as well as the key.
            var lido = new Setor { funcao = "K", cd_setor = b.return_id, cd_assinatura = 2 }.SelectKey();
            Assert.Equal(new object[] { marca + " Produção", "Linha de montagem", "I", 3.5m }, new object[] { lido.nm_setor, lido.ds_setor, lido.fl_status, lido.nr_altura_pe_direito });

            Apoio.Executar("DELETE FROM setor WHERE cd_setor = 9999");
            Assert.Equal(404, new Setor { funcao = "U", cd_setor = 9999, nm_setor = "x" }.Save().return_code);
            Assert.Null(new Setor { cd_setor = 9999 }.SelectKey());
        }

        [Fact]
        public void Funcao_salva_lista_conta_funcionarios_altera_e_le_pela_chave()
        {
            var empresa = NovaEmpresa();
            var unidade = new Unidade { funcao = "I", cd_empresa = empresa, nm_fantasia = marca }.Save().return_id;
            var a = new Funcao { funcao = "I", cd_empresa = empresa, nm_funcao = marca + " Almoxarife", cd_cbo = "414105", cd_interno_funcao = "F1" }.Save();
            var b = new Funcao { funcao = "I", cd_empresa = empresa, nm_funcao = marca + " Soldador", ds_funcao = "Solda peças" }.Save();
            Ok(a); Ok(b);
            // 9001 is active and 9002 inactive, and both are in function a of this unit; REPLACE
            // moves these ids away from an earlier run's function.
            Apoio.Executar("REPLACE INTO funcionario (cd_funcionario, cd_unidade, cd_funcao, nm_funcionario, nr_matricula, fl_status) VALUES (9001, @unidade, @funcao, 'Empregado EmpT', '9001', 'A'), (9002, @unidade, @funcao, 'Inativo EmpT', '9002', 'I')",
                new { unidade, funcao = a.return_id });

            var lista = new Funcao { cd_unidade = unidade, nm_funcao = marca }.Select();
            Assert.Equal(new[] { a.return_id, b.return_id }, lista.Select(x => x.cd_funcao));
            // Only the active employee counts, so nr_funcionario is 1 although two rows name
            // function a.
            Assert.Equal(new object[] { 1, marca + " Ltda", "414105" }, new object[] { lista[0].nr_funcionario, lista[0].nm_empresa, lista[0].cd_cbo });
            // The count by function and unit agrees with the list.
            Assert.Equal(1, new Funcao().SelectNumFuncionarios(a.return_id, unidade));
            Assert.Equal(2, new Funcao { cd_empresa = empresa, fl_status = "A" }.SelectCombo().Count);

            Assert.Equal(200, new Funcao { funcao = "U", cd_funcao = b.return_id, fl_status = "I" }.Save().return_code);
            var lido = new Funcao { cd_funcao = b.return_id }.SelectKey();
            Assert.Equal(new object[] { marca + " Soldador", "Solda peças", "I" }, new object[] { lido.nm_funcao, lido.ds_funcao, lido.fl_status });
            // The internal code within the company finds function a.
            Assert.Equal(a.return_id, new Funcao { cd_interno_funcao = "F1", cd_empresa = empresa }.SelectKey().cd_funcao);

            Apoio.Executar("DELETE FROM funcao WHERE cd_funcao = 9999");
            Assert.Equal(404, new Funcao { funcao = "U", cd_funcao = 9999, nm_funcao = "x" }.Save().return_code);
            // A function that doesn't exist counts 0 rather than failing.
            Assert.Equal(0, new Funcao().SelectNumFuncionarios(9999, unidade));
        }

        /// <summary>A company with a unit, a sector and a function, and employees of them (ids given).</summary>
        private (int empresa, int unidade, int setor, int funcao) Estrutura(params int[] funcionarios)
        {
            // Each call makes a fresh company. REPLACE moves the given employee ids, all active
            // and with their registration number equal to their id, into this new unit, sector and
            // function. Counts made afterwards therefore see only this run's links. The sector's
            // 80 m² area is read back later through GheFuncoes.
            int empresa = NovaEmpresa();
            int unidade = new Unidade { funcao = "I", cd_empresa = empresa, nm_fantasia = marca + " Unidade" }.Save().return_id;
            int setor = new Setor { funcao = "I", cd_empresa = empresa, nm_setor = marca + " Setor", nr_metro_quadrado = 80m }.Save().return_id;
            int funcao = new Funcao { funcao = "I", cd_empresa = empresa, nm_funcao = marca + " Função", cd_cbo = "414105" }.Save().return_id;
            foreach (var id in funcionarios)
                Apoio.Executar("REPLACE INTO funcionario (cd_funcionario, cd_empresa, cd_unidade, cd_setor, cd_funcao, nm_funcionario, nr_matricula, fl_status) VALUES (@id, @empresa, @unidade, @setor, @funcao, @nome, @id, 'A')",
                    new { id, empresa, unidade, setor, funcao, nome = "Empregado " + id });
            return (empresa, unidade, setor, funcao);
        }

        [Fact]
        public void Lotacao_salva_periodos_lista_altera_e_le_pela_chave()
        {
            var e = Estrutura(9003);
            // This is the first period of a new lotação, with the earlier start date.
            var a = new Lotacao { funcao = "I", cd_empresa = e.empresa, cd_unidade = e.unidade, cd_setor = e.setor, cd_funcao = e.funcao, dt_inicio = new DateTime(2025, 1, 1), cd_gfip = "01", cd_user_manu = 1, ts_user_manu = Agora }.Save();
            Ok(a);
            // Giving cd_lotacao as a's key adds a second period to the same lotação, so a's key is
            // both the lotação and its first period.
            var b = new Lotacao { funcao = "I", cd_lotacao = a.return_id, cd_empresa = e.empresa, cd_unidade = e.unidade, cd_setor = e.setor, cd_funcao = e.funcao, dt_inicio = new DateTime(2026, 1, 1), ds_funcao_ppp = "Almoxarife" }.Save();
            Ok(b);

            // Neither period names employee 9003; he is found through the company, unit, sector
            // and function that Estrutura gave him, and the Where keeps only this lotação.
            var lista = new Lotacao { cd_funcionario = 9003 }.Select().Where(l => l.cd_lotacao == a.return_id).ToList();
            Assert.Equal(new[] { a.return_id, b.return_id }, lista.Select(l => l.cd_lotacao_historico));
            // Listing by lotação gives both of its periods.
            Assert.Equal(2, new Lotacao { cd_lotacao = a.return_id }.Select().Count);
            // cd_assinatura comes back as 2 although it was not set on the Lotacao; it matches the
            // company's subscription.
            Assert.Equal(new object[] { marca + " Ltda", marca + " Unidade", marca + " Setor", marca + " Função", "Operador do Almoxarifado", 2 }, new object[] { lista[0].nm_empresa, lista[0].nm_unidade, lista[0].nm_setor, lista[0].nm_funcao, lista[0].nm_user_cadm, lista[0].cd_assinatura });

            // Only dt_fim is sent; the read below shows the start date and GFIP code kept.
            Assert.Equal(200, new Lotacao { funcao = "U", cd_lotacao_historico = a.return_id, dt_fim = new DateTime(2025, 12, 31) }.Save().return_code);
            var lido = new Lotacao { cd_lotacao_historico = a.return_id }.SelectKey();
            Assert.Equal(new object[] { new DateTime(2025, 1, 1), new DateTime(2025, 12, 31), "01", a.return_id }, new object[] { lido.dt_inicio, lido.dt_fim, lido.cd_gfip, lido.cd_lotacao });
            // Read by lotação key, SelectKey gives the later period, b.
            Assert.Equal(b.return_id, new Lotacao { cd_lotacao = a.return_id }.SelectKey().cd_lotacao_historico);

            Apoio.Executar("DELETE FROM lotacao WHERE cd_lotacao_historico = 9999 OR cd_lotacao = 9999");
            Assert.Equal(404, new Lotacao { funcao = "U", cd_lotacao_historico = 9999, cd_gfip = "02" }.Save().return_code);
            Assert.Null(new Lotacao { cd_lotacao = 9999 }.SelectKey());
        }

        [Fact]
        public void MedicoCoordenador_salva_lista_altera_e_le_pela_chave()
        {
            var e = Estrutura(9004);
            // No funcao is given, yet Ok passes: a physician saved without funcao is inserted,
            // unlike the group refused with 400 above.
            var a = new MedicoCoordenador { nm_medico_coordenador = marca + " Ana", nr_crm = "1001", cd_estado_medico = 35, nr_mtb = "55", cd_assinatura = 2 }.Save();
            // b is tied to the company that Estrutura made.
            var b = new MedicoCoordenador { nm_medico_coordenador = marca + " Bia", nr_crm = "1002", cd_estado_medico = 33, cd_assinatura = 2, cd_empresa = e.empresa }.Save();
            Ok(a); Ok(b);

            var lista = new MedicoCoordenador { nm_medico_coordenador = marca, cd_assinatura = 2 }.Select();
            Assert.Equal(new[] { a.return_id, b.return_id }, lista.Select(m => m.cd_medico_coordenador));
            // uf_crm comes from states 35 and 33.
            Assert.Equal(new[] { "SP", "RJ" }, lista.Select(m => m.uf_crm));
            // The uf_crm filter narrows the mark's two physicians to b.
            Assert.Equal(b.return_id, new MedicoCoordenador { nm_medico_coordenador = marca, uf_crm = "RJ" }.Select().Single().cd_medico_coordenador);

            Assert.Equal(200, new MedicoCoordenador { funcao = "U", cd_medico_coordenador = b.return_id, ds_telefone = "2122223333", fl_status = "I" }.Save().return_code);
            var lido = new MedicoCoordenador { cd_medico_coordenador = b.return_id }.SelectKey();
            Assert.Equal(new object[] { marca + " Bia", "1002", "2122223333", "I", e.empresa }, new object[] { lido.nm_medico_coordenador, lido.nr_crm, lido.ds_telefone, lido.fl_status, lido.cd_empresa });
            // The company alone finds b, the physician saved with it.
            Assert.Equal(b.return_id, new MedicoCoordenador { cd_empresa = e.empresa }.SelectKey().cd_medico_coordenador);

            // The company names physician a (Empresa.Save with its id), so a is the physician of the company's employees.
            Assert.Equal(200, new Empresa { funcao = "U", cd_empresa = e.empresa, MedicoCoordenador = new MedicoCoordenador { cd_medico_coordenador = a.return_id, nr_crm = "1001" } }.Save().return_code);
            // Employee 9004 belongs to that company, and Single requires exactly one physician for
            // him.
            Assert.Equal(a.return_id, new MedicoCoordenador { cd_funcionario = 9004 }.Select().Single().cd_medico_coordenador);

            Apoio.Executar("DELETE FROM medico_coordenador WHERE cd_medico_coordenador = 9999");
            Assert.Equal(404, new MedicoCoordenador { funcao = "U", cd_medico_coordenador = 9999, nr_crm = "1" }.Save().return_code);
            Assert.Null(new MedicoCoordenador { cd_medico_coordenador = 9999 }.SelectKey());
        }

        [Fact]
        public void Ghe_salva_inclui_funcionarios_lista_altera_e_le_completo()
        {
            var e = Estrutura(9005, 9006);
            var a = new Ghe { funcao = "I", cd_empresa = e.empresa, cd_unidade = e.unidade, nm_referencia = marca + " A", ds_atividade = "Armazenagem", cd_user_manu = 1, ts_user_manu = Agora }.Save();
            var b = new Ghe { funcao = "I", cd_empresa = e.empresa, cd_unidade = e.unidade, nm_referencia = marca + " B", cd_interno_ghe = "G2" }.Save();
            // Only the return codes are checked here, not the keys.
            Assert.Equal(200, a.return_code); Assert.Equal(200, b.return_code);
            // funcao "F" links each employee to GHE a with the exposure start date.
            foreach (var f in new[] { 9005, 9006 })
                Assert.Equal(200, new Ghe { funcao = "F", cd_ghe = a.return_id, cd_funcionario = f, dt_inicio_exposicao = new DateTime(2026, 1, 5) }.SaveFuncionarioGhe().return_code);
            // Without an employee the link fails with 404.
            Assert.Equal(404, new Ghe { funcao = "F", cd_ghe = a.return_id }.SaveFuncionarioGhe().return_code);

            var lista = new Ghe { cd_unidade = e.unidade, nm_referencia = marca, cd_assinatura = 2 }.Select();
            Assert.Equal(new[] { a.return_id, b.return_id }, lista.Select(g => g.cd_ghe));
            // nr_funcionario counts the two linked employees.
            Assert.Equal(new object[] { 2, marca + " Unidade", "Operador do Almoxarifado" }, new object[] { lista[0].nr_funcionario, lista[0].nm_unidade, lista[0].nm_user_cadm });

            Assert.Equal(200, new Ghe { funcao = "U", cd_ghe = b.return_id, ds_atividade = "Solda", fl_status = "I" }.Save().return_code);
            var lido = new Ghe { cd_ghe = b.return_id }.SelectKey();
            Assert.Equal(new object[] { marca + " B", "G2", "Solda", "I" }, new object[] { lido.nm_referencia, lido.cd_interno_ghe, lido.ds_atividade, lido.fl_status });

            // The employee's GHE comes back with the exposure start date of the link.
            var doFuncionario = new Ghe { cd_funcionario = 9005 }.BuscaGhePorFuncionario();
            Assert.Equal(new object[] { a.return_id, new DateTime(2026, 1, 5) }, new object[] { doFuncionario.cd_ghe, doFuncionario.dt_inicio_exposicao });

            var completo = new Ghe { cd_ghe = a.return_id }.SelectCompleto().Single();
            // Sorted, because the order of Funcionarios is not what this checks.
            Assert.Equal(new[] { 9005, 9006 }, completo.Funcionarios.Select(f => f.cd_funcionario).OrderBy(x => x));
            // Each employee carries the sector, function and status that Estrutura gave.
            Assert.All(completo.Funcionarios, f => Assert.Equal(new object[] { marca + " Setor", marca + " Função", "Ativo" }, new object[] { f.Setor.nm_setor, f.Funcao.nm_funcao, f.Status.ds_status_funcionario }));
            var gheFuncao = completo.GheFuncoes.Single();
            // There is one row per pair of function and sector; both employees share Estrutura's
            // pair, so one row has 2 employees and the sector's 80 m².
            Assert.Equal(new object[] { e.funcao, e.setor, 2, 80m }, new object[] { gheFuncao.cd_funcao, gheFuncao.cd_setor, gheFuncao.nr_funcionario, gheFuncao.nr_metro_quadrado });
            // Both GHE of the mark are counted, inactive b included.
            Assert.Equal(2, new Ghe { cd_unidade = e.unidade, nm_referencia = marca }.SelectCompletoPerigosRiscos().Count);

            // Removing 9999 first makes sure the update below finds no row.
            Apoio.Executar("DELETE FROM ghe WHERE cd_ghe = 9999");
            Assert.Equal(404, new Ghe { funcao = "U", cd_ghe = 9999, ds_atividade = "x" }.Save().return_code);
            Assert.Null(new Ghe { cd_ghe = 9999 }.SelectKey());
        }
    }
}
