/*
 * Windows Forms host that opens the PLC and, if connected, polls it with two timers. One timer
 * pushes PC-originated messages to the PLC, and the other reports PLC bit changes back. If the
 * connection fails, it instead files an urgent maintenance report and waits for a console line.
 * All state is static and shared by the timer handlers.
 */
using JALREVAN.PlcParser.Services;
using JALREVAN.Rest.Models;
using JALREVAN.Rest.Services;
using System;
using System.Windows.Forms;

namespace JALREVAN.PlcParser
{
    internal class PLCProgram : Form
    {
        /// <summary>
        /// These are re-entrancy guards. System.Timers.Timer raises Elapsed on pool threads, so a
        /// tick that arrives while the previous handler still runs finds its flag false and is
        /// skipped.
        /// </summary>
        private static bool PLC_FLAG = true;
        private static bool PC_FLAG = true;

        private static PlcInOutService plcInOutService;
        private static System.Timers.Timer TimerPCToPlc;
        private static System.Timers.Timer TimerPlcToPC;

        public PLCProgram()
        {
            plcInOutService = new PlcInOutService();
            // IS_SETED is false when opening the PLC connection threw inside PlcInOutService.
            if (!plcInOutService.IS_SETED)
            {
                Console.WriteLine("PLC Not Foud");

                Mantenimiento reportePlc = new Mantenimiento();
                reportePlc.id = Guid.NewGuid().ToString();
                reportePlc.active = 1;
                reportePlc.descripcion = "PLC no disponible";
                reportePlc.maquina_id = new ConfigService().GetConfig().ID;
                reportePlc.prioridad = "URGENTE";
                reportePlc.limpieza = 0;
                reportePlc.estado = "PENDIENTE";

                MantenimientoService mService = new MantenimientoService();
                mService.InsertRemoteMantenimiento(reportePlc);
                Console.ReadLine();
            }
            else
            {
                Console.WriteLine("Runing...");
                // The timers must be created before Start, because both fields are null until
                // ConfigTimers runs.
                ConfigTimers();
                TimerPCToPlc.Start();
                TimerPlcToPC.Start();
            }
        }

        private static void ConfigTimers()
        {
            TimerPCToPlc = new System.Timers.Timer()
            {
                Interval = plcInOutService.CONFIG.PC_TO_PLC_LOOP_TIME
            };
            TimerPlcToPC = new System.Timers.Timer()
            {
                Interval = plcInOutService.CONFIG.PLC_TO_PC_LOOP_TIME
            };
            TimerPCToPlc.Elapsed += TimerPCToPlc_Elapsed;
            TimerPlcToPC.Elapsed += TimerPlcToPC_Elapsed;
        }

        private static void TimerPlcToPC_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (PLC_FLAG)
            {
                PLC_FLAG = false;
                try
                {
                    plcInOutService.ReadPLCFlags();
                }
                finally
                {
                    // Resetting the flag in finally keeps later ticks working after the read
                    // throws.
                    PLC_FLAG = true;
                }
            }
        }

        private static void TimerPCToPlc_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (PC_FLAG)
            {
                PC_FLAG = false;

                try
                {
                    plcInOutService.ReadPCMessages();
                }
                finally
                {
                    PC_FLAG = true;
                }
            }
        }
    }
}
