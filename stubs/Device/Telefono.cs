// Stand-in for the phone: what the Android head gives Xamarin.Forms (platform services, main thread,
// timers, links, screen size, system resources) and the app (its DependencyService services), set up
// by one call, Instalar.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using DORDAVIO;

namespace Movil
{
    public static class Telefono
    {
        // The phone's documents folder (the app's local folder, SQLite's HOME).
        public static string Carpeta { get; private set; }
        public static bool GpsActivo { get; set; } = true;
        public static string Token { get; internal set; }
        public static List<string> Enlaces { get; } = new List<string>();
        public static List<string> Avisos { get; } = new List<string>();
        public static List<string> Abiertos { get; } = new List<string>();
        public static bool Cerrada { get; internal set; }

        internal static HiloPrincipal Hilo = new HiloPrincipal();

        public static void Instalar(string carpeta)
        {
            Carpeta = Path.GetFullPath(carpeta);
            Directory.CreateDirectory(Carpeta);
            Environment.SetEnvironmentVariable("HOME", Carpeta);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Carpeta);
            App.AbsolutePath = Carpeta;
            // Each install is a new process: the app's singletons start again.
            foreach (var t in typeof(App).Assembly.GetTypes())
                t.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
            Hilo = new HiloPrincipal();
            Xamarin.Forms.Device.PlatformServices = new Plataforma();
            Xamarin.Forms.Device.Info = new Info();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new Recursos());
            GpsActivo = true;
            // A new phone's own services: online, no permission given yet, no position, camera and files as they come.
            Plugin.Connectivity.CrossConnectivity.Current = new Plugin.Connectivity.CrossConnectivity();
            Plugin.Permissions.CrossPermissions.Current = new Plugin.Permissions.CrossPermissions();
            Plugin.Geolocator.CrossGeolocator.Current = new Plugin.Geolocator.CrossGeolocator();
            Plugin.Media.CrossMedia.Current = new Plugin.Media.CrossMedia();
            Plugin.FilePicker.CrossFilePicker.Current = new Plugin.FilePicker.CrossFilePicker();
            Cerrada = false;
            Enlaces.Clear(); Avisos.Clear(); Abiertos.Clear();
            Token = Guid.NewGuid().ToString("N");
            Servicios.Registrar();
            Pantalla.Instalar();
        }

        // What the phone does when the person opens the app: creates it, shows its page, sends start.
        public static App Arrancar()
        {
            App app = null;
            Ejecutar(() =>
            {
                app = new App();
                Pantalla.Actualizar();
                app.SendStart();
            });
            return app;
        }

        // Runs an action on the main thread and waits until the app is idle again (no queued call,
        // no running async void handler), at most the given seconds.
        public static void Ejecutar(Action accion, int segundos = 20)
        {
            Hilo.Post(_ => accion(), null);
            Esperar(null, segundos);
        }

        // Pumps the main thread until the condition holds (or the app is idle, without one).
        public static bool Esperar(Func<bool> hasta = null, double segundos = 20) => Hilo.Bombear(hasta, TimeSpan.FromSeconds(segundos));

        internal static void Decir(string que, List<string> lista, string texto)
        {
            lista?.Add(texto);
            Console.WriteLine($"[{que}] {texto}");
        }
    }

    // The main thread: a queue that the driver pumps. async void handlers count as running work.
    class HiloPrincipal : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> cola = new BlockingCollection<(SendOrPostCallback, object)>();
        int enCurso;
        internal Thread Actual;

        public override void Post(SendOrPostCallback d, object state) => cola.Add((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Actual) { d(state); return; }
            var hecho = new ManualResetEventSlim();
            Post(s => { try { d(s); } finally { hecho.Set(); } }, state);
            hecho.Wait();
        }

        public override void OperationStarted() => Interlocked.Increment(ref enCurso);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref enCurso);
            Post(_ => { }, null);
        }

        public override SynchronizationContext CreateCopy() => this;

        internal bool Bombear(Func<bool> hasta, TimeSpan maximo)
        {
            var antes = Current;
            var hiloAntes = Actual;
            SetSynchronizationContext(this);
            Actual = Thread.CurrentThread;
            var fin = DateTime.UtcNow + maximo;
            try
            {
                while (true)
                {
                    while (cola.TryTake(out var item))
                    {
                        item.Item1(item.Item2);
                        Pantalla.Actualizar();
                    }
                    if (hasta != null ? hasta() : Volatile.Read(ref enCurso) == 0)
                        return true;
                    var falta = fin - DateTime.UtcNow;
                    if (falta <= TimeSpan.Zero)
                        return false;
                    if (cola.TryTake(out var sig, falta))
                    {
                        sig.Item1(sig.Item2);
                        Pantalla.Actualizar();
                    }
                }
            }
            finally
            {
                Actual = hiloAntes;
                SetSynchronizationContext(antes);
            }
        }
    }

    class Plataforma : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => Thread.CurrentThread != Telefono.Hilo.Actual;
        public string RuntimePlatform => Xamarin.Forms.Device.Android;
        /// <summary>
        /// This is always Light, whatever the host, whereas Android reports the theme the system is
        /// set to.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Telefono.Hilo.Post(_ => action(), null);

        public Ticker CreateTicker() => new Reloj();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        // Android's sizes in sp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            await http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new Almacen();

        /// <summary>
        /// Nothing is opened here: the address is only logged and added to Enlaces, whereas Android
        /// starts an activity for it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Telefono.Decir("abre", Telefono.Enlaces, uri.ToString());

        /// <summary>
        /// Callbacks run only while Esperar or Ejecutar pump the main thread; between pumps they
        /// wait in the queue, unlike Android's looper, which runs them on time.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var hilo = Telefono.Hilo;
            Timer t = null;
            t = new Timer(_ => hilo.Post(__ =>
            {
                if (callback()) t.Change(interval, Timeout.InfiniteTimeSpan);
                else t.Dispose();
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// This only sets Cerrada and logs, so the app and its pages keep running, whereas Android
        /// finishes the app's activity.
        /// </summary>
        public void QuitApplication()
        {
            Telefono.Cerrada = true;
            Telefono.Decir("cierra", null, "la aplicación");
        }

        /// <summary>
        /// This always gives an empty SizeRequest (0 by 0), whereas Android measures the native
        /// view under the given constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
    }

    // The app's private storage (Xamarin.Forms keeps its image cache there): a folder of the phone.
    class Almacen : IIsolatedStorageFile
    {
        static string R(string ruta) => Path.Combine(Telefono.Carpeta, "almacen", ruta);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(R(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(R(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(R(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(R(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(R(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(R(path), mode, access, share));
    }

    // Animations are not drawn: the ticker says the system has them off, so they end at once.
    class Reloj : Ticker
    {
        public override bool SystemEnabled => false;
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    class Info : DeviceInfo
    {
        /// <summary>
        /// The sizes are fixed here, whatever the host, whereas Android reads the real display:
        /// 1080 by 1920 pixels at a scale of 3 gives 360 by 640.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class Recursos : ISystemResourcesProvider
    {
        /// <summary>
        /// This is always an empty dictionary, so the system styles that Android supplies, such as
        /// those behind Device.Styles, are absent.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
