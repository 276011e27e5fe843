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
    string uno = partes.Length > 1 ? partes[1] : "", resto = string.Join(" ", partes.Skip(1)), dos = partes.Length > 2 ? partes[2] : "";
    switch (partes[0])
    {
        case "tap": Hacer(() => Pantalla.Tocar(resto)); break;
        case "type": Hacer(() => Escribir(resto)); break;
        case "pick": Hacer(() => Pantalla.Elegir(uno, dos)); break;
        case "back": Hacer(Pantalla.Atras); break;
        case "swipe": Hacer(Pantalla.Deslizar); break;
        case "web": Hacer(() => Pantalla.Web(resto)); break;
        default: Console.WriteLine("tap <text or name> | type <name>[#n] [=] <text> | pick <name> <item> | back | swipe | web <address> | quit"); break;
    }
}

// type <name> <text>: a name with spaces ends at " = "; "#n" after it types into its n-th field (0 first).
static void Escribir(string resto)
{
    int igual = resto.IndexOf(" = "), corte = igual >= 0 ? igual : resto.IndexOf(' ');
    var nombre = (corte < 0 ? resto : resto[..corte]).Split('#');
    Pantalla.Escribir(nombre[0], corte < 0 ? "" : resto[(corte + (igual >= 0 ? 3 : 1))..], nombre.Length > 1 ? int.Parse(nombre[1]) : 0);
}

static void Hacer(Action accion)
{
    try { accion(); }
    catch (Exception e) { Console.WriteLine("! " + e.Message); }
}
