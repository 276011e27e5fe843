/*
 * Exercises sign-up and SMS validation starting from a fresh install (Entorno.Instalar) and an app
 * start (Telefono.Arrancar). Llenar fills the registration form with a fixed phone, document type
 * and number, then taps a button whose label differs between Registro2Page and RegistroPage. The
 * checks compare what the server stored (users, outgoing SMS, favourite policies) and what the
 * local DataBaseService holds. The validation code is read from the server's outgoing SMS, so the
 * flow runs without a real phone.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using DORDAVIO.Services;
using DORDAVIO.View;
using Movil;
using Xamarin.Forms;
using Xunit;

namespace DORDAVIO.Tests
{
    // Job 2: registration on Registro2Page (and RegistroPage from the home page) and the SMS code on CodigoPage.
    public class RegistroTests
    {
        /// <summary>
        /// The default button label is Registro2Page's; RegistroPage's test passes "Iniciar
        /// sesión".
        /// </summary>
        static void Llenar(string nombre, string poliza, string correo, string boton = "INICIAR SESIÓN")
        {
            Pantalla.Escribir("Nombre", nombre);
            Pantalla.Escribir("NIC", poliza);
            Pantalla.Escribir("NumeroCelular", "3009998877");
            Pantalla.Escribir("CorreoElectronico", correo);
            Pantalla.Elegir("TipoDocumento", "Cédula de ciudadanía");
            Pantalla.Escribir("NumeroDocumento", "998877");
            Pantalla.Tocar(boton);
        }

        [Fact]
        public void RegistraYValidaElCodigoDelSMS()
        {
            Entorno.Instalar();
            Telefono.Arrancar();
            Llenar("Pedro Perez", "345678", "pedro.perez@correo.example");

            Assert.IsType<CodigoPage>(Pantalla.Visible);
            Assert.NotNull(Entorno.Servidor.Estado.UsuarioPorEmail("pedro.perez@correo.example"));
            // The code sent is the first run of eight digits in the last SMS to the fixed phone
            // number.
            var sms = Entorno.Servidor.Estado.sms.Last(m => m.numero.EndsWith("3009998877")).sms;
            string codigo = Regex.Match(sms, @"\d{8}").Value;

            // A code that differs from the one sent keeps CodigoPage open with an invalid-code
            // alert.
            Pantalla.Escribir("ctCodigo", "11111111");
            Pantalla.Tocar("Validar Código");
            Assert.EndsWith("Código inválido. [Aceptar]", Pantalla.Alertas.Last());
            Assert.IsType<CodigoPage>(Pantalla.Visible);

            Pantalla.Escribir("ctCodigo", codigo);
            Pantalla.Tocar("Validar Código");
            // The right code leads to the menu page; the local database keeps only the first word
            // of the name and marks the code validated (1). The policy entered becomes a favourite
            // on the server.
            Assert.IsType<GarmeRoMasterDetailPageDetail>(Pantalla.Visible);
            var db = new DataBaseService();
            Assert.Equal("Pedro", db.GetUsuario("").NombreUsuario);
            Assert.Equal(1, db.GetCodigoValidacion().Validado);
            Assert.Contains(Entorno.Servidor.Estado.UsuarioPorEmail("pedro.perez@correo.example").favoritos, f => f.nic == "345678");

            // On a later start the saved registration goes straight to the master-detail page.
            Telefono.Arrancar();
            Assert.IsType<GarmeRoMasterDetailPage>(Application.Current.MainPage);
        }

        [Fact]
        public void CamposMalosYPolizaDesconocida()
        {
            Entorno.Instalar();
            Telefono.Arrancar();

            // Empty name, an address without a domain suffix, a single-word name and an unknown
            // policy are each rejected with their own alert.
            Llenar("", "345678", "luis@correo.example");
            Assert.Contains("El nombre y apellido no puede estar vacío.", Pantalla.Alertas.Last());
            Llenar("Luis Gomez", "345678", "luis@correo");
            Assert.Contains("Email inválido.", Pantalla.Alertas.Last());
            Llenar("Luis", "345678", "luis@correo.example");
            Assert.Contains("Debe ingresar el nombre y apellido separado por un espacio.", Pantalla.Alertas.Last());
            Llenar("Luis Gomez", "999999", "luis@correo.example");
            Assert.Contains("La póliza ingresada no se encuentra registrada", Pantalla.Alertas.Last());

            // None of these attempts leaves the form or creates the user.
            Assert.IsType<Registro2Page>(Pantalla.Visible);
            Assert.Null(Entorno.Servidor.Estado.UsuarioPorEmail("luis@correo.example"));
        }

        [Fact]
        public void TiposDeDocumentoMalosSeCarganDeNuevoAlVolver()
        {
            Entorno.Instalar();
            var tipos = Entorno.Servidor.Estado.tiposIdentificacion;
            // A document type holding only a Value is put first in the server's list; the app
            // still shows Registro2Page.
            tipos.Insert(0, new JsonObject { ["Value"] = 9 });
            Telefono.Arrancar();
            Assert.IsType<Registro2Page>(Pantalla.Visible);

            // Once the bad entry is gone, a restart loads the types again and registration goes
            // through.
            tipos.RemoveAt(0);
            Telefono.Arrancar();
            Llenar("Pedro Perez", "345678", "pedro.perez@correo.example");
            Assert.IsType<CodigoPage>(Pantalla.Visible);
        }

        [Fact]
        public void ElInicioSinNombrePideElRegistro()
        {
            Entorno.Instalar();
            // A validated code saved locally but no name in memory makes startup show
            // RegistroPage.
            new DataBaseService().InsertCodigoValidacion(new DORDAVIO.Model.CodigoValidacion { Codigovalidacion = "12345678", Validado = 1 });
            App.Nombre = null; // a new process starts with no name in memory
            Telefono.Arrancar();
            Assert.IsType<RegistroPage>(Pantalla.Visible);

            Llenar("Marta Diaz", "", "marta.diaz@correo.example", "Iniciar sesión");
            Assert.Contains("La póliza no puede estar vacío.", Pantalla.Alertas.Last());
            // A policy containing a hyphen is not accepted and the page stays put.
            Llenar("Marta Diaz", "345-678", "marta.diaz@correo.example", "Iniciar sesión");
            Assert.IsType<RegistroPage>(Pantalla.Visible);
            Llenar("Marta Diaz", "345678", "marta.diaz@correo.example", "Iniciar sesión");
            Assert.IsType<CodigoPage>(Pantalla.Visible);
            Assert.NotNull(Entorno.Servidor.Estado.UsuarioPorEmail("marta.diaz@correo.example"));
        }
    }
}
