/*
 * Reads the whole mensajes catalog, which WSToEventParser searches by ID and by Server.
 */
using JALREVAN.Rest.Models;
using System.Collections.Generic;

namespace JALREVAN.Rest.Services
{
    public class MensajeService
    {
        public List<Mensaje> GetMensajes()
        {
            return RestClient.Get<List<Mensaje>>("mensajes");
        }
    }
}
