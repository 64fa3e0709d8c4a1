/*
 * Base class for the REST tests: each test instance builds a server on data.json from the output
 * folder and disposes it when the test ends. Test parallelization is turned off for the assembly,
 * so two tests never run against the shared static server URL at the same time.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JALREVAN.Tests
{
    /// <summary>
    /// Each test gets the REST server stand-in, started on a fresh copy of its data.json.
    /// </summary>
    public abstract class StandIns : IDisposable
    {
        protected static readonly string DataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
        /// <summary>
        /// xUnit creates a new instance of the test class for each test, so this field gives every
        /// test its own server.
        /// </summary>
        protected RestServer.Server Server = new RestServer.Server(DataFile);

        public virtual void Dispose()
        {
            Server.Dispose();
        }

        protected static bool WaitFor(Func<bool> condition)
        {
            // Polls every 50 ms for about 5 seconds; for example, a condition that turns true
            // after 120 ms is seen on the third check, and one that never does returns false.
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        protected static T Rows<T>(string resource)
        {
            using (WebClient client = new WebClient())
            {
                // The raw JSON of the resource is deserialized into whatever T the caller asks
                // for, without going through any service class.
                return JsonConvert.DeserializeObject<T>(client.DownloadString(RestServer.Server.URL + resource));
            }
        }
    }
}
