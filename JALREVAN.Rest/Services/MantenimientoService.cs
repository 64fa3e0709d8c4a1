/*
 * Posts one Mantenimiento as JSON to mantenimientos; a failing call throws from RestClient.
 */
using JALREVAN.Rest.Models;

namespace JALREVAN.Rest.Services
{
    public class MantenimientoService
    {
        public void InsertRemoteMantenimiento(Mantenimiento Mantenimiento)
        {
            RestClient.Send("POST", "mantenimientos", Mantenimiento);
        }
    }
}
