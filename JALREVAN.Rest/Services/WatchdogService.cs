/*
 * Reads watchdog as the list's first row, which throws when the list is empty, and PUTs a Watchdog
 * back under its ID.
 */
using JALREVAN.Rest.Models;
using System.Collections.Generic;

namespace JALREVAN.Rest.Services
{
    public class WatchdogService
    {
        public Watchdog GetWatchdog()
        {
            return RestClient.Get<List<Watchdog>>("watchdog")[0];
        }

        public void UpdateWatchdog(Watchdog Watchdog)
        {
            RestClient.Send("PUT", "watchdog/" + Watchdog.ID, Watchdog);
        }
    }
}
