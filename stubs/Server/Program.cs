// Stand-in for the utility's back end, bank gateway and SMS gateway, started from the command
// line: dotnet run --project stubs/Server -- --port 5080   (port 0 = any free port; Ctrl+C stops).
using Server;

int puerto = 5080;
for (int i = 0; i + 1 < args.Length; i++)
{
    if (args[i] == "--port") puerto = int.Parse(args[i + 1]);
}
using var servidor = ServidorPrueba.Start(puerto);
Console.WriteLine("Servidor de prueba escuchando en " + servidor.Url);
await servidor.EsperarFinAsync();
