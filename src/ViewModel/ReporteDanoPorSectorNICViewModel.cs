/*
 * Drives the sector variant of the damage-report NIC screen. Construction creates the services and
 * starts loading favourite NICs into NicFavoritos in the background, with IsRunning true while the
 * load runs. ValNIC first marks App.OrigenDano as SECTOR, then validates the entered NIC with the
 * API. Depending on the two status parts in the reply, it either saves the NIC and its address to
 * App and opens the report form, or shows an alert and opens registration.
 */
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DORDAVIO.Interfaces;
using Xamarin.Forms;

namespace DORDAVIO.ViewModel
{
    /// <summary>
    /// No access modifier, so the class is internal to its assembly.
    /// </summary>
    class ReporteDanoPorSectorNICViewModel : INotifyPropertyChanged
    {
        private ApiService apiService;
        private MessagingService messagingService;
        private NavigationService navigationService;
        DataBaseService dataBaseService;

        private bool _isRunning;

        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                if (_isRunning != value)
                    _isRunning = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunning)));
            }
        }
        string _NIC;
        public string NIC
        {
            get
            {
                return _NIC;
            }
            set
            {
                // PropertyChanged fires on every assignment, even an unchanged one; only the field
                // write is guarded.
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

        public ReporteDanoPorSectorNICViewModel()
        {
            apiService = new ApiService();
            messagingService = new MessagingService();
            navigationService = new NavigationService();
            dataBaseService = new DataBaseService();

            // Started without await, so the constructor finishes while favourites are still
            // loading, and NicFavoritos is null until the service call returns.
            CargarNicFavoritos();
        }

        async void CargarNicFavoritos()
        {
            IsRunning = true;

            var lstNIC = await apiService.GetFavoritos(App.CorreoElectronico, App.IdUsuarioDnn);

            // Replacing the collection via the property notifies the view once; later Add calls
            // notify through the collection.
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

        public System.Windows.Input.ICommand ValidarNIC
        {
            get
            {
                // Each read of ValidarNIC returns a fresh RelayCommand.
                return new RelayCommand(ValNIC);
            }
        }
        public async void ValNIC()
        {
            // Set before the empty check, so the origin is SECTOR even when validation stops at
            // the missing NIC message.
            App.OrigenDano = Enum.OrigenDano.SECTOR.ToString();

            if (!string.IsNullOrEmpty(NIC))
            {
                var objetoNIC = new NIC();
                objetoNIC.nic = NIC;
                objetoNIC.IsHintItem = false;
                // The validation e-mail is taken from the local database user rather than
                // App.CorreoElectronico, which the favourites load uses.
                Model.Usuario usuarioBD = dataBaseService.GetUsuario("");

                var respuestaValidoNIC = await apiService.ValidarNIC(NIC, usuarioBD.CorreoElectronico);

                // This literal reply means the NIC is unknown; it is not JSON, so it is shown and
                // the method returns before deserializing.
                if (respuestaValidoNIC == "NIC no existe")
                {
                    await messagingService.ShowMessage("Validar Póliza", respuestaValidoNIC);
                    return;
                }

                ValidacionNicResponse validacionNic = JsonConvert.DeserializeObject<ValidacionNicResponse>(respuestaValidoNIC);

                // Expects at least two parts, for example "ok|ok"; a Poliza with no '|' splits to
                // one element and polizaPartes[1] throws.
                var polizaPartes = validacionNic.Poliza.Split('|');

                var estadoNic = polizaPartes[0];
                
                var estadoPagoOnLine = polizaPartes[1];

                // Only "ok" in both parts continues to the form; "ok|no" goes to registration
                // instead.
                if (estadoNic == "ok" && estadoPagoOnLine == "ok")
                {
                    // App values are filled before navigation so the form finds the NIC and its
                    // address.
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
                // Null or empty NIC: a message only, no API call.
                await messagingService.ShowMessage("Validar Póliza", "Debe ingresar la Póliza a validar");
            }
        }
    }
}
