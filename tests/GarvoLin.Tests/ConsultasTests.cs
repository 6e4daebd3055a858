/*
 * These tests only read. Each builds a DAL object with just its filter or key properties set and
 * compares Select, SelectKey or SelectCombo with fixed sample rows. Because Assert.Equal compares
 * sequences in order, every list asserted this way must come back in exactly that order. Keys such
 * as 8999, 89999 and X899 stand for keys that no sample row has.
 */
using GarvoLin.DAL;
using System.Linq;
using Xunit;

namespace GarvoLin.Tests
{
    /// <summary>
    /// The lookups through their own methods, on the sample rows of stubs/MariaDB/10_consultas.sql:
    /// each filter that the method sends, the key, and a key that doesn't exist.
    /// </summary>
    public class ConsultasTests
    {
        [Fact]
        public void Estado_lista_por_pais_nome_e_pagina_e_le_por_chave_ou_sigla()
        {
            // Code 76 is Brasil, as the Pais test below shows, and it has 27 state rows.
            var estados = new Estado { cd_pais = 76 }.Select();
            Assert.Equal(27, estados.Count);
            Assert.Contains(estados, e => e.sgl_estado == "SP" && e.cd_ibge == 35 && e.nm_estado == "São Paulo");
            // "Mato" matches two names, so the name filter matches part of a name; MT before MS
            // fits an order by name, with "Mato Grosso" ahead of "Mato Grosso do Sul".
            Assert.Equal(new[] { "MT", "MS" }, new Estado { nm_estado = "Mato" }.Select().Select(e => e.sgl_estado));
            // Page 3 of size 2 holds rows 5 and 6 (page 1 holds rows 1-2, page 2 rows 3-4); in
            // name order BA and CE are the fifth and sixth states.
            Assert.Equal(new[] { "BA", "CE" }, new Estado { pa_PageSize = 2, pa_PageNumber = 3 }.Select().Select(e => e.sgl_estado));
            Assert.Empty(new Estado { cd_pais = 8999 }.Select());

            Assert.Equal("Rio de Janeiro", new Estado { cd_estado = 33 }.SelectKey().nm_estado);
            // With cd_estado unset, the abbreviation serves as the key.
            Assert.Equal(43, new Estado { sgl_estado = "RS" }.SelectKey().cd_estado);
            Assert.Null(new Estado { cd_estado = 8999 }.SelectKey());
            Assert.Null(new Estado { sgl_estado = "XX" }.SelectKey());
            // With no key property set, SelectKey gives null rather than some first row.
            Assert.Null(new Estado().SelectKey());
        }

        [Fact]
        public void Cidade_lista_por_estado_e_capital_e_le_por_chave_ou_nome_e_estado()
        {
            var sp = new Cidade { cd_estado = 35 }.Select();
            // The five São Paulo cities come back in name order.
            Assert.Equal(new[] { "Campinas", "Ribeirão Preto", "Santos", "São José dos Campos", "São Paulo" }, sp.Select(c => c.nm_cidade));
            Assert.All(sp, c => Assert.Equal("SP", c.sgl_estado));
            // Filtering by abbreviation gives the same keys in the same order as filtering by
            // state key.
            Assert.Equal(sp.Select(c => c.cd_cidade), new Cidade { sgl_estado = "SP" }.Select().Select(c => c.cd_cidade));
            // Single fails unless exactly one capital is found for the state.
            var capital = new Cidade { cd_estado = 35, fl_capital = "S" }.Select().Single();
            Assert.Equal(3550308, capital.cd_ibge);
            Assert.Equal("São Paulo", capital.nm_estado);

            Assert.Equal("Niterói", new Cidade { cd_cidade = 7 }.SelectKey().nm_cidade);
            Assert.Equal(2, new Cidade { nm_cidade = "Campinas", sgl_estado = "SP" }.SelectKey().cd_cidade);
            // A name alone doesn't pick the row: paired with state RJ, Campinas is not found.
            Assert.Null(new Cidade { nm_cidade = "Campinas", sgl_estado = "RJ" }.SelectKey());
            Assert.Null(new Cidade { cd_cidade = 8999 }.SelectKey());
            // An abbreviation alone is no key for a city, so SelectKey gives null.
            Assert.Null(new Cidade { sgl_estado = "SP" }.SelectKey());
        }

        [Fact]
        public void Pais_lista_por_nome_e_le_por_chave()
        {
            Assert.Contains(new Pais().Select(), p => p.cd_pais == 76 && p.nm_pais == "Brasil");
            // The literals are short because cd_pais is short; "guai" sits inside both names, so
            // this filter is not only a prefix match.
            Assert.Equal(new short[] { 600, 858 }, new Pais { nm_pais = "guai" }.Select().Select(p => p.cd_pais));
            Assert.Equal("Portugal", new Pais { cd_pais = 620 }.Select().Single().nm_pais);
            Assert.Equal("Chile", new Pais { cd_pais = 152 }.SelectKey().nm_pais);
            Assert.Null(new Pais { cd_pais = 8999 }.SelectKey());
            Assert.Null(new Pais().SelectKey());
        }

        [Fact]
        public void Cbo_lista_e_le_por_codigo()
        {
            Assert.Contains(new Cbo().Select(), c => c.nr_cbo == "351605" && c.nm_cbo == "Técnico em segurança no trabalho");
            var medico = new Cbo { nr_cbo = "225140" }.SelectKey();
            Assert.Equal("Médico do trabalho", medico.nm_cbo);
            Assert.Equal(2251, medico.cd_familia_cbo);
            Assert.Null(new Cbo { nr_cbo = "899999" }.SelectKey());
            Assert.Null(new Cbo().SelectKey());
        }

        [Fact]
        public void Cid_lista_por_nome_e_codigo_e_le_por_codigo()
        {
            // At least nine, so added sample rows don't break the test.
            Assert.True(new Cid().Select().Count >= 9);
            Assert.Equal("H83.3", new Cid { nm_cid = "ruído" }.Select().Single().cd_cid);
            Assert.Equal("Dor lombar baixa", new Cid { cd_cid = "M54.5" }.Select().Single().nm_cid);
            // The code and name filters must match the same row, and no sample row matches both.
            Assert.Empty(new Cid { cd_cid = "J00", nm_cid = "gripe" }.Select());
            Assert.Equal("Episódio depressivo", new Cid { cd_cid = "F32" }.SelectKey().nm_cid);
            Assert.Null(new Cid { cd_cid = "X899" }.SelectKey());
            Assert.Null(new Cid().SelectKey());
        }

        [Fact]
        public void Cnae_lista_e_le_por_codigo_com_grau_de_risco()
        {
            Assert.Contains(new Cnae().Select(), c => c.cd_cnae == "86101" && c.nr_grau_risco == 3);
            var obra = new Cnae { cd_cnae = "41204" }.SelectKey();
            Assert.Equal("Construção de edifícios", obra.ds_cnae);
            Assert.Equal("Construção", obra.ds_secao);
            Assert.Equal(3, obra.nr_grau_risco);
            Assert.Null(new Cnae { cd_cnae = "89999" }.SelectKey());
            Assert.Null(new Cnae().SelectKey());
        }

        [Fact]
        public void EPI_lista_por_descricao_e_status_e_le_por_chave()
        {
            var ativos = new EPI { fl_status = "A" }.Select();
            Assert.Contains(ativos, e => e.cd_epi == 5 && e.ds_epi == "Respirador PFF2" && e.ds_status == "Ativo");
            // Item 6 is inactive, as its ds_status below shows, so the 'A' filter drops it.
            Assert.DoesNotContain(ativos, e => e.cd_epi == 6);
            var luva = new EPI { ds_epi = "vaqueta" }.Select().Single();
            Assert.Equal(2, luva.cd_epi);
            Assert.Equal("Operador do Almoxarifado", luva.nm_user_cadm);
            // With no status filter, a listing by key returns the inactive item too.
            Assert.Equal("Máscara de tecido", new EPI { cd_epi = 6 }.Select().Single().ds_epi);

            Assert.Equal("Inativo", new EPI { cd_epi = 6 }.SelectKey().ds_status);
            Assert.Null(new EPI().SelectKey());
            Assert.Null(new EPI { cd_epi = 8999 }.SelectKey());
        }

        [Fact]
        public void TipoExame_lista_para_combo()
        {
            var tipos = new TipoExame().SelectCombo();
            Assert.Equal("Admissional", tipos.First(t => t.cd_tipo_exame == 1).ds_tipo_exame);
            Assert.Contains(tipos, t => t.ds_tipo_exame == "Demissional");
        }

        [Fact]
        public void UnidadeMedidaRisco_lista_por_chave_e_pagina_e_le_por_chave()
        {
            Assert.Contains(new UnidadeMedidaRisco().Select(), u => u.ds_unidade_medida == "dB(A)");
            Assert.Equal("ppm", new UnidadeMedidaRisco { cd_unidade_medida = 4 }.Select().Single().ds_unidade_medida);
            // Page 2 of size 2 holds rows 3 and 4, which are keys 3 and 4, so this list is ordered
            // by key.
            Assert.Equal(new[] { 3, 4 }, new UnidadeMedidaRisco { pa_PageSize = 2, pa_PageNumber = 2 }.Select().Select(u => u.cd_unidade_medida));
            Assert.Equal("mg/m³", new UnidadeMedidaRisco { cd_unidade_medida = 5 }.SelectKey().ds_unidade_medida);
            Assert.Null(new UnidadeMedidaRisco().SelectKey());
            Assert.Null(new UnidadeMedidaRisco { cd_unidade_medida = 8999 }.SelectKey());
        }

        [Fact]
        public void Cep_le_o_endereco_com_cidade_e_estado()
        {
            // The CEP is given as eight digits with no hyphen.
            var paulista = new Cep { cep = "01310100" }.SelectKey();
            Assert.Equal("Bela Vista", paulista.nm_bairro_inicial);
            Assert.StartsWith("Avenida Paulista", paulista.nm_logradouro_compl);
            // Object arrays are compared element by element with Equals, so the int literals 35
            // and 1 pass only if cd_estado and cd_cidade read back as int.
            Assert.Equal(new object[] { "SP", 35, 1, "São Paulo" }, new object[] { paulista.sigla_uf, paulista.cd_estado, paulista.cd_cidade, paulista.nm_cidade });
            Assert.Null(new Cep { cep = "89999999" }.SelectKey());
            Assert.Null(new Cep().SelectKey());
        }
    }
}
