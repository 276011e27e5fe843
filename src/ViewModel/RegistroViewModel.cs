/*
 * Backs the user registration screen. The constructor fills TipoDocumentos from the App list of
 * document types and listens for push-token refreshes, keeping the latest token for iOS.
 * RegistroUsuario validates UsuarioLocal, stores it in the local database and in App's static
 * fields, and sends RegReq to the API, retrying once on an empty answer. When the answer is
 * accepted it requests an SMS and uploads the device token. ValidarEntradas2 is a separate check
 * of the bound properties and its arguments; it neither reads nor saves UsuarioLocal.
 */
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.View;
using GalaSoft.MvvmLight.Command;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DORDAVIO.ViewModel
{
    public class RegistroViewModel : INotifyPropertyChanged
    {
        public ApiService apiService;
        MessagingService messagingService;
        NavigationService navigationService;
        DataBaseService baseService;

        private string _Nombre;
        private string _NIC;
        private string _NumeroCelular;
        private string _CorreoElectronico;
        private string _NumeroDocumento;
        private bool _AceptaTerminosYCondiciones;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Nombre, NIC, NumeroCelular and CorreoElectronico are read only by ValidarEntradas2;
        /// registration works from UsuarioLocal and the request passed in.
        /// </summary>
        public string Nombre
        {
            get { return _Nombre; }
            set
            {
                if (_Nombre != value)
                {
                    _Nombre = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Nombre)));
            }
        }
        public string NIC
        {
            get { return _NIC; }
            set
            {
                if (_NIC != value)
                {
                    _NIC = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NIC)));
            }
        }
        public string NumeroCelular
        {
            get { return _NumeroCelular; }
            set
            {
                if (_NumeroCelular != value)
                {
                    _NumeroCelular = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NumeroCelular)));
            }
        }

        public string CorreoElectronico
        {
            get { return _CorreoElectronico; }
            set
            {
                if (_CorreoElectronico != value)
                {
                    _CorreoElectronico = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CorreoElectronico)));
            }
        }

        public string NumeroDocumento
        {
            get { return _NumeroDocumento; }
            set
            {
                if (_NumeroDocumento != value)
                {
                    _NumeroDocumento = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NumeroDocumento)));
            }
        }

        public bool AceptaTerminosYCondiciones
        {
            get { return _AceptaTerminosYCondiciones; }
            set
            {
                if (_AceptaTerminosYCondiciones != value)
                {
                    _AceptaTerminosYCondiciones = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AceptaTerminosYCondiciones)));
            }
        }

        /// <summary>
        /// Created empty by the constructor; the caller must fill it before RegistroUsuario, which
        /// validates it, saves it and copies it into App.
        /// </summary>
        public Usuario UsuarioLocal { get; set; }

        bool isRun;
        public bool IsRunning
        {
            set
            {
                if (isRun != value)
                {
                    isRun = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunning)));
            }
            get { return isRun; }
        }

        private ObservableCollection<TipoDocumento> _TipoDocumentos;

        public ObservableCollection<TipoDocumento> TipoDocumentos
        {
            get { return _TipoDocumentos; }
            set
            {
                if (_TipoDocumentos != value)
                {
                    _TipoDocumentos = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TipoDocumentos)));
            }
        }
        /// <summary>
        /// Set only by the token-refresh event and null until one fires; RegistroUsuario sends it
        /// as the token on iOS.
        /// </summary>
        public string deviceTokenIOS { get; set; }
        /// <summary>
        /// While a terms popup push is in progress, further taps are ignored.
        /// </summary>
        bool IsOpenTerminos = true;
        public RegistroViewModel()
        {
            apiService = new ApiService();
            messagingService = new MessagingService();
            navigationService = new NavigationService();
            // The terms start out accepted.
            AceptaTerminosYCondiciones = true;
            UsuarioLocal = new Usuario();
            baseService = new DataBaseService();
            IsRunning = false;
            // GetTiposDocumentos reads the App list that this call fills, and calls the loader
            // again if that list is still empty.
            MainViewModel.GetInstance().LoadTipoDocumentos();
            GetTiposDocumentos();
            CrossFirebasePushNotification.Current.OnTokenRefresh += Current_OnTokenRefresh;
        }

        private void Current_OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            deviceTokenIOS = e.Token;
        }

        public ICommand TerminosCondicionesClicCommand
        {
            get
            {
                // The bool parameter reaches TerminosCondiciones, which does not use it.
                return new RelayCommand<bool>(TerminosCondiciones);
            }
        }

        /// <summary>
        /// Returns a response whose Celular is set only when the API accepts the registration.
        /// Validation failure, a rejected answer or an exception all return a response without
        /// Celular, after showing a message. Validation runs before the try, so an exception thrown
        /// during it reaches the caller.
        /// </summary>
        public async Task<ResponseRegistroUsuario> RegistroUsuario(string consultaUsuario, RegistroRequest RegReq)
        {
            IsRunning = true;
            DependencyService.Get<IFirebaseIIDService>().RefrescarTokenPushNotification();

            var resp = await ValidarEntradas();
            if (!resp)
            {
                IsRunning = false;
                return new ResponseRegistroUsuario();
            }
            var respuesta = new ResponseRegistroUsuario();
            try
            {
                // The DNN user id is looked up by e-mail only when App does not yet hold a
                // positive one, e.g. 0 on first registration.
                if (App.IdUsuarioDnn <= 0)
                {
                    App.IdUsuarioDnn = await apiService.GetUsuarioDnn(UsuarioLocal.CorreoElectronico);
                }
                UsuarioLocal.IdUsuarioDnn = App.IdUsuarioDnn;
                // The user is saved and App is filled before the API registration, so these values
                // stay even if registration is then rejected.
                SaveRegisteredUserData(UsuarioLocal);

                App.NumeroCelular = UsuarioLocal.NumeroCelular.ToString();
                App.NIC = UsuarioLocal.NIC.ToString();
                App.Nombre = UsuarioLocal.NombreUsuario;
                App.Apellidos = UsuarioLocal.ApellidoUsuario;
                App.CorreoElectronico = UsuarioLocal.CorreoElectronico;
                App.IdUsuarioDnn = UsuarioLocal.IdUsuarioDnn;
                App.TipoDocumento = UsuarioLocal.TipoDocumento;
                App.NumeroDocumento = UsuarioLocal.NumeroDocumento;

                var respuestaRegistro = await apiService.RegistrarUsuario(RegReq);

                // A null or empty answer is retried exactly once; if the retry is null as well,
                // the ToString call below throws and the catch shows the message.
                if (string.IsNullOrEmpty(respuestaRegistro))
                {
                    respuestaRegistro = await apiService.RegistrarUsuario(RegReq);
                }

                // Accepted answers are "OK" with or without JSON quotes, already activated,
                // already existing, and DuplicateUserName; an existing user therefore goes through
                // the SMS and token steps just like a new one.
                if (respuestaRegistro.ToString() == "OK" || respuestaRegistro.ToString() == "El usuario ya se encuentra activado." || respuestaRegistro.ToString() == "\"OK\""
                    || respuestaRegistro.ToString() == "\"El usuario ya existe en nuestro sistema.\"" || respuestaRegistro.ToString() == "\"El usuario ya se encuentra activado.\""
                    || respuestaRegistro.ToString() == "\"DuplicateUserName\"")
                {
                    await apiService.EnvioSMS(UsuarioLocal.NumeroCelular);
                    string deviceToken = "";
                    // The token source depends on the platform; on any other platform an empty
                    // token is sent.
                    if (Device.RuntimePlatform.Equals("Android"))
                    {
                        deviceToken = DependencyService.Get<IFirebaseIIDService>().GetToken();
                    }
                    if (Device.RuntimePlatform.Equals("iOS"))
                    {
                        deviceToken = this.deviceTokenIOS;
                    }
                    // The id is looked up again by e-mail rather than taken from App.IdUsuarioDnn;
                    // the token is sent only for a positive id.
                    var idUser = await apiService.GetUsuarioDnn(UsuarioLocal.CorreoElectronico);
                    if (idUser > 0)
                    {
                        await apiService.UpdateToken(idUser, deviceToken, UsuarioLocal.CorreoElectronico);
                    }
                    respuesta.Celular = UsuarioLocal.NumeroCelular;
                    respuesta.Pin = "";
                }
                else if (respuestaRegistro == "\"La p?liza ingresada no se encuentra registrada en el sistema. Por favor intente de nuevo con una p?liza correcta.\"")
                {
                    // Both policy branches show the same message; each matches a different server
                    // text.
                    IsRunning = false;
                    await messagingService.ShowMessage("Error en registro", "La póliza ingresada no se encuentra registrada en el sistema. Por favor intente de nuevo con una póliza valida.");
                }
                else if (respuestaRegistro == "\"La póliza ingresada no se encuentra registrada en el sistema. Por favor intente de nuevo con una póliza correcta.\"")
                {
                    IsRunning = false;
                    await messagingService.ShowMessage("Error en registro", "La póliza ingresada no se encuentra registrada en el sistema. Por favor intente de nuevo con una póliza valida.");
                }
                else
                {
                    IsRunning = false;
                    await messagingService.ShowMessage("Error en registro", "Ha ocurrido un error inesperado al registrar el usuario.");
                }
            }
            catch (Exception ex)
            {
                // After an exception the method still clears IsRunning and returns respuesta
                // below.
                await messagingService.ShowMessage("Error", ex.Message);
            }
            IsRunning = false;
            return respuesta;
        }

        public void GetTiposDocumentos()
        {
            // Any() needs App.ListTipoDeIdentificacion to be non-null. The same instance is
            // assigned, so later changes to App's collection show up here too.
            if (!App.ListTipoDeIdentificacion.Any())
            {
                MainViewModel.GetInstance().LoadTipoDocumentos();
            }
            TipoDocumentos = App.ListTipoDeIdentificacion;
        }
        public async void TerminosCondiciones(bool aceptaTerminos)
        {
            if (IsOpenTerminos)
            {
                IsOpenTerminos = false;
                await PopupNavigation.Instance.PushAsync(new TerminosPage(), true);
                IsOpenTerminos = true;
            }
        }

        private void SaveRegisteredUserData(Usuario usuarioLocal)
        {
            // Writes through DataBaseService; it is called before the API registration.
            baseService.InsertUsuario(usuarioLocal);
        }

        /// <summary>
        /// Checks the stored user in a fixed order and shows only the first error found.
        /// </summary>
        private async Task<bool> ValidarEntradas()
        {
            bool resp = true;

            if (string.IsNullOrEmpty(UsuarioLocal.NombreUsuario))
            {
                resp = false;
                await messagingService.ShowMessage("Error", "El nombre y appellido no puede estar vacío.");
                return resp;
            }

            if (string.IsNullOrEmpty(UsuarioLocal.CorreoElectronico))
            {
                resp = false;
                await messagingService.ShowMessage("Error", "El email no puede estar vacío.");
                return resp;
            }

            // The pattern is unanchored, so on its own it would accept extra text around an
            // address.
            string pattern = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";

            if (Regex.IsMatch(UsuarioLocal.CorreoElectronico.Trim(), pattern))
            {
                var errors = Regex.Replace(UsuarioLocal.CorreoElectronico.Trim(), pattern, String.Empty);
                if (errors.Length > 0)
                {
                    resp = false;
                    await messagingService.ShowMessage("Error", "Email inválido.");
                    return resp;
                }
            }
            else
            {
                resp = false;
                await messagingService.ShowMessage("Error", "Email inválido.");
                return resp;
            }

            if (string.IsNullOrEmpty(UsuarioLocal.NIC.ToString()))
            {
                resp = false;
                await messagingService.ShowMessage("Error", "La póliza no puede estar vacía.");
                return resp;
            }

            if (string.IsNullOrEmpty(UsuarioLocal.NumeroCelular.ToString()))
            {
                resp = false;
                await messagingService.ShowMessage("Error", "El número de celular no puede estar vacío.");
                return resp;
            }

            // The flag on UsuarioLocal is checked, not the bound AceptaTerminosYCondiciones
            // property.
            if (UsuarioLocal.AceptaTerminosYCondiciones == false)
            {
                resp = false;
                await messagingService.ShowMessage("Error", "Debe aceptar lor términos y condiciones.");
                return resp;
            }

            // A TipoDocumento of 0 counts as no document type chosen.
            if (UsuarioLocal.TipoDocumento == 0)
            {
                resp = false;
                await messagingService.ShowMessage("Error", "El tipo de documento no puede estar vacío.");
                return resp;
            }

            if (string.IsNullOrEmpty(UsuarioLocal.NumeroDocumento))
            {
                resp = false;
                await messagingService.ShowMessage("Error", "El número de documento no puede estar vacío.");
                return resp;
            }
            return resp;
        }

        /// <summary>
        /// Checks the bound properties plus the document type, number and terms flag passed in. It
        /// shows only the first failing message and returns false, or true when all checks pass.
        /// The order differs from ValidarEntradas, with the terms checked last.
        /// </summary>
        public async Task<bool> ValidarEntradas2(int tipoDoc, string NroDocumento, bool AceptaTerminYCondiciones)
        {
            bool resp = true;

            if (string.IsNullOrEmpty(Nombre))
            {
                resp = false;
                await messagingService.ShowMessage("Error", "El nombre y apellido no puede estar vacío.");
                return resp;
            }

            if (string.IsNullOrEmpty(NIC))
            {
                resp = false;
                await messagingService.ShowMessage("Error", "La póliza no puede estar vacío.");
                return resp;
            }

            if (string.IsNullOrEmpty(NumeroCelular))
            {
                resp = false;
                await messagingService.ShowMessage("Error", "El número de celular no puede estar vacío.");
                return resp;
            }

            if (string.IsNullOrEmpty(CorreoElectronico))
            {
                resp = false;
                await messagingService.ShowMessage("Error", "El email no puede estar vacío.");
                return resp;
            }

            string pattern = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";

            // Same test as in ValidarEntradas: the address must match and leave no text once every
            // match is removed.
            if (Regex.IsMatch(CorreoElectronico.Trim(), pattern))
            {
                var errors = Regex.Replace(CorreoElectronico.Trim(), pattern, String.Empty);
                if (errors.Length > 0)
                {
                    resp = false;
                    await messagingService.ShowMessage("Error", "Email inválido.");
                    return resp;
                }
            }
            else
            {
                resp = false;
                await messagingService.ShowMessage("Error", "Email inválido.");
                return resp;
            }
            // A tipoDoc of 0 counts as no document type chosen.
            if (tipoDoc == 0)
            {
                resp = false;
                await messagingService.ShowMessage("Error", "El tipo de documento no puede estar vacío.");
                return resp;
            }
            if (string.IsNullOrEmpty(NroDocumento))
            {
                resp = false;
                await messagingService.ShowMessage("Error", "El número de documento no puede estar vacío.");
                return resp;
            }
            if (AceptaTerminYCondiciones == false)
            {
                resp = false;
                await messagingService.ShowMessage("Error", "Debe aceptar lor términos y condiciones.");
                return resp;
            }
            return resp;
        }
    }
}
