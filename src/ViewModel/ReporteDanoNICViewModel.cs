/*
 * Backs the screen where a user enters or picks a NIC to start a damage report. The constructor
 * creates its services and starts loading the user's favourite NICs into NicFavoritos without
 * waiting for the result, with IsRunning true during the load. ValidarNIC runs ValNIC, which
 * checks the NIC with the API and reads a two-part status from the reply. Depending on that status
 * it either stores the NIC and its address in App and opens the report form, or sends the user to
 * registration.
 */
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;

namespace DORDAVIO.ViewModel
{
    public class ReporteDanoNICViewModel : INotifyPropertyChanged
    {
        private ApiService apiService;
        private MessagingService messagingService;
        private NavigationService navigationService;
        DataBaseService dataBaseService;

        string _NIC;
        /// <summary>
        /// Each set raises PropertyChanged, even when the new value equals the old one; the if
        /// guards only the assignment.
        /// </summary>
        public string NIC
        {
            get
            {
                return _NIC;
            }
            set
            {
                if (_NIC != value)
                    _NIC = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NIC)));
            }
        }

        ObservableCollection<NicFavorito> _NicFavoritos;
        public ObservableCollection<NicFavorito> NicFavoritos
        {
            get
            {
                return _NicFavoritos;
            }
            set
            {
                if (_NicFavoritos != value)
                    _NicFavoritos = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NicFavoritos)));
            }
        }

        bool isRunning;
        public bool IsRunning
        {
            get
            {
                return isRunning;
            }
            set
            {
                if (isRunning != value)
                    isRunning = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.IsRunning)));
            }
        }

        public ReporteDanoNICViewModel()
        {
            apiService = new ApiService();
            messagingService = new MessagingService();
            navigationService = new NavigationService();
            dataBaseService = new DataBaseService();

            // Not awaited: the constructor returns before the service call ends, so NicFavoritos
            // stays null until the first await completes.
            CargarNicFavoritos();
        }

        async void CargarNicFavoritos()
        {
            IsRunning = true;

            var lstNIC = await apiService.GetFavoritos(App.CorreoElectronico, App.IdUsuarioDnn);

            // A new collection is assigned through the property so the view is told of the swap;
            // items added afterwards are reported by the collection itself.
            NicFavoritos = new ObservableCollection<NicFavorito>();

            foreach (var item in lstNIC)
            {
                NicFavoritos.Add(new NicFavorito
                {
                    alias = item.Alias,
                    barrio = item.CiudadBarrio,
                    circuito = item.Circuito,
                    direccion = item.Direccion,
                    nic = item.Nic.ToString(),
                    Seleccionado = item.Seleccionado
                });
            }

            IsRunning = false;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A new RelayCommand is built on every read of the property.
        /// </summary>
        public System.Windows.Input.ICommand ValidarNIC
        {
            get
            {
                return new RelayCommand(ValNIC);
            }
        }

        public async void ValNIC()
        {

            if (!String.IsNullOrEmpty(NIC))
            {
                dynamic objetoNIC = JsonConvert.SerializeObject(new NIC()
                {
                    nic = NIC,
                    IsHintItem = false
                });


                // The e-mail sent for validation comes from the locally stored user, not from
                // App.CorreoElectronico, which the favourites load uses.
                Model.Usuario usuarioBD = dataBaseService.GetUsuario("");

                var respuestaValidoNIC = await apiService.ValidarNIC(NIC, usuarioBD.CorreoElectronico);

                // The service answers this exact text instead of JSON when the NIC is unknown; it
                // is shown as is and parsing is skipped.
                if (respuestaValidoNIC == "NIC no existe")
                {
                    await messagingService.ShowMessage("Validar Póliza", respuestaValidoNIC);
                    return;
                }

                ValidacionNicResponse validacionNic = JsonConvert.DeserializeObject<ValidacionNicResponse>(respuestaValidoNIC);


                // Poliza must hold at least two '|'-separated parts, e.g. "ok|ok"; with no '|' the
                // split gives one element and the index [1] below throws IndexOutOfRangeException.
                var polizaPartes = validacionNic.Poliza.Split('|');

                var estadoNic = polizaPartes[0];
                var estadoPagoOnLine = polizaPartes[1];
                
                // Both parts must be exactly "ok": "ok|ok" opens the form, while "ok|no" or
                // "no|ok" takes the else branch.
                if (estadoNic == "ok" && estadoPagoOnLine == "ok")
                {
                    // The NIC and its address are stored in App before navigating, so they are
                    // already set when the form page opens.
                    App.NicReporte = NIC;
                    App.DireccionNicAfectado = await apiService.GetNicDireccion(NIC);
                    await navigationService.Navigate("FormularioReporteDano");
                }
                else
                {
                    DependencyService.Get<IMessage>().LongAlert("Para reportar daños se requiere que complete su registro en el portal de pagos.");
                    await navigationService.Navigate("RegistroPage");
                }

            }
            else
            {
                // Reached when NIC is null or empty; no service is called.
                await messagingService.ShowMessage("Validar Póliza", "Debe ingresar Póliza a validar");
            }
        }
    }
}
