// Stand-in for the Plugin.Media package: the phone's camera and gallery, handing back the photo or video a test or the example sets (a blank placeholder by default).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { MaxWidthHeight }

    public enum VideoQuality { Low }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public int CompressionQuality { get; set; }
        public int CustomPhotoSize { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int? MaxWidthHeight { get; set; }
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
        public bool SaveToAlbum { get; set; }
        public bool? AllowCropping { get; set; }
        public TimeSpan DesiredLength { get; set; }
        public VideoQuality Quality { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) => Path = path;

        public string Path { get; }

        public void Dispose() { }
    }

    public interface IMedia
    {
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public class CrossMedia : IMedia
    {
        public static CrossMedia Current { get; set; } = new CrossMedia();

        public bool IsCameraAvailable { get; set; } = true;
        public bool IsTakeVideoSupported { get; set; } = true;

        // The files the camera or gallery gives (null: a blank placeholder).
        public string PhotoPath { get; set; }
        public string VideoPath { get; set; }

        // The user backs out of the camera or gallery.
        public bool Cancel { get; set; }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) =>
            Entregar(IsCameraAvailable, options.Directory, options.Name, PhotoPath, Placeholder.Jpeg, "foto.jpg");

        public Task<MediaFile> PickPhotoAsync() => Entregar(true, null, null, PhotoPath, Placeholder.Jpeg, "foto.jpg", true);

        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options) =>
            Entregar(IsCameraAvailable && IsTakeVideoSupported, options.Directory, options.Name, VideoPath, Placeholder.Mp4, "video.mp4");

        public Task<MediaFile> PickVideoAsync() => Entregar(true, null, null, VideoPath, Placeholder.Mp4, "video.mp4", true);

        // Storage access is asked for first; the gallery hands back the picked file itself (as on
        // Android), every other answer is a fresh copy in the temporary folder.
        Task<MediaFile> Entregar(bool posible, string carpeta, string nombre, string origen, byte[] vacio, string nombreVacio, bool galeria = false)
        {
            if (!posible || Cancel || !CrossPermissions.Current.Pedir(Permission.Storage))
                return Task.FromResult<MediaFile>(null);
            if (galeria && origen != null)
                return Task.FromResult(new MediaFile(origen));
            string dir = Path.Combine(Path.GetTempPath(), "media", carpeta ?? "");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, nombre ?? (origen == null ? nombreVacio : Path.GetFileName(origen)));
            File.WriteAllBytes(path, origen == null ? vacio : File.ReadAllBytes(origen));
            return Task.FromResult(new MediaFile(path));
        }
    }

    internal static class Placeholder
    {
        // A 1x1 white JPEG.
        public static readonly byte[] Jpeg = Convert.FromBase64String("/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDABALDA4MChAODQ4SERATGCgaGBYWGDEjJR0oOjM9PDkzODdASFxOQERXRTc4UG1RV19iZ2hnPk1xeXBkeFxlZ2P/wAALCAABAAEBAREA/8QAFAABAAAAAAAAAAAAAAAAAAAAB//EABQQAQAAAAAAAAAAAAAAAAAAAAD/2gAIAQEAAD8AQH//2Q==");

        // An MP4 that holds only its file-type box.
        public static readonly byte[] Mp4 = { 0, 0, 0, 16, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'i', (byte)'s', (byte)'o', (byte)'m', 0, 0, 2, 0 };
    }
}
