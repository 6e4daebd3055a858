/*
 * Holds a country as two strings, codigo and descricao, with no defaults.
 */
using System.Dynamic;

namespace GarvoLin.DAL
{
    public class EnderecoPais
    {
       
        public string codigo { get; set; }
        public string descricao { get; set; }

    }
}
