/*
 * Links a cd_exame to a cd_contrato with a decimal valor; the ids default to zero.
 */
namespace GarvoLin.DAL
{
    public class ExamesContrato
    {
        public int cd_contrato { get; set; }
        public int cd_exame { get; set; }
        public decimal valor { get; set; }
    }
}
