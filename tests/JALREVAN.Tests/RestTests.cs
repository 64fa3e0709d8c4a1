/*
 * Tests the communication, config, machine and user services against the REST server that the base
 * class starts for each test. Each test creates a service, seeds or changes data through it and
 * checks the result either through the service again or through a direct read of a resource with
 * Rows.
 */
using JALREVAN.Rest.Models;
using JALREVAN.Rest.Services;
using System.Collections.Generic;
using System.Net;
using Xunit;

namespace JALREVAN.Tests
{
    public class RestTests : StandIns
    {
        /// <summary>
        /// Every filter built here is an equality test on one field, because the operator is always
        /// "=".
        /// </summary>
        private static Filters Filter(string field, string value)
        {
            return new Filters() { FilterField = field, FilterOperator = "=", FilterValue = value };
        }

        [Fact]
        public void Comunicaciones_PassEveryFilter_AndAreDeleted()
        {
            ComunicacionService service = new ComunicacionService();
            // Only message 1 has the sentido "PC_PLC", so the filters below can tell the two rows
            // apart.
            service.SetMensajes(new List<Mensaje>
            {
                new Mensaje() { ID = 1, FK_Sentido = "PC_PLC", InformacionAdicional = "1" },
                new Mensaje() { ID = 2, FK_Sentido = "IN", InformacionAdicional = "1" }
            });

            List<Comunicacion> read = service.GetComunicacionMensajes(new List<Filters> { Filter("FK_Sentido", "PC_PLC") });
            Assert.Equal(1, Assert.Single(read).FK_Mensaje);
            // Message 1 has InformacionAdicional "1", so adding a filter for "0" must empty the
            // result; this shows that a row has to pass every filter, not just one.
            Assert.Empty(service.GetComunicacionMensajes(new List<Filters> { Filter("FK_Sentido", "PC_PLC"), Filter("InformacionAdicional", "0") }));

            // Deleting the rows just read should leave only the "IN" message, and the check reads
            // the "comunicacion" resource directly rather than through the service.
            service.DeleteComunicacionMensajes(read);
            Assert.Equal("IN", Assert.Single(Rows<List<Comunicacion>>("comunicacion")).FK_Sentido);
        }

        [Fact]
        public void AnUpdate_ReadsBack_AndAnUnknownRowThrows()
        {
            ConfigService service = new ConfigService();
            Config config = service.GetConfig();
            config.EnvasesDepositados = 42;
            config.Suspender = 1;
            service.UpdateConfig(config);

            // A second GetConfig call shows the update was stored rather than only kept on the
            // local object.
            Config read = service.GetConfig();
            Assert.Equal(42, read.EnvasesDepositados);
            Assert.Equal(1, read.Suspender);
            // No machine has ID 99, and the test expects the request to fail with a WebException.
            Assert.Throws<WebException>(() => new MaquinaService().GetMaquina(99));
        }

        [Fact]
        public void GetUser_FindsTheCardsOwner_OrGivesANullName()
        {
            UserService service = new UserService();
            Assert.Equal(1, service.GetUser("1111").Recolector);
            // An unknown card still returns a user object, whose name is null, so reading .name
            // here must not throw.
            Assert.Null(service.GetUser("9999").name);
        }
    }
}
