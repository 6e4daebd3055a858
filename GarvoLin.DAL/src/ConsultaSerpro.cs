/*
 * Looks up a company by CNPJ, first in a local cache and then in the registry's REST API, and
 * stores what the API returns. ConsultaApi drives the flow, and SelectKey rebuilds a cached record
 * and its nested parts from s975w1. On a cache miss, ConsultaApi takes the saved bearer token and
 * credentials from DadosAcessoSerpro. It calls GetToken and saves the new token when none is
 * stored or when the API answers 401. A successful answer that carries a company name is copied
 * field by field into a ConsultaCnpj and inserted. The class also serves as the JSON shape the API
 * answer is deserialized into.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RestSharp;
using System.Net;
using Newtonsoft.Json;
using Dapper;
using System.Data;
using System.Configuration;

namespace GarvoLin.DAL
{
    [Serializable]
    public class ConsultaSerpro : EntidadeBase
    {
        // Serpro's address; the setting SerproUrl points it elsewhere (the stand-in in stubs/Serpro).
        private static string serproUrl => ConfigurationManager.AppSettings["SerproUrl"] ?? "https://gateway.apiserpro.serpro.gov.br/";

        #region [ PROPRIEDADES ]
        /// <summary>
        /// The CNPJ being looked up. It is both the cache key, sent as nr_cnpj, and the last
        /// segment of the API path.
        /// </summary>
        public string ni { get; set; }
        public string tipoEstabelecimento { get; set; }
        public string nomeEmpresarial { get; set; }
        public string nomeFantasia { get; set; }
        public SituacaoCadastralCNPJ situacaoCadastral { get; set; }
        public NaturezaJuridicaCNPJ naturezaJuridica { get; set; }
        public DateTime dataAbertura { get; set; }
        public CnaeCNPJ cnaePrincipal { get; set; }
        public List<CnaeCNPJ> cnaeSecundarias { get; set; }
        public Endereco endereco { get; set; }
        public List<Telefone> telefones { get; set; }
        public string correioEletronico { get; set; }
        public string capitalSocial { get; set; }
        public string situacaoEspecial { get; set; }
        public string dataSituacaoEspecial { get; set; }
        /// <summary>
        /// These are not part of the API answer; ConsultaApi copies them and cd_user_cadm from the
        /// calling instance into the inserted ConsultaCnpj.
        /// </summary>
        public int cd_assinatura { get; set; }                                
        public int cd_user_cadm { get; set; }                                                  
        public string ts_user_cadm { get; set; }                    
        #endregion

        /// <summary>
        /// Resolves ni from the local cache first, then from the registry, saving a new result.
        /// Returns null for an empty ni or a company the registry doesn't have; a failure anywhere
        /// in the chain reaches the caller as its exception.
        /// </summary>
        public ConsultaSerpro ConsultaApi()
        {
            try
            {
                if (string.IsNullOrEmpty(ni)) return null;

                // On a cache hit the method returns at once, with no token lookup and no network
                // call.
                ConsultaSerpro consulta = new ConsultaSerpro { ni = ni }.SelectKey();
                if (consulta != null) return consulta;

                // Holds the saved token together with the consumer key and secret used to get a
                // new one.
                var dadosAcesso = new DadosAcessoSerpro().SelectKey();

                string bearerToken = dadosAcesso.bearerToken;
                if (string.IsNullOrEmpty(bearerToken))
                {
                    bearerToken = GetToken(dadosAcesso.consumerKey, dadosAcesso.consumerSecret);
                    // The new token is stored at once so that later calls can reuse it;
                    // cd_user_manu is fixed at 1.
                    new DadosAcessoSerpro { bearerToken = bearerToken, cd_user_manu = 1, ts_user_manu = DateTime.Now }.SaveBearerToken();
                }

                var client = new RestClient(serproUrl + "consulta-cnpj-df/v2/");
                // For an ni of 123, the request path is consulta-cnpj-df/v2/basica/123 under the
                // configured base address.
                var request = new RestRequest("basica/" + ni, Method.Get);
                request.AddHeader("Authorization", "Bearer " + bearerToken);
                var response = client.Execute<ConsultaSerpro>(request);
                // Any status other than 200 or 401 leaves consulta null, and the method returns
                // null without saving.
                if (response.StatusCode == System.Net.HttpStatusCode.OK && !string.IsNullOrEmpty(response.Content))
                {
                    // The result is built from the raw response body with Json.NET.
                    consulta = JsonConvert.DeserializeObject<ConsultaSerpro>(response.Content);
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    // On a 401, one new token is fetched and saved, and the request is retried
                    // once. If the retry does not return 200 with a body, consulta stays null.
                    bearerToken = GetToken(dadosAcesso.consumerKey, dadosAcesso.consumerSecret);
                    new DadosAcessoSerpro { bearerToken = bearerToken, cd_user_manu = 1, ts_user_manu = DateTime.Now }.SaveBearerToken();

                    var request1 = new RestRequest("basica/" + ni, Method.Get);
                    request1.AddHeader("Authorization", "Bearer " + bearerToken);
                    var response1 = client.Execute<ConsultaSerpro>(request1);
                    if (response1.StatusCode == System.Net.HttpStatusCode.OK && !string.IsNullOrEmpty(response1.Content))
                    {
                        consulta = JsonConvert.DeserializeObject<ConsultaSerpro>(response1.Content);
                    }

                }

                // A null result and a result without nomeEmpresarial are both returned unsaved, so
                // a non-null return does not show that the cache was written.
                if (string.IsNullOrEmpty(consulta?.nomeEmpresarial)) return consulta;

                var Cnpj = new ConsultaCnpj
                {
                    funcao = "I",
                    cd_assinatura = cd_assinatura,
                    cd_user_cadm = cd_user_cadm,
                    nr_cnpj = ni
                };

                if (!string.IsNullOrEmpty(consulta.nomeEmpresarial)) Cnpj.nm_razao_social = consulta.nomeEmpresarial;
                if (!string.IsNullOrEmpty(consulta.nomeFantasia)) Cnpj.nm_fantasia = consulta.nomeFantasia;
                if (!string.IsNullOrEmpty(consulta.endereco?.cep)) Cnpj.ds_cep = consulta.endereco.cep;
                // The CNAE's first five digits, or the whole code when it is shorter.
                if (!string.IsNullOrEmpty(consulta.cnaePrincipal?.codigo)) Cnpj.cd_cnae = consulta.cnaePrincipal.codigo.Substring(0, Math.Min(5, consulta.cnaePrincipal.codigo.Length));
                if (!string.IsNullOrEmpty(consulta.endereco?.logradouro)) Cnpj.ds_logradouro = consulta.endereco.logradouro;
                if (!string.IsNullOrEmpty(consulta.endereco?.numero)) Cnpj.ds_numero = consulta.endereco.numero;
                if (!string.IsNullOrEmpty(consulta.endereco?.complemento)) Cnpj.ds_complemento = consulta.endereco.complemento;
                if (!string.IsNullOrEmpty(consulta.endereco?.bairro)) Cnpj.ds_bairro = consulta.endereco.bairro;
                if (!string.IsNullOrEmpty(consulta.endereco?.uf)) Cnpj.sgl_estado = consulta.endereco.uf;
                if (!string.IsNullOrEmpty(consulta.endereco?.municipio?.descricao)) Cnpj.nm_cidade = consulta.endereco.municipio.descricao;
                if (!string.IsNullOrEmpty(consulta.correioEletronico)) Cnpj.ds_email = consulta.correioEletronico;
                // Only the first telephone is copied; any others are dropped.
                if (!string.IsNullOrEmpty(consulta.telefones?.FirstOrDefault()?.ddd)) Cnpj.ddd_telefone = consulta.telefones.FirstOrDefault().ddd;
                if (!string.IsNullOrEmpty(consulta.telefones?.FirstOrDefault()?.numero)) Cnpj.ds_telefone = consulta.telefones.FirstOrDefault().numero;
                if (!string.IsNullOrEmpty(consulta.capitalSocial)) Cnpj.capital_social = consulta.capitalSocial;
                // dataAbertura stays DateTime.MinValue when the JSON has no date. It is then left
                // unset here and skipped by Save.
                if (consulta.dataAbertura > DateTime.MinValue) Cnpj.dt_abertura = consulta.dataAbertura;
                if (!string.IsNullOrEmpty(consulta.tipoEstabelecimento)) Cnpj.ds_tipo_estabelecimento = consulta.tipoEstabelecimento;
                if (!string.IsNullOrEmpty(consulta.situacaoCadastral?.codigo)) Cnpj.codigo_situacao_cadastral = consulta.situacaoCadastral.codigo;
                if (!string.IsNullOrEmpty(consulta.situacaoCadastral?.data)) Cnpj.data_situacao_cadastral = consulta.situacaoCadastral.data;
                if (!string.IsNullOrEmpty(consulta.situacaoCadastral?.motivo)) Cnpj.motivo_situacao_cadastral = consulta.situacaoCadastral.motivo;
                // Save's result is not inspected, so the registry data is returned whatever
                // return_code the procedure reports. An exception from the insert still
                // propagates.
                Cnpj.Save();

                return consulta;
            }
            catch (Exception)
            {
                throw;
            }
            
        }

        /// <summary>
        /// Requests a token with the client-credentials grant and returns the access_token field of
        /// the JSON reply. A reply without that field makes the dictionary indexer throw, so null
        /// comes back only for an empty token.
        /// </summary>
        public string GetToken(string client_id, string client_secret)
        {
            var client = new RestClient(serproUrl + "token?grant_type=client_credentials");
            var request = new RestRequest
            {
                Method = Method.Post
            };
            // Builds the Basic authentication value: id and secret joined by a colon, encoded as
            // ISO-8859-1, then as base64. For id a and secret b, the header is Basic YTpi.
            var auth64 = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(client_id + ":" + client_secret));
            request.AddHeader("Authorization", "Basic " + auth64);
            request.AddHeader("Cache-Control", "no-cache");
            request.AddHeader("Accept", "*/*");
            // ServicePointManager is process-wide, so this TLS 1.2 setting also applies to later
            // connections in the same process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var response = client.Execute(request);
            var content = response.Content;

            var access_token = JsonConvert.DeserializeObject<Dictionary<string, object>>(content ?? string.Empty)["access_token"].ToString();
            return access_token.Length > 0 ? access_token : null;
        }

        /// <summary>
        /// Rebuilds a cached lookup from six result sets of s975w1, called with funcao KS. The sets
        /// are read in a fixed order: company, situation, main CNAE, address, municipality,
        /// telephones. The procedure must return them in that same order.
        /// </summary>
        public ConsultaSerpro SelectKey()
        {
            DynamicParameters dbArgs = new DynamicParameters();

            dbArgs.Add("funcao", "KS", DbType.String);

            // Without ni, no filter is sent and the procedure decides the result.
            if (!string.IsNullOrEmpty(ni)) dbArgs.Add("nr_cnpj", ni, DbType.String);

            try
            {
                var multi = this.GetMultiple<ConsultaSerpro, SituacaoCadastralCNPJ, CnaeCNPJ, Endereco, EnderecoMunicipio, Telefone>("s975w1", CommandType.StoredProcedure, dbArgs, 
                    (gr => gr.Read<ConsultaSerpro>(true)),
                    (gr => gr.Read<SituacaoCadastralCNPJ>(true)),
                    (gr => gr.Read<CnaeCNPJ>(true)),
                    (gr => gr.Read<Endereco>(true)),
                    (gr => gr.Read<EnderecoMunicipio>(true)),
                    (gr => gr.Read<Telefone>(true)) );

                var consulta = multi.Item1.FirstOrDefault();
                var _situacao = multi.Item2.FirstOrDefault();
                var _cnae = multi.Item3.FirstOrDefault();
                var _endereco = multi.Item4.FirstOrDefault();
                var _municipio = multi.Item5.FirstOrDefault();
                // Only the telephones keep every row; each other set contributes its first row or
                // null. cnaeSecundarias is never filled here.
                var _telefones = multi.Item6.AsList();
                if (consulta != null)
                {
                    consulta.situacaoCadastral = _situacao;
                    consulta.cnaePrincipal = _cnae;
                    consulta.endereco = _endereco;
                    // The municipality is attached to the address, so it is dropped when no
                    // address row came back.
                    if (consulta.endereco != null) consulta.endereco.municipio = _municipio;
                    consulta.telefones = _telefones;
                }
                // Returns null when no cached row exists, and ConsultaApi treats that as a cache
                // miss.
                return consulta;

            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
            finally { Dispose(); }
        }


}
}
