/*
 * Checks the PLC parser against the Simulator and the REST data. PLCProgram is expected to store
 * changed PLC bits as IN comunicacion rows. It is expected to write PC_PLC rows to their variables
 * and delete those rows, and to report an unreachable PLC as a falla and a mantenimiento. A Plc
 * opened on the local machine acts as a tester that writes or reads bits beside the parser. Tests
 * that start PLCProgram stop its static timers in Dispose.
 */
using JALREVAN.PlcParser;
using JALREVAN.PlcParser.Models;
using JALREVAN.PlcParser.Services;
using JALREVAN.Rest.Models;
using JALREVAN.Rest.Services;
using PlcSimulator;
using S7.Net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace JALREVAN.Tests
{
    public class PlcParserTests : StandIns
    {
        // M1 is the catalog's PC_PLC variable, M2 its PLC_PC one.
        private const string M1 = "DB1.DBX1104.0";
        private const string M2 = "DB1.DBX1104.1";

        // PLCProgram keeps its timers in static fields: each test stops the ones that it started.
        public override void Dispose()
        {
            // The fields are looked up by name; ?. skips a timer that was never created.
            foreach (string timer in new[] { "TimerPCToPlc", "TimerPlcToPC" })
            {
                ((System.Timers.Timer)typeof(PLCProgram).GetField(timer, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))?.Stop();
            }
            base.Dispose();
        }

        // A tester at the PLC's inputs, as the README's shell write.
        private static Plc Tester()
        {
            // This Plc constructor keeps only the IP, so CpuType, rack 0 and slot 2 have no
            // effect. Each Tester call opens a new connection, and the Simulator serves each
            // connection on its own thread.
            Plc plc = new Plc(CpuType.Logo0BA8, "127.0.0.1", 0, 2);
            plc.Open();
            return plc;
        }

        private static List<Comunicacion> Comunicaciones(string sentido)
        {
            // Only rows whose FK_Sentido equals sentido come back.
            return Rows<List<Comunicacion>>("comunicacion?FK_Sentido=" + sentido);
        }

        [Fact]
        public void SetVersion_WritesTheParserFileVersionIntoTheWatchdog()
        {
            // SetVersion is private and static, so it is invoked by reflection with no arguments.
            typeof(PlcParser.Program).GetMethod("SetVersion", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

            // The expected value is the file version of the assembly that holds PLCProgram, read
            // from its file.
            string version = FileVersionInfo.GetVersionInfo(typeof(PLCProgram).Assembly.Location).FileVersion;
            Assert.Equal(version, new WatchdogService().GetWatchdog().PLCParserVersion);
        }

        [Fact]
        public void AChangedPlcBit_IsStoredAsAnInComunicacion()
        {
            // Disposing the Simulator stops its listener and closes every connection it accepted.
            using (new Simulator())
            {
                // The instance is not kept, but its timers live in static fields, and Dispose
                // stops them.
                new PLCProgram();
                // Example: setting M2, the PLC_PC variable of message 2, must appear as an IN row
                // for message 2 with 1; clearing it must add a row with 0.
                Tester().Write(M2, true);
                Assert.True(WaitFor(() => Comunicaciones("IN").Any(item => item.FK_Mensaje == 2 && item.InformacionAdicional == "1")));
                Tester().Write(M2, false);
                Assert.True(WaitFor(() => Comunicaciones("IN").Any(item => item.FK_Mensaje == 2 && item.InformacionAdicional == "0")));

                // A change made while the server is away is reported once it is back, and the parser lives on.
                Server.Dispose();
                Tester().Write(M2, true);
                // Gives the parser time to see the change while the server is down.
                Thread.Sleep(500);
                // A new Server reloads DataFile and drops the rows posted before, so the row found
                // next must have been sent after the restart.
                Server = new RestServer.Server(DataFile);
                Assert.True(WaitFor(() => Comunicaciones("IN").Any(item => item.FK_Mensaje == 2 && item.InformacionAdicional == "1")));
            }
        }

        [Fact]
        public void APcPlcComunicacion_IsTakenOffTheServer_AndWrittenToItsVariable()
        {
            // Console output is captured because the Simulator prints each write as address =
            // value, and the order of writes is checked from that text below.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                using (Simulator simulator = new Simulator())
                {
                    new PLCProgram();
                    // Message 1 is the PC_PLC variable M1, so the value 1 should set that bit.
                    new ComunicacionService().SetMensajes(new List<Mensaje> { new Mensaje() { ID = 1, FK_Sentido = "PC_PLC", InformacionAdicional = "1" } });

                    Plc tester = Tester();
                    // The cast works because Read turns the Simulator's 1 or 0 answer into a bool.
                    Assert.True(WaitFor(() => (bool)tester.Read(M1)));
                    Assert.True(WaitFor(() => Comunicaciones("PC_PLC").Count == 0));

                    // Two commands in one batch, off then on: each one reaches the PLC, in its order.
                    new ComunicacionService().SetMensajes(new List<Mensaje> { new Mensaje() { ID = 1, FK_Sentido = "PC_PLC", InformacionAdicional = "0" }, new Mensaje() { ID = 1, FK_Sentido = "PC_PLC", InformacionAdicional = "1" } });
                    Assert.True(WaitFor(() => Comunicaciones("PC_PLC").Count == 0));
                    // The pattern needs writes of 1, then 0, then 1 in that order; newlines become
                    // spaces so that .* can span them.
                    Assert.Matches(M1 + " = 1.*" + M1 + " = 0.*" + M1 + " = 1", output.ToString().Replace(Environment.NewLine, " "));

                    // A command that the PLC can't take stays on the server.
                    simulator.Dispose();
                    new ComunicacionService().SetMensajes(new List<Mensaje> { new Mensaje() { ID = 1, FK_Sentido = "PC_PLC", InformacionAdicional = "0" } });
                    // Single also shows that the earlier rows were all deleted and only this one
                    // is left.
                    Thread.Sleep(1000);
                    Assert.Single(Comunicaciones("PC_PLC"));
                }
            }
            finally
            {
                // Restores the console even when an assertion fails, so later output does not go
                // into this StringWriter.
                Console.SetOut(console);
            }
        }

        [Fact]
        public void AnUnreachablePlc_IsReportedAsFallaAndMantenimiento()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(Environment.NewLine));
            try
            {
                // No Simulator is started in this test, so the PLC is expected to be unreachable.
                new PLCProgram();
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("PLC Not Foud", output.ToString());
            Falla falla = Assert.Single(Rows<List<Falla>>("fallas"));
            Assert.Equal("PLC offline", falla.description);
            Assert.Equal(1, falla.maquina_id);
            Mantenimiento mantenimiento = Assert.Single(Rows<List<Mantenimiento>>("mantenimientos"));
            Assert.Equal("PLC no disponible", mantenimiento.descripcion);
            Assert.Equal("URGENTE", mantenimiento.prioridad);
            Assert.Equal("PENDIENTE", mantenimiento.estado);
        }

        [Fact]
        public void ReadSpecificFlag_ReadsTheBitOfTheMessagesVariable()
        {
            using (new Simulator())
            {
                Tester().Write(M2, true);
                PlcInOutService service = new PlcInOutService();
                // Client carries the variable name: M2 was just set, while M1 was never written,
                // and the Simulator answers 0 for an address it does not hold.
                Assert.True(service.ReadSpecificFlag(new Mensaje() { Client = "M2" }));
                Assert.False(service.ReadSpecificFlag(new Mensaje() { Client = "M1" }));
            }
        }

        [Fact]
        public void Variables_M1ToM64_AreTheBitsOfBytes1104To1111()
        {
            // The two ends fix the layout: 64 names over bytes 1104 to 1111 is eight bits each,
            // from M1 at 1104.0 to M64 at 1111.7.
            List<PLCAddress> addresses = new PlcParser.Config().AvailableAddresses;
            Assert.Equal(64, addresses.Count);
            Assert.Equal(M1, addresses.Single(item => item.Name == "M1").Adress);
            Assert.Equal("DB1.DBX1111.7", addresses.Single(item => item.Name == "M64").Adress);
        }
    }
}
