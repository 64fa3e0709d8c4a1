/*
 * A comunicacion row: FK_Mensaje holds a Mensaje's ID, and FK_Sentido takes values such as "IN".
 */
namespace JALREVAN.Rest.Models
{
    public class Comunicacion
    {
        public int ID { get; set; }
        public int FK_Mensaje { get; set; }
        public string FK_Sentido { get; set; }
        public string InformacionAdicional { get; set; }
    }
}
