using GarvoLin.DAL;
using System;

namespace GarvoLin.Exemplo
{
    /// <summary>
    /// Lists the states and then the cities of São Paulo through the library,
    /// as its callers do.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Console.WriteLine("Estados:");
            foreach (var estado in new Estado().Select())
                Console.WriteLine("  {0}  {1} (IBGE {2})", estado.sgl_estado, estado.nm_estado, estado.cd_ibge);

            Console.WriteLine("Cidades de SP:");
            foreach (var cidade in new Cidade { sgl_estado = "SP" }.Select())
                Console.WriteLine("  {0}  {1}{2}", cidade.cd_ibge, cidade.nm_cidade, cidade.fl_capital == "S" ? " (capital)" : "");
        }
    }
}
