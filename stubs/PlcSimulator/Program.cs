// Stand-in for the machine's PLC, a device: listens on 127.0.0.1:102 and keeps each address's bit in memory
// (all 0 at start). A line a request: "R <address>" answers "1" or "0"; "W <address> <1|0>" stores the bit,
// prints the write and answers "OK". Stopping it drops its connections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PlcSimulator
{
    public class Simulator : IDisposable
    {
        /// <summary>
        /// A real S7 PLC also listens on port 102, but it speaks the S7 protocol, while this one
        /// reads and answers the text lines that S7.Net's Plc.Request writes.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 102);
        private readonly Dictionary<string, bool> bits = new Dictionary<string, bool>();
        private readonly List<TcpClient> clients = new List<TcpClient>();

        public Simulator()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            using (new Simulator())
            {
                Console.WriteLine("PLC stand-in on 127.0.0.1:102");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients)
                        clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // stopped
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    StreamReader reader = new StreamReader(client.GetStream());
                    StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string[] request = line.Trim().Split(' ');
                        lock (bits)
                        {
                            if (request[0] == "W" && request.Length == 3)
                            {
                                bits[request[1]] = request[2] == "1";
                                Console.WriteLine(request[1] + " = " + request[2]);
                                writer.WriteLine("OK");
                            }
                            else
                            {
                                bits.TryGetValue(request[request.Length - 1], out bool bit);
                                writer.WriteLine(bit ? "1" : "0");
                            }
                        }
                    }
                }
            }
            catch (IOException)
            {
                // the client went away
            }
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients)
                clients.ForEach(client => client.Close());
        }
    }
}
