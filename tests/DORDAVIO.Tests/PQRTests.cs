/*
 * Files PQRs and appeals through the app's forms and checks what reached the server started by
 * Entorno and what reached azurite. Abrir reaches a PQR menu option, and Llenar fills the fields
 * both forms share. Adjuntar writes a file in the phone folder and picks it. Radicar chains these
 * into one filing, whose number later tests use as a parent or look-up number. Ultima is the last
 * PQR the server stored, as JSON, and Subido reads its attachment back from the "adjuntos-pqr"
 * container after checking the stored URL. Validation tests fill a form step by step and check
 * each required-field alert in turn.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DORDAVIO.View;
using Movil;
using Plugin.FilePicker;
using Xunit;

namespace DORDAVIO.Tests
{
    // Jobs 13, 14 and 15: filing a PQR and an appeal (attachment to azurite), looking a filing up,
    // and the legacy form opened from the look-up page.
    public class PQRTests
    {
        /// <summary>
        /// Last throws when the server has stored no PQR yet.
        /// </summary>
        static JsonObject Ultima => Entorno.Servidor.Estado.pqrs.Last();

        static void Abrir(string opcion)
        {
            // The menu is tapped only when it is not already visible, so two Abrir calls in a row
            // work from the menu page.
            if (!(Pantalla.Visible is PQRMenuPage)) Pantalla.Tocar("m_PQR");
            Pantalla.Tocar(opcion);
        }

        static void Llenar(string correo = "ana.ruiz@correo.example")
        {
            Pantalla.Escribir("txtMunicipio", "Cartagena");
            // The motive is typed in an editor opened by tapping its placeholder and closed with
            // Aceptar.
            Pantalla.Tocar("Digite motivo de la PQR");
            Pantalla.Escribir("ComentariosEditor", "Cobro doble en la factura");
            Pantalla.Tocar("Aceptar");
            Pantalla.Escribir("Digite nombre completo", "Ana Ruiz");
            // Index 1 fills the second field that shows that placeholder.
            Pantalla.Escribir("correo@dominio.com", correo, 1);
        }

        static string Adjuntar(string nombre)
        {
            CrossFilePicker.Current.FilePath = Path.Combine(Telefono.Carpeta, nombre);
            File.WriteAllText(CrossFilePicker.Current.FilePath, "contenido de " + nombre);
            Pantalla.Tocar("Seleccionar archivo");
            var contenido = File.ReadAllText(CrossFilePicker.Current.FilePath);
            // Cleared so that a later tap without a new path does not pick this file again; the
            // content is returned for comparison with the uploaded blob.
            CrossFilePicker.Current.FilePath = null;
            return contenido;
        }

        // The file the server was told of, as azurite's container lists it.
        static string Subido(JsonObject pqr)
        {
            // The blob is looked up by the file name sent to the server; Single fails if the
            // container holds none or several with that name.
            var blob = Entorno.Blob("adjuntos-pqr", pqr["Adjunto"]["FileName"].ToString());
            Assert.Equal(pqr["cd_RutaContenedorAzure"].ToString(), blob.Uri.ToString());
            return blob.DownloadTextAsync().Result;
        }

        static string Radicar()
        {
            // The last Aceptar closes the confirmation, and id_PQR of the stored PQR is the filing
            // number.
            Abrir("Radicación de PQR");
            Llenar();
            Adjuntar("factura.jpg");
            Pantalla.Tocar("Enviar");
            Pantalla.Tocar("Aceptar");
            return Ultima["id_PQR"].ToString();
        }

        [Fact]
        public void RadicarPQRConAdjunto()
        {
            Entorno.Registrado();
            Abrir("Radicación de PQR");
            Pantalla.Tocar("Enviar");
            // Sending an empty form gives the municipio alert first.
            Assert.StartsWith("PQR: El campo municipio es requerido.", Pantalla.Alertas.Last());
            // The address has no part after its domain's dot, so the email check rejects it.
            Llenar("ana.ruiz@correo");
            Pantalla.Tocar("Enviar");
            Assert.StartsWith("NOTIFICACIÓN ELECTRÓNICA: Correo inválido.", Pantalla.Alertas.Last());
            Pantalla.Escribir("correo@dominio.com", "ana.ruiz@correo.example", 1);
            // A .txt attachment is rejected by extension.
            Adjuntar("factura.txt");
            Assert.StartsWith("Extensión inválida: La extensión del archivo no es válida.", Pantalla.Alertas.Last());
            // A path to a file that was never written gives an alert starting with "Error: ".
            CrossFilePicker.Current.FilePath = Path.Combine(Telefono.Carpeta, "borrada.pdf");
            Pantalla.Tocar("Seleccionar archivo");
            Assert.StartsWith("Error: ", Pantalla.Alertas.Last());
            var contenido = Adjuntar("factura.pdf");
            Pantalla.Tocar("Enviar");

            // The page just below the top one is the PQR menu, so the confirmation is pushed over
            // it.
            Assert.IsType<PQRMenuPage>(Pantalla.Paginas.Reverse().Skip(1).First());
            Assert.Contains("Su PQR ha sido recibida", Pantalla.Texto());
            Assert.Equal("Cobro doble en la factura", Ultima["ds_MotivoPQR"].ToString());
            // The identification comes from the document number that Entorno.Registrado stores for
            // the user.
            Assert.Equal("12345678", Ultima["cd_Identificacion"].ToString());
            // EndsWith because the stored file name can carry more in front of the picked name.
            Assert.EndsWith("factura.pdf", Ultima["Adjunto"]["FileName"].ToString());
            Assert.Equal(contenido, Subido(Ultima));
        }

        [Fact]
        public void PresentarRecursoConAdjunto()
        {
            Entorno.Registrado();
            var padre = Radicar();
            Abrir("Presentación de recursos");
            Pantalla.Tocar("2. Recurso de reposición y en subsidio apelación.");
            Llenar();
            Pantalla.Escribir("txtRadiPadre", padre);
            // An upper-case extension is accepted.
            var contenido = Adjuntar("RECURSO.PNG");
            Pantalla.Tocar("Enviar");

            Assert.Contains("Presentación de recursos", Pantalla.Texto());
            Assert.Contains("Su PQR ha sido recibida", Pantalla.Texto());
            Assert.Equal(padre, Ultima["cd_RadicadoPadre"].ToString());
            // The appeal is stored as not a PQR and as a reposición and apelación appeal, matching
            // option 2.
            Assert.Equal("false", Ultima["ind_PQR"].ToString());
            Assert.Equal("true", Ultima["ind_RecursoReposicionApelacion"].ToString());
            Assert.Equal(contenido, Subido(Ultima));
        }

        [Fact]
        public void RadicacionSinFavoritos()
        {
            // Before the phone starts, user 101 loses all favourite policies on the server, so the
            // form offers only "Otra" as policy.
            Entorno.Registrado(e => e.usuarios.Single(u => u.id == 101).favoritos.Clear());
            Abrir("Radicación de PQR");
            Assert.IsType<FormularioPQR2Page>(Pantalla.Visible);
            Assert.Contains("«Seleccione póliza»: Otra>", Pantalla.Texto());
        }

        [Fact]
        public void RecursoSinTipoNiRadicadoPadreOConUnoDesconocidoYAdjuntoCancelado()
        {
            Entorno.Registrado();
            Abrir("Presentación de recursos");
            Pantalla.Tocar("Enviar");
            // With no appeal type chosen, the first alert asks for one.
            Assert.StartsWith("PQR: Seleccione con una X", Pantalla.Alertas.Last());
            Pantalla.Tocar("1. Recurso de reposición.");
            Llenar();
            Pantalla.Tocar("Enviar");
            Assert.StartsWith("Presentación de recursos: El campo radicado padre es requerido.", Pantalla.Alertas.Last());
            // An unknown parent number and a pick that is cancelled after a valid one end on the
            // error page, and the server stores no new PQR.
            var antes = Entorno.Servidor.Estado.pqrs.Count;
            Pantalla.Escribir("txtRadiPadre", "999999");
            Adjuntar("recurso.pdf");
            CrossFilePicker.Current.Cancel = true;
            Pantalla.Tocar("Seleccionar archivo");
            CrossFilePicker.Current.Cancel = false;
            Pantalla.Tocar("Enviar");

            Assert.Contains("Ocurrio un error al enviar tu solicitud", Pantalla.Texto());
            Assert.Equal(antes, Entorno.Servidor.Estado.pqrs.Count);
        }

        [Fact]
        public void ConsultarLaPQRRadicada()
        {
            Entorno.Registrado();
            var numero = Radicar();
            Abrir("Consulta de PQR");
            // The look-up uses type CC, the stored document number and the number just filed.
            Pantalla.Elegir("Tipo identificación*", "CC");
            Pantalla.Escribir("N° Identificiación*", "12345678");
            Pantalla.Escribir("N° Radicado PQR*", numero);
            Pantalla.Tocar("Aceptar");

            var texto = Pantalla.Texto();
            Assert.Contains("Radicación de PQR", texto);
            Assert.Contains("Cobro doble en la factura", texto);
            Assert.Contains("Cartagena", texto);
            Pantalla.Tocar("Descargar adjunto aquí");
            // The download link opens the blob URL that the PQR stored.
            Assert.Equal(Ultima["cd_RutaContenedorAzure"].ToString(), Telefono.Enlaces.Last());
        }

        [Fact]
        public void ConsultaSinDatosOSinResultado()
        {
            Entorno.Registrado();
            Abrir("Consulta de PQR");
            // Each Aceptar reports the next missing field, in the order type, number, filing
            // number.
            Pantalla.Tocar("Aceptar");
            Assert.StartsWith("Consulta de PQR: El campo tipo identificación es requerido.", Pantalla.Alertas.Last());
            Pantalla.Elegir("Tipo identificación*", "Todos");
            Pantalla.Tocar("Aceptar");
            Assert.StartsWith("Consulta de PQR: El campo N° identificación es requerido.", Pantalla.Alertas.Last());
            Pantalla.Escribir("N° Identificiación*", "12345678");
            Pantalla.Tocar("Aceptar");
            Assert.StartsWith("Consulta de PQR: El Campo N° radicado PQR es requerido.", Pantalla.Alertas.Last());
            Pantalla.Escribir("N° Radicado PQR*", "999999");
            Pantalla.Tocar("Aceptar");

            Assert.StartsWith("Consulta de PQR: Los datos ingresados no generaron resultado.", Pantalla.Alertas.Last());
            // No result section is shown for an unknown number.
            Assert.DoesNotContain("Datos ingresados", Pantalla.Texto());
        }

        [Fact]
        public void FormularioAntiguoRadicaUnaPQR()
        {
            Entorno.Registrado();
            Abrir("Consulta de PQR");
            // "Radicar PQR" on the look-up page opens the legacy form.
            Pantalla.Tocar("Radicar PQR");
            Pantalla.Elegir("pkrTipoIdentificacion", "Cédula de ciudadanía");
            // The country and city are typed in part and then picked from the suggestions that
            // appear.
            Pantalla.Escribir("entryPais", "Colo");
            Pantalla.Tocar("Colombia");
            Pantalla.Tocar("Enviar");
            Assert.StartsWith("PQR: El campo Ciudad es requerido.", Pantalla.Alertas.Last());
            Pantalla.Escribir("entryCiudad", "Carta");
            Pantalla.Tocar("Cartagena");
            Pantalla.Escribir("txtDireccion", "CL 30 # 17-40");
            Pantalla.Elegir("pkrTipoSolicitud", "3. Reclamo");
            Pantalla.Elegir("pkrConceptoSolicitud", "1. Facturación");
            Pantalla.Tocar("Enviar");
            Assert.StartsWith("PQR: El campo Descripción de la PQR es requerido.", Pantalla.Alertas.Last());
            // The description editor is opened by touching the element whose text is empty.
            Pantalla.Tocar("");
            Pantalla.Escribir("ComentariosEditor", "Lectura errada del medidor");
            Pantalla.Tocar("Aceptar");
            // Two quick taps on Enviar file it once.
            var enviar = (Xamarin.Forms.IButtonController)Pantalla.Buscar("Enviar");
            var antes = Entorno.Servidor.Estado.pqrs.Count;
            // Both clicks are sent in one Ejecutar, before the first send can finish; the server
            // must still grow by exactly one PQR.
            Telefono.Ejecutar(() => { enviar.SendClicked(); enviar.SendClicked(); });

            Assert.StartsWith("PQR: Para Servicios Costeros", Pantalla.Alertas.Last());
            Assert.IsType<ListaPQRPage>(Pantalla.Visible);
            Assert.Equal(antes + 1, Entorno.Servidor.Estado.pqrs.Count);
            Assert.Equal("Lectura errada del medidor", Ultima["ds_MotivoPQR"].ToString());
            Assert.Equal("CL 30 # 17-40", Ultima["cd_Direccion"].ToString());
            // The municipality and the request type and concept picked in the pickers, as the
            // server stored them.
            Assert.Equal("Cartagena|3|5|FACT", $"{Ultima["nm_Municipio"]}|{Ultima["id_TipoSolicitudPQR"]}|{Ultima["id_ConceptoPQR"]}|{Ultima["cd_ConceptoPQR"]}");
        }
    }
}
