/*
 * Posts one Falla as JSON to the fallas resource.
 */
using JALREVAN.Rest.Models;

namespace JALREVAN.Rest.Services
{
    public class FallaService
    {
        public void SetFalla(Falla Falla)
        {
            RestClient.Send("POST", "fallas", Falla);
        }
    }
}
