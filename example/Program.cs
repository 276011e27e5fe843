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
    var partes = linea.Trim().Split(' ', 3);
    string resto = string.Join(" ", partes.Skip(1));
    switch (partes[0])
    {
        case "tap": Hacer(() => Pantalla.Tocar(resto)); break;
        case "type": Hacer(() => { var (nombre, n, texto) = Partir(resto); Pantalla.Escribir(nombre, texto, n); }); break;
        case "pick": Hacer(() => { var (nombre, _, item) = Partir(resto); Pantalla.Elegir(nombre, item); }); break;
        case "back": Hacer(Pantalla.Atras); break;
        case "swipe": Hacer(Pantalla.Deslizar); break;
        case "web": Hacer(() => Pantalla.Web(resto)); break;
        default: Console.WriteLine("tap <text or name> | type <name>[#n] [=] <text> | pick <name> [=] <item> | back | swipe | web <address> | quit"); break;
    }
}

// "<name> <text>": a name with spaces ends at " = "; "#n" after it means its n-th field (0 first).
static (string, int, string) Partir(string resto)
{
    int igual = resto.IndexOf(" = "), corte = igual >= 0 ? igual : resto.IndexOf(' ');
    var nombre = (corte < 0 ? resto : resto[..corte]).Split('#');
    return (nombre[0], nombre.Length > 1 ? int.Parse(nombre[1]) : 0, corte < 0 ? "" : resto[(corte + (igual >= 0 ? 3 : 1))..]);
}

static void Hacer(Action accion)
{
    try { accion(); }
    catch (Exception e) { Console.WriteLine("! " + e.Message); }
}
