/*
 * Each test opens a form from the drawer or from a home tile with a fixed location, fills it
 * through Pantalla, and sends it. Missing or invalid fields are checked by the alert that each
 * send raises. Complete sends are checked against the report the server stored and the names of
 * the files in its zip. Media comes either from the camera or from files the test writes into
 * Telefono.Carpeta and hands to CrossMedia as the gallery's pick.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DORDAVIO.View;
using Movil;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xunit;

namespace DORDAVIO.Tests
{
    // Jobs 18 and 19: the fraud report (drawer, map location, photo and video) and the cleaning
    // request (home tile and drawer), each with its zip in azurite and the server's answer shown.
    public class DenunciasTests
    {
        /// <summary>
        /// With menu set to false, the tile is tapped on the home page without opening the drawer.
        /// </summary>
        static void Abrir(string tile, bool menu = true)
        {
            Entorno.Registrado();
            CrossGeolocator.Current.Position = new Position { Latitude = 10.41, Longitude = -75.536 };
            if (menu) Pantalla.Deslizar();
            Pantalla.Tocar(tile);
        }

        /// <summary>
        /// Contains is used rather than equality, so the alert's title and button text need not be
        /// spelled out.
        /// </summary>
        static void Enviar(string mensaje)
        {
            Pantalla.Tocar("Enviar");
            Assert.Contains(mensaje, Pantalla.Alertas.Last());
        }

        static void Describir(string texto)
        {
            // The empty-label tap is followed by typing into ComentariosEditor and confirming with
            // Aceptar.
            Pantalla.Tocar("");
            Pantalla.Escribir("ComentariosEditor", texto);
            Pantalla.Tocar("Aceptar");
        }

        // A file of the phone's gallery (the gallery picker hands back the file itself).
        static string EnLaGaleria(string nombre)
        {
            var ruta = Path.Combine(Telefono.Carpeta, nombre);
            // The content is never checked later; only the file's name and its presence are.
            File.WriteAllBytes(ruta, new byte[] { 0, 0, 0, 8, 102, 114, 101, 101 });
            return ruta;
        }

        // The files in the zip that azurite holds for the report.
        static string[] Subido(string contenedor, JsonObject reporte) =>
            Entorno.EnElZip(Entorno.Blob(contenedor, reporte["Adjunto"]["FileName"].ToString()));

        [Fact]
        public void DenunciaDeFraudeDesdeElMenuConUbicacionFotoYVideo()
        {
            Abrir("Denuncia de fraude");
            Assert.IsType<DenunciaFraudePage>(Pantalla.Visible);
            Describir("Conexión directa al poste de la esquina");
            Pantalla.Tocar("mitevikgps");
            Pantalla.Tocar("MainMap");
            Pantalla.Tocar("Guardar ubicación");
            // The map's save writes the location set in Abrir into the form as "10.41, -75.536".
            Assert.Contains("10.41, -75.536", Pantalla.Texto());
            Pantalla.Tocar("camara");
            Pantalla.Tocar("deviceIconCamara");
            Pantalla.Tocar("tomarVideo");
            Pantalla.Tocar("deviceIconVideo");
            // The server can't be reached: the form stays, with its photo and video, to be sent again.
            var servidor = AppConfiguration.ApiHostMitevik;
            // Nothing listens on port 1 of the loopback address, so this send fails. The host is
            // restored before the asserts, and the second send below succeeds with the same photo
            // and video.
            AppConfiguration.ApiHostMitevik = "http://127.0.0.1:1/";
            Pantalla.Tocar("Enviar");
            AppConfiguration.ApiHostMitevik = servidor;
            Assert.IsType<DenunciaFraudePage>(Pantalla.Visible);
            Pantalla.Tocar("Enviar");

            var d = Entorno.Servidor.Estado.denuncias.Last();
            // The alert carries the id that the server gave the stored report.
            Assert.Contains($"Denuncia de fraude {d["id_DenunciaFraude"]} guardada con éxito.", Pantalla.Alertas.Last());
            // In the stored report, cd_Apellidos begins with a space.
            Assert.Equal("Ana| Maria Ruiz|10.41|-75.536", $"{d["cd_Nombres"]}|{d["cd_Apellidos"]}|{d["Latitud"]}|{d["Longitud"]}");
            // The fraud zip names its photo and video with fixed names, in this order.
            Assert.Equal(new[] { "FotoFraude.jpg", "FraudeVideo.mp4" }, Subido("denuncia-fraudes-adjuntos", d));
        }

        [Fact]
        public void DenunciaIncompletaDaElMensajeDeCadaCampo()
        {
            Abrir("Denuncia de fraude");
            int antes = Entorno.Servidor.Estado.denuncias.Count;
            Pantalla.Escribir("Digite nombre", "");
            Enviar("El campo nombres y apellidos es requerido.");
            Pantalla.Escribir("Digite nombre", "Ana Ruiz");
            Pantalla.Escribir("Digite correo electrónico", "");
            Enviar("El campo correo electrónico es requerido.");
            Pantalla.Escribir("Digite correo electrónico", "ana@correo");
            // A missing domain dot and a trailing " x" give two different messages, "invalido"
            // without an accent and "inválido" with one, so they come from separate checks.
            Enviar("Correo invalido.");
            Pantalla.Escribir("Digite correo electrónico", "ana@correo.co x");
            Enviar("Correo inválido.");
            Pantalla.Escribir("Digite correo electrónico", "ana@correo.co");
            Pantalla.Escribir("Digite teléfono", "12345");
            Enviar("El campo Teléfono debe tener entre 7 y 10 dígitos.");
            Pantalla.Escribir("Digite teléfono", "");
            Enviar("El campo descripción y ubicación del fraude es requerido.");
            Describir("Medidor adulterado");
            // A description alone is not enough; a location must also be chosen.
            Enviar("Debe seleccionar una ubicación del fraude.");
            Pantalla.Tocar("mitevikgps");
            // Saving without tapping the map raises the invalid-location alert, and Atras then
            // leaves the map.
            Pantalla.Tocar("Guardar ubicación");
            Assert.Contains("Debe seleccionar una ubicación válida en el mapa.", Pantalla.Alertas.Last());
            Pantalla.Atras();
            // Location access turned off as the map opens: the map still opens.
            Pantalla.Tocar("mitevikgps", 0, () => CrossPermissions.Current.Status[Permission.Location] = CrossPermissions.Current.Answers[Permission.Location] = PermissionStatus.Denied);
            Assert.IsType<MapaUbicacionPage>(Pantalla.Visible);
            Pantalla.Atras();
            Telefono.GpsActivo = false;
            Pantalla.Tocar("mitevikgps");
            // With GPS off, the app shows a notice in Telefono.Avisos and no alert.
            Assert.Contains("es necesario activar el GPS", Telefono.Avisos.Last());
            CrossMedia.Current.PhotoPath = EnLaGaleria("medidor.jpg");
            Pantalla.Tocar("camara");
            Pantalla.Tocar("FilePicture");
            // Picking from the gallery leaves the original file in place.
            Assert.True(File.Exists(CrossMedia.Current.PhotoPath));
            // None of the failed or partial sends above stored a report on the server.
            Assert.Equal(antes, Entorno.Servidor.Estado.denuncias.Count);
        }

        [Fact]
        public void SolicitudDeAseoDesdeElInicioConVideoDeLaGaleria()
        {
            // Opens the home tile m_Aseo instead of the drawer entry.
            Abrir("m_Aseo", false);
            Assert.IsType<AseoPage>(Pantalla.Visible);
            Pantalla.Escribir("Digite municipio", "Cartagena");
            Pantalla.Elegir("pikTipoSoli", "Recolección de podas");
            Describir("Ramas cortadas frente a la casa");
            // A recorded video (trimmed), then the gallery's video in its place, and the gallery's photo.
            Pantalla.Tocar("Cargar video");
            Pantalla.Tocar("deviceIconVideo");
            CrossMedia.Current.VideoPath = EnLaGaleria("poda.m4v");
            Pantalla.Tocar("Cargar video");
            // The gallery video replaces the recorded one, and the zip keeps the gallery file
            // names, unlike the fixed names in the fraud zip.
            Pantalla.Tocar("FileVideo");
            CrossMedia.Current.PhotoPath = EnLaGaleria("ramas.jpg");
            Pantalla.Tocar("Cargar foto");
            Pantalla.Tocar("FilePicture");
            Pantalla.Tocar("Enviar");

            // Success is shown in the page text, not in an alert.
            Assert.Contains("Su reporte ha sido recibido", Pantalla.Texto());
            var r = Entorno.Servidor.Estado.reportesAseo.Last();
            // The policy 123456 is the one from the signed-in user.
            Assert.Equal("Ana|Maria Ruiz|123456|Recolección de podas|Cartagena", $"{r["cd_Nombres"]}|{r["cd_Apellidos"]}|{r["cd_Poliza"]}|{r["cd_TipoSolicitud"]}|{r["cd_Municipio"]}");
            Assert.Equal(new[] { "poda.m4v", "ramas.jpg" }, Subido("reporte-aseo", r));
            // The gallery files are still in place after the upload.
            Assert.True(File.Exists(CrossMedia.Current.VideoPath) && File.Exists(CrossMedia.Current.PhotoPath));
        }

        [Fact]
        public void AseoDesdeElMenuIncompletoDaElMensajeDeCadaCampo()
        {
            Abrir("Aseo");
            Assert.IsType<AseoPage>(Pantalla.Visible);
            Pantalla.Escribir("Digite nombre", "");
            Enviar("El campo Nombres es requerido.");
            Pantalla.Escribir("Digite nombre", "Ana");
            Pantalla.Escribir("Digite Apellidos", "");
            Enviar("El campo Apellido es requerido.");
            Pantalla.Escribir("Digite Apellidos", "Ruiz");
            Pantalla.Escribir("Digite correo electrónico", "ana.correo");
            Enviar("Correo inválido.");
            Pantalla.Escribir("Digite correo electrónico", "ana@correo.co");
            // Choosing "Otra" in pkDireccion makes a typed address required.
            Pantalla.Elegir("pkDireccion", "Otra");
            Enviar("El campo dirreción o punto de referencia es requerido.");
            Pantalla.Escribir("Digite dirección o punto de referencia", "Calle 5 # 3-20");
            Enviar("El campo municipio es requerido.");
            Pantalla.Escribir("Digite municipio", "Turbaco");
            Pantalla.Escribir("Digite teléfono", "300");
            Enviar("El campo Teléfono debe tener entre 7 y 10 dígitos.");
            Pantalla.Escribir("Digite teléfono", "");
            // With the phone cleared, the next check is the empty pikTipoSoli picker, and it
            // reports with this message.
            Enviar("El campo Tipo de daño es requerido.");
            Pantalla.Elegir("pikTipoSoli", "Recolección de escombros");
            Enviar("El campo Descripción del daño es requerido.");
            // After the failed sends, the form stays open with its entries.
            Assert.IsType<AseoPage>(Pantalla.Visible);
        }
    }
}
