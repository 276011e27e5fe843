/*
 * Checks which first page the app start picks from what the phone has stored, with Entorno giving
 * each test a new phone and server. With no stored user the start goes to registration. A stored
 * user whose typed code was not validated goes there too. A registered user with a validated code
 * reaches the main shell, and the phone's push token is then stored on the server under that
 * user's email.
 */
using System;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.View;
using Movil;
using Xamarin.Forms;
using Xunit;

namespace DORDAVIO.Tests
{
    // Job 1: the start chooses the first page from what the phone has stored, and sends the push token
    // of a user the server knows.
    public class InicioTests
    {
        [Fact]
        public void SinUsuarioElRegistro()
        {
            Entorno.Instalar();
            Telefono.Arrancar();

            Assert.IsType<Registro2Page>(Pantalla.Visible);
            Assert.Contains("Nombre y apellidos", Pantalla.Texto());
        }

        [Fact]
        public void CodigoRechazadoVuelveAlRegistro()
        {
            Entorno.Instalar();
            var db = new DataBaseService();
            // The user and a typed code with Validado = 0 are stored before the start, so the
            // start reads them.
            db.InsertUsuario(new Usuario { NombreUsuario = "Pedro", ApellidoUsuario = " Perez", NIC = 345678, NumeroCelular = 3009998877, CorreoElectronico = "pedro.perez@correo.example" });
            db.InsertValidarCodigo(new ValidarCodigo { Digitado = "11111111", Validado = 0 });
            Telefono.Arrancar();

            Assert.IsType<Registro2Page>(Pantalla.Visible);
        }

        [Fact]
        public void UsuarioConCodigoValidadoElMenuPrincipal()
        {
            Entorno.Registrado();

            Assert.IsType<GarmeRoMasterDetailPage>(Application.Current.MainPage);
            Assert.IsType<GarmeRoMasterDetailPageDetail>(Pantalla.Visible);
            // The server finds the user by email, and the token it holds must be the one the phone
            // has.
            Assert.Equal(Telefono.Token, Entorno.Servidor.Estado.UsuarioPorEmail("ana.ruiz@correo.example").token);
        }
    }
}
