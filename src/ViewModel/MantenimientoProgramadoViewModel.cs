/*
 * Shows scheduled maintenance entries near the device on a CustomMap. The constructor gets the
 * shared MainViewModel and starts InitializeAsync, which reads the device position with a
 * ten-second timeout, stores it on the map and calls RefreshMapa. RefreshMapa pins that position,
 * queries ApiService.GetMantenimientos, fills ListMantenimiento and the map pins, and pushes
 * MainViewModel.ManteProgPage depending on IsOpenPushAsync and MainViewModel.IsRunning.
 * BusquedaExtendidaCommand reruns the refresh from the stored position. TapImageCommand opens a
 * directions URL from the device to the tapped item.
 */
using DORDAVIO.CustomRenderers;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.View;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Plugin.Geolocator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace DORDAVIO.ViewModel
{
    public class MantenimientoProgramadoViewModel : INotifyPropertyChanged
    {
        #region Attributes
        public MessagingService messagingService;
        private ApiService apiService;
        /// <summary>
        /// Counts BusquedaExtendida taps; its only effect here is that any value above zero makes
        /// RefreshMapa clear the pins first.
        /// </summary>
        public int contadorTaps = 0;
        /// <summary>
        /// Stays true from construction until the first empty result pushes the page, so that push
        /// happens at most once per view model.
        /// </summary>
        bool IsOpenPushAsync;
        MainViewModel mainViewModel;
        bool isRun;
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Commands
        public Command TapImageCommand => new Command(TrazarRuta);

        /// <summary>
        /// Expects the bound item to be a MantenimientoResponse and needs posicion to be set
        /// already by InitializeAsync. The device coordinates are formatted with the current
        /// culture and commas replaced by dots, so 4,6097 becomes 4.6097. The item's latitud and
        /// longitud strings go in unchanged.
        /// </summary>
        private void TrazarRuta(object coordenada)
        {
            MantenimientoResponse mante = (MantenimientoResponse)coordenada;
            Device.OpenUri(new Uri($"http://maps.google.com/maps?saddr=" +
                                    Convert.ToString(posicion.Latitude).Replace(',', '.') + "," +
                                    Convert.ToString(posicion.Longitude).Replace(',', '.') + "&daddr=" +
                                    mante.latitud + "," + mante.longitud + "&directionsmode=transit"));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Null until InitializeAsync obtains a location; RefreshMapa's parameter of the same name
        /// hides it inside that method.
        /// </summary>
        public Plugin.Geolocator.Abstractions.Position posicion { get; set; }
        public List<Pin> _pines;

        /// <summary>
        /// Public backing store for ListMantenimiento; assigning it directly raises no
        /// PropertyChanged.
        /// </summary>
        public ObservableCollection<MantenimientoResponse> _ListMantenimiento { get; set; }
        public ObservableCollection<MantenimientoResponse> ListMantenimiento
        {
            get => this._ListMantenimiento;
            set
            {
                if (this._ListMantenimiento != value)
                {
                    this._ListMantenimiento = value;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ListMantenimiento)));
            }
        }

        public bool IsRunning
        {
            get => this.isRun;

            set
            {
                if (this.isRun != value)
                {
                    this.isRun = value;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunning)));
            }
        }

        public List<Pin> Pines
        {
            get => this._pines;

            set
            {
                if (this._pines != value)
                {
                    this._pines = value;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Pines)));
            }
        }

        private CustomMap currentMap;
        public CustomMap CurrentMapa
        {
            get => this.currentMap;
            // Plain setter with no notification; within this class it is read back only by
            // BusquedaExtendida.
            set => this.currentMap = value;
        }

        private Task Inicializacion { get; set; }
        #endregion

        #region Constructor
        public MantenimientoProgramadoViewModel(CustomMap mapa)
        {
            IsOpenPushAsync = true;
            mainViewModel = MainViewModel.GetInstance();
            messagingService = new MessagingService();
            apiService = new ApiService();

            ListMantenimiento = new ObservableCollection<MantenimientoResponse>();
            // InitializeAsync replaces this with mapa before its first await, so by the time the
            // constructor returns CurrentMapa already refers to the passed map.
            CurrentMapa = new CustomMap();

            // async void: the constructor returns while the location lookup is still pending.
            InitializeAsync(mapa);
        }

        private async void InitializeAsync(CustomMap mapa)
        {
            CurrentMapa = mapa;
            try
            {
                var locator = CrossGeolocator.Current;
                // Any exception here, including a timeout after ten seconds, ends in the catch
                // below, which shows a message and clears the main busy flag without touching the
                // map.
                posicion = await locator.GetPositionAsync(TimeSpan.FromSeconds(10));

                var _currentMapPosition = new Position(posicion.Latitude, posicion.Longitude);
                // Stored on the map so BusquedaExtendida can refresh from the same point without
                // asking for the location again.
                mapa.CurrentMapPosition = _currentMapPosition;

                await RefreshMapa(mapa, _currentMapPosition);
            }
            catch (Exception ex)
            {
                await messagingService.ShowMessage("Servicios de ubicación de Google", "Al parecer su dispositivo presenta problemas para obtener la ubicación.");
                mainViewModel.IsRunning = false;
            }
        }
        #endregion

        #region Voids
        public async Task RefreshMapa(CustomMap mapa, Position posicion)
        {
            try
            {
                //Agregar pines!
                var UserPositionPin = new CustomPin
                {
                    Address = "",
                    Label = "Posición seleccionada",
                    Position = new Position(posicion.Latitude, posicion.Longitude),
                    Type = PinType.Generic,
                    EsPuntoPago = "0"
                };
                // The first refresh, with contadorTaps still 0, adds to whatever pins the map
                // already has; after any BusquedaExtendida tap the pins are cleared and rebuilt.
                if (contadorTaps > 0)
                {
                    mapa.Pins.Clear();
                }

                mapa.Pins.Add(UserPositionPin);

                //Redimensionar el mapa a esa posición
                mapa.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(posicion.Latitude, posicion.Longitude), new Distance(500)));

                var mante = await apiService.GetMantenimientos(posicion.Latitude, posicion.Longitude, 100, 5000);
                if (mante.Count == 0)
                {

                    // nombreView is computed but not used afterwards.
                    var nombreView = (App.Navigator.Navigation.NavigationStack.Last()).GetType().ToString();
                    if (IsOpenPushAsync == true)
                    {
                        IsOpenPushAsync = false;
                        mainViewModel.IsRunning = true;
                        // With no results the page is still pushed the first time, so the message
                        // below appears over it; the flag is then cleared so a later refresh with
                        // results does not push it again.
                        var tarea = App.Navigator.PushAsync(mainViewModel.ManteProgPage);
                        mainViewModel.IsRunning = true;
                        await tarea;
                        mainViewModel.ManteProgPage = null;
                        mainViewModel.IsRunning = false;
                    }
                    await messagingService.ShowMessage("Suspensiones programadas ", "No hay suspensiones programadas en la zona.");
                    // An empty result also empties the list, so entries from an earlier refresh
                    // disappear.
                    ListMantenimiento.Clear();
                    return;
                }

                ListMantenimiento.Clear();
                List<CustomPin> LcustomPin = new List<CustomPin>();
                foreach (var item in mante)
                {
                    // Keeps the first ten characters of fechaprograma and writes them back onto
                    // the item; a shorter string throws and is reported by the catch at the end.
                    string Fecha = item.fechaprograma.Substring(0, 10);
                    item.fechaprograma = Fecha;

                    ListMantenimiento.Add(item);

                    // Coordinates are parsed with the invariant culture, so they must use a dot as
                    // decimal separator; a value that does not parse also ends in the catch, with
                    // earlier items already added.
                    var MantePin = new Pin
                    {
                        Label = item.sectores ?? string.Empty,
                        Address = "Fecha " + item.fechaprograma + Environment.NewLine + "Hora inicio " + item.entrada + " Hora fin " + item.salida,
                        Position = new
                                        Position(Double.Parse(item.latitud, System.Globalization.CultureInfo.InvariantCulture),
                                         Double.Parse(item.longitud, System.Globalization.CultureInfo.InvariantCulture))
                    };

                    // EsPuntoPago "M" sets these pins apart from the user pin created above, which
                    // carries "0".
                    var newPinCustomStreet = new CustomPin()
                    {
                        EsPuntoPago = "M",
                        Label = MantePin.Label,
                        Address = MantePin.Address,
                        Position = MantePin.Position
                    };

                    // CustomPins later receives a copy of this list, so it holds only the
                    // maintenance pins; the user pin exists only in mapa.Pins.
                    LcustomPin.Add(newPinCustomStreet);

                    mapa.Pins.Add(newPinCustomStreet);
                }

                // Asignar al mapa
                mapa.CustomPins = new List<CustomPin>(LcustomPin);
                // The page is pushed here only while the main busy flag is still set; the flag is
                // then cleared so a later refresh does not push it again, and the shown page is
                // released so it no longer counts as pending.
                if (mainViewModel.IsRunning == true)
                {
                    await App.Navigator.PushAsync(mainViewModel.ManteProgPage);
                    mainViewModel.ManteProgPage = null;
                    mainViewModel.IsRunning = false;
                }
            }
            catch (Exception e)
            {
                // Any failure shows the exception message as is and clears the main busy flag,
                // keeping whatever pins and list items were already added.
                await messagingService.ShowMessage("Error RefreshMapa", $"{e.Message}");
                mainViewModel.IsRunning = false;
            }
        }
        #endregion

        #region MyRegion
        public ICommand BusquedaExtendidaCommand
        {
            get
            {
                return new RelayCommand(BusquedaExtendida);
            }
        }

        private async void BusquedaExtendida()
        {
            // Incrementing before the refresh makes contadorTaps at least 1, so RefreshMapa clears
            // the old pins first.
            contadorTaps++;
            await RefreshMapa(CurrentMapa, CurrentMapa.CurrentMapPosition);
        }

        #endregion
    }
}
