using System.IO;
using System.Linq;
using DORDAVIO.View;
using Movil;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xunit;

namespace DORDAVIO.Tests
{
    // Jobs 11 and 12: payment points and offices on the map (pins, icons, details, filter, no location,
    // nothing near, location lost) and scheduled suspensions (map and list, GPS off, permission
    // refused, location lost, nothing near).
    public class MapasTests
    {
        static void Ubicar(double latitud, double longitud) =>
            CrossGeolocator.Current.Position = new Position { Latitude = latitud, Longitude = longitud };

        // The person turns the app's location access off (as a page opens: Pantalla.Tocar's luego).
        static void QuitarUbicacion() =>
            CrossPermissions.Current.Status[Permission.Location] = CrossPermissions.Current.Answers[Permission.Location] = PermissionStatus.Denied;

        /// <summary>
        /// Only the start of the no-location alert is fixed, so it is compared with StartsWith.
        /// </summary>
        const string sinUbicacion = "Servicios de ubicación de Google: Al parecer su dispositivo presenta problemas para obtener la ubicación.";

        [Fact]
        public void PuntosDePagoYOficinasCercaEnElMapa()
        {
            Entorno.Registrado();
            Ubicar(10.41, -75.536);
            Pantalla.Tocar("m_PuntosPagoAtencion");
            Pantalla.Tocar("Puntos de pago");
            // The points load after the page shows, so the test waits until a pin row appears.
            Telefono.Esperar(() => Pantalla.Texto().Contains("- Banco Manga"));

            var texto = Pantalla.Texto();
            // A pin shows as "(name)" and its row as "- name | ...", so the kind filter leaves out
            // offices and the distance filter leaves out another city.
            Assert.Contains("(Banco Manga / Cartagena)", texto);
            Assert.Contains("- Corresponsal Pie de la Popa / Cartagena | Corresponsales | CR 30 # 45-03 | L-S 7:00-20:00", texto);
            Assert.DoesNotContain("Oficina", texto);
            Assert.DoesNotContain("Barranquilla", texto);
            // The pin icons are written to the phone folder: all three kinds are there, the office
            // pin included, although no office shows on this map.
            var iconos = Path.Combine(Telefono.Carpeta, "imagesFolder");
            Assert.Equal(new[] { "pin-banco.png", "pin-corresponsal.png", "pin-oficina.png" }, Directory.GetFiles(iconos).Select(Path.GetFileName).OrderBy(n => n));

            Pantalla.Tocar("Banco Manga / Cartagena");
            Assert.IsType<DetallePinPage>(Pantalla.Visible);
            Assert.Contains("CL 29 # 20-10\nL-V 8:00-16:00", Pantalla.Texto());
            Pantalla.Tocar("¿CÓMO LLEGAR?");
            // The directions link starts at the phone's fix and ends at the pin's coordinates, in
            // transit mode.
            Assert.Equal("http://maps.google.com/maps?saddr=10.41,-75.536&daddr=10.4112,-75.537&directionsmode=transit", Telefono.Enlaces.Single());
            Pantalla.Tocar("ACEPTAR");

            Pantalla.Tocar("Filtrar");
            // Turns off the first type switch in the filter; after Buscar no bank is left, so that
            // switch stands for banks.
            Telefono.Ejecutar(() => Pantalla.Elementos(Pantalla.Visible).OfType<Switch>().First().IsToggled = false);
            Pantalla.Tocar("Buscar");
            texto = Pantalla.Texto();
            Assert.DoesNotContain("Banco", texto);
            Assert.Contains("- Corresponsal Pie de la Popa", texto);

            Pantalla.Atras();
            Pantalla.Tocar("Oficinas de atención");
            Telefono.Esperar(() => Pantalla.Texto().Contains("- Oficina Centro"));
            Assert.DoesNotContain("Corresponsal", Pantalla.Texto());
            Pantalla.Tocar("Oficina Los Ejecutivos / Cartagena");
            Assert.Contains("AV Pedro de Heredia # 31-40\nL-V 8:00-16:00", Pantalla.Texto());

            // No fix within the five seconds: the location message and no directions.
            CrossGeolocator.Current.Position = null;
            Pantalla.Tocar("¿CÓMO LLEGAR?");
            Assert.StartsWith(sinUbicacion, Pantalla.Alertas.Single());
            // The link from the earlier tap is still the only one, so no directions opened without
            // a fix.
            Assert.Single(Telefono.Enlaces);
        }

        [Fact]
        public void PuntosDePagoSinPermisoSinGpsONadaCerca()
        {
            Entorno.Registrado();
            Ubicar(10.41, -75.536);
            Pantalla.Tocar("m_PuntosPagoAtencion");
            const string aviso = "Para acceder a los puntos de pago y atención es necesario otorgar los permisos del GPS de su teléfono.";

            // A denied permission answer at the tap gives the toast and opens no map.
            CrossPermissions.Current.Answers[Permission.Location] = PermissionStatus.Denied;
            Pantalla.Tocar("Puntos de pago");
            Assert.Equal(aviso, Telefono.Avisos.Single());

            CrossPermissions.Current.Answers[Permission.Location] = PermissionStatus.Granted;
            // GPS off and no fix give the same toast a second time, and the menu page stays.
            Telefono.GpsActivo = false;
            CrossGeolocator.Current.Position = null;
            Pantalla.Tocar("Oficinas de atención");
            Assert.Equal(new[] { aviso, aviso }, Telefono.Avisos);
            Assert.IsType<PuntosPagoYAtencionMenuPage>(Pantalla.Visible);

            Telefono.GpsActivo = true;
            // A far position opens the map, and the "no points" alert comes once loading ends, so
            // the test waits for it.
            Ubicar(4.65, -74.06);
            Pantalla.Tocar("Puntos de pago");
            Telefono.Esperar(() => Pantalla.Alertas.Any());
            Assert.StartsWith("Puntos de pago y atención: No hay puntos de pago y atención en la zona.", Pantalla.Alertas.Single());

            // Location access turned off as each map opens: the page stays, with the location
            // message, and the filter has nothing to redraw.
            Pantalla.Atras();
            // QuitarUbicacion runs as the page opens, after the permission check at the tap has
            // passed; the second alert is the no-location one.
            Pantalla.Tocar("Puntos de pago", 0, QuitarUbicacion);
            Telefono.Esperar(() => Pantalla.Alertas.Count == 2);
            Assert.StartsWith(sinUbicacion, Pantalla.Alertas.Last());
            Pantalla.Tocar("Filtrar");
            // With no location the filter's Buscar draws nothing and the page stays.
            Pantalla.Tocar("Buscar");
            Assert.IsType<PuntosPagoYAtencionPage>(Pantalla.Visible);
            Pantalla.Atras();
            // The status is granted again so the offices tap passes its check, and only the luego
            // takes location away.
            CrossPermissions.Current.Status[Permission.Location] = PermissionStatus.Granted;
            Pantalla.Tocar("Oficinas de atención", 0, QuitarUbicacion);
            Assert.IsType<PuntosAtencionPage>(Pantalla.Visible);
            Assert.StartsWith(sinUbicacion, Pantalla.Alertas.Last());
        }

        [Fact]
        public void SuspensionesProgramadasCercaEnElMapaYLaLista()
        {
            Entorno.Registrado();
            Ubicar(10.41, -75.536);
            Pantalla.Tocar("m_SuspensionesProgramadas");
            Telefono.Esperar(() => Pantalla.Visible is MantenimientoProgramadoPage);

            var texto = Pantalla.Texto();
            // The seeded suspension's date is two days after the server's Ahora, in the yyyy-MM-dd
            // form the row shows.
            var fecha = Server.Estado.Ahora.Date.AddDays(2).ToString("yyyy-MM-dd");
            Assert.Contains("(Manga, Cuarta Avenida)", texto);
            Assert.Contains($"- Manga, Cuarta Avenida | Fecha programada | Hora inicio | Hora fin | {fecha} | 08:00 | 16:00", texto);
            Assert.Contains("- Bocagrande, Castillogrande", texto);
            Assert.DoesNotContain("Barranquilla", texto);

            // Once shown, the suspensions page no longer keeps the home page busy, also after a tap
            // that stays on it (GPS off: a toast, no page).
            Pantalla.Atras();
            // After leaving the suspensions page another menu item still opens its page, and
            // IsRunning is false, so the busy flag was cleared.
            Pantalla.Tocar("m_TuInformacion");
            Assert.IsType<TusDatosPage>(Pantalla.Visible);
            Pantalla.Atras();
            Assert.IsType<GarmeRoMasterDetailPageDetail>(Pantalla.Visible);
            Assert.False(DORDAVIO.ViewModel.MainViewModel.GetInstance().IsRunning);
            // With GPS off the tap shows only a toast, and IsRunning must still end false.
            Telefono.GpsActivo = false;
            Pantalla.Tocar("m_SuspensionesProgramadas");
            Assert.IsType<GarmeRoMasterDetailPageDetail>(Pantalla.Visible);
            Assert.False(DORDAVIO.ViewModel.MainViewModel.GetInstance().IsRunning);

            // Location turned off as the page opens: the page still shows the suspensions.
            Telefono.GpsActivo = true;
            // Location taken away as the page opens: the page still lists the suspensions.
            Pantalla.Tocar("m_SuspensionesProgramadas", 0, QuitarUbicacion);
            Assert.IsType<MantenimientoProgramadoPage>(Pantalla.Visible);
            Assert.Contains("- Bocagrande, Castillogrande", Pantalla.Texto());
        }

        [Fact]
        public void SuspensionesSinGpsSinPermisoONadaCerca()
        {
            Entorno.Registrado();
            Telefono.GpsActivo = false;
            Pantalla.Tocar("m_SuspensionesProgramadas");
            // With GPS off the suspensions tap shows a toast whose text speaks of payment points
            // and asks to turn GPS on.
            Assert.Equal("Para acceder a los puntos de pago y atención es necesario activar el GPS de su teléfono.", Telefono.Avisos.Single());

            Telefono.GpsActivo = true;
            // A denied permission gives an alert here, not a toast, and the home page stays.
            CrossPermissions.Current.Answers[Permission.Location] = PermissionStatus.Denied;
            Pantalla.Tocar("m_SuspensionesProgramadas");
            Assert.StartsWith("Acceso a ubicación: Debe otorgar permisos de acceso a ubicación para ver los puntos de pago y atención.", Pantalla.Alertas.Single());
            Assert.IsType<GarmeRoMasterDetailPageDetail>(Pantalla.Visible);

            CrossPermissions.Current.Answers[Permission.Location] = PermissionStatus.Granted;
            Ubicar(4.65, -74.06);
            Pantalla.Tocar("m_SuspensionesProgramadas");
            // A far position opens the page, and the no-suspensions alert arrives after it, so the
            // test waits for the second alert.
            Telefono.Esperar(() => Pantalla.Alertas.Count == 2);
            Assert.IsType<MantenimientoProgramadoPage>(Pantalla.Visible);
            Assert.StartsWith("Suspensiones programadas : No hay suspensiones programadas en la zona.", Pantalla.Alertas.Last());

            // One scheduled since then shows on "Buscar en esta área", on the same page.
            Entorno.Servidor.Estado.mantenimientos.Add(new Server.Mantenimiento { latitud = 4.651, longitud = -74.061, sectores = "Chapinero", inicio = "08:00", fin = "12:00", dias = 1 });
            Pantalla.Tocar("Buscar en esta área");
            // The new search raises no further alert and pushes no second suspensions page on the
            // navigation stack.
            Assert.Equal(2, Pantalla.Alertas.Count);
            Assert.Contains("- Chapinero", Pantalla.Texto());
            Assert.Single(App.Navigator.Navigation.NavigationStack.OfType<MantenimientoProgramadoPage>());
        }
    }
}
