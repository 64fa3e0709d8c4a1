/*
 * Each call opens its own WebClient, builds the URL from RestUrl and the resource path, and sends
 * JSON as UTF-8. Get deserializes the response text into T. Send serializes its body and uploads
 * it with the HTTP method given, such as POST, PUT or DELETE.
 */
using Newtonsoft.Json;
using System.Configuration;
using System.Net;
using System.Text;

namespace JALREVAN.Rest.Services
{
    /// <summary>
    /// JSON over HTTP to the REST server whose base URL is the RestUrl appSetting; a failing call throws.
    /// </summary>
    internal static class RestClient
    {
        public static T Get<T>(string resource)
        {
            using (WebClient client = NewClient())
            {
                return JsonConvert.DeserializeObject<T>(client.DownloadString(Url(resource)));
            }
        }

        public static void Send(string method, string resource, object body)
        {
            using (WebClient client = NewClient())
            {
                // A null body is serialized as the text null, which is what
                // DeleteComunicacionMensajes sends.
                client.UploadString(Url(resource), method, JsonConvert.SerializeObject(body));
            }
        }

        private static string Url(string resource)
        {
            // TrimEnd lets RestUrl end with or without a slash: either form gives base/config for
            // "config". A missing setting gives null here, and TrimEnd then throws
            // NullReferenceException.
            return ConfigurationManager.AppSettings["RestUrl"].TrimEnd('/') + "/" + resource;
        }

        private static WebClient NewClient()
        {
            WebClient client = new WebClient() { Encoding = Encoding.UTF8 };
            client.Headers[HttpRequestHeader.ContentType] = "application/json";
            return client;
        }
    }
}
