/*
 * Holds a municipality as two strings, codigo and descricao, with no defaults.
 */
using System.Dynamic;

namespace GarvoLin.DAL
{
    public class EnderecoMunicipio
    {
      
        public string codigo { get; set; }
        public string descricao { get; set; }

    }
}
