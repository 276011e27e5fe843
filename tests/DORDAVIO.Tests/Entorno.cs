using System;
using System.IO;
using Movil;
using Server;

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
    }
}
