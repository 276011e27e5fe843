/*
 * Runs the cleaning-report form. It prefills the sender from App's static user data, offers the
 * user's favorites in two linked pickers, collects one photo and one video, checks the fields and
 * sends them with a zip of the attachments through ApiService. The two pickers stay paired through
 * the swPicker flag, which lets one setter update its partner once without the partner calling
 * back. Media commands copy each chosen file into App.AbsolutePath/DirReporteDano and record it in
 * LstFile under a tag. AttachZip later reads those tags to build zip.zip, and RegistrarDano sends
 * it and, on success, deletes every tracked file. IsOpen works as a busy flag, so the editor,
 * attach and send commands do nothing while one of them is running.
 */
using DORDAVIO.Clases;
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.View;
using DORDAVIO.View.Control;
using GalaSoft.MvvmLight.Command;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DORDAVIO.ViewModel
{
    /// <summary>
    /// Properties with backing fields raise change notifications through SetValue. TipoSolicitud,
    /// the two lists and the service fields are plain members that raise none, so a view bound to
    /// them sees only the value present when it reads.
    /// </summary>
    public class AseoViewModel : BaseViewModel
    {
        /// <summary>
        /// The constructor creates these service instances; they are public fields, so code outside
        /// the class can replace them.
        /// </summary>
        public MessagingService messageService;
        public NavigationService NavStack;
        public ApiService apiService;
        public DataBaseService dataBaseService;
        /// <summary>
        /// Each list is compared with the lower-cased extension of the media file, so "PHOTO.JPG"
        /// passes as ".jpg".
        /// </summary>
        private readonly string[] extImages = { ".png", ".jpg", ".jpeg", ".gif" };
        private readonly string[] extVideos = { ".mp4", ".wmv", ".avi", ".mov", ".mkv", ".m4v" };
        /// <summary>
        /// Folder under App.AbsolutePath that holds the copies of attached media;
        /// CreateDirectoryAndFile creates it on first use.
        /// </summary>
        private string DirectoryName = "DirReporteDano";
        /// <summary>
        /// Names requested for camera captures; the copy in DirectoryName keeps whatever file name
        /// the media plugin returns.
        /// </summary>
        private string fileNameFoto = "RepDanoFoto.jpg";
        private string fileNameVideo = "RepDanoVideo.mp4";
        /// <summary>
        /// Tags stored in FileModel.Sw. Together with "Delete" and "Zip" they mark what each
        /// tracked file is, and LstFileLogicaAdd keeps at most one live entry per tag.
        /// </summary>
        private string paramFoto = "AddFoto";
        private string paramVideo = "AddVideo";
        /// <summary>
        /// Placeholder shown for favorites with no address; DirecPuntoRef treats it like the "Otra"
        /// entry and asks the user to type the address.
        /// </summary>
        private string sinDirec = "Sin dirección";
        /// <summary>
        /// Every file this view model has written or replaced, in insertion order; LstDeleteFiles
        /// removes all of them from disk, whatever their tag.
        /// </summary>
        private List<FileModel> LstFile { get; set; }
        private ReporteAseoModel ReporteAseo { get; set; }
        /// <summary>
        /// Guard for the two linked pickers. When it is true, a picker setter clears it and sets
        /// the other picker. That setter then finds it false, sets it back to true and does not
        /// echo, so one user change moves both pickers exactly once.
        /// </summary>
        private bool swPicker { get; set; }
        #region propiedades
        private bool _isRunning;
        public bool IsRunning
        {
            get => _isRunning;
            set => SetValue(ref _isRunning, value);
        }
        /// <summary>
        /// Reentrancy flag. The editor, attach and send commands run only while it is true and
        /// clear it until they finish or return early, so a double tap does not open a second popup
        /// or start a second upload.
        /// </summary>
        private bool _isOpen;
        public bool IsOpen
        {
            get => _isOpen;
            set => SetValue(ref _isOpen, value);
        }
        private string _nombres;
        public string Nombres
        {
            get => _nombres;
            set => SetValue(ref _nombres, value);
        }
        private string _apellidos;
        public string Apellidos
        {
            get => _apellidos;
            set => SetValue(ref _apellidos, value);
        }
        private string _correoElectronico;
        public string CorreoElectronico
        {
            get => _correoElectronico;
            set => SetValue(ref _correoElectronico, value);
        }
        private ResponseFavorites _direcPuntoRef;
        public ObservableCollection<ResponseFavorites> LstDirecPuntoRef { get; set; }
        /// <summary>
        /// Selected address or reference point. Its setter also fills Direccion and shows or hides
        /// the free-text address field, and when swPicker allows it, moves SelectedPolizas to the
        /// policy with the same Nic.
        /// </summary>
        public ResponseFavorites DirecPuntoRef
        {
            get => _direcPuntoRef;
            set
            {
                // The "Otra" entry (Nic "0") and favorites without an address leave Direccion
                // empty and show the entry box for the user to type it; RegistrarDano rejects the
                // report until Direccion is filled.
                if (value.Nic == "0" || value.Direccion == sinDirec)
                {
                    Direccion = string.Empty;
                    DireccionIsVisible = true;
                }
                else
                {
                    Direccion = value.Direccion;
                    DireccionIsVisible = false;
                }
                if (swPicker)
                {
                    swPicker = false;
                    // Example: choosing the address with Nic "123" selects the policy with Nic
                    // "123"; if no policy has that Nic, the first item of LstPolizas is used.
                    var f = LstPolizas.Where(p => p.Nic == value.Nic).FirstOrDefault();
                    if (f != null)
                        SelectedPolizas = f;
                    else
                        SelectedPolizas = LstPolizas[0];
                }
                else
                    swPicker = true;
                // The stored value changes only after the partner picker has been set, so both
                // pickers update within one setter call.
                SetValue(ref _direcPuntoRef, value);
            }
        }
        private string _municipio;
        public string Municipio
        {
            get => _municipio;
            set => SetValue(ref _municipio, value);
        }
        private string _telefono;
        public string Telefono
        {
            get => _telefono;
            set => SetValue(ref _telefono, value);
        }
        private ResponseFavorites2 _selectedPolizas;
        public ObservableCollection<ResponseFavorites2> LstPolizas { get; set; }
        public ResponseFavorites2 SelectedPolizas
        {
            get => _selectedPolizas;
            set
            {
                // Nic "0" marks the "Otra" policy. It is rewritten to empty on the list item
                // itself, so after the first selection that entry's Nic stays empty and the report
                // is sent with an empty cd_Poliza.
                if (value.Nic == "0")
                    value.Nic = string.Empty;

                if (swPicker)
                {
                    swPicker = false;
                    // The lookup uses the rewritten Nic, so for the "Otra" policy it searches the
                    // addresses for an empty Nic; when nothing matches it falls back to the first
                    // address.
                    var f = LstDirecPuntoRef.Where(p => p.Nic == value.Nic).FirstOrDefault();
                    if (f != null)
                        DirecPuntoRef = f;
                    else
                        DirecPuntoRef = LstDirecPuntoRef[0];
                }
                else
                    swPicker = true;
                SetValue(ref _selectedPolizas, value);
            }
        }
        private string _descripcion;
        public string Descripcion
        {
            get => _descripcion;
            set => SetValue(ref _descripcion, value);
        }
        private ImageSource _imgSource;
        public ImageSource ImgSource
        {
            get => _imgSource;
            set => SetValue(ref _imgSource, value);
        }
        private ImageSource _imgVideoOk;
        public ImageSource ImgVideoOk
        {
            get => _imgVideoOk;
            set => SetValue(ref _imgVideoOk, value);
        }
        private ImageSource _fotoOk;
        public ImageSource FotoOk
        {
            get => _fotoOk;
            set => SetValue(ref _fotoOk, value);
        }
        /// <summary>
        /// Set from outside this class and read only by RegistrarDano, which requires it.
        /// </summary>
        public string TipoSolicitud { get; set; }
        private bool _polizaIsVisible;
        public bool PolizaIsVisible
        {
            get => _polizaIsVisible;
            set => SetValue(ref _polizaIsVisible, value);
        }
        /// <summary>
        /// True when the user must type the address instead of taking a favorite's address.
        /// </summary>
        private bool _direccionIsVisible;
        public bool DireccionIsVisible
        {
            get => _direccionIsVisible;
            set => SetValue(ref _direccionIsVisible, value);
        }
        private string _Direccion;
        public string Direccion
        {
            get => _Direccion;
            set => SetValue(ref _Direccion, value);
        }
        #endregion

        /// <summary>
        /// Creates its own service instances and fills the form synchronously from App's static
        /// data. loadData reads App.Nombre, App.Apellidos and App.ListaFavoritos without null
        /// checks, so these must already be set.
        /// </summary>
        public AseoViewModel()
        {
            IsRunning = true;
            IsOpen = true;
            messageService = new MessagingService();
            apiService = new ApiService();
            NavStack = new NavigationService();
            dataBaseService = new DataBaseService();
            LstFile = new List<FileModel>();
            loadData();
            IsRunning = false;
        }

        private void loadData()
        {
            Nombres = App.Nombre;
            Apellidos = App.Apellidos.TrimStart();
            CorreoElectronico = App.CorreoElectronico;
            Telefono = App.NumeroCelular;

            // Builds the policy picker. Favorites are projected into ResponseFavorites2, the
            // collection initializer adds an "Otra" entry with Nic "0", and the whole list is
            // sorted by Nic as strings, so for example "0", "10", "9" come out in that order.
            LstPolizas = new ObservableCollection<ResponseFavorites2>(new List<ResponseFavorites2>(App.ListaFavoritos.OrderBy(x => x.Nic).ToList().
                                                                                                        Select(y => new ResponseFavorites2()
                                                                                                        {
                                                                                                            Nic = y.Nic,
                                                                                                            Alias = y.Alias
                                                                                                        }).ToList()) {
                                                                                                         new ResponseFavorites2() { Nic = "0", Alias = "Otra" }
                                                                                                        }.OrderBy(x => x.Nic));
            // Preselects the app's current NIC when it is among the favorites, otherwise the first
            // item. swPicker is still false here, so this setter only flips it to true and does
            // not touch LstDirecPuntoRef, which does not exist yet.
            var poliza = LstPolizas.Where(p => p.Nic == App.NIC).FirstOrDefault();
            if (poliza == null)
                SelectedPolizas = LstPolizas[0];
            else
                SelectedPolizas = poliza;

            swPicker = false;
            // The list is new but holds the same favorite objects as App.ListaFavoritos, so the
            // placeholder written below changes those shared items too.
            var aux = new List<ResponseFavorites>(App.ListaFavoritos);
            foreach (var item in aux)
            {
                if (string.IsNullOrEmpty(item.Direccion))
                    item.Direccion = sinDirec;
            }
            // The address list's "Otra" entry also uses Nic "0", which pairs it by Nic with the
            // policy list's "Otra" entry until that entry's Nic is cleared.
            aux.Add(new ResponseFavorites() { Nic = "0", Direccion = "Otra" });
            LstDirecPuntoRef = new ObservableCollection<ResponseFavorites>(aux.OrderBy(x => x.Nic));
            // With swPicker true, the assignment below also re-selects the policy that matches the
            // chosen address, leaving the two pickers consistent; the flag is true again
            // afterwards.
            swPicker = true;
            // Searches by the selected policy's Nic, which is already empty if "Otra" was chosen
            // above.
            var dirPuntoRef = LstDirecPuntoRef.Where(p => p.Nic == SelectedPolizas.Nic).FirstOrDefault();
            if (dirPuntoRef == null)
                DirecPuntoRef = LstDirecPuntoRef[0];
            else
                DirecPuntoRef = dirPuntoRef;
        }

        /// <summary>
        /// Copies a byte array into a folder under App.AbsolutePath, keeping only the file name of
        /// FilePath, and returns the new full path. Example: carpeta "DirReporteDano" and FilePath
        /// ".../media/RepDanoFoto.jpg" give App.AbsolutePath + "/DirReporteDano/RepDanoFoto.jpg".
        /// WriteAllBytes overwrites any existing file with that name.
        /// </summary>
        private string CreateDirectoryAndFile(string carpeta, string FilePath, byte[] DataArray)
        {
            string path = string.Empty;
            string fileName = string.Empty;

            path = App.AbsolutePath + "/" + carpeta;
            fileName = path + "/" + System.IO.Path.GetFileName(FilePath);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            File.WriteAllBytes(fileName, DataArray);
            return fileName;
        }

        /// <summary>
        /// Records filePath under tag sw. The first entry that already holds the tag is retagged
        /// "Delete" so AttachZip skips it, and the new entry is appended. The result is "Add" or
        /// "Update", which no caller here reads. Example: two photos in a row leave one "Delete"
        /// entry and one "AddFoto" entry.
        /// </summary>
        private string LstFileLogicaAdd(string sw, string filePath)
        {
            var aux = LstFile.Where(x => x.Sw == sw).FirstOrDefault();
            if (aux == null)
            {
                LstFile.Add(new FileModel()
                {
                    FilePath = filePath,
                    Sw = sw
                });
                return "Add";
            }
            else
            {
                aux.Sw = "Delete";
                LstFile.Add(new FileModel()
                {
                    FilePath = filePath,
                    Sw = sw
                });
                return "Update";
            }
        }

        /// <summary>
        /// Deletes the file if it exists and reports whether it did; a missing file is not treated
        /// as an error.
        /// </summary>
        private bool DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens a platform page through DependencyService with the given video path, once storage
        /// permission is granted. When the permission has to be requested, the status returned for
        /// Storage decides; any status but Granted shows a message and opens nothing.
        /// </summary>
        private async Task RecortarVideo(string path)
        {
            var statusStorage = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            Dictionary<Permission, PermissionStatus> results = null;
            if (statusStorage != PermissionStatus.Granted)
            {
                results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
            }
            if (results != null)
            {
                statusStorage = results[Permission.Storage];
            }
            if (statusStorage == PermissionStatus.Granted)
            {
                // The interface is registered right before it is resolved. The path passed on is
                // the copy in DirectoryName, because TakeVideo has already deleted the camera's
                // original.
                DependencyService.Register<INativePages>();
                DependencyService.Get<INativePages>().StartNativePage(path);
            }
            else
            {
                //Condiciones no otorgadas
                await messageService.ShowMessage("Acceso a almacenamiento", "Debe otorgar permisos de almacenamiento para ver el recibo de caja.");
            }
        }

        /// <summary>
        /// Builds App.AbsolutePath/zip.zip from the live tracked files and records it under the tag
        /// "Zip".
        /// </summary>
        private void AttachZip()
        {
            #region Cortar video
            // A trimmed video, when present, is copied in as paramVideo, so it supersedes the
            // untrimmed recording, which becomes "Delete". A trim is used only while this report
            // has a video of its own.
            if (File.Exists(App.VIDEO_CORTADO) && LstFile.Any(x => x.Sw == paramVideo))
            {
                string ruta = CreateDirectoryAndFile(DirectoryName, App.VIDEO_CORTADO, File.ReadAllBytes(App.VIDEO_CORTADO));
                LstFileLogicaAdd(paramVideo, ruta);
            }
            #endregion
            // Entries tagged "Delete" (replaced files) and "Zip" (earlier archives) are left out,
            // so the archive holds at most the current photo and the current video.
            var files = LstFile.Where(x => x.Sw != "Delete" && x.Sw != "Zip").ToList();
            string zipFile = App.AbsolutePath + "/zip.zip";
            // An archive left from an earlier attempt is removed first, so every call starts from
            // an empty archive.
            if (File.Exists(zipFile)) File.Delete(zipFile);

            using (var fileStreamZip = new FileStream(zipFile, FileMode.OpenOrCreate))
            {
                using (var zipArchive = new ZipArchive(fileStreamZip, ZipArchiveMode.Update))
                {
                    foreach (var file in files)
                    {
                        // Files missing on disk are skipped; the entry name comes from
                        // FileModel.GetFileName.
                        if (File.Exists(file.FilePath))
                            zipArchive.CreateEntryFromFile(file.FilePath, file.GetFileName);
                    }
                }
            }
            // Each call appends another "Zip" entry with the same path; RegistrarDano takes the
            // first one, which names the same file.
            LstFile.Add(new FileModel()
            {
                FilePath = zipFile,
                Sw = "Zip"
            });
        }

        /// <summary>
        /// Clears the preview image and the video indicator after a successful send.
        /// </summary>
        private void LimpiarCampos()
        {
            ImgSource = null;
            ImgVideoOk = null;
        }

        /// <summary>
        /// Deletes every tracked file from disk, whatever its tag, including replaced copies and
        /// the zip, then empties LstFile. Example: three entries of which two still exist give
        /// "Archivos eliminados (2) fallidos (1)"; the caller ignores this text.
        /// </summary>
        private string LstDeleteFiles()
        {
            int suc = 0;
            int fail = 0;
            foreach (var item in LstFile)
            {
                if (File.Exists(item.FilePath))
                {
                    File.Delete(item.FilePath);
                    suc++;
                }
                else
                    fail++;
            }
            LstFile.Clear();
            return "Archivos eliminados (" + suc.ToString() + ") fallidos (" + fail.ToString() + ")";
        }

        #region commands

        #region AttachDescEditor
        /// <summary>
        /// Each read of the property returns a new RelayCommand that wraps the same method.
        /// </summary>
        public ICommand DescripcionEditor_Command => new RelayCommand(DescripcionEditor);
        /// <summary>
        /// Opens the description popup bound to this view model. Tapping the background does not
        /// close it, and IsOpen is restored once PushAsync completes.
        /// </summary>
        private async void DescripcionEditor()
        {
            if (IsOpen)
            {
                IsOpen = false;
                var page = new AseoDescPopupPage(this);
                page.CloseWhenBackgroundIsClicked = false;
                await PopupNavigation.Instance.PushAsync(page, true);
                IsOpen = true;
            }
        }
        #endregion

        #region AttachButton
        public ICommand AttachFilesCommand => new RelayCommand<string>(AttachFiles);
        /// <summary>
        /// Checks connectivity and storage permission before offering the media sources, and passes
        /// parametro unchanged to SelecFuenteMediaPage. Each failed check restores IsOpen before
        /// showing its message, so the user can try again.
        /// </summary>
        private async void AttachFiles(string parametro)
        {
            if (IsOpen)
            {
                IsOpen = false;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    IsOpen = true;
                    await messageService.ShowMessage("Conectividad", "Verifique su conexión a internet.");
                    return;
                }
                // When a request is made, the status it returns replaces the status from the
                // check.
                Plugin.Permissions.Abstractions.PermissionStatus statusStorage = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                Dictionary<Plugin.Permissions.Abstractions.Permission, Plugin.Permissions.Abstractions.PermissionStatus> results = null;
                if (statusStorage != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                }
                if (results != null)
                {
                    statusStorage = results[Plugin.Permissions.Abstractions.Permission.Storage];
                }
                if (statusStorage != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    IsOpen = true;
                    await messageService.ShowMessage("Acceso a almacenamiento", "Debe otorgar permisos de almacenamiento.");
                    return;
                }
                await PopupNavigation.Instance.PushAsync(new SelecFuenteMediaPage(parametro, this), true);
                IsOpen = true;
            }
        }
        #endregion

        #region TakePhotoButton
        public ICommand TakePhotoCommand => new RelayCommand<string>(TakePhoto);
        /// <summary>
        /// Each media command starts by closing the topmost popup, then runs inside a try block, so
        /// a plugin or file error ends in a message and a cleared indicator instead of escaping the
        /// async void method.
        /// </summary>
        private async void TakePhoto(string parametro)
        {
            await PopupNavigation.Instance.PopAsync(true);
            try
            {
                // The photo is saved at quality 75, with MaxWidthHeight limiting its larger side
                // to 500 pixels.
                var file_ = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "media",
                    Name = fileNameFoto,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 500,
                });

                //https://developer.xamarin.com/guides/xamarin-forms/platform-features/get-media-from-camera/#Choosing_a_Media_File
                if (file_ == null)
                {
                    // A null file gets a message only when the storage status is Denied; otherwise
                    // the method returns without a message.
                    PermissionStatus statusStorage = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (statusStorage == PermissionStatus.Denied)
                    {
                        await messageService.ShowMessage("Reporte de daños", "Debe otorgar permisos de acceso a almacenamiento para que la aplicación acceda a la galería de su dispositivo.");
                    }
                    return;
                }

                var path = file_.Path;
                if (extImages.Contains(System.IO.Path.GetExtension(path).ToLower()))
                {
                    // The capture is copied into DirectoryName and the camera's own file is
                    // deleted, so only the tracked copy is left. The string "videoOk" converts
                    // implicitly to a file ImageSource that serves as the attached-photo
                    // indicator.
                    string rutaArchivo = CreateDirectoryAndFile(DirectoryName, file_.Path, File.ReadAllBytes(file_.Path));
                    LstFileLogicaAdd(paramFoto, rutaArchivo);
                    DeleteFile(file_.Path);
                    FotoOk = "videoOk";
                    file_.Dispose();
                }
                else
                {
                    // A wrong extension tracks nothing and clears the indicator, but any earlier
                    // photo stays in LstFile.
                    FotoOk = null;
                    await messageService.ShowMessage("Extensión inválida", "La extensión del archivo no es válida.");
                }
            }
            catch (Exception e)
            {
                FotoOk = null;
                await messageService.ShowMessage("Error", e.Message);
            }
        }
        #endregion

        #region AttachPhotoButton
        public ICommand AttachPhotoCommand => new RelayCommand<string>(AttachPhoto);
        /// <summary>
        /// Gallery counterpart of TakePhoto: the same extension check and copy, with no capture
        /// options.
        /// </summary>
        private async void AttachPhoto(string parametro)
        {
            await PopupNavigation.Instance.PopAsync(true);
            try
            {
                var file_ = await CrossMedia.Current.PickPhotoAsync();

                //https://developer.xamarin.com/guides/xamarin-forms/platform-features/get-media-from-camera/#Choosing_a_Media_File
                if (file_ == null)
                {
                    PermissionStatus statusStorage = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (statusStorage == PermissionStatus.Denied)
                    {
                        await messageService.ShowMessage("Reporte de daños", "Debe otorgar permisos de acceso a almacenamiento para que la aplicación acceda a la galería de su dispositivo.");
                    }
                    return;
                }

                var path = file_.Path;
                if (extImages.Contains(System.IO.Path.GetExtension(path).ToLower()))
                {
                    // The picked file is the user's own and stays where it is.
                    string rutaArchivo = CreateDirectoryAndFile(DirectoryName, file_.Path, File.ReadAllBytes(file_.Path));
                    LstFileLogicaAdd(paramFoto, rutaArchivo);
                    FotoOk = "videoOk";
                    file_.Dispose();
                }
                else
                {
                    FotoOk = null;
                    await messageService.ShowMessage("Extensión inválida", "La extensión del archivo no es válida.");
                }
            }
            catch (Exception e)
            {
                FotoOk = null;
                await messageService.ShowMessage("Error", e.Message);
            }
        }
        #endregion

        #region TakeVideoButton
        public ICommand TakeVideoCommand => new RelayCommand<string>(TakeVideo);
        private async void TakeVideo(string parametro)
        {
            await PopupNavigation.Instance.PopAsync(true);
            try
            {
                // Asks for a low-quality recording of about 30 seconds, also saved to the device
                // album.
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

                //https://developer.xamarin.com/guides/xamarin-forms/platform-features/get-media-from-camera/#Choosing_a_Media_File
                if (file_ == null)
                {
                    // A null result shows a message only when there is no camera or no video
                    // support; in any other case it returns without a message.
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakeVideoSupported)
                        await messageService.ShowMessage("Acceso a almacenamiento", "No hay cámara disponible.");
                    return;
                }

                var path = file_.Path;
                if (extVideos.Contains(System.IO.Path.GetExtension(path).ToLower()))
                {
                    string rutaArchivo = CreateDirectoryAndFile(DirectoryName, file_.Path, File.ReadAllBytes(file_.Path));
                    LstFileLogicaAdd(paramVideo, rutaArchivo);
                    DeleteFile(file_.Path);
                    ImgVideoOk = "videoOk";
                    // Once the copy is tracked, the native page is opened on it; AttachZip later
                    // reads any trimmed result from App.VIDEO_CORTADO.
                    await RecortarVideo(rutaArchivo);
                }
                else
                {
                    ImgVideoOk = null;
                    await messageService.ShowMessage("Extensión inválida", "La extensión del archivo no es válida.");
                }
                // The media file is disposed on both extension branches here, unlike in the photo
                // commands.
                file_.Dispose();
            }
            catch (Exception e)
            {
                // Every exception, whatever its cause, is reported as a permission problem; the
                // exception text is not shown.
                var mensaje = e;
                ImgVideoOk = null;
                await messageService.ShowMessage("Reporte de daños", "Debe otorgar permisos de acceso a la cámara y almacenamiento para tomar foto o video.");
            }
        }
        #endregion

        #region AttachVideoButton
        public ICommand AttachVideoCommand => new RelayCommand<string>(AttachVideo);
        /// <summary>
        /// Gallery counterpart of TakeVideo; it opens no trim page.
        /// </summary>
        private async void AttachVideo(string parametro)
        {
            await PopupNavigation.Instance.PopAsync(true);
            try
            {
                var file_ = await CrossMedia.Current.PickVideoAsync();

                //https://developer.xamarin.com/guides/xamarin-forms/platform-features/get-media-from-camera/#Choosing_a_Media_File
                if (file_ == null)
                {
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakeVideoSupported)
                        await messageService.ShowMessage("Acceso a almacenamiento", "No hay cámara disponible.");
                    return;
                }

                var path = file_.Path;
                if (extVideos.Contains(System.IO.Path.GetExtension(path).ToLower()))
                {
                    // The picked file is the user's own and stays where it is; it replaces an
                    // earlier trimmed recording.
                    string rutaArchivo = CreateDirectoryAndFile(DirectoryName, file_.Path, File.ReadAllBytes(file_.Path));
                    LstFileLogicaAdd(paramVideo, rutaArchivo);
                    App.VIDEO_CORTADO = string.Empty;
                    ImgVideoOk = "videoOk";
                }
                else
                {
                    ImgVideoOk = null;
                    await messageService.ShowMessage("Extensión inválida", "La extensión del archivo no es válida.");
                }
                file_.Dispose();
            }
            catch (Exception e)
            {
                var mensaje = e;
                ImgVideoOk = null;
                await messageService.ShowMessage("Reporte de daños", "Debe otorgar permisos de acceso a la cámara y almacenamiento para tomar foto o video.");
            }
        }
        #endregion

        #region Registrar Solicitud
        public ICommand RegistrarDanoCommand => new RelayCommand(RegistrarDano);
        /// <summary>
        /// Validates the form in a fixed order and stops at the first failure, each time clearing
        /// IsRunning and restoring IsOpen before the message. It then zips the attachments and
        /// sends form and zip in one call. Only when the reply reports receipt does it clear the
        /// media, delete the tracked files and navigate back.
        /// </summary>
        private async void RegistrarDano()
        {
            if (IsOpen)
            {
                IsOpen = false;
                IsRunning = true;
                if (!CrossConnectivity.Current.IsConnected)
                {
                    IsRunning = false;
                    IsOpen = true;
                    await messageService.ShowMessage("Conectividad", "Verifique su conexión a internet.");
                    return;
                }
                if (string.IsNullOrEmpty(Nombres))
                {
                    IsRunning = false;
                    IsOpen = true;
                    await messageService.ShowMessage("Reporte de aseo", "El campo Nombres es requerido.");
                    return;
                }
                if (string.IsNullOrEmpty(Apellidos))
                {
                    IsRunning = false;
                    IsOpen = true;
                    await messageService.ShowMessage("Reporte de aseo", "El campo Apellido es requerido.");
                    return;
                }
                if (string.IsNullOrEmpty(CorreoElectronico))
                {
                    IsRunning = false;
                    IsOpen = true;
                    await messageService.ShowMessage("Reporte de aseo", "El campo Correo electrónico es requerido.");
                    return;
                }
                else
                {
                    string expression = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
                    if (!Regex.IsMatch(CorreoElectronico, expression))
                    {
                        IsRunning = false;
                        IsOpen = true;
                        await messageService.ShowMessage("Reporte de aseo", "Correo inválido.");
                        return;
                    }
                    else if (Regex.Replace(CorreoElectronico, expression, string.Empty).Length != 0)
                    {
                        IsRunning = false;
                        IsOpen = true;
                        await messageService.ShowMessage("Reporte de aseo", "Correo inválido.");
                        return;
                    }
                }
                if (string.IsNullOrEmpty(Direccion))
                {
                    IsRunning = false;
                    IsOpen = true;
                    await messageService.ShowMessage("Reporte de aseo", "El campo dirreción o punto de referencia es requerido.");
                    return;
                }
                if (string.IsNullOrEmpty(Municipio))
                {
                    IsRunning = false;
                    IsOpen = true;
                    await messageService.ShowMessage("Reporte de aseo", "El campo municipio es requerido.");
                    return;
                }
                // The phone number is optional; a non-empty value must have 7 to 10 digits.
                if (!string.IsNullOrEmpty(Telefono) && (Telefono.Length < 7 || Telefono.Length > 10))
                {
                    IsRunning = false;
                    IsOpen = true;
                    await messageService.ShowMessage("Reporte de aseo", "El campo Teléfono debe tener entre 7 y 10 dígitos.");
                    return;
                }
                // No logic in this class sets TipoSolicitud, so the view must set it before
                // sending.
                if (string.IsNullOrEmpty(TipoSolicitud))
                {
                    IsRunning = false;
                    IsOpen = true;
                    await messageService.ShowMessage("Reporte de daños", "El campo Tipo de daño es requerido.");
                    return;
                }
                if (string.IsNullOrEmpty(Descripcion))
                {
                    IsRunning = false;
                    IsOpen = true;
                    await messageService.ShowMessage("Reporte de daños", "El campo Descripción del daño es requerido.");
                    return;
                }
                // AttachZip always appends a "Zip" entry, so aux is found; when the archive file
                // does not exist, the request carries an empty FileToApi.
                AttachZip();
                var aux = LstFile.Where(x => x.Sw == "Zip").FirstOrDefault();
                var param = new FileToApi();
                // The zip name is built from the local time as day-month-year_hour-minute-second,
                // with hours on the 24-hour clock.
                if (File.Exists(aux.FilePath))
                    param = new FileToApi
                    {
                        FileName = "Zip_Aseo" + DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss") + ".zip",
                        DataArray = aux.GetDataArray
                    };
                // cd_Poliza is the selected policy's Nic, which is empty for the "Otra" entry
                // because its setter cleared the "0".
                ReporteAseo = new ReporteAseoModel()
                {
                    cd_Nombres = Nombres,
                    cd_Apellidos = Apellidos,
                    cd_Email = CorreoElectronico,
                    cd_Direccion = Direccion,
                    cd_Municipio = Municipio,
                    cd_Telefono = Telefono,
                    cd_Poliza = SelectedPolizas.Nic,
                    cd_TipoSolicitud = TipoSolicitud,
                    ds_Descripcion = Descripcion,
                    ind_App = true
                };
                // The reply text is shown unchanged and also decides below whether the send
                // succeeded.
                var msj = await apiService.EnviarZipAseo(param, ReporteAseo);
                IsRunning = false;
                await PopupNavigation.Instance.PushAsync(new MessagePopUp(msj, "Reporte de aseo"), true);
                // A report that was not received leaves the form as it is, to be sent again.
                if (!msj.Contains("Su reporte ha sido recibido"))
                {
                    IsOpen = true;
                    return;
                }
                // On success the media indicators are cleared, and App.VIDEO_CORTADO is emptied so
                // a later report does not pick up this trim. The tracked copies and the zip are
                // then removed from disk.
                LimpiarCampos();
                App.VIDEO_CORTADO = string.Empty;
                LstDeleteFiles();
                IsOpen = true;
                await NavStack.Navigate("Back");
            }
        }
        #endregion
        #endregion
    }
}
