/*
 * MantenimientoService posts this whole to mantenimientos; its id is a string, while every other
 * model with an ID uses int.
 */
namespace JALREVAN.Rest.Models
{
    public class Mantenimiento
    {
        public string id { get; set; }
        public int active { get; set; }
        public string descripcion { get; set; }
        public int maquina_id { get; set; }
        public string prioridad { get; set; }
        public int limpieza { get; set; }
        public string estado { get; set; }
    }
}
