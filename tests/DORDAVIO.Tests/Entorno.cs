using System;
using System.IO;
using DORDAVIO.Model;
using DORDAVIO.Services;
using Movil;
using ServidorPrueba = Server.ServidorPrueba;

namespace DORDAVIO.Tests
{
    // What every job test starts from: the back end's stand-in in this process (started once) with
    // the app's hosts pointed at it, and a new phone (its own folder) for each test.
    static class Entorno
    {
        static readonly Lazy<ServidorPrueba> servidor = new Lazy<ServidorPrueba>(() => ServidorPrueba.Start());

        public static ServidorPrueba Servidor => servidor.Value;

        public static void Instalar()
        {
            Telefono.Instalar(Directory.CreateTempSubdirectory().FullName);
            AppConfiguration.ApiHost = AppConfiguration.ApiHostMitevik = AppConfiguration.ApiHostSyriVia = AppConfiguration.ApiHostSMS = Servidor.Url;
            AppConfiguration.AZURE_STORAGE_CONNECTIONSTRING = "UseDevelopmentStorage=true";
        }

        // A phone where the server's seeded user (Ana) registered and validated her code, started on
        // the main shell.
        public static void Registrado()
        {
            Instalar();
            var db = new DataBaseService();
            db.InsertUsuario(new Usuario { NombreUsuario = "Ana", ApellidoUsuario = " Maria Ruiz", NIC = 123456, NumeroCelular = 3001234567, CorreoElectronico = "ana.ruiz@correo.example", IdUsuarioDnn = 101, TipoDocumento = 1, NumeroDocumento = "12345678" });
            db.InsertCodigoValidacion(new CodigoValidacion { Codigovalidacion = "12345678", Fecha = DateTime.Now, Validado = 1 });
            Telefono.Arrancar();
        }
    }
}
