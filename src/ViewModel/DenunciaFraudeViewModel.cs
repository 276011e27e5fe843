/*
 * Collects a fraud report from the user (contact data, a description, a map position, and
 * optionally one photo and one video) and sends it to the API. The capture and pick handlers copy
 * each chosen file into the DirDenunciaFraude folder under App.AbsolutePath. They record the copy
 * in LstFile under the AddFoto or AddVideo tag, and a newer file replaces an older one by marking
 * the older entry Delete. On submit, RegistrarFraude validates the fields, AttachZip packs the
 * live entries into zip.zip, and the zip and the model object go to ApiService.DenunciarFraude.
 * Only a reply ending in the success text clears the form and removes the listed files before
 * navigating back.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Net.Http;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using Plugin.Media.Abstractions;
using Plugin.Media;
using DORDAVIO.Model;
using Xamarin.Forms;
using DORDAVIO.Clases;
using DORDAVIO.CustomRenderers;
using System.Text.RegularExpressions;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Connectivity;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace DORDAVIO.ViewModel
{
    /// <summary>
    /// The media-source popup pushed by AttachFiles is handed this instance together with the
    /// command parameter.
    /// </summary>
    public class DenunciaFraudeViewModel : INotifyPropertyChanged
    {
        #region Objetos
        public DORDAVIO.Services.MessagingService messageService;
        public DORDAVIO.Services.NavigationService NavStack;
        public DORDAVIO.Services.ApiService apiService;
        public DORDAVIO.Services.DataBaseService dataBaseService;
        public string rutaImagen = "";
        public string ImagenBase64;
        public string VideoBase64;
        private bool loaded = false;
        private string _Poliza;
        private string _DescDenunciaFraude;
        private string _Direccion;
        private string _PuntoReferencia;
        private ImageSource _FotoOk;
        private ImageSource _VideoOk;
        private string directorioFoto = "";
        private string directorioVideo1 = "";
        private string directorioVideo2 = "";
        private string archivoZip = "";
        public string filePath = "";
        private string nombreFoto = "";
        public string fileName = "";
        public string filePathVideo = "";
        private string nombreVideo = "";
        private string fileVideo1 = "";
        public FileToApi filedata;
        private string FilePathFoto = "";
        private Plugin.FilePicker.Abstractions.FileData _filedata = null;
        /// <summary>
        /// Ledger of files written for this report. Sw holds AddFoto or AddVideo for live media,
        /// Delete for a replaced file and Zip for the archive. At most one AddFoto and one AddVideo
        /// entry stay live, because LstFileLogicaAdd demotes the earlier one.
        /// </summary>
        private List<DORDAVIO.Model.FileModel> LstFile = null;
        /// <summary>
        /// Compared against the lowercased extension, so names ending in .JPG or .Mov pass the
        /// checks in the photo and video handlers.
        /// </summary>
        private string[] extImages = { ".png", ".jpg", ".jpeg", ".gif" };
        private string[] extVideos = { ".mp4", ".wmv", ".avi", ".mov", ".mkv", ".m4v" };
        /// <summary>
        /// Subfolder under App.AbsolutePath where CreateDirectoryAndFile puts the copies of
        /// captured and picked media.
        /// </summary>
        private string DirectoryName = "DirDenunciaFraude";
        private string fileNameFoto = "FotoFraude.jpg";
        private string fileNameVideo = "FraudeVideo.mp4";
        /// <summary>
        /// Sw tags for the photo and video slots in LstFile. AttachZip also looks for paramVideo to
        /// decide whether a trimmed video takes the recorded one's place.
        /// </summary>
        private string paramFoto = "AddFoto";
        private string paramVideo = "AddVideo";
        /// <summary>
        /// Built in RegistrarFraude after validation and passed to ApiService.DenunciarFraude
        /// together with the zip.
        /// </summary>
        DenunciaFraude denunciaFraude;
        #endregion

        #region Constructor
        public DenunciaFraudeViewModel()
        {
            IsRunning = false;
            this.messageService = new DORDAVIO.Services.MessagingService();
            this.apiService = new DORDAVIO.Services.ApiService();
            this.NavStack = new DORDAVIO.Services.NavigationService();
            this.dataBaseService = new DORDAVIO.Services.DataBaseService();
            this.IsEnabled = false;
            // Contact fields start from the values held on App. The name is App.Nombre and
            // App.Apellidos joined directly, and RegistrarFraude splits it again at spaces.
            this.Nombre = App.Nombre + App.Apellidos;
            this.Correo = App.CorreoElectronico;
            this.Telefono = App.NumeroCelular;
            this.filedata = new FileToApi();
            LstFile = new List<DORDAVIO.Model.FileModel>();
        }
        #endregion

        #region Propiedades
        /// <summary>
        /// Setters in this region store the value only when it differs, but they raise
        /// PropertyChanged on every assignment, so bindings refresh even when the same value is set
        /// again.
        /// </summary>
        public string Nombre
        {
            set
            {
                if (_Nombre != value)
                {
                    _Nombre = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Nombre"));
            }
            get
            {
                return _Nombre;
            }
        }
        public string Apellidos
        {
            set
            {
                if (_Apellidos != value)
                {
                    _Apellidos = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Apellidos"));
            }
            get
            {
                return _Apellidos;
            }
        }
        public string Correo
        {
            set
            {
                if (_Correo != value)
                {
                    _Correo = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Correo"));
            }
            get
            {
                return _Correo;
            }
        }
        public string Telefono
        {
            set
            {
                if (_Telefono != value)
                {
                    _Telefono = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Telefono"));
            }
            get
            {
                return _Telefono;
            }
        }
        public string DescDenunciaFraude
        {
            set
            {
                if (_DescDenunciaFraude != value)
                {
                    _DescDenunciaFraude = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DescDenunciaFraude"));
            }
            get
            {
                return _DescDenunciaFraude;
            }
        }
        public string Direccion
        {
            set
            {
                if (_Direccion != value)
                {
                    _Direccion = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Direccion"));
            }
            get
            {
                return _Direccion;
            }
        }
        /// <summary>
        /// Unlike most setters here, FotoOk notifies only when the reference changes. The photo
        /// handlers assign a new ImageSource each time, so a replacement photo still refreshes the
        /// preview.
        /// </summary>
        public ImageSource FotoOk
        {
            set
            {
                if (_FotoOk != value)
                {
                    _FotoOk = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FotoOk"));
                }
            }
            get
            {
                return _FotoOk;
            }
        }
        public ImageSource VideoOk
        {
            set
            {
                _VideoOk = value;
            }
            get
            {
                return _VideoOk;
            }
        }
        
        public bool IsEnabled
        {
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnabled"));
            }
            get
            {
                return _isEnabled;
            }
        }
        public ImageSource ImgSource
        {
            set
            {
                if (_imgSource != value)
                {
                    _imgSource = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ImgSource"));
            }
            get
            {
                return _imgSource;
            }
        }
        /// <summary>
        /// The video handlers assign the string "videoOk", which Xamarin.Forms converts implicitly
        /// to a file ImageSource. Null clears it, and LimpiarCampos resets it after a successful
        /// send.
        /// </summary>
        public ImageSource ImgVideoOk
        {
            set
            {
                if (_imgVideoOk != value)
                {
                    _imgVideoOk = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ImgVideoOk"));
            }
            get
            {
                return _imgVideoOk;
            }
        }
        public bool IsRunning
        {
            set
            {
                if (_IsRunning != value)
                {
                    _IsRunning = value;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsRunning"));
            }
            get
            {
                return _IsRunning;
            }
        }
        /// <summary>
        /// RegistrarFraude treats 0.0 in either coordinate as no location chosen. LimpiarCampos
        /// sets both back to 0.0 after a successful send.
        /// </summary>
        public double Latitud
        {
            set
            {
                if (_Latitud != value)
                {
                    _Latitud = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Latitud"));
            }
            get
            {
                return _Latitud;
            }
        }
        public double Longitud
        {
            set
            {
                if (_Longitud != value)
                {
                    _Longitud = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Longitud"));
            }
            get
            {
                return _Longitud;
            }
        }
        #endregion

        #region Eventos
        public event PropertyChangedEventHandler PropertyChanged;
        private string _Nombre;
        private string _Apellidos;
        private string _Correo;
        private string _Telefono;
        private bool _isEnabled;
        private ImageSource _imgSource;
        private ImageSource _imgVideoOk;
        private bool _IsRunning;
        private double _Latitud;
        private double _Longitud;
        #endregion

        #region Metodos
        /// <summary>
        /// Writes the bytes into App.AbsolutePath/carpeta, keeping only the file name of FilePath,
        /// and returns the new path. For example, a source ending in /media/FotoFraude.jpg lands at
        /// App.AbsolutePath/DirDenunciaFraude/FotoFraude.jpg. The folder is created on first use,
        /// and an existing file with that name is overwritten.
        /// </summary>
        private string CreateDirectoryAndFile(string carpeta, string FilePath, byte[] DataArray)
        {
            string sAbsolutePath = App.AbsolutePath + "/" + carpeta;

            string filePath = sAbsolutePath + "/" + Path.GetFileName(FilePath);

            if (!Directory.Exists(sAbsolutePath))
            {
                Directory.CreateDirectory(sAbsolutePath);
            }
            File.WriteAllBytes(filePath, DataArray);

            return filePath;
        }
        /// <summary>
        /// Appends a new entry for the slot sw and returns "Add" when none existed. Otherwise it
        /// tags the first entry with that tag as Delete, appends the new one and returns "Update".
        /// The demoted entry keeps its path, so AttachZip leaves it out of the archive, while
        /// LstDeleteFiles still removes its file after a successful send.
        /// </summary>
        private string LstFileLogicaAdd(string sw, string filePath)
        {
            DORDAVIO.Model.FileModel pFile = LstFile.Where(x => x.Sw == sw).FirstOrDefault();
            if (pFile == null)
            {
                this.LstFile.Add(new DORDAVIO.Model.FileModel()
                {
                    FilePath = filePath,
                    Sw = sw
                });
                return "Add";
            }
            else
            {
                pFile.Sw = "Delete"; // se marca el registro, para eliminar el archivo más adelante.
                this.LstFile.Add(new DORDAVIO.Model.FileModel()
                {
                    FilePath = filePath,
                    Sw = sw
                });
                return "Update";
            }
        }
        /// <summary>
        /// Returns true only when the file existed and was removed; a missing path returns false.
        /// The camera handlers use it to drop the device's own file once the copy exists.
        /// </summary>
        private bool DeleteFile(string filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
                return true;
            }
            return false;
        }
        #endregion

        #region Comandos
        /// <summary>
        /// Checks the storage permission and asks for it only when it is not yet granted; in that
        /// case the answer to the request decides. With permission, it registers INativePages and
        /// opens its platform page on the given video path; TakeVideo calls it right after a
        /// recording.
        /// </summary>
        private async Task RecortarVideo(string path)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            Dictionary<Permission, PermissionStatus> results = null;
            if (status != PermissionStatus.Granted)
            {
                results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
            }
            if (results != null) status = results[Permission.Storage];

            if (status == PermissionStatus.Granted)
            {
                DependencyService.Register<DORDAVIO.Interfaces.INativePages>();
                DependencyService.Get<DORDAVIO.Interfaces.INativePages>().StartNativePage(path);
            }
            else
            {
                await messageService.ShowMessage("Acceso a almacenamiento", "Debe otorgar permisos de almacenamiento para ver el recibo de caja.");
            }
        }
        /// <summary>
        /// Builds zip.zip from the live entries (not "Delete" and not "Zip") and records it as the
        /// single "Zip" entry. A trimmed video in App.VIDEO_CORTADO is copied in first and takes
        /// the AddVideo slot, replacing the untrimmed one, while the report has a video of its own.
        /// </summary>
        private void AttachZip()
        {
            // adicion del video
            if (File.Exists(App.VIDEO_CORTADO) && LstFile.Any(x => x.Sw == paramVideo))
            {
                // guarda el archivo en la carpeta especial
                string FilePathVideo = CreateDirectoryAndFile(DirectoryName, App.VIDEO_CORTADO, System.IO.File.ReadAllBytes(App.VIDEO_CORTADO));
                // solo guarda en la lista del modelo local.
                LstFileLogicaAdd(paramVideo, FilePathVideo);
            }

            // Snapshot of the live media entries. Delete entries are replaced files, and leaving
            // out earlier Zip entries keeps the previous archive from being packed into the new
            // one.
            List<DORDAVIO.Model.FileModel> lstfiles = LstFile.Where(x => x.Sw != "Delete" && x.Sw != "Zip").ToList();

            // Any previous zip.zip is removed first, so opening it in Update mode starts from an
            // empty archive instead of adding to the one left by an earlier failed send.
            string zipFile = App.AbsolutePath + "/zip.zip";
            if (System.IO.File.Exists(zipFile))
            {
                System.IO.File.Delete(zipFile);
            }
            using (var fs = new FileStream(zipFile, FileMode.OpenOrCreate))
            {
                using (var archive = new System.IO.Compression.ZipArchive(fs, System.IO.Compression.ZipArchiveMode.Update))
                {
                    foreach (DORDAVIO.Model.FileModel file in lstfiles)
                    {
                        // An entry whose file no longer exists is left out of the archive without
                        // any message.
                        if (File.Exists(file.FilePath))
                        {
                            archive.CreateEntryFromFile(file.FilePath, file.GetFileName);
                        }
                    }
                }
            }
            // Appended on every call, so a resend after a failure adds another Zip entry with the
            // same zip.zip path. RegistrarFraude reads the first one, and LstDeleteFiles deletes
            // the file once and counts the later entries as failed.
            this.LstFile.Add(new DORDAVIO.Model.FileModel()
            {
                FilePath = zipFile,
                Sw = "Zip"
            });
        }
        /// <summary>
        /// Resets the report fields and both media indicators, but not the contact data, FotoOk or
        /// LstFile. LstDeleteFiles clears the files separately.
        /// </summary>
        private void LimpiarCampos()
        {
            this.ImgSource = null;
            this.ImgVideoOk = null;
            this.Latitud = 0.0;
            this.Longitud = 0.0;
            this.DescDenunciaFraude = null;
        }
        /// <summary>
        /// Deletes every listed file that still exists, including Delete and Zip entries, then
        /// empties LstFile. The returned summary counts the paths deleted and the paths already
        /// missing; two entries that share one path give one of each.
        /// </summary>
        private string LstDeleteFiles()
        {
            int countEliminados = 0;
            int countFallidos = 0;
            foreach (DORDAVIO.Model.FileModel file in this.LstFile)
            {
                if (File.Exists(file.FilePath))
                {
                    File.Delete(file.FilePath);
                    countEliminados++;
                }
                else
                {
                    countFallidos++;
                }
            }
            this.LstFile.Clear();
            return "Archivos eliminados (" + countEliminados.ToString() + ") fallidos (" + countFallidos.ToString() + ")";
        }
        public ICommand AttachFilesCommand
        {
            // Each read of the property builds a new RelayCommand, and the string bound in the
            // view reaches AttachFiles as parametro.
            get { return new RelayCommand<string>(AttachFiles); }
        }
        /// <summary>
        /// Goes on only when the device is online and storage permission is granted, then shows
        /// SelecFuenteMediaPage as a popup with the parameter and this view model. The Take and
        /// Attach handlers below each begin by popping the top popup.
        /// </summary>
        private async void AttachFiles(string parametro)
        {
            // verificación de conectividad
            if (!CrossConnectivity.Current.IsConnected)
            {
                await this.messageService.ShowMessage("Conectividad", "Verifique su conexión a internet.");
                return;
            }

            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            Dictionary<Permission, PermissionStatus> results = null;
            if (status != PermissionStatus.Granted)
            {
                results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
            }
            if (results != null) status = results[Permission.Storage];

            if (status != PermissionStatus.Granted)
            {
                await messageService.ShowMessage("Acceso a almacenamiento", "Debe otorgar permisos de almacenamiento.");
                return;
            }
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new View.SelecFuenteMediaPage(parametro, this), true);
        }
        public ICommand TakePhotoCommand
        {
            get { return new RelayCommand<string>(TakePhoto); }
        }
        /// <summary>
        /// Captures a photo with the camera, keeps a copy in the report folder under the AddFoto
        /// slot, deletes the camera's own file and previews the copy.
        /// </summary>
        private async void TakePhoto(string parametro)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            
            try
            {
                // obtiene la foto de la cámara, la guarda en el directorio del dispositivo y luego elimina el archivo temporal.
                var config = new StoreCameraMediaOptions()
                {
                    Directory = "media",
                    Name = fileNameFoto
                };
                // With PhotoSize.MaxWidthHeight and MaxWidthHeight 500, the longer side is limited
                // to 500 pixels; a 4000 x 3000 shot comes out near 500 x 375 and is saved at JPEG
                // quality 75.
                config.CompressionQuality = 75;
                config.CustomPhotoSize = 50;
                config.PhotoSize = PhotoSize.MaxWidthHeight;
                config.MaxWidthHeight = 500;
                MediaFile file_ = await CrossMedia.Current.TakePhotoAsync(config);
                // A null result means the capture gave no file. A message is shown only when the
                // storage permission reads Denied; otherwise, such as on a plain cancel, nothing
                // is shown.
                if (file_ == null)
                {
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (status == PermissionStatus.Denied)
                    {
                        await messageService.ShowMessage("Denuncia de fraude", "Debe otorgar permisos de acceso a almacenamiento para que la aplicación acceda a la galería de su dispositivo.");
                    }
                }
                else
                {
                    string filePath = file_.Path;
                    // Compares the lowercased extension of the returned path with extImages. Any
                    // other extension clears the preview and records nothing.
                    if (extImages.Contains(Path.GetExtension(filePath).ToLower()))
                    {
                        // guarda el archivo en la carpeta especial
                        string FilePathFoto = CreateDirectoryAndFile(DirectoryName, file_.Path, System.IO.File.ReadAllBytes(file_.Path));
                        // solo guarda en la lista del modelo local.
                        LstFileLogicaAdd(paramFoto, FilePathFoto);

                        // se elimina el archivo recién tomado de la carpeta temporal, ya que se copió a la carpeta especial.
                        DeleteFile(file_.Path);

                        // The stream factory reads the copied file each time the image asks for a
                        // stream, so the preview comes from the copy and not from the deleted
                        // camera file.
                        FotoOk = ImageSource.FromStream(() => new System.IO.MemoryStream(System.IO.File.ReadAllBytes(FilePathFoto)));
                        file_.Dispose();
                    }
                    else
                    {
                        FotoOk = null;
                        await messageService.ShowMessage("Extensión inválida", "La extensión del archivo no es válida.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in capture, copy or preview clears the preview and shows the
                // exception message. An entry already added to LstFile by then stays.
                FotoOk = null;
                await messageService.ShowMessage("Error", ex.Message);
            }
        }
        public ICommand AttachPhotoCommand
        {
            get { return new RelayCommand<string>(AttachPhoto); }
        }
        /// <summary>
        /// Same flow as TakePhoto, but with a photo picked from the gallery; the picked file itself
        /// is not deleted.
        /// </summary>
        private async void AttachPhoto(string parametro)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            
            try
            {
                MediaFile file_ = await CrossMedia.Current.PickPhotoAsync();
                if (file_ == null)
                {
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                    if (status == PermissionStatus.Denied)
                    {
                        await messageService.ShowMessage("Denuncia de fraude", "Debe otorgar permisos de acceso a almacenamiento para que la aplicación acceda a la galería de su dispositivo.");
                    }
                }
                else
                {
                    string filePath = file_.Path;
                    if (extImages.Contains(Path.GetExtension(filePath).ToLower()))
                    {
                        // guarda el archivo en la carpeta especial; el archivo elegido es del usuario y se conserva.
                        string FilePathFoto = CreateDirectoryAndFile(DirectoryName, file_.Path, System.IO.File.ReadAllBytes(file_.Path));
                        // solo guarda en la lista del modelo local.
                        LstFileLogicaAdd(paramFoto, FilePathFoto);

                        FotoOk = ImageSource.FromStream(() => new System.IO.MemoryStream(System.IO.File.ReadAllBytes(FilePathFoto)));
                        file_.Dispose();
                    }
                    else
                    {
                        FotoOk = null;
                        await messageService.ShowMessage("Extensión inválida", "La extensión del archivo no es válida.");
                    }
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
            get { return new RelayCommand<string>(TakeVideo); }
        }
        /// <summary>
        /// Records a video of about 30 seconds at low quality, also saved to the album. It copies
        /// the video into the report folder under AddVideo, deletes the recorded file and then
        /// opens the native page through RecortarVideo.
        /// </summary>
        private async void TakeVideo(string parametro)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            
            try
            {
                var objIMedia = CrossMedia.Current;
                var config = new StoreVideoOptions
                {
                    Name = fileNameVideo,
                    Directory = "media",
                    SaveToAlbum = true,
                    AllowCropping = true,
                    DesiredLength = new TimeSpan(0, 0, 30), // 30 segundos
                    Quality = VideoQuality.Low,
                };
                config.CompressionQuality = 10;
                var file_ = await objIMedia.TakeVideoAsync(config);

                // A null result shows a message only when the device has no camera or cannot
                // record video; otherwise nothing is shown.
                if (file_ == null)
                {
                    if (!objIMedia.IsCameraAvailable || !objIMedia.IsTakeVideoSupported)
                    {
                        await messageService.ShowMessage("Acceso a almacenamiento", "No hay cámara disponible.");
                    }
                }
                else
                {
                    string filePath = file_.Path;
                    if (extVideos.Contains(Path.GetExtension(filePath).ToLower()))
                    {
                        // guarda el archivo en la carpeta especial
                        string FilePathVideo = CreateDirectoryAndFile(DirectoryName, file_.Path, System.IO.File.ReadAllBytes(file_.Path));
                        // solo guarda en la lista del modelo local.
                        LstFileLogicaAdd(paramVideo, FilePathVideo);

                        // se elimina el archivo recién tomado de la carpeta temporal, ya que se copió a la carpeta especial.
                        DeleteFile(file_.Path);


                        ImgVideoOk = "videoOk"; // Aprobado, se muestra el botón editar
                        // Awaited after the copy is recorded, so the native page works on the file
                        // in the report folder. AttachZip later prefers a file at
                        // App.VIDEO_CORTADO when one exists.
                        await RecortarVideo(FilePathVideo);
                    }
                    else
                    {
                        ImgVideoOk = null;
                        await messageService.ShowMessage("Extensión inválida", "La extensión del archivo no es válida.");
                    }
                    // Disposed whether or not the extension was accepted.
                    file_.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Whatever the exception, ImgVideoOk is cleared and the user sees the permissions
                // message.
                ImgVideoOk = null; 
                await messageService.ShowMessage("Denuncia de fraude", "Debe otorgar permisos de acceso a la cámara y almacenamiento para tomar foto o video.");
                return;
            }
        }
        public ICommand AttachVideoCommand
        {
            get { return new RelayCommand<string>(AttachVideo); }
        }
        /// <summary>
        /// Picks a video from the gallery into the AddVideo slot without deleting the source, and
        /// does not open the native page.
        /// </summary>
        private async void AttachVideo(string parametro)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            
            try
            {
                MediaFile file_ = await CrossMedia.Current.PickVideoAsync();
                // A null result shows the no-camera message only when the device lacks a camera or
                // video recording.
                if (file_ == null)
                {
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakeVideoSupported)
                    {
                        await messageService.ShowMessage("Acceso a almacenamiento", "No hay cámara disponible.");
                    }
                }
                else
                {
                    string filePath = file_.Path;
                    // A rejected extension records nothing, so any earlier AddVideo entry stays
                    // live.
                    if (extVideos.Contains(Path.GetExtension(filePath).ToLower()))
                    {
                        // guarda el archivo en la carpeta especial; el archivo elegido es del usuario y se conserva.
                        string FilePathVideo = CreateDirectoryAndFile(DirectoryName, file_.Path, System.IO.File.ReadAllBytes(file_.Path));
                        // solo guarda en la lista del modelo local.
                        LstFileLogicaAdd(paramVideo, FilePathVideo);

                        // reemplaza un video cortado anterior.
                        App.VIDEO_CORTADO = string.Empty;


                        ImgVideoOk = "videoOk"; // Aprobado, se muestra el botón editar
                    }
                    else
                    {
                        ImgVideoOk = null;
                        await messageService.ShowMessage("Extensión inválida", "La extensión del archivo no es válida.");
                    }
                    file_.Dispose();
                }
            }
            catch (Exception ex)
            {
                ImgVideoOk = null; 
                await messageService.ShowMessage("Denuncia de fraude", "Debe otorgar permisos de acceso a la cámara y almacenamiento para tomar foto o video.");
                return;
            }
        }
        public ICommand RegistrarFraudeCommand
        {
            get { return new RelayCommand(RegistrarFraude); }
        }
        /// <summary>
        /// Validates the form in order and stops at the first failure with IsRunning reset. Then it
        /// builds the model, zips the media and sends both. The busy state stays on from the start
        /// until the reply arrives.
        /// </summary>
        private async void RegistrarFraude()
        {
            IsRunning = true;
            // verificación de conectividad
            if (!CrossConnectivity.Current.IsConnected)
            {
                IsRunning = false;
                await this.messageService.ShowMessage("Conectividad", "Verifique su conexión a internet.");
                return;
            }

            if (string.IsNullOrEmpty(this.Nombre))
            {
                IsRunning = false;
                await messageService.ShowMessage("Denuncia de fraudes", "El campo nombres y apellidos es requerido.");
                return;
            }
            if (string.IsNullOrEmpty(this.Correo))
            {
                IsRunning = false;
                await messageService.ShowMessage("Denuncia de fraudes", "El campo correo electrónico es requerido.");
                return;
            }
            else
            {
                string pattern = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
                if (Regex.IsMatch(this.Correo, pattern))
                {
                    if (Regex.Replace(this.Correo, pattern, string.Empty).Length != 0)
                    {
                        IsRunning = false;
                        await messageService.ShowMessage("Denuncia de fraudes", "Correo inválido.");
                        return;
                    }
                }
                else
                {
                    IsRunning = false;
                    await messageService.ShowMessage("Denuncia de fraude", "Correo invalido.");
                    return;
                }
            }
            if (!string.IsNullOrEmpty(this.Telefono))
            {
                // The phone number is optional. When present, it must have 7 to 10 digits.
                if(this.Telefono.Length < 7 || this.Telefono.Length > 10)
                {
                    IsRunning = false;
                    await messageService.ShowMessage("Denuncia de fraude", "El campo Teléfono debe tener entre 7 y 10 dígitos.");
                    return;
                }
            }
            if (string.IsNullOrEmpty(this.DescDenunciaFraude))
            {
                IsRunning = false;
                await messageService.ShowMessage("Denuncia de fraude", "El campo descripción y ubicación del fraude es requerido.");
                return;
            }
            // Either coordinate being exactly 0.0 counts as no position selected.
            if (this.Latitud == 0.0 || this.Longitud == 0.0)
            {
                IsRunning = false;
                await messageService.ShowMessage("Denuncia de fraude", "Debe seleccionar una ubicación del fraude.");
                return;
            }

            // preparación del objeto del modelo
            string nombres = string.Empty;
            string apellidos = string.Empty;
            // The first space-separated word becomes cd_Nombres, and the rest, each with a space
            // in front, becomes cd_Apellidos. For "Ana María Pérez" that gives "Ana" and " María
            // Pérez"; a single word gives an empty cd_Apellidos.
            string[] ListaNombres = { this.Nombre };
            if (this.Nombre.Split(' ').Length >= 2)
            {
                ListaNombres = this.Nombre.Split(new[] { " " }, StringSplitOptions.None);
            }
            for (int i = 1; i < ListaNombres.Length; i++)
            {
                apellidos += " " + ListaNombres[i];
            }
            nombres = ListaNombres[0];

            denunciaFraude = new DenunciaFraude()
            {
                cd_Nombres = nombres,
                cd_Apellidos = apellidos, 
                cd_Email = this.Correo,
                cd_Telefono = this.Telefono,
                ds_Descripcion = this.DescDenunciaFraude,
                Latitud = this.Latitud,
                Longitud = this.Longitud
            };

            // Must run before the lookup below, since it adds the Zip entry the lookup reads;
            // AttachZip always adds one, so fileZip is not null.
            this.AttachZip();

            // ----------------------- se prepara el archivo
            DORDAVIO.Model.FileModel fileZip = this.LstFile.Where(x => x.Sw == "Zip").FirstOrDefault();
            FileToApi file = new FileToApi();
            // If zip.zip is missing, the empty FileToApi created above goes to the API with the
            // report. Otherwise the name combines day-month-year and 24-hour time with hyphens, so
            // sends differ in name down to the second.
            if (File.Exists(fileZip.FilePath))
            {
                // se prepara el archivo
                file = new FileToApi
                {
                    FileName = "Zip_" + DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss") + ".zip",
                    DataArray = fileZip.GetDataArray
                };

            }

            // The reply text is shown to the user and also decides, by its ending, whether the
            // cleanup below runs.
            string resultado = await this.apiService.DenunciarFraude(file, denunciaFraude);

            // Only a saved report clears the form, deletes the files and goes back; after a
            // failure the form stays as it was, to be sent again.
            IsRunning = false;
            await this.messageService.ShowMessage("Denuncia de fraudes", resultado);
            // Any wording other than that exact ending counts as a failure.
            if (!resultado.EndsWith("guardada con éxito."))
            {
                return;
            }

            // se limpian objetos de fotos y campos
            LimpiarCampos();
            // se limpia el archivo del VideoRecortado
            App.VIDEO_CORTADO = string.Empty;
            // se eliminan los jpg y el .mp4 del dispositivo
            LstDeleteFiles();
            // regresa
            await this.NavStack.Navigate("Back");
        }
        #endregion
    }
}
