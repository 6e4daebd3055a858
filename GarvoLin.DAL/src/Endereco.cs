/*
 * Holds an address as plain string parts plus nested EnderecoMunicipio and EnderecoPais objects,
 * each a codigo and descricao pair. Unset parts stay null.
 */
using System.Dynamic;

namespace GarvoLin.DAL
{
   public class Endereco
    {
        public string tipoLogradouro { get; set; }
        public string logradouro { get; set; }
        public string numero { get; set; }
        public string complemento { get; set; }
        public string cep { get; set; }
        public string bairro { get; set; }
        public  EnderecoMunicipio municipio { get; set; }
        public string uf { get; set; }
        public  EnderecoPais pais { get; set; }


    }
}
