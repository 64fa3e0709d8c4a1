/*
 * A full-screen out-of-service form that closes itself once the config allows deposits again. A
 * one-second timer stamps the watchdog time, then closes the form when Suspender is 0 and
 * EnvasesDepositados is below the limit passed to the constructor. Clicking the form asks the
 * event parser to turn the card scanner on. A card message then looks up the user and updates the
 * machine's bag count. The parser's handler is removed and the parser disposed when the form
 * closes.
 */
using JALREVAN.Rest.Models;
using JALREVAN.Rest.Services;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace JALREVAN {

    public partial class Mantenaince : Form {
        private int MAX_ENVASES;
        private WSToEventParser EventParser;

        public Mantenaince(int MaxEnvases) {
            InitializeComponent();
            MAX_ENVASES = MaxEnvases;
            EventParser = new WSToEventParser();
            EventParser.ComunicationArrived += EventParser_ComunicationArrived;
            WDTimer.Start();
        }

        /// <summary>
        /// Only "TarjetaParticipante" messages are acted on, with InformacionAdicional used as the
        /// card key for GetUser. Any exception from the services is swallowed, so a failed lookup
        /// or update leaves the form open and unchanged.
        /// </summary>
        private void EventParser_ComunicationArrived(object sender, ComunicationArriverArgs e) {
            try {
                switch (e.NewMensaje.Server) {
                    case "TarjetaParticipante":
                        User user = new UserService().GetUser(e.NewMensaje.InformacionAdicional);
                        if (user.name != null) {
                            ConfigService config = new ConfigService();
                            Config Config = config.GetConfig();
                            MaquinaService machine = new MaquinaService();
                            Maquina maquina = machine.GetMaquina(Config.ID);
                            // A collector card empties the machine: Bolsas goes to 0. Any other
                            // card adds one bag, marks it Recolectada and zeroes
                            // EnvasesDepositados. When MAX_ENVASES is above zero, that lets the
                            // next tick close the form if Suspender is 0.
                            if (user.Recolector == 1) {
                                maquina.Bolsas = 0;
                                maquina.recoleccion = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                                machine.UpdateMaquina(maquina);
                            } else {
                                maquina.Bolsas = maquina.Bolsas + 1;
                                maquina.Recolectada = "1";
                                maquina.recoleccion = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
                                machine.UpdateMaquina(maquina);
                                Config.EnvasesDepositados = 0;
                                config.UpdateConfig(Config);
                            }
                        }
                        break;
                    default:
                        break;
                }
            } catch (Exception) {
                // ignored
            }
        }

        private void WDTimer_Tick(object sender, EventArgs e) {
            WatchdogService WDService = new WatchdogService();
            Watchdog watchdog = WDService.GetWatchdog();
            watchdog.watchdog = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            WDService.UpdateWatchdog(watchdog);

            ConfigService configService = new ConfigService();
            Config Config = configService.GetConfig();
            // With MAX_ENVASES 100, Suspender 0 and 37 deposited, the form closes. At 100
            // deposited, or with Suspender not 0, it stays open and checks again a second later.
            if (Config.Suspender == 0 && Config.EnvasesDepositados < MAX_ENVASES) {
                Close();
            }
        }

        private void Mantenaince_Click(object sender, EventArgs e) {
            TurnOnCardReader();
        }

        private void TurnOnCardReader() {
            List<Mensaje> mensajes = new List<Mensaje> {
                new Mensaje {
                    Server = "StartCardScanner",
                    InformacionAdicional = "Encender"
                }
            };
            EventParser.SendComunicationMensajes(mensajes);
        }

        private void Mantenaince_FormClosed(object sender, FormClosedEventArgs e) {
            try {
                // Unsubscribing before disposal stops later messages from reaching this closed
                // form's handler.
                EventParser.ComunicationArrived -= EventParser_ComunicationArrived;
                EventParser.Dispose();
            } catch (Exception) {
                // ignored
            }
        }
    }

}
