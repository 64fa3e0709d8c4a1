/*
 * Entry point: records this executable's file version in the remote watchdog record, then runs the
 * PLC form's message loop.
 */
using JALREVAN.Rest.Services;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace JALREVAN.PlcParser
{
    internal class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            SetVersion();

            Application.Run(new PLCProgram());
        }

        /// <summary>
        /// This runs before Application.Run, so the version is stored even when the PLC connection
        /// later fails.
        /// </summary>
        private static void SetVersion()
        {
            string version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            WatchdogService service = new WatchdogService();
            var watchdog = service.GetWatchdog();
            watchdog.PLCParserVersion = version;
            service.UpdateWatchdog(watchdog);
        }
    }
}
