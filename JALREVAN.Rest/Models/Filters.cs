/*
 * One query condition; ComunicacionService joins field, operator and escaped value into one term.
 */
namespace JALREVAN.Rest.Models
{
    public class Filters
    {
        public string FilterField { get; set; }
        public string FilterOperator { get; set; }
        public string FilterValue { get; set; }
    }
}
