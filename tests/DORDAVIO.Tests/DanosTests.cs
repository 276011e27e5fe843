/*
 * Each test signs in through Entorno.Registrado and drives the screens with Pantalla, which taps,
 * picks and types by label or name. It then checks the alert texts, the page on top, and what the
 * test server recorded in its Estado. Uploads are checked by opening the zip that is named in the
 * report's Adjunto.FileName.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DORDAVIO.View;
using Movil;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xunit;

namespace DORDAVIO.Tests
{
    // Jobs 16 and 17: report damage (checks, photo and video zipped to azurite, the server's report) and
    // my reports (state filter, pages); and the damage pages from AlcanceDanoPage (by policy or address).
    public class DanosTests
    {
        /// <summary>
        /// Opens the damage form from the home tile, then from its menu entry.
        /// </summary>
        static void AlFormulario()
        {
            Entorno.Registrado();
            Pantalla.Tocar("m_ReporteDanos");
            Pantalla.Tocar("Reporte de daños");
        }

        /// <summary>
        /// With si set to false, this asserts that the text is absent from the screen.
        /// </summary>
        static void Ver(string texto, bool si = true) => Assert.Equal(si, Pantalla.Texto().Contains(texto));

        [Fact]
        public async Task ReporteConFotoYVideo()
        {
            AlFormulario();
            Pantalla.Elegir("Seleccione dirección o punto de referencia", "CL 30 # 17-40");
            Pantalla.Escribir("Digite municipio", "Cartagena");
            Pantalla.Elegir("Seleccione tipo de daño", "Acueducto");
            // The tap on "()" is followed by typing into ComentariosEditor and confirming with
            // Aceptar.
            Pantalla.Tocar("()");
            Pantalla.Escribir("ComentariosEditor", "Tubo roto en la esquina.");
            Pantalla.Tocar("Aceptar");
            // Both the photo and the video are taken through the "sele_camara" choice.
            Pantalla.Tocar("Cargar foto");
            Pantalla.Tocar("sele_camara");
            Pantalla.Tocar("Cargar video");
            Pantalla.Tocar("sele_camara");
            Pantalla.Tocar("Enviar");

            Ver("Hemos recibido su reporte");
            // Popups are skipped when looking for the top page, because the success message sits
            // over ReporteDanosMenuPage.
            Assert.IsType<ReporteDanosMenuPage>(Pantalla.Paginas.Last(p => !(p is Rg.Plugins.Popup.Pages.PopupPage)));
            var r = Entorno.Servidor.Estado.reportesDano.Last();
            Assert.Equal(("Tubo roto en la esquina.", "123456", "CL 30 # 17-40"), (r["ds_DescripcionDano"].ToString(), r["cd_Poliza"].ToString(), r["cd_Direccion"].ToString()));
            // The zip holds the photo and the video under fixed names, in this order, whatever
            // files the camera produced.
            Assert.Equal(new[] { "RepDanoFoto.jpg", "RepDanoVideo.mp4" }, Entorno.EnElZip(Entorno.Blob("reporte-danos-adjuntos", r["Adjunto"]["FileName"].ToString())));
        }

        [Fact]
        public void ReporteCamposRequeridos()
        {
            AlFormulario();
            // The count is taken before any send so that the final assert proves no failing send
            // reached the server.
            var antes = Entorno.Servidor.Estado.reportesDano.Count;
            void Enviar(string mensaje)
            {
                Pantalla.Tocar("Enviar");
                // Each alert is recorded as its message followed by its button in brackets.
                Assert.Equal(mensaje + " [Aceptar]", Pantalla.Alertas.Last());
            }
            // Each check below fails on the first bad field, so every fix reveals the next message
            // in this order.
            Pantalla.Escribir("Digite nombre", "");
            Enviar("Reporte de daños: El campo Nombres y Apellidos es requerido.");
            Pantalla.Escribir("Digite nombre", "Ana");
            Pantalla.Escribir("Digite correo electrónico", "ana@correo");
            Enviar("Reporte de daños: Correo inválido.");
            Pantalla.Escribir("Digite correo electrónico", "ana.ruiz@correo.example");
            Enviar("Reporte de daños: El campo Dirreción o punto de referencia es requerido.");
            Pantalla.Elegir("Seleccione dirección o punto de referencia", "Otra");
            Pantalla.Escribir("ctDireccion", "Parque de Manga");
            Enviar("Reporte de daños: El campo Municipio es requerido.");
            Pantalla.Escribir("Digite municipio", "Cartagena");
            Pantalla.Escribir("Digite teléfono", "12345");
            Enviar("Reporte de daños: El campo Teléfono debe tener entre 7 y 10 dígitos.");
            // An empty phone passes, because only a phone that has been filled in must have 7 to
            // 10 digits.
            Pantalla.Escribir("Digite teléfono", "");
            Enviar("Reporte de daños: El campo Tipo de daño es requerido.");
            Pantalla.Elegir("Seleccione tipo de daño", "Alcantarillado");
            Enviar("Reporte de daños: El campo Descripción del daño es requerido.");
            // Connectivity is checked only after every field is valid.
            CrossConnectivity.Current.IsConnected = false;
            Enviar("Conectividad: Verifique su conexión a internet.");

            Assert.Equal(antes, Entorno.Servidor.Estado.reportesDano.Count);
        }

        [Fact]
        public async Task MisReportesPorEstadoYPagina()
        {
            Entorno.Registrado();
            // Five reports, with addresses "CL 90 # 1-01" to "CL 90 # 1-05", are posted straight
            // to the server so that they fill the first page. EnsureSuccessStatusCode throws if
            // any post fails.
            using (var http = new HttpClient())
                for (int i = 1; i <= 5; i++)
                    (await http.PostAsync(Entorno.Servidor.Url + "Api/Gateway.Commons/FormularioReporteDanos/PostApp",
                        new StringContent("{\"cd_Nombres\":\"Ana\",\"cd_Email\":\"ana.ruiz@correo.example\",\"cd_Direccion\":\"CL 90 # 1-0" + i + "\"}"))).EnsureSuccessStatusCode();
            Pantalla.Tocar("m_ReporteDanos");
            Pantalla.Tocar("Mis reportes");

            // Counts the list rows that start with "- " and belong to the five posted reports.
            int Filas() => Pantalla.Texto().Split('\n').Count(l => l.StartsWith("- ") && l.Contains("CL 90 # 1-0"));
            Assert.Equal(5, Filas());
            Pantalla.Tocar("nextpag");
            Ver("CL 90 #", false);
            // The second page holds the user's earlier reports, CL 30 and CR 3, after the five new
            // ones.
            Ver("CL 30 # 17-40");
            Ver("CR 3 # 8-129");
            // A state filter starts again from page one, and leads on past a page that it empties.
            Pantalla.Elegir("Filtrar estado", "Resuelto");
            // None of the five new reports is resolved, so page one is empty, and the next page
            // shows CL 30 but not CR 3.
            Ver("No hay registros para mostrar.");
            Pantalla.Tocar("nextpag");
            Ver("CL 30 # 17-40");
            Ver("CR 3 # 8-129", false);
            Pantalla.Elegir("Filtrar estado", "No resuelto");
            // Under "No resuelto", the five new reports fill page one and CR 3 follows on page
            // two.
            Assert.Equal(5, Filas());
            Pantalla.Tocar("nextpag");
            Ver("CL 30 # 17-40", false);
            Ver("CR 3 # 8-129");
        }

        [Fact]
        public void DanoPorPolizaYPorDireccion()
        {
            Entorno.Registrado();
            // A fixed location is set before opening the pages that list nearby addresses.
            CrossGeolocator.Current.Position = new Plugin.Geolocator.Abstractions.Position { Latitude = 10.41, Longitude = -75.536 };
            Telefono.Ejecutar(() => App.Navigator.PushAsync(new AlcanceDanoPage()));
            Pantalla.Tocar("ic_vivienda");
            Pantalla.Tocar("ic_nic");
            Pantalla.Elegir("Seleccione favorito", "CASA - CL 30 # 17-40");
            Pantalla.Tocar("Validar póliza");
            Assert.IsType<FormularioReporteDano>(Pantalla.Visible);
            // The chosen policy and its address are handed to the form through static fields on
            // App.
            Assert.Equal(("123456", "CL 30 # 17-40"), (App.NicReporte, App.DireccionNicAfectado));

            // Three steps back return to the page that offers the sector path.
            Pantalla.Atras();
            Pantalla.Atras();
            Pantalla.Atras();
            Pantalla.Tocar("ic_sector");
            Pantalla.Tocar("ic_puntos_pago_atencion");
            // CR 3 is not offered among the nearby addresses. Choosing AV PEDRO DE HEREDIA sets
            // NIC 345678 and the origin "SECTOR".
            Ver("CR 3 # 8-129", false);
            Pantalla.Tocar("AV PEDRO DE HEREDIA # 45-12");
            Assert.IsType<FormularioReporteDano>(Pantalla.Visible);
            Assert.Equal(("345678", "SECTOR"), (App.NicReporte, App.OrigenDano));
        }

        [Fact]
        public void DanoPorPolizaDesconocidaOSinUbicacion()
        {
            Entorno.Registrado();
            Telefono.Ejecutar(() => App.Navigator.PushAsync(new ReporteDanoPorPage()));
            Pantalla.Tocar("ic_nic");
            Pantalla.Tocar("Validar póliza");
            // An empty policy and an unknown one each give their own alert, and the page stays
            // open.
            Assert.Equal("Validar Póliza: Debe ingresar Póliza a validar [Aceptar]", Pantalla.Alertas.Last());
            Pantalla.Escribir("NicIngresado", "999999");
            Pantalla.Tocar("Validar póliza");
            Assert.Equal("Validar Póliza: NIC no existe [Aceptar]", Pantalla.Alertas.Last());

            Pantalla.Atras();
            Telefono.GpsActivo = false;
            Pantalla.Tocar("ic_puntos_pago_atencion");
            // With GPS off, the app shows a notice in Telefono.Avisos, not an alert.
            Assert.Equal("Para acceder a las direcciones cercanas es necesario activar el GPS de su teléfono", Telefono.Avisos.Last());
            Telefono.GpsActivo = true;
            CrossPermissions.Current.Answers[Permission.Location] = PermissionStatus.Denied;
            try
            {
                Pantalla.Tocar("ic_puntos_pago_atencion");
                Assert.Equal("Acceso a ubicación: Debe otorgar permisos de acceso a ubicación para ver las direcciones cercanas [Ok]", Pantalla.Alertas.Last());
                Assert.IsType<ReporteDanoPorPage>(Pantalla.Visible);
            }
            finally
            {
                CrossPermissions.Current.Answers.Remove(Permission.Location);
                CrossPermissions.Current.Status.Remove(Permission.Location);
            }

            // No location fix comes: the address pages open all the same.
            Pantalla.Tocar("ic_puntos_pago_atencion");
            Assert.IsType<DireccionViviendaReporte>(Pantalla.Visible);
            Telefono.Ejecutar(() => App.Navigator.PushAsync(new ReporteDanoSectorPor()));
            Pantalla.Tocar("ic_puntos_pago_atencion");
            Assert.IsType<DireccionSectorReporte>(Pantalla.Visible);
        }
    }
}
