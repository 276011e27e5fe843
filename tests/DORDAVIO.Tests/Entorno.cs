using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using DORDAVIO.Model;
using DORDAVIO.Services;
using Movil;
using ServidorPrueba = Server.ServidorPrueba;

namespace DORDAVIO.Tests
{
    // What every job test starts from: a new phone (its own folder) and a new back end's stand-in
    // (seeded afresh, in this process) with the app's hosts pointed at it.
    static class Entorno
    {
        public static ServidorPrueba Servidor { get; private set; }

        public static void Instalar()
        {
            Servidor?.Dispose();
            Servidor = ServidorPrueba.Start();
            Telefono.Instalar(Directory.CreateTempSubdirectory().FullName);
            AppConfiguration.ApiHost = AppConfiguration.ApiHostMitevik = AppConfiguration.ApiHostSyriVia = AppConfiguration.ApiHostSMS = Servidor.Url;
            AppConfiguration.AZURE_STORAGE_CONNECTIONSTRING = "UseDevelopmentStorage=true";
        }

        // A phone where the server's seeded user (Ana) registered and validated her code, started on
        // the main shell (after `antes`, which readies the server and the phone).
        public static void Registrado(Action<Server.Estado> antes = null)
        {
            Instalar();
            var db = new DataBaseService();
            db.InsertUsuario(new Usuario { NombreUsuario = "Ana", ApellidoUsuario = " Maria Ruiz", NIC = 123456, NumeroCelular = 3001234567, CorreoElectronico = "ana.ruiz@correo.example", IdUsuarioDnn = 101, TipoDocumento = 1, NumeroDocumento = "12345678" });
            db.InsertCodigoValidacion(new CodigoValidacion { Codigovalidacion = "12345678", Fecha = DateTime.Now, Validado = 1 });
            antes?.Invoke(Servidor.Estado);
            Telefono.Arrancar();
        }

        // The blob that azurite holds under that name in that container.
        public static CloudBlockBlob Blob(string contenedor, string nombre) =>
            CloudStorageAccount.Parse("UseDevelopmentStorage=true").CreateCloudBlobClient().GetContainerReference(contenedor)
                .ListBlobsSegmentedAsync(nombre, null).Result.Results.OfType<CloudBlockBlob>().Single(b => b.Name == nombre);

        // The names of the files in a zip that azurite holds.
        public static string[] EnElZip(CloudBlockBlob blob)
        {
            var zip = new MemoryStream();
            blob.DownloadToStreamAsync(zip).Wait();
            return new ZipArchive(zip).Entries.Select(e => e.Name).OrderBy(n => n).ToArray();
        }
    }
}
