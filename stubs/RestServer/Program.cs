// Stand-in for the machine's REST server, which can't be had here: serves the tables of data.json from
// memory on http://127.0.0.1:5000/ as JSON. GET table (?Field=value filters by equality), GET table/{ID},
// POST table (an object or an array; an ID is assigned where none is given), PUT table/{ID},
// DELETE table/{ID}; an unknown table or row answers 404.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace RestServer
{
    public class Server : IDisposable
    {
        public const string URL = "http://127.0.0.1:5000/";

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, JArray> tables;

        public Server(string dataFile)
        {
            tables = JObject.Parse(File.ReadAllText(dataFile)).Properties().ToDictionary(table => table.Name, table => (JArray)table.Value);
            listener.Prefixes.Add(URL);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            using (new Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")))
            {
                Console.WriteLine("REST server stand-in on " + URL);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                JToken answer = tables.TryGetValue(path[0], out JArray rows)
                    ? Answer(context.Request.HttpMethod, rows, path.Length > 1 ? path[1] : null, context.Request.QueryString, body)
                    : null;
                context.Response.StatusCode = answer == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(answer?.ToString() ?? "{}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static JToken Answer(string method, JArray rows, string id, System.Collections.Specialized.NameValueCollection query, string body)
        {
            JObject row = rows.Children<JObject>().FirstOrDefault(item => id != null && Id(item)?.Value.ToString() == id);
            switch (method)
            {
                case "GET":
                    if (id != null)
                        return row;
                    return new JArray(rows.Where(item => query.AllKeys.All(key => item[key]?.ToString() == query[key])));
                case "POST":
                    JToken posted = JToken.Parse(body);
                    foreach (JObject item in posted as JArray ?? new JArray(posted))
                    {
                        string given = Id(item)?.Value.ToString();
                        if (string.IsNullOrEmpty(given) || given == "0")
                            item[Id(item)?.Name ?? "ID"] = rows.Children<JObject>().Select(other => int.TryParse(Id(other)?.Value.ToString(), out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
                        rows.Add(item);
                    }
                    return posted;
                case "PUT":
                    row?.Replace(JToken.Parse(body));
                    return row == null ? null : JToken.Parse(body);
                case "DELETE":
                    row?.Remove();
                    return row;
                default:
                    return null;
            }
        }

        private static JProperty Id(JObject row)
        {
            return row.Properties().FirstOrDefault(property => property.Name.Equals("ID", StringComparison.OrdinalIgnoreCase));
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
