/*
 * Runs the Mantenaince form as Program starts it and checks its effects on the REST data. Each
 * test writes the config row, invokes Program.Main by reflection on its own STA thread and takes
 * the first open form. Whether that thread still runs after a wait shows whether the form has
 * closed. Cards arrive as IN comunicacion rows and a click as a reflected OnClick. Dispose closes
 * a form that is still open before the base Dispose runs.
 */
using JALREVAN.Rest.Models;
using JALREVAN.Rest.Services;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace JALREVAN.Tests
{
    public class KioskTests : StandIns
    {
        /// <summary>
        /// The thread that runs Program.Main; it ends when Application.Run returns, that is, when
        /// the form closes.
        /// </summary>
        private Thread Screen;

        // The screen as Program starts it, with no argument: MaxEnvases 500.
        private Mantenaince Start(int envasesDepositados, int suspender)
        {
            SetConfig(envasesDepositados, suspender);
            // Main is private, so it is found with NonPublic; the empty argument array leaves
            // MaxEnvases at 500.
            Screen = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] }));
            // Windows Forms needs a single-threaded apartment, and Main's STAThread attribute has
            // no effect on a thread started this way.
            Screen.SetApartmentState(ApartmentState.STA);
            Screen.Start();
            Assert.True(WaitFor(() => Application.OpenForms.Count > 0));
            return (Mantenaince)Application.OpenForms[0];
        }

        public override void Dispose()
        {
            if (Screen != null && Screen.IsAlive)
            {
                // The form belongs to the Screen thread, so Close is marshalled there with Invoke;
                // Join then waits for Application.Run to return.
                Form screen = Application.OpenForms[0];
                screen.Invoke(new Action(screen.Close));
                Screen.Join();
            }
            base.Dispose();
        }

        private static void SetConfig(int envasesDepositados, int suspender)
        {
            // Replaces the config row with ID 1 whole, so both values are set on every call.
            new ConfigService().UpdateConfig(new Config() { ID = 1, EnvasesDepositados = envasesDepositados, Suspender = suspender });
        }

        private static void Card(string card)
        {
            // Message 3 with FK_Sentido IN is how a card read arrives: WSToEventParser raises it
            // with the card as InformacionAdicional.
            new ComunicacionService().SetMensajes(new List<Mensaje> { new Mensaje() { ID = 3, FK_Sentido = "IN", InformacionAdicional = card } });
        }

        [Fact]
        public void TheScreen_StaysUpUntilNotSuspendedAndBelowMaxEnvases()
        {
            Mantenaince screen = Start(0, 1);
            Assert.NotNull(screen.BackgroundImage);
            // Join returning false means the thread, and so the form, is still up after 2.5 s.
            Assert.False(Screen.Join(2500));
            Assert.NotEqual("", new WatchdogService().GetWatchdog().watchdog);

            // With MaxEnvases 500 and Suspender 0, a count of 500 must keep the form up, while 499
            // must close it within 3 s.
            SetConfig(500, 0);
            Assert.False(Screen.Join(2500));
            SetConfig(499, 0);
            Assert.True(Screen.Join(3000));
        }

        [Fact]
        public void AClick_StoresTheStartCardScannerComunicacion()
        {
            Mantenaince screen = Start(0, 1);
            // OnClick is protected, so it is reached by reflection and run on the form's thread
            // through Invoke.
            screen.Invoke(new Action(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { EventArgs.Empty })));

            // Single requires that the click queued exactly one comunicacion row.
            Comunicacion sent = Assert.Single(Rows<List<Comunicacion>>("comunicacion"));
            Assert.Equal(4, sent.FK_Mensaje);
            Assert.Equal("OUT", sent.FK_Sentido);
            Assert.Equal("Encender", sent.InformacionAdicional);
        }

        [Fact]
        public void ACardRead_ClearsOrCountsTheBags_ByItsUser()
        {
            Start(500, 0);
            MaquinaService machine = new MaquinaService();
            machine.UpdateMaquina(new Maquina() { ID = 1, Bolsas = 5, Recolectada = "0", recoleccion = "" });

            // Example: from Bolsas 5, this card must bring Bolsas to 0, fill recoleccion and leave
            // Recolectada at 0 and EnvasesDepositados at 500.
            Card("1111");
            Assert.True(WaitFor(() => machine.GetMaquina(1).Bolsas == 0));
            Maquina collected = machine.GetMaquina(1);
            Assert.NotEqual("", collected.recoleccion);
            Assert.Equal("0", collected.Recolectada);
            Assert.Equal(500, new ConfigService().GetConfig().EnvasesDepositados);

            // Between them, the next two cards must take Bolsas from 0 to 1, set Recolectada to 1
            // and close the form within 3 s.
            Card("9999");
            Card("2222");
            Assert.True(Screen.Join(3000));
            Maquina counted = machine.GetMaquina(1);
            Assert.Equal(1, counted.Bolsas);
            Assert.Equal("1", counted.Recolectada);
        }

        [Fact]
        public void WSToEventParser_RaisesEachInComunicacionAsItsCatalogMessage()
        {
            // Two rows are queued, and only one of them is IN; the parser must raise just that row
            // and leave the PC_PLC row on the server.
            new ComunicacionService().SetMensajes(new List<Mensaje>
            {
                new Mensaje() { ID = 3, FK_Sentido = "IN", InformacionAdicional = "1111" },
                new Mensaje() { ID = 1, FK_Sentido = "PC_PLC", InformacionAdicional = "1" }
            });
            List<Mensaje> arrived = new List<Mensaje>();
            using (WSToEventParser parser = new WSToEventParser())
            {
                // The timer is already running here; a poll before this line would delete the IN
                // row without raising it to this handler.
                parser.ComunicationArrived += (sender, e) => arrived.Add(e.NewMensaje);
                Assert.True(WaitFor(() => arrived.Count > 0));
            }

            // The parser is disposed by now; Single shows the IN row was raised once, since it was
            // deleted on its first read.
            Mensaje mensaje = Assert.Single(arrived);
            Assert.Equal("TarjetaParticipante", mensaje.Server);
            Assert.Equal("1111", mensaje.InformacionAdicional);
            // Only the PC_PLC row is left, because the filter kept the parser off it.
            Assert.Equal("PC_PLC", Assert.Single(Rows<List<Comunicacion>>("comunicacion")).FK_Sentido);
        }

        [Fact]
        public void RotatedLabel_PaintsNewTextTurnedAboutTheRightEdge()
        {
            // Unturned, NewText starts at the right edge and falls outside; turned by 90 it runs down from a
            // quarter of the height, along the right edge.
            Assert.Empty(DarkPixels(0));
            List<Point> turned = DarkPixels(90);
            Assert.NotEmpty(turned);
            // On the 100 by 100 label, these bounds mean the right part, below the top 25 pixels.
            Assert.All(turned, pixel => Assert.True(pixel.X >= 60 && pixel.Y >= 25));
        }

        private static List<Point> DarkPixels(int angle)
        {
            List<Point> dark = new List<Point>();
            // Black on white lets a brightness below 0.5 stand for text and anything else for
            // background.
            using (RotatedLabel label = new RotatedLabel() { Size = new Size(100, 100), NewText = "WWWW", RotateAngle = angle, ForeColor = Color.Black, BackColor = Color.White })
            using (Bitmap bitmap = new Bitmap(100, 100))
            {
                // DrawToBitmap paints the label into the bitmap without showing it on screen.
                label.DrawToBitmap(bitmap, new Rectangle(0, 0, 100, 100));
                for (int x = 0; x < 100; x++)
                    for (int y = 0; y < 100; y++)
                        if (bitmap.GetPixel(x, y).GetBrightness() < 0.5)
                            dark.Add(new Point(x, y));
            }
            return dark;
        }
    }
}
