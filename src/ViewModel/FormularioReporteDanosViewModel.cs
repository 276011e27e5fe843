/*
 * Backs a damage-report form: it holds the bound fields, fills some of them with user data from
 * App, and builds pick lists from the saved favorites. The user can attach one photo and one video
 * from the camera or the gallery. Attachments are copied into a report folder under
 * App.AbsolutePath and tracked in LstFile, where a newer attachment of the same kind marks the
 * earlier one as replaced. AttachFiles checks connectivity and storage permission and then opens a
 * source-selection popup, which each photo and video handler closes before it runs. On submit,
 * RegistrarDano validates the fields in order, zips the live attachments, swapping in a trimmed
 * video when one exists, and sends the zip and the report through ApiService; on a success reply
 * it clears the form, deletes every tracked file and navigates back.
 */
using DORDAVIO.Clases;
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using DORDAVIO.Interfaces;
using System.Collections.ObjectModel;
using System.IO.Compression;

namespace DORDAVIO.ViewModel
{    
    public class FormularioReporteDanosViewModel : INotifyPropertyChanged
    {
        #region PROPIEDADES
        public MessagingService messageService;
        public NavigationService NavStack;
        public ApiService apiService;
        public DataBaseService dataBaseService;

        //values media
        List<FileModel> LstFile;

        /// <summary>
        /// AttachPhoto, TakePhoto, TakeVideo and AttachVideo compare a lower-cased extension
        /// against these arrays, so the entries must stay lower case.
        /// </summary>
        string[] extImages = new[] { ".png", ".jpg", ".jpeg", ".gif" };
        string[] extVideos = new[] { ".mp4", ".wmv", ".avi", ".mov", ".mkv", ".m4v" };

        //carpeta a guardar los archivos
        string DirectoryName = "DirReporteDano";
        //nombre asignado a foto
        string fileNameFoto = "RepDanoFoto.jpg";
        //nombre asignado a video
        string fileNameVideo = "RepDanoVideo.mp4";
        //parametros usados en el boton
        string paramFoto = "AddFoto";
        /// <summary>
        /// paramFoto and paramVideo also serve as the Sw keys of LstFile entries, next to the
        /// states "Delete" (replaced, left out of the zip) and "Zip" (the archive itself);
        /// LstDeleteFiles removes the file of every entry, whatever its state.
        /// </summary>
        string paramVideo = "AddVideo";
        //debido error al recortar video y guardar archivo en isolated storage
        bool isTapped;

        /// <summary>
        /// Placeholder text that LoadPolizas writes into favorites that have no address.
        /// </summary>
        public string sinDirec = "Sin dirección";

        /// <summary>
        /// Built anew on each submission in RegistrarDano, just before the API call.
        /// </summary>
        ReporteDanosModel ReporteDanos;

        string _Nombre, _Apellidos, _Correo, _Direccion, _municipio, _Telefono, _Poliza, _TipoDano, _DescDano;
        ImageSource _FotoOk, _VideoOk;
        ObservableCollection<Causa> _causasPadre, _causasHijas;
        ObservableCollection<ResponseFavorites2> _LstPolizas;
        ObservableCollection<ResponseFavorites> _LstDirecPuntoRef;
        string _TituloPKRCausasHijas;
        bool _isEnabled;
        ImageSource _imgSource, _imgVideoOk;
        Causa _causaPadreSeleccionada, _causaHijaSeleccionada;
        string _numeroContacto;
        string _PuntoReferencia;

        bool _IsRunning;
        /// <summary>
        /// In this setter and most of the others, the if guards only the assignment, so
        /// PropertyChanged fires on every set, even when the value is equal; FotoOk fires only on a
        /// real change.
        /// </summary>
        public string Nombre { set { if (_Nombre != value) _Nombre = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Nombre))); } get { return _Nombre; } }
        public string Apellidos { set { if (_Apellidos != value) _Apellidos = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Apellidos))); } get { return _Apellidos; } }
        public string Correo { set { if (_Correo != value) _Correo = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Correo))); } get { return _Correo; } }
        public string Direccion { set { if (_Direccion != value) _Direccion = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Direccion))); } get { return _Direccion; } }
        public string Municipio { set { if (_municipio != value) _municipio = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Municipio))); } get { return _municipio; } }
        public string Telefono { set { if (_Telefono != value) _Telefono = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Telefono))); } get { return _Telefono; } }
        public string Poliza { set { if (_Poliza != value) _Poliza = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Poliza))); } get { return _Poliza; } }
        public string TipoDano { set { if (_TipoDano != value) _TipoDano = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TipoDano))); } get { return _TipoDano; } }
        public string DescDano { set { if (_DescDano != value) _DescDano = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DescDano))); } get { return _DescDano; } }
        public ImageSource FotoOk { set { if (_FotoOk != value) { _FotoOk = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FotoOk))); } } get { return _FotoOk; } }
        /// <summary>
        /// Raises no change notification, unlike the other properties.
        /// </summary>
        public ImageSource VideoOk { set { _VideoOk = value; } get { return _VideoOk; } }
        public ObservableCollection<Causa> CausasPadre { set { if (_causasPadre != value) _causasPadre = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CausasPadre))); } get { return _causasPadre; } }
        public ObservableCollection<Causa> CausasHijas { set { if (_causasHijas != value) _causasHijas = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CausasHijas))); } get { return _causasHijas; } }

        public ObservableCollection<ResponseFavorites2> LstPolizas { set { if (_LstPolizas != value) _LstPolizas = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LstPolizas))); } get { return _LstPolizas; } }
        public ObservableCollection<ResponseFavorites> LstDirecPuntoRef { set { if (_LstDirecPuntoRef != value) _LstDirecPuntoRef = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LstDirecPuntoRef))); } get { return _LstDirecPuntoRef; } }

        public string TituloPKRCausasHijas { set { if (_TituloPKRCausasHijas != value) _TituloPKRCausasHijas = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TituloPKRCausasHijas))); } get { return _TituloPKRCausasHijas; } }
        public bool IsEnabled { set { if (_isEnabled != value) _isEnabled = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled))); } get { return _isEnabled; } }

        public ImageSource ImgSource { set { if (_imgSource != value) _imgSource = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ImgSource))); } get { return _imgSource; } }
        public ImageSource ImgVideoOk { set { if (_imgVideoOk != value) _imgVideoOk = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ImgVideoOk))); } get { return _imgVideoOk; } }

        public Causa CausaPadreSeleccionada { set { if (_causaPadreSeleccionada != value) _causaPadreSeleccionada = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CausaPadreSeleccionada))); } get { return _causaPadreSeleccionada; } }
        public Causa CausaHijaSeleccionada { set { if (_causaHijaSeleccionada != value) _causaHijaSeleccionada = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CausaHijaSeleccionada))); } get { return _causaHijaSeleccionada; } }

        public string NumeroContacto { set { if (_numeroContacto != value) _numeroContacto = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NumeroContacto))); } get { return _numeroContacto; } }
        public string PuntoReferencia { set { if (_PuntoReferencia != value) _PuntoReferencia = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PuntoReferencia))); } get { return _PuntoReferencia; } }
        public bool IsRunning { set { if (_IsRunning != value) _IsRunning = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunning))); } get { return _IsRunning; } }
        #endregion

        /// <summary>
        /// Each view model creates its own service instances. App.ListaFavoritos must be non-null
        /// before construction, because LoadPolizas copies and sorts it and the List constructor
        /// and OrderBy throw ArgumentNullException on null.
        /// </summary>
        public FormularioReporteDanosViewModel()
        {
            messageService = new MessagingService();
            apiService = new ApiService();
            NavStack = new NavigationService();
            dataBaseService = new DataBaseService();

            IsEnabled = false;

            // Prefills the contact fields from the App statics; the user can still edit them
            // before RegistrarDano validates them.
            Nombre = App.Nombre;
            Apellidos = App.Apellidos;
            Correo = App.CorreoElectronico;
            Telefono = App.NumeroCelular;

            LoadPolizas();

            LstFile = new List<FileModel>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region METODOS
        /// <summary>
        /// Builds two lists from the same favorites: policies as new Nic/Alias projections, and
        /// addresses as the favorite objects themselves. Each list gets an "Otra" entry with Nic
        /// "0", and both are sorted by Nic.
        /// </summary>
        void LoadPolizas()
        {
            //polizas
            LstPolizas = new ObservableCollection<ResponseFavorites2>(new List<ResponseFavorites2>(
                App.ListaFavoritos.OrderBy(x => x.Nic).ToList().Select(y => new ResponseFavorites2 { Nic = y.Nic, Alias = y.Alias }).ToList()
            )
            {
                // The initializer appends "Otra" after the projected favorites, and the outer
                // OrderBy then sorts them together; with digit strings such as "1045" and "0", the
                // "0" entry comes first.
                new ResponseFavorites2 { Nic = "0", Alias = "Otra" }
            }
            .OrderBy(x => x.Nic));

            //direcciones
            List<ResponseFavorites> puntosref = new List<ResponseFavorites>(App.ListaFavoritos);
            // The new list copies references, so replacing an empty Direccion with sinDirec
            // changes the shared objects in App.ListaFavoritos too.
            foreach (var item in puntosref)
            {
                if (string.IsNullOrEmpty(item.Direccion))
                {
                    item.Direccion = sinDirec;
                }
            }
            // This "Otra" entry is created after the loop, so it keeps its own address text rather
            // than sinDirec.
            puntosref.Add(new ResponseFavorites { Nic = "0", Direccion = "Otra" });

            LstDirecPuntoRef = new ObservableCollection<ResponseFavorites>(puntosref.OrderBy(x => x.Nic));
        }

        /// <summary>
        /// Only the file name of FilePath is used; the content comes from DataArray. For example, a
        /// source ".../media/RepDanoFoto.jpg" becomes App.AbsolutePath +
        /// "/DirReporteDano/RepDanoFoto.jpg", and that new path is returned.
        /// </summary>
        string CreateDirectoryAndFile(string carpeta, string FilePath, byte[] DataArray)
        {
            string NewDirectory = string.Empty;
            NewDirectory = App.AbsolutePath + "/" + carpeta;
            string FilePathNew = NewDirectory + "/" + System.IO.Path.GetFileName(FilePath);
            if (!Directory.Exists(NewDirectory))
            {
                Directory.CreateDirectory(NewDirectory);
            }
            // WriteAllBytes replaces an existing file of the same name, so two attachments whose
            // source files share a name end at one path and the later content wins.
            File.WriteAllBytes(FilePathNew, DataArray);
            return FilePathNew;
        }

        /// <summary>
        /// Keeps at most one live entry per Sw key. Example: the first photo finds nothing, adds
        /// {AddFoto, p1} and returns "Add". A second photo finds p1, marks it "Delete", adds
        /// {AddFoto, p2} and returns "Update". The next lookup for "AddFoto" then finds only p2.
        /// </summary>
        string LstFileLogicaAdd(string sw, string filePath)
        {
            FileModel getOne = LstFile.Where(x => x.Sw == sw).FirstOrDefault();
            if (getOne == null)
            {
                LstFile.Add(new FileModel { FilePath = filePath, Sw = sw });
                return "Add";
            }
            else
            {
                // The old entry is marked rather than removed, so AttachZip leaves its file out of
                // the zip while LstDeleteFiles can still delete it from disk later.
                getOne.Sw = "Delete";
                LstFile.Add(new FileModel { FilePath = filePath, Sw = sw });
                return "Update";
            }
        }

        /// <summary>
        /// Returns true only when a file existed and was deleted.
        /// </summary>
        bool DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks storage permission the same way AttachFiles does, then passes the path of the
        /// copy saved in the report folder to the native page resolved through INativePages.
        /// </summary>
        async Task RecortarVideo(string path)
        {
            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                // If the request returns no result, status keeps the checked value and the method
                // ends with the permission message.
                if (results != null)
                    status = results[Permission.Storage];
            }

            if (status == PermissionStatus.Granted)
            {
                DependencyService.Register<INativePages>();
                DependencyService.Get<INativePages>().StartNativePage(path);
            }
            else
            {
                await messageService.ShowMessage("Acceso a almacenamiento", "Debe otorgar permisos de almacenamiento para ver el recibo de caja.");
            }
        }

        /// <summary>
        /// Rebuilds zip.zip under App.AbsolutePath from the live LstFile entries and then records
        /// the archive itself as a "Zip" entry, which RegistrarDano looks up by that key.
        /// </summary>
        void AttachZip()
        {
            //si el video esta cortado
            if (File.Exists(App.VIDEO_CORTADO) && LstFile.Any(x => x.Sw == paramVideo))
            {
                // A trimmed video, when present while the report has a video of its own, is copied
                // into the report folder. It takes the place of the untrimmed video through
                // LstFileLogicaAdd, so only the trimmed one goes into the zip.
                string FilePathVideoCut = CreateDirectoryAndFile(DirectoryName, App.VIDEO_CORTADO, File.ReadAllBytes(App.VIDEO_CORTADO));
                LstFileLogicaAdd(paramVideo, FilePathVideoCut);
            }

            // Leaves out replaced entries and earlier archives. Because each Sw key has at most
            // one live entry and only the photo and video keys are used, the zip holds at most one
            // photo and one video.
            var LstFileData = LstFile.Where(x => x.Sw != "Delete" && x.Sw != "Zip").ToList();

            string filePath = App.AbsolutePath + "/zip.zip";
            // With OpenOrCreate and Update mode, an existing archive would be opened and added to,
            // so an earlier attempt's entries would stay beside the new ones; deleting it first
            // starts each build from an empty archive.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            using (var zipToOpen = new FileStream(filePath, FileMode.OpenOrCreate))
            {
                using (var archive = new ZipArchive(zipToOpen, ZipArchiveMode.Update))
                {
                    foreach (var item in LstFileData)
                    {                        
                        // Entries whose file is no longer on disk are skipped, so the zip may hold
                        // fewer files than LstFileData. With no attachments, an empty archive is
                        // still written.
                        if (File.Exists(item.FilePath))
                        {
                            archive.CreateEntryFromFile(item.FilePath, item.GetFileName);
                        }
                    }
                }
            }
            // Each call appends another "Zip" entry with the same path. On a retry after a failed
            // send, the first entry, which RegistrarDano reads, still points to the rebuilt file.
            LstFile.Add(new FileModel { FilePath = filePath, Sw = "Zip" });

        }

        /// <summary>
        /// Resets only the two preview images and the contact and reference fields; the report text
        /// fields and FotoOk keep their values.
        /// </summary>
        void LimpiarCampos()
        {
            ImgSource = null;
            ImgVideoOk = null;

            NumeroContacto = string.Empty;
            PuntoReferencia = string.Empty;
        }

        /// <summary>
        /// Deletes the file of every entry, replaced and Zip ones included, and then empties the
        /// list. Example: [Delete:p1, AddFoto:p2, Zip:z] with p1 already gone gives "Archivos
        /// eliminados (2) fallidos (1)".
        /// </summary>
        string LstDeleteFiles()
        {
            int countSuccess = 0;
            int countFails = 0;

            foreach (var item in LstFile)
            {
                if (File.Exists(item.FilePath))
                {
                    File.Delete(item.FilePath);
                    countSuccess++;
                }
                else
                {
                    countFails++;
                }
            }

            //eliminamos los items de la lista
            LstFile.Clear();

            return "Archivos eliminados (" + countSuccess + ") fallidos (" + countFails + ")";
        }
        #endregion

        #region EVENTOS        
        /// <summary>
        /// Each read of this getter, like the other command getters, returns a new RelayCommand
        /// bound to the handler.
        /// </summary>
        public ICommand AttachFilesCommand
        {
            get
            {
                return new RelayCommand<string>(AttachFiles);
            }
        }
        /// <summary>
        /// Gate before the media popup. parametro is only passed on to SelecFuenteMediaPage, and
        /// every exit path resets isTapped so later taps work again.
        /// </summary>
        private async void AttachFiles(string parametro)
        {
            if (!isTapped)
            {
                // Set before the first await, so a second tap that arrives while the permission
                // dialogs or the popup push are pending is ignored.
                isTapped = true;

                if (CrossConnectivity.Current.IsConnected == false)
                {
                    await messageService.ShowMessage("Conectividad", "Verifique su conexión a internet.");
                    isTapped = false;
                    return;
                }

                PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    if (results != null)
                        status = results[Permission.Storage];
                }

                if (status != PermissionStatus.Granted)
                {
                    await messageService.ShowMessage("Acceso a almacenamiento", "Debe otorgar permisos de almacenamiento.");
                    isTapped = false;
                    return;
                }

                // The popup receives this view model. TakePhoto, AttachPhoto, TakeVideo and
                // AttachVideo each start with PopAsync, so they expect this popup on top of the
                // stack. isTapped is cleared once PushAsync completes.
                await PopupNavigation.Instance.PushAsync(new View.SelecFuenteMediaPage(parametro, this));

                isTapped = false;
            }
        }

        public ICommand TakePhotoCommand
        {
            get
            {
                return new RelayCommand<string>(TakePhoto);
            }
        }
        /// <summary>
        /// Captures a photo, copies it into the report folder, registers it under paramFoto and
        /// deletes the camera's own file. Errors clear FotoOk and show the exception message.
        /// </summary>
        private async void TakePhoto(string parametro)
        {
            await PopupNavigation.Instance.PopAsync();
            try
            {
                // Asks the media plugin for a photo scaled to at most 500 pixels on its longest
                // side, saved as JPEG at quality 75.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "media",
                    Name = fileNameFoto,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 500,
                });
                // A null file means no photo came back; a message is shown only when storage
                // permission is denied, so a plain cancel returns silently.
                if (file == null)
                {
                    PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (status == PermissionStatus.Denied)
                    {
                        await messageService.ShowMessage("Reporte de daños", "Debe otorgar permisos de acceso a almacenamiento para que la aplicación acceda a la galería de su dispositivo.");
                    }
                    return;
                }
                string filePath = file.Path;
                // The extension is lower-cased before the lookup, e.g. "IMG_1.JPG" gives ".jpg",
                // which is accepted.
                var extFile = Path.GetExtension(filePath).ToLower();
                if (extImages.Contains(extFile))
                {

                    //creamos carpeta y almacenamos foto
                    string FilePathFoto = CreateDirectoryAndFile(DirectoryName, file.Path, File.ReadAllBytes(file.Path));
                    //comprobacion de archivo
                    LstFileLogicaAdd(paramFoto, FilePathFoto);
                    //intenar eliminar archivo en directorio inicial
                    DeleteFile(file.Path);

                    FotoOk = ImageSource.FromStream(() => new MemoryStream(File.ReadAllBytes(FilePathFoto)));

                    FotoOk = "videoOk";

                    // The MediaFile is disposed only after its bytes have been copied and the
                    // source deleted; the gallery handler does the same after copying.
                    file.Dispose();
                }
                else
                {
                    FotoOk = null;
                    await messageService.ShowMessage("Extensión inválida", "La extensión del archivo no es válida.");
                }
            }
            catch (Exception ex)
            {
                FotoOk = null;
                await messageService.ShowMessage("Error", ex.Message);
            }
        }

        public ICommand AttachPhotoCommand
        {
            get
            {
                return new RelayCommand<string>(AttachPhoto);
            }
        }
        /// <summary>
        /// Same flow as TakePhoto, but from the gallery, and without deleting the source file.
        /// </summary>
        private async void AttachPhoto(string parametro)
        {
            await PopupNavigation.Instance.PopAsync();
            try
            {
                var file = await CrossMedia.Current.PickPhotoAsync();
                if (file == null)
                {
                    PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (status == PermissionStatus.Denied)
                    {
                        await messageService.ShowMessage("Reporte de daños", "Debe otorgar permisos de acceso a almacenamiento para que la aplicación acceda a la galería de su dispositivo.");
                    }
                    return;
                }
                string filePath = file.Path;
                var extFile = Path.GetExtension(filePath).ToLower();
                if (extImages.Contains(extFile))
                {
                    //creamos carpeta y almacenamos foto; el archivo elegido es del usuario y se conserva
                    string FilePathFoto = CreateDirectoryAndFile(DirectoryName, file.Path, File.ReadAllBytes(file.Path));
                    //comprobacion de archivo
                    LstFileLogicaAdd(paramFoto, FilePathFoto);

                    FotoOk = ImageSource.FromStream(() => new MemoryStream(File.ReadAllBytes(FilePathFoto)));

                    file.Dispose();
                }
                else
                {
                    FotoOk = null;
                    await messageService.ShowMessage("Extensión inválida", "La extensión del archivo no es válida.");
                }
            }
            catch (Exception ex)
            {
                FotoOk = null;
                await messageService.ShowMessage("Error", ex.Message);
            }
        }

        public ICommand TakeVideoCommand
        {
            get
            {
                return new RelayCommand<string>(TakeVideo);
            }
        }
        /// <summary>
        /// Records a video, copies it into the report folder, registers it under paramVideo,
        /// deletes the camera's file and then opens the native trimming page on the copy.
        /// </summary>
        private async void TakeVideo(string parametro)
        {
            await PopupNavigation.Instance.PopAsync();
            try
            {
                // Asks for up to 30 seconds at low quality; SaveToAlbum and AllowCropping are
                // passed through to the media plugin.
                var file_ = await CrossMedia.Current.TakeVideoAsync(new StoreVideoOptions
                {
                    Name = fileNameVideo,
                    Directory = "media",
                    SaveToAlbum = true,
                    AllowCropping = true,
                    DesiredLength = TimeSpan.FromSeconds(30),
                    Quality = VideoQuality.Low,
                    CompressionQuality = 10
                });
                if (file_ == null)
                {
                    // A null file means nothing was recorded; a message appears only when no
                    // camera is available or video capture is unsupported.
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakeVideoSupported)
                    {
                        await messageService.ShowMessage("Acceso a almacenamiento", "No hay cámara disponible.");
                    }
                    return;
                }
                string filePath = file_.Path;
                var extFile = Path.GetExtension(filePath).ToLower();
                if (extVideos.Contains(extFile))
                {
                    //creamos carpeta y almacenamos video
                    string FilePathVideo = CreateDirectoryAndFile(DirectoryName, file_.Path, File.ReadAllBytes(file_.Path));
                    //comprobacion de archivo
                    LstFileLogicaAdd(paramVideo, FilePathVideo);
                    //intenar eliminar archivo en directorio inicial
                    DeleteFile(file_.Path);

                    // The string converts implicitly to an ImageSource used as a marker that a
                    // video is attached. RecortarVideo then opens the native trimming page on the
                    // copy in the report folder.
                    ImgVideoOk = "videoOk";

                    //cortar el video
                    await RecortarVideo(FilePathVideo);
                }
                else
                {
                    ImgVideoOk = null;
                    await messageService.ShowMessage("Extensión inválida", "La extensión del archivo no es válida.");
                }
                // Disposed after either branch, so the MediaFile is released whether or not the
                // extension was accepted.
                file_.Dispose();
            }
            catch (Exception e)
            {
                // Any failure in capture, copy or trimming clears the marker and shows the same
                // permission message, whatever the real cause.
                ImgVideoOk = null;
                await messageService.ShowMessage("Reporte de daños", "Debe otorgar permisos de acceso a la cámara y almacenamiento para tomar foto o video.");
            }
        }

        public ICommand AttachVideoCommand
        {
            get
            {
                return new RelayCommand<string>(AttachVideo);
            }
        }
        /// <summary>
        /// Picks a video from the gallery and registers its copy, keeping the source. Clearing
        /// App.VIDEO_CORTADO means AttachZip finds no trimmed file to swap in for the new pick.
        /// </summary>
        private async void AttachVideo(string parametro)
        {
            await PopupNavigation.Instance.PopAsync();
            try
            {
                var file = await CrossMedia.Current.PickVideoAsync();

                if (file == null)
                {
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakeVideoSupported)
                    {
                        await messageService.ShowMessage("Acceso a almacenamiento", "No hay cámara disponible.");
                    }
                    return;
                }
                string filePath = file.Path;
                var extFile = Path.GetExtension(filePath).ToLower();
                if (extVideos.Contains(extFile))
                {
                    //creamos carpeta y almacenamos video; el archivo elegido es del usuario y se conserva
                    string FilePathVideo = CreateDirectoryAndFile(DirectoryName, file.Path, File.ReadAllBytes(file.Path));
                    //comprobacion de archivo
                    LstFileLogicaAdd(paramVideo, FilePathVideo);
                    //reemplaza un video cortado anterior
                    App.VIDEO_CORTADO = string.Empty;

                    ImgVideoOk = "videoOk";
                }
                else
                {
                    ImgVideoOk = null;
                    await messageService.ShowMessage("Extensión inválida", "La extensión del archivo no es válida.");
                }
                file.Dispose();
            }
            catch (Exception e)
            {
                ImgVideoOk = null;
                await messageService.ShowMessage("Reporte de daños", "Debe otorgar permisos de acceso a la cámara y almacenamiento para tomar foto o video.");
            }
        }

        public ICommand RegistrarDanoCommand
        {
            get
            {
                return new RelayCommand(RegistrarDano);
            }
        }
        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, then builds the zip,
        /// sends it with the report model and acts on the server's reply text.
        /// </summary>
        private async void RegistrarDano()
        {
            //Activar indicador
            IsRunning = true;

            //Verificar conectividad
            if (CrossConnectivity.Current.IsConnected == false)
            {
                // Every early return clears IsRunning before showing its message, so the busy
                // indicator never stays on after a failed check.
                IsRunning = false;
                await messageService.ShowMessage("Conectividad", "Verifique su conexión a internet.");
                return;
            }

            //Validaciones
            if (string.IsNullOrEmpty(Nombre))
            {
                IsRunning = false;
                await messageService.ShowMessage("Reporte de daños", "El campo Nombres y Apellidos es requerido.");
                return;
            }
            if (string.IsNullOrEmpty(Correo))
            {
                IsRunning = false;
                await messageService.ShowMessage("Reporte de daños", "El campo Correo electrónico es requerido.");
                return;
            }
            Regex _regex = new Regex(@"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
            if (_regex.IsMatch(Correo))
            {
                if (_regex.Replace(Correo, string.Empty).Length != 0)
                {
                    IsRunning = false;
                    await messageService.ShowMessage("Reporte de daños", "Correo inválido.");
                    return;
                }
            }
            else
            {
                IsRunning = false;
                await messageService.ShowMessage("Reporte de daños", "Correo inválido.");
                return;
            }
            if (string.IsNullOrEmpty(Direccion))
            {
                IsRunning = false;
                await messageService.ShowMessage("Reporte de daños", "El campo Dirreción o punto de referencia es requerido.");
                return;
            }
            if (string.IsNullOrEmpty(Municipio))
            {
                IsRunning = false;
                await messageService.ShowMessage("Reporte de daños", "El campo Municipio es requerido.");
                return;
            }
            // An empty phone number is allowed; any other must have 7 to 10 digits.
            if (!string.IsNullOrEmpty(Telefono) && (Telefono.Length < 7 || Telefono.Length > 10))
            {
                IsRunning = false;
                await messageService.ShowMessage("Reporte de daños", "El campo Teléfono debe tener entre 7 y 10 dígitos.");
                return;
            }
            if (string.IsNullOrEmpty(TipoDano))
            {
                IsRunning = false;
                await messageService.ShowMessage("Reporte de daños", "El campo Tipo de daño es requerido.");
                return;
            }
            if (string.IsNullOrEmpty(DescDano))
            {
                IsRunning = false;
                await messageService.ShowMessage("Reporte de daños", "El campo Descripción del daño es requerido.");
                return;
            }

            //creamos el zip
            AttachZip();
            // AttachZip always appends a "Zip" entry, so after it returns normally fileZip is
            // non-null.
            var fileZip = LstFile.Where(x => x.Sw == "Zip").FirstOrDefault();

            var fileToApi = new FileToApi();
            // If the archive is missing, fileToApi stays a default FileToApi and the report is
            // still sent.
            if (File.Exists(fileZip.FilePath))
            {
                // The name uses local time with hyphens and an underscore, so it contains no
                // slashes or colons.
                fileToApi = new FileToApi
                {
                    FileName = "Zip_" + DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss") + ".zip",
                    DataArray = fileZip.GetDataArray
                };
            }

            ReporteDanos =
            new ReporteDanosModel
            {
                cd_Nombres = Nombre,
                cd_Apellidos = Apellidos,
                cd_Email = Correo,
                cd_Direccion = Direccion,
                cd_PuntoReferencia = string.Empty,
                cd_Municipio = Municipio,
                cd_Telefono = Telefono,
                cd_Poliza = Poliza,
                cd_TipoDano = TipoDano,
                ds_DescripcionDano = DescDano,
                ind_App = true
            };

            //llamamos api con el dato para enviar el reporte
            string respuesta = await apiService.EnviarZip(fileToApi, ReporteDanos);

            // The indicator is cleared before the reply popup opens, whether or not the report was
            // accepted.
            IsRunning = false;

            //modal mensaje
            await PopupNavigation.Instance.PushAsync(new View.Control.MessagePopUp(respuesta, "Reporte de daños"));

            //si no se recibió el reporte, el formulario queda para enviarlo otra vez
            if (!respuesta.Contains("Su reporte ha sido recibido"))
            {
                // When the reply lacks the success text, the fields, LstFile and the stored files
                // are all kept, so submitting again rebuilds the zip and sends it once more.
                return;
            }

            //limpiar todos los datos
            LimpiarCampos();

            //limpiamos la variable que almacena la ruta del video cortado
            App.VIDEO_CORTADO = string.Empty;

            //eliminamos los archivos almacenados
            LstDeleteFiles();

            //despues de enviar el reporte redirigir al inicio.
            await NavStack.Navigate("Back");
        }

        #endregion

    }
}
