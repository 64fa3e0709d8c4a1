/*
 * FallaService posts this whole to fallas, and Newtonsoft serializes each property under its name
 * exactly as spelled.
 */
namespace JALREVAN.Rest.Models
{
    public class Falla
    {
        public int ID { get; set; }
        public int Active { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
        public string description { get; set; }
        public int maquina_id { get; set; }
    }
}
