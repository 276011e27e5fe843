/*
 * Drives the app's bill-payment screens through the Pantalla and Telefono helpers against a test
 * server whose state records the payments started, their approval and each bill's status. The
 * helpers chain: MisFacturas opens the bill list for a registered user, Pagar taps a row's pay
 * icon and returns the server's newest payment, Aprobar approves that payment's reference on the
 * gateway, and Volver loads the page the gateway returns to. Pagar, Aprobar and Volver need the
 * session and bill list that MisFacturas (or Entorno.Registrado) sets up first. Other tests open
 * the contribution popup, the PSE checkout, PagosPage and the PSE history directly.
 */
using System;
using System.Linq;
using System.Net.Http;
using DORDAVIO.Services;
using DORDAVIO.View;
using Movil;
using Rg.Plugins.Popup.Services;
using Xunit;
using Pago = Server.Pago;

namespace DORDAVIO.Tests
{
    // Jobs 7 and 8: paying a bill on the gateway's page (and, from their own entries, the voluntary
    // contribution popup, the in-app PSE checkout with its summary, PagosPage), the PSE payment history.
    public class PagosTests
    {
        /// <summary>
        /// An expression-bodied property, so each read goes back to the server and sees the state
        /// left by the app's latest calls.
        /// </summary>
        static Server.Estado Servidor => Entorno.Servidor.Estado;

        /// <summary>
        /// Registers the test user, then goes from the menu to the list of bills.
        /// </summary>
        static void MisFacturas()
        {
            Entorno.Registrado();
            Pantalla.Tocar("m_PagaTuFactura");
            Pantalla.Tocar("Mis facturas");
        }

        // The pay icon of the bill's row; the payment the server registered.
        static Pago Pagar(string factura)
        {
            // The index is the bill's position among the screen lines starting with "- ", so the
            // Nth such line maps to the Nth pagarfactura button. For example, with "- 900101 ..."
            // followed by "- 900201 ...", Pagar("900201") taps index 1. FindIndex gives -1 when no
            // line holds the bill.
            Pantalla.Tocar("pagarfactura", Pantalla.Texto().Split('\n').Where(l => l.StartsWith("- ")).ToList().FindIndex(l => l.Contains(factura)));
            // If the tap started no payment, this is still the previous payment, which the profile
            // test checks with Assert.Same.
            return Servidor.pagos.Last();
        }

        /// <summary>
        /// Posts an empty body and blocks on Result; EnsureSuccessStatusCode throws on a non-2xx
        /// reply, so a refused approval fails the test here.
        /// </summary>
        static void Aprobar(Pago pago) =>
            new HttpClient().PostAsync(Entorno.Servidor.Url + "pasarela/aprobar/" + pago.referencia, null).Result.EnsureSuccessStatusCode();

        /// <summary>
        /// Stands in for the gateway's redirect: the confirmation page takes the payment reference
        /// after "#/".
        /// </summary>
        static void Volver(Pago pago) => Pantalla.Web(Entorno.Servidor.Url + "Confirmacion-Pago#/" + pago.referencia);

        [Fact]
        public void PagarFacturaEnLaPasarela()
        {
            MisFacturas();
            var pago = Pagar("900201");
            Assert.Equal("900201", pago.facturas.Single());
            // The gateway page for this payment is open, with its reference in the URL path.
            Assert.Contains("pasarela/pago/" + pago.referencia + "/", Pantalla.Texto());
            // Returning without approval leaves the bill list visible, the bill POR_PAGAR and the
            // payment not flagged as app-confirmed.
            Volver(pago);
            Assert.IsType<ListadoFacturas>(Pantalla.Visible);
            Assert.False(pago.indicadorApp);
            Assert.Equal("POR_PAGAR", Servidor.Factura("900201").Estado);

            // A second attempt on the same bill creates a new payment; once it is approved, the
            // return marks the bill PAGADO.
            pago = Pagar("900201");
            Aprobar(pago);
            Volver(pago);
            Assert.IsType<ListadoFacturas>(Pantalla.Visible);
            Assert.True(pago.indicadorApp);
            Assert.Equal("PAGADO", Servidor.Factura("900201").Estado);

            // A third attempt on the now paid bill fails to start, and the bill is listed under
            // the Pagado tab instead.
            Pagar("900201");
            Assert.Contains("Ocurrio un error al iniciar el pago de esta factura, por favor contacte a soporte.", Telefono.Avisos);
            Pantalla.Tocar("Por pagar");
            Pantalla.Tocar("Pagado");
            Assert.Contains("900201", Pantalla.Texto());
        }

        [Fact]
        public void PagoSinApellidoEnElPerfilOSinPerfil()
        {
            MisFacturas();
            // A profile without surname: the payment carries the surname the phone keeps.
            Servidor.usuarios.Single(u => u.id == 101).nombre = "Ana";
            var pago = Pagar("900101");
            Assert.EndsWith("Maria Ruiz", pago.nombre);
            Pantalla.Atras();

            // The profile can't be fetched: no payment starts, and the person is told.
            AppConfiguration.ApiHost = "http://127.0.0.1:1/";
            // No new payment was registered, so Pagar hands back the one from the previous
            // attempt.
            Assert.Same(pago, Pagar("900102"));
            Assert.Contains("Ocurrio un error al iniciar el pago de esta factura, por favor contacte a soporte.", Telefono.Avisos);
        }

        [Fact]
        public void AporteVoluntarioDesdeSuPopup()
        {
            MisFacturas();
            Pagar("900101");
            Pantalla.Atras();
            var lista = (ListadoFacturas)Pantalla.Visible;
            // The popup is pushed straight onto the popup stack, bound to the bill list's view
            // model.
            Telefono.Ejecutar(() => PopupNavigation.Instance.PushAsync(new ConfirmarApoyoVoluntarioPopUp(lista.ListadoFacturasVM)));
            Pantalla.Tocar("SwitchAporte");
            // 999 is under the $1000 minimum, so Siguiente only raises an alert.
            Pantalla.Escribir("cantidad", "999");
            Pantalla.Tocar("Siguiente");
            Assert.StartsWith("Información: El valor ingresado debe ser mínimo de $1000.", Pantalla.Alertas.Last());

            Pantalla.Escribir("cantidad", "5000");
            Pantalla.Tocar("Siguiente");
            var pago = Servidor.pagos.Last();
            Assert.Equal(new[] { "900101" }, pago.facturas);
            Assert.Equal(5000, pago.aporte);
            // The payment's total is the bill's 45230 plus the 5000 contribution, 50230.
            Assert.Equal(45230 + 5000, pago.valor);
            Assert.Contains("pasarela/pago/" + pago.referencia + "/", Pantalla.Texto());
        }

        [Fact]
        public void PagoPseDentroDeLaApp()
        {
            MisFacturas();
            var pago = Pagar("900202");
            Pantalla.Atras();
            // Opens the in-app checkout with the same gateway URL the bill payment produced, as
            // the page's parameter.
            Telefono.Ejecutar(() => new NavigationService().NavigateParameter("ProcesoDePagoPage", Entorno.Servidor.Url + "pasarela/pago/" + pago.referencia + "/"));
            Assert.Contains("$ 117.250", Pantalla.Texto());
            // The first tap has neither choice made and the second only the bank, so the two
            // notices arrive in that order.
            Pantalla.Tocar("Iniciar pago");
            Pantalla.Elegir("Seleccione", "BANCOLOMBIA", 1);
            Pantalla.Tocar("Iniciar pago");
            Assert.Equal(new[] { "Es necesario seleccionar el banco y el tipo de persona.", "Es necesario seleccionar tipo de persona." }, Telefono.Avisos);

            Pantalla.Elegir("Seleccione", "Natural");
            Pantalla.Tocar("Iniciar pago");
            Assert.IsType<BancoPage>(Pantalla.Visible);
            // The chosen bank is stored on the payment as a code.
            Assert.Equal("1007", pago.banco);
            Aprobar(pago);
            Volver(pago);
            Assert.IsType<ProcesoDePagoPage>(Pantalla.Visible);
            Assert.True(pago.indicadorApp);
            Assert.Equal("PAGADO", Servidor.Factura("900202").Estado);

            // Starting again after approval fails with an alert, and the loading text is cleared.
            Pantalla.Tocar("Iniciar pago");
            Assert.StartsWith("Información: No se pudo crear la transacción", Pantalla.Alertas.Last());
            Assert.DoesNotContain("... cargando ...", Pantalla.Texto());

            // The summary page is built from the reference alone; the transaction id is "TR"
            // followed by that reference.
            Telefono.Ejecutar(() => App.Navigator.PushAsync(new ResumenDePagoPage(pago.referencia)));
            var resumen = Pantalla.Texto();
            Assert.Contains("APROBADA", resumen);
            Assert.Contains("BANCOLOMBIA", resumen);
            Assert.Contains("TR" + pago.referencia, resumen);
        }

        [Fact]
        public void PagoPseSinPagoOConUnoDesconocido()
        {
            Entorno.Registrado();
            // With an empty parameter the page loads no payment and must not stay in its loading
            // state; starting a payment then fails.
            Telefono.Ejecutar(() => new NavigationService().NavigateParameter("ProcesoDePagoPage", ""));
            Assert.DoesNotContain("... cargando ...", Pantalla.Texto());
            Pantalla.Elegir("Seleccione", "BANCOLOMBIA", 1);
            Pantalla.Elegir("Seleccione", "Natural");
            Pantalla.Tocar("Iniciar pago");
            Assert.StartsWith("Información: No se pudo crear la transacción", Pantalla.Alertas.Last());

            // A payment the server doesn't know: its loading error is shown.
            Telefono.Ejecutar(() => new NavigationService().NavigateParameter("ProcesoDePagoPage", Entorno.Servidor.Url + "pasarela/pago/999/"));
            Assert.StartsWith("Error: ", Pantalla.Alertas.Last());
            Assert.DoesNotContain("... cargando ...", Pantalla.Texto());
        }

        [Fact]
        public void PagosPageAbreElPortalDelUsuario()
        {
            Entorno.Registrado();
            Telefono.Ejecutar(() => App.Navigator.PushAsync(new PagosPage()));
            // PagosPage opens the external login page with the session's JWT in the query string,
            // recorded in Telefono.Enlaces.
            Assert.Equal(Entorno.Servidor.Url + "DesktopModules/Gateway.AppMobileExterno/LoginExterno.aspx?tokenJWT=token-101", Telefono.Enlaces.Last());
        }

        [Fact]
        public void HistorialDePagosPorFechasYBanco()
        {
            Entorno.Registrado();
            Pantalla.Tocar("m_PagaTuFactura");
            Pantalla.Tocar("Historial de pagos PSE");
            // Unfiltered, the history shows all three of the server's transactions.
            var texto = Pantalla.Texto();
            Assert.Contains("TR70001", texto);
            Assert.Contains("TR70002", texto);
            Assert.Contains("TR70003", texto);

            Pantalla.Tocar("Filtrar banco");
            Assert.Contains("BANCO POPULAR", Pantalla.Texto());
            Pantalla.Tocar("BANCO DAVIVIENDA");
            // Bank DAVIVIENDA plus a start date 120 days back leaves only TR70002.
            Pantalla.Escribir("DatePickerInicial", DateTime.Today.AddDays(-120).ToString("yyyy-MM-dd"));
            Pantalla.Tocar("Buscar");
            texto = Pantalla.Texto();
            Assert.Contains("TR70002", texto);
            Assert.DoesNotContain("TR70001", texto);
            Assert.DoesNotContain("TR70003", texto);
            Assert.DoesNotContain("No hay registros para mostrar.", texto);

            // Switching the bank to BANCO POPULAR with the same dates leaves no matches.
            Pantalla.Tocar("BANCO DAVIVIENDA");
            Pantalla.Tocar("BANCO POPULAR");
            Assert.Contains("No hay registros para mostrar.", Pantalla.Texto());
        }

        [Fact]
        public void HistorialDePagosPorEstado()
        {
            Entorno.Registrado();
            Pantalla.Tocar("m_PagaTuFactura");
            Pantalla.Tocar("Historial de pagos PSE");
            // The state's code, as the state picker's handler sets it; then a refresh.
            var historial = ((HistorialPagoPage)Pantalla.Visible).hpvm;
            // Only TR70003 has the state code 50.
            Telefono.Ejecutar(() => { historial.EstadoTransaccionFilter = "50"; historial.RefreshListCommand.Execute(null); });
            var texto = Pantalla.Texto();
            Assert.Contains("TR70003", texto);
            Assert.DoesNotContain("TR70001", texto);
            Assert.DoesNotContain("TR70002", texto);
        }
    }
}
