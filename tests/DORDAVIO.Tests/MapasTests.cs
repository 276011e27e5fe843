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
    // nothing near) and scheduled suspensions (map and list, GPS off, permission refused, nothing near).
    public class MapasTests
    {
        static void Ubicar(double latitud, double longitud) =>
            CrossGeolocator.Current.Position = new Position { Latitude = latitud, Longitude = longitud };

        [Fact]
        public void PuntosDePagoYOficinasCercaEnElMapa()
        {
            Entorno.Registrado();
            Ubicar(10.41, -75.536);
            Pantalla.Tocar("m_PuntosPagoAtencion");
            Pantalla.Tocar("Puntos de pago");
            Telefono.Esperar(() => Pantalla.Texto().Contains("- Banco Manga"));

            var texto = Pantalla.Texto();
            Assert.Contains("(Banco Manga / Cartagena)", texto);
            Assert.Contains("- Corresponsal Pie de la Popa / Cartagena | Corresponsales | CR 30 # 45-03 | L-S 7:00-20:00", texto);
            Assert.DoesNotContain("Oficina", texto);
            Assert.DoesNotContain("Barranquilla", texto);
            var iconos = Path.Combine(Telefono.Carpeta, "imagesFolder");
            Assert.Equal(new[] { "pin-banco.png", "pin-corresponsal.png", "pin-oficina.png" }, Directory.GetFiles(iconos).Select(Path.GetFileName).OrderBy(n => n));

            Pantalla.Tocar("Banco Manga / Cartagena");
            Assert.IsType<DetallePinPage>(Pantalla.Visible);
            Assert.Contains("CL 29 # 20-10\nL-V 8:00-16:00", Pantalla.Texto());
            Pantalla.Tocar("¿CÓMO LLEGAR?");
            Assert.Equal("http://maps.google.com/maps?saddr=10.41,-75.536&daddr=10.4112,-75.537&directionsmode=transit", Telefono.Enlaces.Single());
            Pantalla.Tocar("ACEPTAR");

            Pantalla.Tocar("Filtrar");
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
        }

        [Fact]
        public void PuntosDePagoSinPermisoSinGpsONadaCerca()
        {
            Entorno.Registrado();
            Ubicar(10.41, -75.536);
            Pantalla.Tocar("m_PuntosPagoAtencion");
            const string aviso = "Para acceder a los puntos de pago y atención es necesario otorgar los permisos del GPS de su teléfono.";

            CrossPermissions.Current.Answers[Permission.Location] = PermissionStatus.Denied;
            Pantalla.Tocar("Puntos de pago");
            Assert.Equal(aviso, Telefono.Avisos.Single());

            CrossPermissions.Current.Answers[Permission.Location] = PermissionStatus.Granted;
            Telefono.GpsActivo = false;
            CrossGeolocator.Current.Position = null;
            Pantalla.Tocar("Oficinas de atención");
            Assert.Equal(new[] { aviso, aviso }, Telefono.Avisos);
            Assert.IsType<PuntosPagoYAtencionMenuPage>(Pantalla.Visible);

            Telefono.GpsActivo = true;
            Ubicar(4.65, -74.06);
            Pantalla.Tocar("Puntos de pago");
            Telefono.Esperar(() => Pantalla.Alertas.Any());
            Assert.StartsWith("Puntos de pago y atención: No hay puntos de pago y atención en la zona.", Pantalla.Alertas.Single());
        }

        [Fact]
        public void SuspensionesProgramadasCercaEnElMapaYLaLista()
        {
            Entorno.Registrado();
            Ubicar(10.41, -75.536);
            Pantalla.Tocar("m_SuspensionesProgramadas");
            Telefono.Esperar(() => Pantalla.Visible is MantenimientoProgramadoPage);

            var texto = Pantalla.Texto();
            var fecha = Server.Estado.Ahora.Date.AddDays(2).ToString("yyyy-MM-dd");
            Assert.Contains("(Manga, Cuarta Avenida)", texto);
            Assert.Contains($"- Manga, Cuarta Avenida | Fecha programada | Hora inicio | Hora fin | {fecha} | 08:00 | 16:00", texto);
            Assert.Contains("- Bocagrande, Castillogrande", texto);
            Assert.DoesNotContain("Barranquilla", texto);

            // Once shown, the suspensions page no longer keeps the home page busy, also after a tap
            // that stays on it (GPS off: a toast, no page).
            Pantalla.Atras();
            Pantalla.Tocar("m_TuInformacion");
            Assert.IsType<TusDatosPage>(Pantalla.Visible);
            Pantalla.Atras();
            Assert.IsType<GarmeRoMasterDetailPageDetail>(Pantalla.Visible);
            Assert.False(DORDAVIO.ViewModel.MainViewModel.GetInstance().IsRunning);
            Telefono.GpsActivo = false;
            Pantalla.Tocar("m_SuspensionesProgramadas");
            Assert.IsType<GarmeRoMasterDetailPageDetail>(Pantalla.Visible);
            Assert.False(DORDAVIO.ViewModel.MainViewModel.GetInstance().IsRunning);
        }

        [Fact]
        public void SuspensionesSinGpsSinPermisoONadaCerca()
        {
            Entorno.Registrado();
            Telefono.GpsActivo = false;
            Pantalla.Tocar("m_SuspensionesProgramadas");
            Assert.Equal("Para acceder a los puntos de pago y atención es necesario activar el GPS de su teléfono.", Telefono.Avisos.Single());

            Telefono.GpsActivo = true;
            CrossPermissions.Current.Answers[Permission.Location] = PermissionStatus.Denied;
            Pantalla.Tocar("m_SuspensionesProgramadas");
            Assert.StartsWith("Acceso a ubicación: Debe otorgar permisos de acceso a ubicación para ver los puntos de pago y atención.", Pantalla.Alertas.Single());
            Assert.IsType<GarmeRoMasterDetailPageDetail>(Pantalla.Visible);

            CrossPermissions.Current.Answers[Permission.Location] = PermissionStatus.Granted;
            Ubicar(4.65, -74.06);
            Pantalla.Tocar("m_SuspensionesProgramadas");
            Telefono.Esperar(() => Pantalla.Alertas.Count == 2);
            Assert.IsType<MantenimientoProgramadoPage>(Pantalla.Visible);
            Assert.StartsWith("Suspensiones programadas : No hay suspensiones programadas en la zona.", Pantalla.Alertas.Last());
        }
    }
}
