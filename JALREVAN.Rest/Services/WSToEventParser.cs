/*
 * Turns IN comunicacion rows into events and queues outgoing messages. The constructor starts a
 * System.Timers.Timer that calls ReadINMessages every 200 ms. Each read fetches the IN rows,
 * deletes them, looks each one up in the mensajes catalog by FK_Mensaje and raises
 * ComunicationArrived with that entry. SendComunicationMensajes goes the other way: it resolves
 * each message by Server in the catalog before posting. A tick that finds IN_FLAG false skips its
 * read.
 */
using JALREVAN.Rest.Models;
using System;
using System.Collections.Generic;

namespace JALREVAN.Rest.Services
{
    public class ComunicationArriverArgs : EventArgs
    {
        public Mensaje NewMensaje { get; set; }
    }

    /// <summary>
    /// Polls the server for communications with FK_Sentido IN from its creation until Dispose; each one read
    /// is deleted and raised as its catalog message carrying the communication's InformacionAdicional.
    /// </summary>
    public class WSToEventParser : IDisposable
    {
        /// <summary>
        /// Milliseconds between polls.
        /// </summary>
        private const int IN_LOOP_TIME = 200;
        /// <summary>
        /// False while a read runs, so ticks that arrive meanwhile do nothing instead of starting a
        /// second read.
        /// </summary>
        private bool IN_FLAG = true;
        private System.Timers.Timer TimerIn;
        /// <summary>
        /// Built once in the constructor, so every poll asks the server only for rows whose
        /// FK_Sentido equals IN.
        /// </summary>
        private List<Filters> COM_FILTERS;

        public event EventHandler<ComunicationArriverArgs> ComunicationArrived;

        public WSToEventParser()
        {
            COM_FILTERS = new List<Filters>()
            {
                new Filters() { FilterField = "FK_Sentido", FilterOperator = "=", FilterValue = "IN" }
            };
            // System.Timers.Timer repeats by default and raises Elapsed on a thread-pool thread,
            // so ComunicationArrived handlers run off any UI thread.
            TimerIn = new System.Timers.Timer() { Interval = IN_LOOP_TIME };
            TimerIn.Elapsed += TimerIn_Elapsed;
            TimerIn.Start();
        }

        private void TimerIn_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (IN_FLAG)
            {
                IN_FLAG = false;
                ReadINMessages();
                IN_FLAG = true;
            }
        }

        private void ReadINMessages()
        {
            ComunicacionService service = new ComunicacionService();
            List<Comunicacion> messageList = service.GetComunicacionMensajes(COM_FILTERS);

            // An empty poll makes no further calls, so the catalog is fetched only when there is
            // something to raise.
            if (messageList.Count > 0)
            {
                // The rows are deleted before any event is raised, so the next poll does not fetch
                // them again.
                service.DeleteComunicacionMensajes(messageList);
                List<Mensaje> catalog = new MensajeService().GetMensajes();

                foreach (var item in messageList)
                {
                    // A row whose FK_Mensaje has no catalog entry raises nothing, and it is
                    // already deleted.
                    Mensaje mensaje = catalog.Find(innerItem => innerItem.ID == item.FK_Mensaje);
                    if (mensaje != null)
                    {
                        // Two rows for the same message in one poll share one catalog object, so a
                        // handler that keeps the first one sees it take the second row's value.
                        mensaje.InformacionAdicional = item.InformacionAdicional;
                        ComunicationArrived?.Invoke(this, new ComunicationArriverArgs() { NewMensaje = mensaje });
                    }
                }
            }
        }

        /// <summary>
        /// Gives each message the ID and FK_Sentido of the catalog entry with the same Server, then stores them.
        /// </summary>
        public void SendComunicationMensajes(List<Mensaje> Mensajes)
        {
            List<Mensaje> catalog = new MensajeService().GetMensajes();
            foreach (var item in Mensajes)
            {
                // Find gives null when no entry has that Server; the next line then throws, and
                // nothing is posted.
                Mensaje catalogItem = catalog.Find(innerItem => innerItem.Server == item.Server);
                item.ID = catalogItem.ID;
                item.FK_Sentido = catalogItem.FK_Sentido;
            }
            // Example: a Mensaje whose Server matches the catalog entry with ID 4 and FK_Sentido
            // OUT is stored as FK_Mensaje 4, FK_Sentido OUT, with its own InformacionAdicional.
            new ComunicacionService().SetMensajes(Mensajes);
        }

        public void Dispose()
        {
            // An Elapsed handler already running on a pool thread can still finish after Stop and
            // Dispose return.
            TimerIn.Stop();
            TimerIn.Dispose();
        }
    }
}
