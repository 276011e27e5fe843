/*
 * Drives a map page that centres on the device's GPS position, marks it with a pin and loads
 * nearby Finca records from the API into Fincas. The constructor starts InicializarAsync without
 * awaiting it; that method gets the position with a 5-second timeout and then calls RefreshMapa.
 * BusquedaExtendida reuses RefreshMapa for the map's current position. ValidarNIC checks a NIC for
 * the locally stored user and goes to the damage-report form or the registration page, depending
 * on the reply.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using System.Collections.Generic;
using DORDAVIO.CustomRenderers;
using Xamarin.Forms.Maps;
using DORDAVIO.Services;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using DORDAVIO.Model;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Newtonsoft.Json;
using DORDAVIO.View;

namespace DORDAVIO.ViewModel
{
    public class FincaViewModel : INotifyPropertyChanged
    {
        //Servicio global de mensajes
        public ApiService apiService;
        public NavigationService navigationService;
        public MessagingService messagingService;
        public DataBaseService dataBaseService;
        /// <summary>
        /// Counts BusquedaExtendida calls. While it is zero, RefreshMapa adds its pin without
        /// clearing existing pins; after that, each refresh clears the pins first.
        /// </summary>
        public int contadorTaps = 0;
        private ObservableCollection<Finca> _fincas { get; set; }
        public ObservableCollection<Finca> Fincas
        {
            get
            {
                return this._fincas;
            }
            set
            {
                if (this._fincas != value)
                {
                    this._fincas = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Fincas"));
            }
        }
        private bool _IsRunning { get; set; }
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
        //Mapa actual
        private CustomMap currentMap;
        public CustomMap CurrentMapa
        {
            get { return currentMap; }
            set { currentMap = value; }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// InicializarAsync is not awaited and returns at its first await, so IsRunning and the
        /// empty Fincas are set before the GPS result arrives. The fetched list replaces Fincas
        /// afterwards.
        /// </summary>
        public FincaViewModel(CustomMap MainMap)
        {
            apiService = new ApiService();
            navigationService = new NavigationService();
            messagingService = new MessagingService();
            dataBaseService = new DataBaseService();
            InicializarAsync(MainMap);
            IsRunning = false;
            this.Fincas = new ObservableCollection<Finca>();
        }
        public async void InicializarAsync(CustomMap MainMap)
        {
            CurrentMapa = MainMap;
            IGeolocator locator = CrossGeolocator.Current;
            Plugin.Geolocator.Abstractions.Position posicion = new Plugin.Geolocator.Abstractions.Position();
            try
            {
                // Waits at most 5000 ms for a position. Any exception shows the GPS message and
                // returns, so the map is neither centred nor loaded.
                posicion = await locator.GetPositionAsync(TimeSpan.FromMilliseconds(5000), null, false);
                MainMap.CurrentMapPosition = new Xamarin.Forms.Maps.Position(posicion.Latitude, posicion.Longitude);
            }
            catch (Exception)
            {
                await this.messagingService.ShowMessage("Error GPS", "debe activar el GPS del dispositivo.");
                return;
            }
            await RefreshMapa(MainMap, new Xamarin.Forms.Maps.Position(posicion.Latitude, posicion.Longitude));
        }
        public async Task RefreshMapa(CustomMap MainMap, Xamarin.Forms.Maps.Position posicion)
        {
            //El pin para la localizacion actual
            
            CustomPin Punto = new CustomPin()
            {
                Address = "",
                Label = "Posición seleccionada",
                Position = new Xamarin.Forms.Maps.Position(posicion.Latitude, posicion.Longitude),
                Type = PinType.Generic,
                EsPuntoPago = "0"
            };
            
            try
            {
                if (contadorTaps > 0)
                {
                    MainMap.Pins.Clear();
                }
                // Errors from changing the pins are caught and kept only in a local, so the region
                // move and the data load still run.
                MainMap.Pins.Add(Punto);
            }
            catch (Exception ex)
            {
                string errorMensaje = ex.Message;
            }
            //Navegar hacia ese pin
            MainMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(posicion.Latitude, posicion.Longitude), new Distance(500)));

            //Añadiendo pines en el mapa
            ObservableCollection<Finca> coleccion = new ObservableCollection<Finca>();
            // Coordinates are sent as text with any comma turned into a dot, so a culture that
            // writes 10,5 still sends 10.5. A null list leaves Fincas as the empty collection
            // assigned on the next line.
            List<Finca> lstFincas = await apiService.GetFincas(posicion.Latitude.ToString().Replace(',', '.'), posicion.Longitude.ToString().Replace(',', '.'));
            this.Fincas = new ObservableCollection<Finca>();
            if (lstFincas != null)
            {
                foreach (Finca item in lstFincas)
                {
                    coleccion.Add(item);
                }
                this.Fincas = coleccion;
            }
        }
        /// <summary>
        /// The reply is either the literal "NIC no existe" or JSON whose Poliza field holds two
        /// '|'-separated flags, state and registration. "ok|ok" opens the damage-report form; any
        /// other pair shows a long alert and opens the registration page.
        /// </summary>
        public async void ValidarNIC(string nicSeleccionado)
        {
            Usuario LocalUser = dataBaseService.GetUsuario("");
            
            string respuesta = await apiService.ValidarNIC(nicSeleccionado, LocalUser.CorreoElectronico);

            if (respuesta == "NIC no existe")
            {
                await messagingService.ShowMessage("Validar Póliza", respuesta);
            }
            else
            {
                ValidacionNicResponse Retorno = JsonConvert.DeserializeObject<ValidacionNicResponse>(respuesta);
                string[] Valores = Retorno.Poliza.Split('|');
                string Estado = Valores[0];
                string Registro = Valores[1];
                
                if (Estado == "ok" && Registro == "ok")
                {
                    await this.navigationService.Navigate("FormularioReporteDano");
                }
                else
                {
                    Xamarin.Forms.DependencyService.Get<DORDAVIO.Interfaces.IMessage>().LongAlert("Para reportar daños se requiere que complete su registro en el portal de pagos.");
                    await this.navigationService.Navigate("RegistroPage");
                }
            }
        }
        public ICommand BusquedaExtendidaCommand
        {
            get { return new RelayCommand(BusquedaExtendida); }
        }

        /// <summary>
        /// Increments contadorTaps before refreshing, so this and every later refresh clear the
        /// existing pins, then reloads the data around CurrentMapPosition.
        /// </summary>
        private async void BusquedaExtendida()
        {
            contadorTaps++;
            await this.RefreshMapa(this.CurrentMapa, this.CurrentMapa.CurrentMapPosition);
        }
    }
}
