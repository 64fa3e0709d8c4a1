/*
 * Holds one named PLC bit: its name, memory address and last known value.
 */
namespace JALREVAN.PlcParser.Models
{
    public class PLCAddress
    {
        public PLCAddress()
        {
        }

        public string Name { get; set; }
        public string Adress { get; set; }
        public bool Value { get; set; }
    }
}
