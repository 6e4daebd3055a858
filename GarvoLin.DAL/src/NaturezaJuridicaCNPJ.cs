/*
 * Holds two strings, codigo and descricao, with no defaults or checks.
 */
using System.Dynamic;

namespace GarvoLin.DAL
{
    public class NaturezaJuridicaCNPJ
    {
       
        public string codigo { get; set; }
        public string descricao { get; set; }

    }
}
