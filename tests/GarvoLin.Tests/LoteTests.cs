/*
 * Exercises the DAL entity classes for event schedules, toxicology exams and draws, eSocial lots,
 * lot queries and certificates against the test database, inserting through Save, reading back
 * through Select or SelectKey, then updating or deleting. Save with funcao "I" inserts and with
 * "U" updates, and Salvo turns each insert into the new key for the later steps. The constructor
 * reseeds fixed rows and removes what earlier runs left, so each test starts from the same known
 * data. Keys such as 13999 that are never created exercise the missing-row paths, which return
 * null from SelectKey or code 404 from writes.
 */
using GarvoLin.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace GarvoLin.Tests
{
    /// <summary>
    /// Event schedules, toxicology exams and draws, eSocial lots and certificates through their
    /// classes on the database stand-in (60_lotes.sql). Test data: group 13000, companies 13001 and
    /// 13002, unit 13000 of company 13001, employees 13001 and 13002 (function 13000), subscription
    /// 13000 with user 13000; each test first clears what the tests left.
    /// </summary>
    public class LoteTests
    {
        /// <summary>
        /// Fixed maintenance timestamp, passed as text in ts_user_manu on every event the Evento
        /// helper builds.
        /// </summary>
        private const string Ts = "2026-01-02 10:00:00";

        /// <summary>
        /// xUnit creates a new instance for every test, so this setup runs before each one and no
        /// test depends on another's leftovers.
        /// </summary>
        public LoteTests()
        {
            // REPLACE makes the seed rows repeatable. Each child table is emptied through a join
            // to its parent before the parent's own delete, because the parent row is what scopes
            // the child by unit or subscription. If the order were reversed, the child rows would
            // stay behind. Company 13001 has no CNPJ and 13002 has one, which the certificate test
            // relies on.
            Apoio.Executar(@"
REPLACE INTO grupo (cd_grupo, nm_grupo, cd_assinatura) VALUES (13000, 'Grupo Lotes', 13000);
REPLACE INTO empresa (cd_empresa, cd_grupo, cd_assinatura, nm_razao_social, nm_fantasia, nr_cnpj) VALUES (13001, 13000, 13000, 'Lotes Ltda', 'Lotes', NULL), (13002, 13000, 13000, 'Lotes Filial Ltda', 'Lotes Filial', '13002000000100');
REPLACE INTO unidade (cd_unidade, nm_unidade, cd_empresa, cd_assinatura) VALUES (13000, 'Unidade Lotes', 13001, 13000);
REPLACE INTO setor (cd_setor, cd_empresa, nm_setor) VALUES (13000, 13001, 'Pátio');
REPLACE INTO funcao (cd_funcao, cd_empresa, nm_funcao) VALUES (13000, 13001, 'Motorista');
REPLACE INTO assinatura (cd_assinatura, fl_status) VALUES (13000, 'A');
REPLACE INTO usuario (cd_usuario, nm_usuario, nm_login, cd_senha, cd_assinatura, cd_unidade_prestador_principal, fl_status, fl_email_valido, qt_senha_errada, ds_email, ds_telefone, fcm_id)
    VALUES (13000, 'Responsável Lotes', 'lotes@empresa.example', 'x', 13000, 13000, 'A', 1, 0, 'lotes@empresa.example', '1140041300', 'fcm-lotes');
REPLACE INTO funcionario (cd_funcionario, cd_unidade, cd_funcao, nm_funcionario, nr_matricula, fl_status) VALUES (13001, 13000, 13000, 'Ana Lotes', '13001', 'A'), (13002, 13000, 13000, 'Bia Lotes', '13002', 'A');
DELETE x FROM evento_cronograma_funcionario x JOIN evento_cronograma e ON e.cd_evento_cronograma = x.cd_evento_cronograma WHERE e.cd_unidade = 13000;
DELETE FROM evento_cronograma WHERE cd_unidade = 13000;
DELETE FROM exame_toxicologico WHERE cd_funcionario IN (13001, 13002);
DELETE FROM exame_toxicologico_sorteio WHERE cd_unidade = 13000;
DELETE x FROM sorteio_toxicologico_funcionario x JOIN sorteio_toxicologico s ON s.cd_sorteio_toxicologico = x.cd_sorteio_toxicologico WHERE s.cd_assinatura = 13000;
DELETE FROM sorteio_toxicologico WHERE cd_assinatura = 13000;
DELETE o FROM lote_consulta_ocorrencia o JOIN lote_consulta c ON c.cd_lote_consulta = o.cd_lote_consulta WHERE c.cd_assinatura = 13000;
DELETE o FROM lote_consulta_evento_ocorrencia o JOIN lote_consulta c ON c.cd_lote_consulta = o.cd_lote_consulta WHERE c.cd_assinatura = 13000;
DELETE FROM lote_consulta WHERE cd_assinatura = 13000;
DELETE e FROM lote_evento e JOIN lote l ON l.cd_lote = e.cd_lote WHERE l.cd_assinatura = 13000;
DELETE o FROM lote_ocorrencia o JOIN lote l ON l.cd_lote = o.cd_lote WHERE l.cd_assinatura = 13000;
DELETE FROM lote WHERE cd_assinatura = 13000;
DELETE x FROM certificado_empresa x JOIN certificado c ON c.cd_certificado = x.cd_certificado WHERE c.cd_assinatura = 13000;
DELETE FROM certificado WHERE cd_assinatura = 13000;
DELETE FROM certificado_nota_fiscal WHERE nr_cnpj = '13000000000113';");
        }

        /// <summary>
        /// The failure message is return_msgm, so a database error shows up in the test output. A
        /// positive return_id is required because callers chain it into later inserts and lookups.
        /// </summary>
        private static int Salvo(SqlExecutionRetn r)
        {
            Assert.True(r.return_code == 200, r.return_msgm);
            Assert.True(r.return_id > 0);
            return r.return_id;
        }

        /// <summary>
        /// Builds an insert for unit 13000 with the shared timestamp. Status defaults to "A", the
        /// value the grouping test filters on.
        /// </summary>
        private static EventoCronograma Evento(string referencia, DateTime data, string status = "A")
        {
            return new EventoCronograma { funcao = "I", cd_unidade = 13000, dt_evento = data, nm_referencia = referencia, fl_status = status, cd_user_manu = 13000, ts_user_manu = Ts };
        }

        [Fact]
        public void Evento_salvo_com_participacao_listado_pela_unidade_alterado_e_lido_pela_chave()
        {
            // Events go in date order, so the listing is expected to return a before b.
            int a = Salvo(Evento("Treinamento NR-35", new DateTime(2026, 3, 10, 9, 0, 0)).Save());
            var e = Evento("Palestra SIPAT", new DateTime(2026, 3, 12, 14, 0, 0));
            e.nr_carga_horaria = 2;
            e.ds_local = "Refeitório";
            int b = Salvo(e.Save());
            // Links employee 13001 to event a. The participation insert also answers 200 with a
            // positive id.
            Salvo(new EventoCronograma { funcao = "I", cd_evento_cronograma = a, cd_funcionario = 13001, fl_participou = "S" }.SaveFuncionarioEventoCronograma());

            // Filters by unit and a date range. Each row comes back with its unit name and
            // company, and with its participants, an empty list when there are none.
            var lista = new EventoCronograma { cd_unidade = 13000, dt_evento_inicio = new DateTime(2026, 3, 1), dt_evento_fim = new DateTime(2026, 3, 31) }.Select();
            Assert.Equal(new[] { a, b }, lista.Select(x => x.cd_evento_cronograma));
            Assert.Equal("Unidade Lotes", lista[0].nm_unidade);
            Assert.Equal(13001, lista[0].cd_empresa);
            Assert.Equal("Ana Lotes", lista[0].Funcionarios.Single().nm_funcionario);
            Assert.Equal("S", lista[0].Funcionarios.Single().fl_participou);
            Assert.Empty(lista[1].Funcionarios);

            // The update sends only the date and the place. The read-back below still shows
            // nr_carga_horaria as 2, so fields left null in an update keep their stored values.
            Assert.Equal(200, new EventoCronograma { funcao = "U", cd_evento_cronograma = b, dt_evento = new DateTime(2026, 3, 13, 14, 0, 0), ds_local = "Auditório" }.Save().return_code);
            var lido = new EventoCronograma { cd_evento_cronograma = b }.SelectKey();
            Assert.Equal((new DateTime(2026, 3, 13, 14, 0, 0), "Auditório", (int?)2), (lido.dt_evento, lido.ds_local, lido.nr_carga_horaria));
            Assert.Empty(lido.Funcionarios);

            // A missing key gives null from SelectKey. Adding a participant to a missing event
            // returns 404 and inserts nothing.
            Assert.Null(new EventoCronograma { cd_evento_cronograma = 13999 }.SelectKey());
            Assert.Equal(404, new EventoCronograma { funcao = "I", cd_evento_cronograma = 13999, cd_funcionario = 13001, fl_participou = "S" }.SaveFuncionarioEventoCronograma().return_code);
        }

        [Fact]
        public void Eventos_agrupados_contam_os_eventos_de_cada_data()
        {
            // Two active events share the first day, and one active event and one with status "C"
            // fall on the second.
            Salvo(Evento("Integração", new DateTime(2026, 4, 1, 8, 0, 0)).Save());
            Salvo(Evento("Brigada", new DateTime(2026, 4, 1, 13, 0, 0)).Save());
            Salvo(Evento("CIPA", new DateTime(2026, 4, 2, 8, 0, 0)).Save());
            Salvo(Evento("Cancelado", new DateTime(2026, 4, 2, 9, 0, 0), "C").Save());

            // Groups by calendar day of dt_evento, and the "A" status filter drops the "C" event,
            // so the counts are 2 and 1 rather than 2 and 2.
            var grupos = new EventoCronogramaAgrupado { cd_empresa = 13001, cd_unidade = 13000, fl_status = "A" }.Select();
            Assert.Equal(new[] { new DateTime(2026, 4, 1), new DateTime(2026, 4, 2) }, grupos.Select(g => g.dt_evento));
            Assert.Equal(new[] { 2, 1 }, grupos.Select(g => g.nr_eventos_data));
        }

        [Fact]
        public void Exame_toxicologico_salvo_listado_pela_unidade_e_pelo_periodo_alterado_e_lido_pela_chave()
        {
            int a = Salvo(new ExameToxicologico { funcao = "I", cd_funcionario = 13001, dt_realizacao = new DateTime(2026, 5, 4), fl_status = "A" }.Save());
            // Exam b carries only the employee, so date and status may be empty on insert.
            int b = Salvo(new ExameToxicologico { funcao = "I", cd_funcionario = 13002 }.Save());

            // Exams are found by unit through their employees. Exams created outside a draw have a
            // null Sorteio.
            var lista = new ExameToxicologico { cd_unidade = 13000 }.Select();
            Assert.Equal(new[] { a, b }, lista.Select(x => x.cd_exame_toxicologico));
            Assert.All(lista, x => Assert.Null(x.Sorteio));

            // The update changes both date and status, and the key lookup below returns both new
            // values.
            Assert.Equal(200, new ExameToxicologico { funcao = "U", cd_exame_toxicologico = b, dt_realizacao = new DateTime(2026, 6, 1), fl_status = "R" }.Save().return_code);
            var lido = new ExameToxicologico { cd_exame_toxicologico = b }.SelectKey();
            Assert.Equal(((DateTime?)new DateTime(2026, 6, 1), "R"), (lido.dt_realizacao, lido.fl_status));

            Assert.Null(new ExameToxicologico { cd_exame_toxicologico = 13999 }.SelectKey());
            // Updating a missing exam answers 404.
            Assert.Equal(404, new ExameToxicologico { funcao = "U", cd_exame_toxicologico = 13999, fl_status = "R" }.Save().return_code);
        }

        [Fact]
        public void Sorteio_de_exame_com_dois_funcionarios_que_ganham_seus_exames()
        {
            // Two draws for the same unit; only the first one receives employees.
            var s = new ExameToxicologicoSorteio { funcao = "I", cd_unidade = 13000, dt_sorteio = new DateTime(2026, 7, 1), ds_descricao = "Sorteio de julho" };
            int a = Salvo(s.Save());
            int b = Salvo(new ExameToxicologicoSorteio { funcao = "I", cd_unidade = 13000, dt_sorteio = new DateTime(2026, 8, 1), ds_descricao = "Sorteio de agosto" }.Save());
            // Employee 13001 is added twice, and both calls return the same id. A repeated
            // employee in a draw reuses the existing exam, so three calls produce two exams.
            var exameIds = new[] { 13001, 13002, 13001 }.Select(f => Salvo(new ExameToxicologicoSorteio { funcao = "I", cd_sorteio_exame_toxicologico = a, cd_funcionario = f }.SaveFuncionarioExameToxicologicoSorteio())).ToList();
            Assert.Equal(exameIds[0], exameIds[2]);

            // Draws are found by company 13001 through unit 13000. nr_funcionario counts distinct
            // employees, which is 2 here despite three calls.
            var lista = new ExameToxicologicoSorteio { cd_empresa = 13001 }.Select();
            Assert.Equal(new[] { a, b }, lista.Select(x => x.cd_sorteio_exame_toxicologico));
            Assert.Equal(new[] { "Ana Lotes", "Bia Lotes" }, lista[0].Funcionarios.Select(f => f.nm_funcionario));
            Assert.Equal(2, lista[0].nr_funcionario);
            Assert.Empty(lista[1].Funcionarios);
            // Every exam created through the draw links back to it, with the draw's description
            // and the company's razão social.
            var exames = new ExameToxicologico { cd_unidade = 13000 }.Select();
            Assert.Equal(2, exames.Count);
            Assert.All(exames, x => Assert.Equal(("Sorteio de julho", "Lotes Ltda"), (x.Sorteio.ds_descricao, x.Sorteio.nm_empresa)));

            // After the update, SelectKey still resolves the company name for draw b.
            Assert.Equal(200, new ExameToxicologicoSorteio { funcao = "U", cd_sorteio_exame_toxicologico = b, dt_sorteio = new DateTime(2026, 8, 3), fl_status = "C" }.Save().return_code);
            var lido = new ExameToxicologicoSorteio { cd_sorteio_exame_toxicologico = b }.SelectKey();
            Assert.Equal((new DateTime(2026, 8, 3), "C", "Lotes Ltda"), (lido.dt_sorteio, lido.fl_status, lido.nm_empresa));

            // Adding an employee to a missing draw answers 404.
            Assert.Equal(404, new ExameToxicologicoSorteio { funcao = "I", cd_sorteio_exame_toxicologico = 13999, cd_funcionario = 13001 }.SaveFuncionarioExameToxicologicoSorteio().return_code);
        }

        [Fact]
        public void Sorteio_toxicologico_salvo_com_funcionarios_alterado_e_lido_pelo_guid()
        {
            // One Save writes the draw, the file bytes and both employees marked fl_acao "I".
            var novo = new SorteioToxicologico
            {
                cd_assinatura = 13000, cd_grupo = 13000, cd_empresa = 13001, cd_unidade = 13000, cd_setor = 13000, cd_funcao = 13000, cd_tipo_sorteio = 1, nm_referencia = "Sorteio trimestral", dt_sorteio = new DateTime(2026, 9, 1),
                arquivo = new byte[] { 1, 2, 3 }, ds_mimetype = "application/pdf",
                FuncionariosSorteio = new List<SorteioToxicologicoFuncionario> { new SorteioToxicologicoFuncionario { cd_funcionario = 13001, fl_acao = "I" }, new SorteioToxicologicoFuncionario { cd_funcionario = 13002, fl_acao = "I" } }
            };
            var r = novo.Save();
            int a = Salvo(r);
            // The response carries a generated guid, used later as the only lookup key.
            Assert.NotEqual(Guid.Empty, r.request_id);
            // A draw with only unit and subscription saves too, and it has no employees.
            int b = Salvo(new SorteioToxicologico { cd_assinatura = 13000, cd_unidade = 13000, nm_referencia = "Sorteio extra", dt_sorteio = new DateTime(2026, 9, 15) }.Save());

            // Listing by subscription returns the draws in insert order, with their employees,
            // count and file bytes.
            var lista = new SorteioToxicologico { cd_assinatura = 13000 }.Select();
            Assert.Equal(new[] { a, b }, lista.Select(x => x.cd_sorteio_toxicologico));
            Assert.Equal(new[] { "Ana Lotes", "Bia Lotes" }, lista[0].FuncionariosSorteio.Select(f => f.nm_funcionario));
            Assert.Equal(2, lista[0].nr_funcionarios);
            Assert.Equal(new byte[] { 1, 2, 3 }, lista[0].arquivo);
            Assert.Empty(lista[1].FuncionariosSorteio);

            // The update sends only the second employee, marked "D". That employee is removed, and
            // the employee left out of the list is untouched.
            var bia = lista[0].FuncionariosSorteio[1];
            bia.fl_acao = "D";
            Assert.Equal(200, new SorteioToxicologico { funcao = "U", cd_sorteio_toxicologico = a, nm_referencia = "Sorteio do trimestre", FuncionariosSorteio = new List<SorteioToxicologicoFuncionario> { bia } }.Save().return_code);
            // The guid alone finds the draw, with the names of its group, company, unit, sector
            // and function resolved, and each remaining employee's function name.
            var lido = new SorteioToxicologico { guid_sorteio_toxicologico = r.request_id }.SelectKey();
            Assert.Equal(a, lido.cd_sorteio_toxicologico);
            Assert.Equal("Sorteio do trimestre", lido.nm_referencia);
            Assert.Equal(new[] { "Grupo Lotes", "Lotes Ltda", "Unidade Lotes", "Pátio", "Motorista" }, new[] { lido.nm_grupo, lido.nm_empresa, lido.nm_unidade, lido.nm_setor, lido.nm_funcao });
            Assert.Equal(13001, lido.FuncionariosSorteio.Single().cd_funcionario);
            Assert.Equal("Motorista", lido.FuncionariosSorteio.Single().nm_funcao);

            // cd_funcionario narrows SelectKey to draws that contain that employee, so asking for
            // the removed one returns null.
            Assert.Null(new SorteioToxicologico { cd_sorteio_toxicologico = a, cd_funcionario = 13002 }.SelectKey());
            // Updating a missing draw answers 404.
            Assert.Equal(404, new SorteioToxicologico { funcao = "U", cd_sorteio_toxicologico = 13999, nm_referencia = "x" }.Save().return_code);
        }

        [Fact]
        public void Lote_salvo_com_dois_eventos_e_uma_ocorrencia_lido_com_eles_e_alterado()
        {
            // A lot saved together with two events and one occurrence; the second event has no
            // XML.
            var lote = new Lote
            {
                cd_assinatura = 13000, cd_empresa = 13001, empTpInsc = 1, empNrInsc = "13000000", fl_ambiente = "2", xml_lote = "<eSocial/>",
                Eventos = new List<LoteEvento> { new LoteEvento { id_evento = "ID13000000000000001", cd_origem = 13001, cd_tipo_evento = 2220, xml_evento = "<evtMonit/>" }, new LoteEvento { id_evento = "ID13000000000000002", cd_origem = 13002, cd_tipo_evento = 2240 } },
                Ocorrencias = new List<LoteOcorrencia> { new LoteOcorrencia { codigo = 301, descricao = "Schema inválido", tipo = 1, localizacao = "/eSocial" } }
            };
            int a = Salvo(lote.Save());
            // The table built from the event list has no column named after an EntidadeBase
            // property, so base-class fields stay out of it.
            Assert.Empty(lote.ToDataTable(lote.Eventos).Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName).Intersect(typeof(EntidadeBase).GetProperties().Select(p => p.Name)));
            // A lot with no events or occurrences saves too.
            int b = Salvo(new Lote { cd_assinatura = 13000, cd_empresa = 13001, fl_ambiente = "1" }.Save());

            // The lot reads back with status "G" although none was set on insert. Its events and
            // occurrences are loaded, and its query list is empty.
            var lido = new Lote { cd_lote = a }.SelectKey();
            Assert.Equal("<eSocial/>", lido.xml_lote);
            Assert.Equal("G", lido.fl_status);
            Assert.Equal(new[] { "ID13000000000000001", "ID13000000000000002" }, lido.Eventos.Select(e => e.id_evento));
            Assert.Equal(301, lido.Ocorrencias.Single().codigo);
            Assert.Empty(lido.Consultas);

            var lista = new Lote { cd_assinatura = 13000 }.Select();
            // The listing returns lots in insert order with their events loaded, 2 and 0.
            Assert.Equal(new[] { a, b }, lista.Select(l => l.cd_lote));
            Assert.Equal(new[] { 2, 0 }, lista.Select(l => l.Eventos.Count));

            // Moving the lot to "E" with a send protocol makes SelectKey return the status
            // description and the company name. The status combo lists the same code and
            // description pair.
            Assert.Equal(200, new Lote { funcao = "U", cd_lote = a, fl_status = "E", protocoloEnvio = "1.2.13000" }.Save().return_code);
            lido = new Lote { cd_lote = a }.SelectKey();
            Assert.Equal(("E", "Enviado", "1.2.13000", "Lotes Ltda"), (lido.fl_status, lido.ds_status, lido.protocoloEnvio, lido.nm_empresa));
            Assert.Contains(new Lote().SelectComboStatus(), s => s.fl_status == "E" && s.ds_status == "Enviado");
            // The lot, now sent in environment "2", shows up among those the service treats as
            // awaiting processing.
            Assert.Contains(new Lote { fl_ambiente = "2" }.SelectServicoAguardandoProcessamento(), l => l.cd_lote == a);

            Assert.Null(new Lote { cd_lote = 13999 }.SelectKey());
            // Updating a missing lot answers 404.
            Assert.Equal(404, new Lote { funcao = "U", cd_lote = 13999, fl_status = "E" }.Save().return_code);
        }

        [Fact]
        public void Evento_de_lote_salvo_listado_pelo_lote_alterado_e_excluido()
        {
            // The lot row is inserted directly for company 13002; the event read-back takes its
            // company and group from that row.
            Apoio.Executar("REPLACE INTO lote (cd_lote, cd_assinatura, cd_empresa, fl_status) VALUES (13000, 13000, 13002, 'G')");
            int a = Salvo(new LoteEvento { cd_lote = 13000, cd_origem = 13001 }.Save());
            // The second event points to the first through cd_evento_origem and records user 13000
            // as maintainer.
            int b = Salvo(new LoteEvento { cd_lote = 13000, cd_origem = 13002, cd_evento_origem = a, cd_user_manu = 13000 }.Save());

            var lista = new LoteEvento { cd_lote = 13000 }.Select();
            Assert.Equal(new[] { a, b }, lista.Select(e => e.cd_evento));
            Assert.Equal(new int?[] { null, a }, lista.Select(e => e.cd_evento_origem));

            Assert.Equal(200, new LoteEvento { funcao = "U", cd_evento = b, fl_status = "E" }.Save().return_code);
            var lido = new LoteEvento { cd_evento = b, cd_assinatura = 13000 }.SelectKey();
            // The key lookup, given the subscription, resolves the user name from cd_user_manu and
            // the company and group from the lot's company.
            Assert.Equal(("Responsável Lotes", "E", 13002, 13000, "Lotes Filial Ltda", "Grupo Lotes"), (lido.nm_user_cadm, lido.fl_status, lido.cd_origem, lido.cd_assinatura, lido.nm_empresa, lido.nm_grupo));

            // DeleteEvento removes only event a. A second delete of the same key answers 404, and
            // SelectKey then returns null.
            Assert.Equal(200, new LoteEvento { cd_evento = a }.DeleteEvento().return_code);
            Assert.Equal(b, new LoteEvento { cd_lote = 13000 }.Select().Single().cd_evento);
            Assert.Equal(404, new LoteEvento { cd_evento = a }.DeleteEvento().return_code);
            Assert.Null(new LoteEvento { cd_evento = a }.SelectKey());
        }

        [Fact]
        public void Consulta_de_lote_salva_com_ocorrencias_lida_com_elas_e_pelo_lote()
        {
            // A sent lot with one event is inserted directly, so the event-level occurrence below
            // can resolve that event's id_evento.
            Apoio.Executar(@"REPLACE INTO lote (cd_lote, cd_assinatura, fl_status) VALUES (13001, 13000, 'E');
                             REPLACE INTO lote_evento (cd_evento, id_evento, cd_lote) VALUES (13001, 'ID13001', 13001)");
            // The query carries two lot-level occurrences and one occurrence tied to event 13001,
            // all written by the same Save.
            var consulta = new LoteConsulta
            {
                cd_lote = 13001, cd_assinatura = 13000, cd_empresa = 13001, cdResposta = 201, descResposta = "Lote processado com sucesso", dhRecepcao = new DateTime(2026, 10, 1, 12, 0, 0),
                protocoloEnvio = "1.2.13001", xml_resposta = "<retorno/>",
                Ocorrencias = new List<LoteConsultaOcorrencia> { new LoteConsultaOcorrencia { codigo = 1, descricao = "Primeira" }, new LoteConsultaOcorrencia { codigo = 2, descricao = "Segunda" } },
                OcorrenciasEventos = new List<LoteConsultaEventoOcorrencia> { new LoteConsultaEventoOcorrencia { cd_evento = 13001, codigo = 1010, descricao = "Evento com alerta", tipo = 2 } }
            };
            int a = Salvo(consulta.Save());
            int b = Salvo(new LoteConsulta { cd_lote = 13001, cd_assinatura = 13000, cdResposta = 101 }.Save());

            // Listing by lot returns the queries in insert order. Event occurrences come with the
            // event's id_evento, and nr_ocorrencias_eventos counts them.
            var lista = new LoteConsulta { cd_lote = 13001 }.Select();
            Assert.Equal(new[] { a, b }, lista.Select(c => c.cd_lote_consulta));
            Assert.Equal(new[] { "Primeira", "Segunda" }, lista[0].Ocorrencias.Select(o => o.descricao));
            Assert.Equal("ID13001", lista[0].OcorrenciasEventos.Single().id_evento);
            Assert.Equal(1, lista[0].nr_ocorrencias_eventos);
            Assert.Empty(lista[1].Ocorrencias);

            // The update changes the response code and status of query b, and both read back.
            Assert.Equal(200, new LoteConsulta { funcao = "U", cd_lote_consulta = b, cdResposta = 201, fl_status = "P" }.Save().return_code);
            var lido = new LoteConsulta { cd_lote_consulta = b }.SelectKey();
            Assert.Equal((201, "P"), (lido.cdResposta, lido.fl_status));

            // The lot's SelectKey also loads its queries in insert order, each with its own
            // occurrences.
            var lote = new Lote { cd_lote = 13001 }.SelectKey();
            Assert.Equal(new[] { a, b }, lote.Consultas.Select(c => c.cd_lote_consulta));
            Assert.Equal(2, lote.Consultas[0].Ocorrencias.Count);
            Assert.Null(new LoteConsulta { cd_lote_consulta = 13999 }.SelectKey());
        }

        [Fact]
        public void Certificado_salvo_com_empresas_listado_alterado_vencendo_e_excluido()
        {
            // Both companies are marked "I". Certificate b reuses the first entry of the same
            // list.
            var empresas = new List<CertificadoEmpresa> { new CertificadoEmpresa { cd_empresa = 13001, fl_acao = "I" }, new CertificadoEmpresa { cd_empresa = 13002, fl_acao = "I" } };
            // A expires ten days from today and B a year from today; only A comes back from the
            // expiry service below.
            int a = Salvo(new Certificado { cd_assinatura = 13000, cd_usuario = 13000, nm_referencia = "Certificado A1", nr_documento = "13000000000113", cd_tipo_documento = 1, dt_validade = DateTime.Today.AddDays(10), arquivo = new byte[] { 9, 8 }, cd_senha = "segredo", fl_transmissao_eSocial = "S", Empresas = empresas }.Save());
            int b = Salvo(new Certificado { cd_assinatura = 13000, nm_referencia = "Certificado B1", dt_validade = DateTime.Today.AddYears(1), Empresas = empresas.Take(1).ToList() }.Save());

            // Listing by subscription returns the certificates with their companies' fantasy
            // names, group name, company count and file bytes.
            var lista = new Certificado { cd_assinatura = 13000 }.Select();
            Assert.Equal(new[] { a, b }, lista.Select(c => c.cd_certificado));
            Assert.Equal(new[] { "Lotes", "Lotes Filial" }, lista[0].Empresas.Select(e => e.nm_fantasia));
            Assert.Equal("Grupo Lotes", lista[0].Empresas[0].nm_grupo);
            Assert.Equal(2, lista[0].nr_empresas);
            Assert.Equal(new byte[] { 9, 8 }, lista[0].arquivo);
            // Filtering by company 13002 finds only certificate A. nr_documento_empresa carries
            // that company's stored CNPJ.
            var daFilial = new Certificado { cd_assinatura = 13000, cd_empresa = 13002 }.Select().Single();
            Assert.Equal((a, "13002000000100"), (daFilial.cd_certificado, daFilial.nr_documento_empresa));
            Assert.Equal(2, new Certificado { cd_assinatura = 13000 }.SelectCombo().Count);

            // The expiry service returns certificates from every subscription, hence the filter on
            // cd_assinatura. Each result carries its subscription's responsible users, filled from
            // the usuario row seeded in the constructor.
            var vencendo = new Certificado().SelectServicoVencimento().Single(c => c.cd_assinatura == 13000);
            Assert.Equal(a, vencendo.cd_certificado);
            var responsavel = vencendo.Assinatura.UsuariosResponsaveis.Single();
            Assert.Equal(("lotes@empresa.example", "lotes@empresa.example", "1140041300", "fcm-lotes"), (responsavel.nm_login, responsavel.ds_email, responsavel.ds_telefone, responsavel.fcm_id));

            // The update sends only company 13002 marked "D"; 13001, left out of the list, stays
            // linked.
            var sai = new CertificadoEmpresa { cd_empresa = 13002, fl_acao = "D" };
            Assert.Equal(200, new Certificado { funcao = "U", cd_certificado = a, nm_referencia = "Certificado A1 renovado", Empresas = new List<CertificadoEmpresa> { sai } }.Save().return_code);
            var lido = new Certificado { cd_certificado = a }.SelectKey();
            Assert.Equal("Certificado A1 renovado", lido.nm_referencia);
            Assert.Equal(13001, lido.Empresas.Single().cd_empresa);

            // Delete removes certificate B, and a second delete of the same key answers 404.
            Assert.Equal(200, new Certificado { cd_certificado = b }.Delete().return_code);
            Assert.Null(new Certificado { cd_certificado = b }.SelectKey());
            Assert.Equal(404, new Certificado { cd_certificado = b }.Delete().return_code);
        }

        [Fact]
        public void Certificado_de_nota_fiscal_salvo_listado_alterado_e_excluido()
        {
            // Two certificates share one CNPJ, and the second has only name and CNPJ.
            int a = Salvo(new CertificadoNotaFiscal { nm_referencia = "NF lotes matriz", nr_cnpj = "13000000000113", dt_validade = new DateTime(2027, 1, 31), arquivo = new byte[] { 7 }, cd_senha = "nf" }.Save());
            int b = Salvo(new CertificadoNotaFiscal { nm_referencia = "NF lotes filial", nr_cnpj = "13000000000113" }.Save());

            // The filter matches both references, which start with "NF lotes". B comes back before
            // A, so this listing does not follow insert order.
            var lista = new CertificadoNotaFiscal { nm_referencia = "NF lotes" }.Select();
            Assert.Equal(new[] { b, a }, lista.Select(c => c.cd_certificado_nota_fiscal));
            Assert.Equal(new byte[] { 7 }, lista[1].arquivo);

            // The update sets status "I" and a new validity date, and both read back by key.
            Assert.Equal(200, new CertificadoNotaFiscal { funcao = "U", cd_certificado_nota_fiscal = b, fl_status = "I", dt_validade = new DateTime(2027, 6, 30) }.Save().return_code);
            var lido = new CertificadoNotaFiscal { cd_certificado_nota_fiscal = b }.SelectKey();
            Assert.Equal("I", lido.fl_status);
            Assert.Equal(new DateTime(2027, 6, 30), lido.dt_validade);

            // Delete removes certificate A, and a second delete of the same key answers 404.
            Assert.Equal(200, new CertificadoNotaFiscal { cd_certificado_nota_fiscal = a }.Delete().return_code);
            Assert.Null(new CertificadoNotaFiscal { cd_certificado_nota_fiscal = a }.SelectKey());
            Assert.Equal(404, new CertificadoNotaFiscal { cd_certificado_nota_fiscal = a }.Delete().return_code);
        }
    }
}
