/*
 * Reads config as the list's first row, which throws when the list is empty, and PUTs a Config
 * back under its ID.
 */
using JALREVAN.Rest.Models;
using System.Collections.Generic;

namespace JALREVAN.Rest.Services
{
    public class ConfigService
    {
        public Config GetConfig()
        {
            return RestClient.Get<List<Config>>("config")[0];
        }

        public void UpdateConfig(Config Config)
        {
            RestClient.Send("PUT", "config/" + Config.ID, Config);
        }
    }
}
