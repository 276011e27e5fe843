// The start: does what the phone does and no more. It installs the phone stand-in, points the app's
// settings at this machine, starts the app, shows the visible page, its alerts and toasts, and takes
// the person's commands.
// Arguments: [server address] [storage connection string] [phone folder].
using System;
using System.IO;
using System.Linq;
using DORDAVIO;
using Movil;

var servidor = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
Telefono.Instalar(args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "telefono"));
AppConfiguration.ApiHost = AppConfiguration.ApiHostMitevik = AppConfiguration.ApiHostSyriVia = AppConfiguration.ApiHostSMS = servidor;
AppConfiguration.AZURE_STORAGE_CONNECTIONSTRING = args.Length > 1 ? args[1] : "UseDevelopmentStorage=true";
// Where the phone's GPS finds it: Cartagena.
Plugin.Geolocator.CrossGeolocator.Current.Position = new Plugin.Geolocator.Abstractions.Position { Latitude = 10.41, Longitude = -75.536 };
Pantalla.Preguntar = (texto, opciones) =>
{
    Console.Write($"  {string.Join(" / ", opciones)}? ");
    var r = Console.ReadLine()?.Trim();
    return opciones.FirstOrDefault(o => string.Equals(o, r, StringComparison.OrdinalIgnoreCase)) ?? opciones.Last();
};

Hacer(() => Telefono.Arrancar());
while (!Telefono.Cerrada)
{
    Console.Write(Pantalla.Texto() + "> ");
    var linea = Console.ReadLine();
    if (linea == null || linea.Trim() == "quit") break;
    var partes = linea.Trim().Split(' ', 2);
    string resto = partes.Length > 1 ? partes[1] : "";
    // A name with spaces goes in quotes: type "Digite municipio" Cartagena
    int fin = resto.StartsWith("\"") ? resto.IndexOf('"', 1) : resto.IndexOf(' ');
    string uno = (fin < 0 ? resto : resto.Substring(0, fin)).Trim('"'), dos = fin < 0 ? "" : resto.Substring(fin + 1).Trim();
    switch (partes[0])
    {
        case "tap": Hacer(() => Pantalla.Tocar(resto)); break;
        case "type": Hacer(() => Pantalla.Escribir(uno, dos)); break;
        case "pick": Hacer(() => Pantalla.Elegir(uno, dos)); break;
        case "back": Hacer(Pantalla.Atras); break;
        case "swipe": Hacer(Pantalla.Deslizar); break;
        case "web": Hacer(() => Pantalla.Web(resto)); break;
        default: Console.WriteLine("tap <text or name> | type <name> <text> | pick <name> <item> (a name with spaces in quotes) | back | swipe | web <address> | quit"); break;
    }
}

static void Hacer(Action accion)
{
    try { accion(); }
    catch (Exception e) { Console.WriteLine("! " + e.Message); }
}
