// The start: does what the phone does and no more. It installs the phone stand-in, points the app's
// settings at this machine, starts the app, shows the visible page, its alerts and toasts, and takes
// the person's commands.
// Arguments: [server address] [storage connection string] [phone folder].
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using DORDAVIO;
using Movil;

var servidor = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
Telefono.Instalar(args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "telefono"));
AppConfiguration.ApiHost = AppConfiguration.ApiHostMitevik = AppConfiguration.ApiHostSyriVia = AppConfiguration.ApiHostSMS = servidor;
AppConfiguration.AZURE_STORAGE_CONNECTIONSTRING = args.Length > 1 ? args[1] : "UseDevelopmentStorage=true";
// Where the phone's GPS finds it: Cartagena.
Plugin.Geolocator.CrossGeolocator.Current.Position = new Plugin.Geolocator.Abstractions.Position { Latitude = 10.41, Longitude = -75.536 };
// The person's lines are read beside the phone's main thread, which meanwhile runs by itself.
var lineas = new BlockingCollection<string>();
new Thread(() => { for (string l; (l = Console.ReadLine()) != null;) lineas.Add(l); lineas.CompleteAdding(); }) { IsBackground = true }.Start();
Pantalla.Preguntar = (texto, opciones) =>
{
    Console.Write($"  {string.Join(" / ", opciones)}? ");
    var r = lineas.TryTake(out var l, Timeout.Infinite) ? l.Trim() : null;
    return opciones.FirstOrDefault(o => string.Equals(o, r, StringComparison.OrdinalIgnoreCase)) ?? opciones.Last();
};

Hacer(() => Telefono.Arrancar());
string mostrada = null;
while (!Telefono.Cerrada)
{
    // The screen is shown once it has stood still for half a second (what the app started has run),
    // after each command and whenever it changes.
    var pantalla = Pantalla.Texto();
    Telefono.Esperar(() => false, 0.5);
    if (pantalla != Pantalla.Texto()) continue;
    if (pantalla != mostrada) Console.Write((mostrada = pantalla) + "> ");
    if (!lineas.TryTake(out var linea))
    {
        if (lineas.IsCompleted) break;
        continue;
    }
    if (linea.Trim() == "quit") break;
    mostrada = null;
    var partes = linea.Trim().Split(' ', 3);
    string resto = string.Join(" ", partes.Skip(1));
    switch (partes[0])
    {
        case "tap": Hacer(() => { var m = Regex.Match(resto, @"^(.*?)(?:#(\d+))?$"); Pantalla.Tocar(m.Groups[1].Value, m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0); }); break;
        case "type": Hacer(() => { var (nombre, n, texto) = Partir(resto); Pantalla.Escribir(nombre, texto, n); }); break;
        case "pick": Hacer(() => { var (nombre, _, item) = Partir(resto); Pantalla.Elegir(nombre, item); }); break;
        case "back": Hacer(Pantalla.Atras); break;
        case "swipe": Hacer(Pantalla.Deslizar); break;
        case "web": Hacer(() => Pantalla.Web(resto)); break;
        default: Console.WriteLine("tap <text or name>[#n] | type <name>[#n] [=] <text> | pick <name> [=] <item> | back | swipe | web <address> | quit"); break;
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
