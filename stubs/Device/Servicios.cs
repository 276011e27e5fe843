// Stand-in for the phone: the services that the Android head hands the app through DependencyService
// (toasts, GPS, push token, other apps, video trimming, barcode, files).
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using DORDAVIO;
using DORDAVIO.Interfaces;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace Movil
{
    class Servicios : IMessage, IPermisoGPS, IFirebaseIIDService, IOpenAppService, INativePages,
        IBarcodeService, ILocalFileProvider, IFileService
    {
        internal static void Registrar()
        {
            var s = new Servicios();
            DependencyService.RegisterSingleton<IMessage>(s);
            DependencyService.RegisterSingleton<IPermisoGPS>(s);
            DependencyService.RegisterSingleton<IFirebaseIIDService>(s);
            DependencyService.RegisterSingleton<IOpenAppService>(s);
            DependencyService.RegisterSingleton<INativePages>(s);
            DependencyService.RegisterSingleton<IBarcodeService>(s);
            DependencyService.RegisterSingleton<ILocalFileProvider>(s);
            DependencyService.RegisterSingleton<IFileService>(s);
        }

        public void LongAlert(string message) => Telefono.Decir("aviso", Telefono.Avisos, message);
        public void ShortAlert(string message) => Telefono.Decir("aviso", Telefono.Avisos, message);

        // Android's answer: is the GPS on (the person turns it on in the settings otherwise).
        public bool ActivarGPS() => Telefono.GpsActivo;

        public string GetToken() => Telefono.Token;

        public void RefrescarTokenPushNotification()
        {
            Telefono.Token = Guid.NewGuid().ToString("N");
            CrossFirebasePushNotification.Current.RefreshToken(Telefono.Token);
        }

        // No other app is installed on this phone: none opens.
        public Task<bool> Launch(string uri, string phone) => Task.FromResult(false);

        // The trimming page: the person keeps the whole video; the result goes where the callers read it.
        public void StartNativePage(string path)
        {
            var destino = Path.Combine(Telefono.Carpeta, "recortes", Path.GetFileName(path));
            Directory.CreateDirectory(Path.GetDirectoryName(destino));
            File.Copy(path, destino, true);
            App.VIDEO_CORTADO = destino;
        }

        public Stream ConvertImageStream(string code, int width, int height)
        {
            var pixeles = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions { Width = width, Height = height, Margin = 10 }
            }.Write(code);
            return Png(pixeles.Width, pixeles.Height, pixeles.Pixels);
        }

        // The file is saved in the documents folder and opened in the PDF viewer.
        public Task SaveFileToDisk(byte[] data, string fileName)
        {
            var ruta = Path.Combine(Telefono.Carpeta, fileName + ".pdf");
            File.WriteAllBytes(ruta, data);
            Telefono.Decir("abre", Telefono.Abiertos, ruta);
            return Task.CompletedTask;
        }

        public string SavePicture(string name, byte[] data, string folder)
        {
            var ruta = Path.Combine(Telefono.Carpeta, folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(ruta));
            File.WriteAllBytes(ruta, data);
            return ruta;
        }

        // A grey PNG of the 32-bit pixels: signature, IHDR, IDAT (zlib, filter 0 per row), IEND.
        static Stream Png(int ancho, int alto, byte[] bgra)
        {
            var filas = new MemoryStream();
            using (var z = new ZLibStream(filas, CompressionLevel.Optimal, true))
                for (int y = 0; y < alto; y++)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < ancho; x++) z.WriteByte(bgra[(y * ancho + x) * 4]);
                }
            var cabecera = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(cabecera, ancho);
            BinaryPrimitives.WriteInt32BigEndian(cabecera.AsSpan(4), alto);
            cabecera[8] = 8;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Trozo(png, "IHDR", cabecera);
            Trozo(png, "IDAT", filas.ToArray());
            Trozo(png, "IEND", new byte[0]);
            png.Position = 0;
            return png;
        }

        static void Trozo(Stream s, string tipo, byte[] datos)
        {
            var n = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(n, datos.Length);
            s.Write(n);
            var td = new byte[4 + datos.Length];
            Encoding.ASCII.GetBytes(tipo).CopyTo(td, 0);
            datos.CopyTo(td, 4);
            s.Write(td);
            uint crc = 0xFFFFFFFF;
            foreach (var b in td)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            BinaryPrimitives.WriteUInt32BigEndian(n, ~crc);
            s.Write(n);
        }
    }
}
