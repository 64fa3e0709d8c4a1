/*
 * A maquinas row that MaquinaService gets and PUTs back whole by ID.
 */
namespace JALREVAN.Rest.Models
{
    public class Maquina
    {
        public int ID { get; set; }
        public int Bolsas { get; set; }
        public string Recolectada { get; set; }
        public string recoleccion { get; set; }
    }
}
