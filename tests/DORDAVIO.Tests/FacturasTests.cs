using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.View;
using Movil;
using Plugin.Connectivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xunit;

namespace DORDAVIO.Tests
{
    // Jobs 3 to 6: Mis facturas lists, filters and pages the bills of the favourite policies, groups and
    // ungroups them, saves a bill's PDF and shows its barcode.
    public class FacturasTests : IDisposable
    {
        /// <summary>
        /// Read through Entorno on every use, because Entorno.Instalar disposes the old server and
        /// starts a new one for each test.
        /// </summary>
        static Server.Estado Servidor => Entorno.Servidor.Estado;

        // The app's statics outlive a test: the chosen policies go back as a new start has them.
        public void Dispose()
        {
            App.Polizas = "Todas";
            App.PolizasStr = "(Todas)";
        }

        /// <summary>
        /// Each call builds a new registered phone and server, then reaches the list through the
        /// menu item and its "Mis facturas" entry, in that order.
        /// </summary>
        static void AbrirMisFacturas()
        {
            Entorno.Registrado();
            Pantalla.Tocar("m_PagaTuFactura");
            Pantalla.Tocar("Mis facturas");
        }

        /// <summary>
        /// Rows count only when their binding context is a Documento, so cells bound to anything
        /// else are skipped; the order is the order on screen.
        /// </summary>
        static List<string> Numeros() => Pantalla.Elementos(Pantalla.Visible).OfType<ViewCell>().Select(c => c.BindingContext).OfType<Documento>().Select(d => d.NumeroFactura).ToList();

        /// <summary>
        /// The bill's position among the rows becomes the touch index, so the nth such icon is
        /// taken to belong to the nth bill row.
        /// </summary>
        static void TocarEn(string icono, string factura) => Pantalla.Tocar(icono, Numeros().IndexOf(factura));

        // The bill's switch (it has no name to touch it by).
        static void Marcar(string factura)
        {
            // First throws if the bill is not among the rows of the visible page, so the bill must
            // be on the current page before it can be marked.
            var fila = Pantalla.Elementos(Pantalla.Visible).OfType<ViewCell>().First(c => (c.BindingContext as Documento)?.NumeroFactura == factura);
            var s = Pantalla.Elementos(fila).OfType<Switch>().Single();
            Telefono.Ejecutar(() => s.IsToggled = true);
        }

        /// <summary>
        /// The expected bills come from the two NICs the list is filtered by, with grouped accounts
        /// (miembros set) left out and, when estado is given, other states too; the numbers are
        /// sorted so they compare with a sorted Numeros().
        /// </summary>
        static IEnumerable<string> DelServidor(string estado = null) => Servidor.facturas
            .Where(f => (f.NIC == "123456" || f.NIC == "234567") && f.miembros == null && (estado == null || f.Estado == estado))
            .Select(f => f.NumeroFactura).OrderBy(n => n);

        [Fact]
        public void MisFacturasPorPolizaEstadoYPagina()
        {
            AbrirMisFacturas();
            // Opening asks for the bills once, of the state the picker shows.
            Assert.Contains("estadoPago=2&", Assert.Single(Servidor.pedidos, p => p.Contains("/GetFacturasApp")));
            // The whole POR_PAGAR set is compared with the first page, so those bills must fit on
            // one page.
            Assert.Equal(DelServidor("POR_PAGAR"), Numeros().OrderBy(n => n));

            Pantalla.Tocar("Por pagar");
            Pantalla.Tocar("Todos");
            var vistas = Numeros();
            // Two "next" taps give three pages, and the checks below require that the third page
            // is the last.
            Pantalla.Tocar("nextpag.png");
            vistas.AddRange(Numeros());
            Pantalla.Tocar("nextpag.png");
            vistas.AddRange(Numeros());
            // Once the last page is shown the next button is gone from the text, so the
            // concatenated pages hold every bill exactly once.
            Assert.DoesNotContain("(nextpag.png)", Pantalla.Texto());
            Assert.Equal(DelServidor(), vistas.OrderBy(n => n));
            Pantalla.Tocar("previous.png");
            // One step back from the third page must land on page 2.
            Assert.Contains("[Pagina «»: 2]", Pantalla.Texto());
            // With 15 rows per page every bill shows at once, so the seeded bills must number 15
            // or fewer.
            Pantalla.Elegir("PickerRegistros", "15");
            Assert.Equal(DelServidor(), Numeros().OrderBy(n => n));

            Pantalla.Tocar("Selec. póliza");
            // Turns on the second switch of the policy selector; the check below expects it to
            // select NIC 234567 alone.
            Pantalla.Tocar("selecSwitch", 1);
            Pantalla.Tocar("Aceptar");
            Assert.Contains("(LOCAL)", Pantalla.Texto());
            Assert.Equal(DelServidor().Where(n => Servidor.Factura(n).NIC == "234567"), Numeros().OrderBy(n => n));
        }

        [Fact]
        public void FiltrarPorEstadoNoMuestraCuentasAV()
        {
            AbrirMisFacturas();
            // Added after the list opened, so only the state filter run right after (called
            // directly on the view model) can pick it up; bill 900101 must still show, so the
            // filter did reload.
            Servidor.facturas.Add(new Server.Factura { TipoDocumento = "AV", Estado = "POR_PAGAR", NumeroFactura = "900109", NIC = "123456", Vence = new DateTime(2027, 1, 20) });
            Telefono.Ejecutar(((ListadoFacturas)Pantalla.Visible).ListadoFacturasVM.FiltrarFacturasEstado);
            Assert.DoesNotContain("900109", Numeros());
            Assert.Contains("900101", Numeros());
        }

        [Fact]
        public void SinPolizaElegidaSinCoincidenciasOSinConexionSuMensaje()
        {
            AbrirMisFacturas();
            Pantalla.Tocar("Selec. póliza");
            Pantalla.Tocar("Aceptar");
            Pantalla.Escribir("Buscar póliza", "999");
            Pantalla.Tocar("Aceptar");
            // Alertas records both alerts in order: Aceptar with no policy switched on, then
            // Aceptar after a search for "999" matches nothing.
            Assert.Equal(new[] { ": Seleccione al menos algunas de las opciones por las que desee filtrar. [Aceptar]", ": No hay registros para mostrar. [Aceptar]" }, Pantalla.Alertas);
            Pantalla.Tocar("Cancelar");

            // Connectivity is reported off before the state changes, so the list ends empty and
            // the connection message shows in its place.
            CrossConnectivity.Current.IsConnected = false;
            Pantalla.Tocar("Por pagar");
            Pantalla.Tocar("Pagado");
            Assert.Empty(Numeros());
            Assert.Contains("Verifique su conexión a internet para cargar las facturas.", Pantalla.Texto());
        }

        [Fact]
        public void AgruparYDesagruparFacturas()
        {
            AbrirMisFacturas();
            Marcar("900101");
            // With a single bill marked, the group button stays disabled until a second bill is
            // marked.
            Assert.False(((VisualElement)Pantalla.Buscar("btAgrupar")).IsEnabled);
            Marcar("900102");
            // The answer is queued before the tap, so the confirmation that btAgrupar raises is
            // answered "Si".
            Pantalla.Respuestas.Enqueue("Si");
            Pantalla.Tocar("btAgrupar");
            // The new grouped account is the only server bill with miembros; its members are the
            // two marked bills, in marking order.
            var ca = Servidor.facturas.Single(f => f.miembros != null);
            Assert.Equal(new[] { "900101", "900102" }, ca.miembros);
            Assert.Contains($"Cuenta agrupada [{ca.NumeroFactura}] creada con éxito.", Telefono.Avisos);
            // After the refresh the account replaces its members in the list.
            Assert.Contains(ca.NumeroFactura, Numeros());
            Assert.DoesNotContain("900101", Numeros());

            // After the refresh nothing is selected.
            Pantalla.Tocar("btAgrupar");
            Assert.Contains("Error: Selecciones mínimo dos facturas [Aceptar]", Pantalla.Alertas);

            Marcar(ca.NumeroFactura);
            // The ungroup confirmation is answered "Si" the same way.
            Pantalla.Respuestas.Enqueue("Si");
            Pantalla.Tocar("btDesagrupar");
            Assert.DoesNotContain(ca, Servidor.facturas);
            // Deleting the account gives its member back to the list as POR_PAGAR.
            Assert.Equal("POR_PAGAR", Servidor.Factura("900101").Estado);
            Assert.Contains("Cuentas agrupadas eliminadas con éxito.", Telefono.Avisos);
            Assert.Contains("900101", Numeros());
            Assert.DoesNotContain(ca.NumeroFactura, Numeros());
        }

        [Fact]
        public void PdfDeLaFacturaConPermisoDeAlmacenamiento()
        {
            AbrirMisFacturas();
            // With storage denied, the PDF tap gives the permission alert and opens no file.
            CrossPermissions.Current.Answers[Permission.Storage] = PermissionStatus.Denied;
            TocarEn("VerPdf1.png", "900101");
            Assert.Contains("Información: Debe otorgar permisos de almacenamiento para ver el pdf. [Aceptar]", Pantalla.Alertas);
            Assert.Empty(Telefono.Abiertos);

            CrossPermissions.Current.Answers[Permission.Storage] = PermissionStatus.Granted;
            TocarEn("VerPdf1.png", "900101");
            // The expected bytes come straight from the server's PDF endpoint for the same bill,
            // so the opened file must match them byte for byte.
            var pdf = new HttpClient().GetByteArrayAsync(Entorno.Servidor.Url + "DesktopModules/Gateway.Commons/API/Pdf/Get?id=900101").Result;
            Assert.EndsWith("900101.pdf", Telefono.Abiertos.Single());
            Assert.Equal(pdf, File.ReadAllBytes(Telefono.Abiertos.Single()));

            // The cash receipt and the payment slip are downloaded the same way.
            Telefono.Ejecutar(() => ((ListadoFacturas)Pantalla.Visible).ListadoFacturasVM.DescargarReciboCajaCommand.Execute(new Documento { NumeroFactura = "900104", cd_NumeroReciboCaja = "RC880104" }));
            // The receipt file is named after the bill with an "RCA" prefix, while its content is
            // fetched by the receipt number RC880104.
            Assert.EndsWith("RCA900104.pdf", Telefono.Abiertos.Last());
            Assert.Equal(new HttpClient().GetByteArrayAsync(Entorno.Servidor.Url + "DesktopModules/Gateway.Commons/API/Pdf/GetReciboCaja?id=RC880104").Result, File.ReadAllBytes(Telefono.Abiertos.Last()));
            // The payment slip goes through ApiService directly, without the UI, and must equal
            // the slip endpoint's bytes for the same bill.
            Assert.Equal(new HttpClient().GetByteArrayAsync(Entorno.Servidor.Url + "DesktopModules/Gateway.Commons/API/Pdf/GetVolantePagoCBView?id=900101").Result,
                new ApiService().DescargarVolantePago(new Documento { NumeroFactura = "900101", TipoDocumento = "FV" }).Result);
        }

        [Fact]
        public void CodigoDeBarrasDeLaFactura()
        {
            AbrirMisFacturas();
            TocarEn("Codigo_Barra.png", "900101");
            // The barcode icon opens CodigoBarrasPage, whose content is a single Image.
            var imagen = (Image)Assert.IsType<CodigoBarrasPage>(Pantalla.Visible).Content;
            var esperada = new MemoryStream();
            // Expected image: the barcode service draws the server's barcode value for 900101 at
            // 300 by 130.
            DependencyService.Get<IBarcodeService>().ConvertImageStream(Servidor.Factura("900101").cd_CodigoBarras, 300, 130).CopyTo(esperada);
            // Loaded again (the page reappears), the image is the same.
            for (int vez = 0; vez < 2; vez++)
            {
                // Each pass asks the source for its stream again; both reads must give the full
                // image, so a second load must not get an already read stream.
                var mostrada = new MemoryStream();
                ((StreamImageSource)imagen.Source).Stream(CancellationToken.None).Result.CopyTo(mostrada);
                Assert.Equal(esperada.ToArray(), mostrada.ToArray());
            }

            Pantalla.Atras();
            // Bill 900202 has no barcode on the server: only a toast shows and the list stays
            // visible.
            TocarEn("Codigo_Barra.png", "900202");
            Assert.Contains("No existe código de barras para esta factura.", Telefono.Avisos);
            Assert.IsType<ListadoFacturas>(Pantalla.Visible);
        }
    }
}
