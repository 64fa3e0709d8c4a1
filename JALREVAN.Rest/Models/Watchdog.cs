/*
 * Read as the watchdog list's first row and PUT back by ID.
 */
namespace JALREVAN.Rest.Models
{
    public class Watchdog
    {
        public int ID { get; set; }
        public string watchdog { get; set; }
        public string PLCParserVersion { get; set; }
    }
}
