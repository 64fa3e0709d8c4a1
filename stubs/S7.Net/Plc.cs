// Replacement for the S7.Net library (package S7netplus), which the NuGet registry here doesn't serve: only
// the members that the PLC parser calls. It talks to the PLC stand-in (stubs/PlcSimulator) over TCP, port 102,
// a line a request: "R <address>" answers "1" or "0"; "W <address> <1|0>" answers "OK".
using System;
using System.IO;
using System.Net.Sockets;

namespace S7.Net
{
    public enum CpuType
    {
        Logo0BA8
    }

    public class Plc
    {
        private readonly string ip;
        private StreamReader reader;
        private StreamWriter writer;

        public Plc(CpuType cpu, string ip, short rack, short slot)
        {
            this.ip = ip;
        }

        /// <summary>
        /// Connects to the PLC; throws when nothing answers at its address.
        /// </summary>
        public void Open()
        {
            NetworkStream stream = new TcpClient(ip, 102).GetStream();
            reader = new StreamReader(stream);
            writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
        }

        /// <summary>
        /// The bit at a DB1.DBX&lt;byte&gt;.&lt;bit&gt; address, as a bool.
        /// </summary>
        public object Read(string address)
        {
            return Request("R " + address) == "1";
        }

        public void Write(string address, object value)
        {
            Request("W " + address + " " + (Convert.ToBoolean(value) ? "1" : "0"));
        }

        // One connection, used by one call at a time.
        private string Request(string line)
        {
            lock (writer)
            {
                writer.WriteLine(line);
                return reader.ReadLine() ?? throw new IOException("The PLC closed the connection.");
            }
        }
    }
}
