/*
 * A mensajes catalog entry; WSToEventParser finds it by ID or by Server and fills
 * InformacionAdicional.
 */
namespace JALREVAN.Rest.Models
{
    public class Mensaje
    {
        public int ID { get; set; }
        public string Client { get; set; }
        public string Server { get; set; }
        public string FK_Sentido { get; set; }
        public string InformacionAdicional { get; set; }
    }
}
