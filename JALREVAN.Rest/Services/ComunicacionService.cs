/*
 * Queues, reads and deletes rows of the comunicacion resource through RestClient. SetMensajes
 * turns each Mensaje into a Comunicacion that points at the message's ID and posts them together.
 * WSToEventParser fetches rows with GetComunicacionMensajes and then removes them with
 * DeleteComunicacionMensajes.
 */
using JALREVAN.Rest.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JALREVAN.Rest.Services
{
    public class ComunicacionService
    {
        /// <summary>
        /// The communications that pass every filter, each written as FilterField + FilterOperator + FilterValue.
        /// </summary>
        public List<Comunicacion> GetComunicacionMensajes(List<Filters> Filters)
        {
            // Example: one filter FK_Sentido, =, IN gives comunicacion?FK_Sentido=IN, and several
            // filters are joined with &. Only the value is escaped, and a null FilterValue makes
            // EscapeDataString throw.
            string query = string.Join("&", Filters.Select(filter => filter.FilterField + filter.FilterOperator + Uri.EscapeDataString(filter.FilterValue)));
            return RestClient.Get<List<Comunicacion>>("comunicacion?" + query);
        }

        public void DeleteComunicacionMensajes(List<Comunicacion> Comunicaciones)
        {
            foreach (Comunicacion item in Comunicaciones)
            {
                // One DELETE per row; a failing call throws and leaves the later rows on the
                // server.
                RestClient.Send("DELETE", "comunicacion/" + item.ID, null);
            }
        }

        /// <summary>
        /// Stores one communication a message: FK_Mensaje is the message's ID.
        /// </summary>
        public void SetMensajes(List<Mensaje> Mensajes)
        {
            List<Comunicacion> comunicaciones = Mensajes.Select(item => new Comunicacion()
            {
                FK_Mensaje = item.ID,
                FK_Sentido = item.FK_Sentido,
                InformacionAdicional = item.InformacionAdicional
            }).ToList();
            // All rows go in one POST as a JSON array; an empty list posts [].
            RestClient.Send("POST", "comunicacion", comunicaciones);
        }
    }
}
