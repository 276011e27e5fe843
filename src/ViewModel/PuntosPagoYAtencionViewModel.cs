/*
 * Drives a map of payment and service points around a chosen position. The constructor starts
 * InitializeAsync without awaiting it. That method loads the point-type resources from the API,
 * saves a pin image for each active type to local storage, reads the device position within 3
 * seconds and hands it to RefreshMapa. RefreshMapa queries nearby points and rebuilds the map
 * pins, the map's and App's CustomPins lists and ListPuntosPagosAtencion. RedrawPinsOnMap rebuilds
 * the same collections from the last query, using the Seleccionado flags of the type resources.
 * The view's commands call into these to search again, recentre on the start-up position, filter,
 * or open a route.
 */
using DORDAVIO.CustomRenderers;
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.View;
using GalaSoft.MvvmLight.Command;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace DORDAVIO.ViewModel
{
    /// <summary>
    /// The notifying setters raise PropertyChanged on every assignment, even when the value is
    /// unchanged, so bindings refresh whenever they are set.
    /// </summary>
    public class PuntosPagoYAtencionViewModel : INotifyPropertyChanged
    {
        MessagingService messagingService;
        ApiService apiService;
        /// <summary>
        /// Incremented by PositionOnMap and TapGpsActual before they call RefreshMapa; RefreshMapa
        /// clears existing pins only when this is above zero, so the start-up load keeps any pins
        /// the map already had.
        /// </summary>
        public int contadorTaps;
        bool isRun;
        /// <summary>
        /// The last position passed to RefreshMapa; RedrawPinsOnMap uses it to put the
        /// selected-position pin back after clearing the map.
        /// </summary>
        Position PosicionSeleccionada;
        /// <summary>
        /// The API result of the last RefreshMapa, including entries with cd_PuntoPago "7"; stays
        /// null until that call returns, which FiltrarPunto checks before redrawing.
        /// </summary>
        private List<CoordenadaResponse> _ListaCoordenadas;
        private Position _TapPosition;
        private bool _IsRunningSmall;
        public event PropertyChangedEventHandler PropertyChanged;

        public List<CoordenadaResponse> ListaCoordenadas
        {
            get { return _ListaCoordenadas; }
            set { _ListaCoordenadas = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ListaCoordenadas))); }
        }
        public Position TapPosition
        {
            set
            {
                _TapPosition = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TapPosition)));
            }
            get
            {
                return _TapPosition;
            }
        }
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
        public bool IsRunningSmall
        {
            set
            {
                if (_IsRunningSmall != value)
                {
                    _IsRunningSmall = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunningSmall)));
            }
            get { return _IsRunningSmall; }
        }

        /// <summary>
        /// Set only by InitializeAsync; stays null if the start-up lookup fails. TrazarRuta checks
        /// for that, while in TapGpsActual a null value ends in the catch.
        /// </summary>
        public Plugin.Geolocator.Abstractions.Position Posicion { get; set; }

        /// <summary>
        /// Public backing property of ListPuntosPagosAtencion; assigning it directly raises no
        /// notification.
        /// </summary>
        public ObservableCollection<CoordenadaResponse> _ListPuntosPagosAtencion { get; set; }
        /// <summary>
        /// RefreshMapa clears and refills this same instance, whereas RedrawPinsOnMap replaces it
        /// through the setter, so bindings receive a new collection.
        /// </summary>
        public ObservableCollection<CoordenadaResponse> ListPuntosPagosAtencion
        {
            get { return _ListPuntosPagosAtencion; }
            set
            {
                if (_ListPuntosPagosAtencion != value)
                {
                    _ListPuntosPagosAtencion = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ListPuntosPagosAtencion)));
            }
        }

        /// <summary>
        /// Public backing property of PuntoPagoResources; assigning it directly raises no
        /// notification.
        /// </summary>
        public ObservableCollection<PuntoPagoResource> _PuntoPagoResources { get; set; }
        public ObservableCollection<PuntoPagoResource> PuntoPagoResources
        {
            get { return _PuntoPagoResources; }
            set
            {
                if (_PuntoPagoResources != value)
                {
                    _PuntoPagoResources = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PuntoPagoResources)));
            }
        }

        public List<Pin> _pines;
        public List<Pin> Pines
        {
            get { return _pines; }
            set
            {
                if (_pines != value)
                {
                    _pines = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Pines)));
            }
        }

        private CustomMap currentMap;
        /// <summary>
        /// Set once, at the start of InitializeAsync; every command handler uses it. Its setter
        /// raises no notification.
        /// </summary>
        public CustomMap CurrentMapa
        {
            get { return currentMap; }
            set { currentMap = value; }
        }
        /// <summary>
        /// Holds the start-up task; nothing in this class awaits it.
        /// </summary>
        Task result;

        public PuntosPagoYAtencionViewModel(CustomMap mapa)
        {
            // Busy is raised before start-up begins; InitializeAsync clears it only inside its
            // try/catch.
            IsRunning = true;
            messagingService = new MessagingService();
            apiService = new ApiService();

            ListPuntosPagosAtencion = new ObservableCollection<CoordenadaResponse>();
            // InitializeAsync runs synchronously up to its first await, so CurrentMapa is already
            // set when the constructor returns.
            result = InitializeAsync(mapa);
        }

        /// <summary>
        /// Downloads the URL synchronously and returns the bytes; any exception yields an empty
        /// array, which InitializeAsync treats as no image.
        /// </summary>
        protected byte[] GetStream(string gazouUrl)
        {
            try
            {
                var req = (HttpWebRequest)HttpWebRequest.Create(gazouUrl);
                var resp = req.GetResponse();
                using (var stream = resp.GetResponseStream())
                {
                    using (var ms = new MemoryStream())
                    {
                        var read = 0;
                        do
                        {
                            // Only the bytes actually read are written, so a final short read of,
                            // say, 300 bytes adds exactly 300; the loop ends when Read returns 0.
                            var buffer = new byte[1024];
                            read = stream.Read(buffer, 0, 1024);
                            ms.Write(buffer, 0, read);
                        } while (stream.CanRead && read > 0);

                        return ms.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// Order matters: resources and images come first, then the position, then RefreshMapa. An
        /// exception in the resource or image phase happens before the try, so IsRunning stays
        /// true.
        /// </summary>
        private async Task InitializeAsync(CustomMap mapa)
        {
            CurrentMapa = mapa;
            mapa.OCPuntoPago = new ObservableCollection<PuntoPagoResource>();
            // Replaces the empty collection set one line earlier with the API result.
            mapa.OCPuntoPago = await apiService.GetPuntosPagosResources();
            PuntoPagoResources = mapa.OCPuntoPago;
            // Shared through App.PuntosResources; these are the same objects whose Seleccionado
            // flags FiltrarPunto later reads.
            App.PuntosResources = PuntoPagoResources;
            foreach (var puntoPago in mapa.OCPuntoPago)
            {
                // Only active types get an image; inactive ones keep RutaImagenPin unset.
                if (puntoPago.ind_Activo)
                {
                    var stream = GetStream(puntoPago.url_PIN);
                    if (stream.Length > 0)
                    {
                        // The file name is the last URL segment, e.g. ".../pins/banco.png" gives
                        // "banco.png"; a URL ending in '/' gives an empty name.
                        var nombreImagen = puntoPago.url_PIN.Split('/').LastOrDefault();
                        // Downloads run one after another, one request per active type; the path
                        // returned by SavePicture is stored on the resource.
                        puntoPago.RutaImagenPin = DependencyService.Get<IFileService>().SavePicture(nombreImagen, stream, "imagesFolder");
                    }
                }
            }


            try
            {
                // If the lookup fails, or its result is null and then dereferenced, control goes
                // to the catch; Posicion then stays null and RefreshMapa is not called. The catch
                // also receives errors from RefreshMapa, which then show the same location
                // message.
                Posicion = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(3));
                var posActual = new Position(Posicion.Latitude, Posicion.Longitude);
                // Stored on the map so PositionOnMap can search from it again later.
                mapa.CurrentMapPosition = posActual;
                await RefreshMapa(mapa, posActual);
                IsRunning = false;
            }
            catch (Exception ex)
            {
                await messagingService.ShowMessage("Servicios de ubicación de Google", "Al parecer su dispositivo presenta problemas para obtener la ubicación.");
                IsRunning = false;
                return;

            }
        }

        /// <summary>
        /// Centres the map on position with a 500 m radius and marks it with a SearchResult pin
        /// (EsPuntoPago "0"). It then fetches nearby points and adds one clickable CustomPin for
        /// each point whose cd_PuntoPago is not "7". All points are made visible again, so any
        /// earlier type filter is dropped. Toggles IsRunningSmall but never IsRunning.
        /// </summary>
        public async Task RefreshMapa(CustomMap mapa, Position position)
        {
            this.PosicionSeleccionada = position;

            CustomPin pinPosicionSeleccionada = new CustomPin
            {
                Address = "",
                Label = "Posición seleccionada",
                Position = new Position(position.Latitude, position.Longitude),
                Type = PinType.SearchResult,
                EsPuntoPago = "0"
            };


            IsRunningSmall = true;
            if (contadorTaps > 0)
            {
                // Later searches start from an empty map, so results from earlier searches do not
                // pile up.
                mapa.Pins.Clear();
            }
            mapa.Pins.Add(pinPosicionSeleccionada);
            mapa.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(position.Latitude, position.Longitude), Distance.FromMeters(500)));
            // The map is moved before this await, so the new centre shows while the points are
            // loading.
            ListaCoordenadas = await apiService.GetPuntosPagosYAtencion(position.Latitude, position.Longitude);

            // An empty result shows a message and continues, leaving just the selected-position
            // pin and an empty list.
            if (ListaCoordenadas.Count() == 0)
            {
                await messagingService.ShowMessage("Puntos de pago y atención", "No hay puntos de pago y atención en la zona.");
            }
            // Resets the filter state: every point is visible again, whatever the resources'
            // Seleccionado flags say.
            foreach (var item in ListaCoordenadas)
            {
                item.Visible = true;
            }
            var pines = new List<Pin>();

            ListPuntosPagosAtencion.Clear();
            foreach (var coordenada in ListaCoordenadas)
            {
                if (coordenada.cd_PuntoPago != "7") //El id 7 no se mostrará en el mapa
                {
                    ListPuntosPagosAtencion.Add(coordenada);
                    pines.Add(new Pin
                    {
                        Label = coordenada.centro,
                        Address = coordenada.direccion,
                        Position = new Position(coordenada.latitud, coordenada.longitud),
                    });
                }
            }

            // Both lists are replaced rather than cleared, so anything holding a previous list
            // keeps the old pins.
            App.CustomPins = new List<CustomPin>();
            mapa.CustomPins = new List<CustomPin>();
            foreach (var coordenada in ListPuntosPagosAtencion)
            {
                if (coordenada.cd_PuntoPago != "7") //El id 7 no se mostrará en el mapa
                {
                    CustomPin pinPuntoPagoAtencion = new CustomPin
                    {
                        Address = coordenada.direccion,
                        Id = coordenada.centro,
                        Position = new Position(coordenada.latitud, coordenada.longitud),
                        Url = coordenada.horario,
                        Type = PinType.SavedPin,
                        Label = coordenada.CentroCiudad,
                        EsPuntoPago = coordenada.cd_PuntoPago
                    };
                    // Each pin opens its detail popup when clicked; the pin itself is the sender.
                    pinPuntoPagoAtencion.Clicked += Pin_ClickedAsync;
                    mapa.CustomPins.Add(pinPuntoPagoAtencion);
                    App.CustomPins.Add(pinPuntoPagoAtencion);
                    mapa.Pins.Add(pinPuntoPagoAtencion);
                }
            }

            IsRunningSmall = false;
        }

        /// <summary>
        /// Applies the type filter without calling the API or moving the map. For each point it
        /// finds the first resource whose id matches when compared as text (e.g. cd_PuntoPago "3"
        /// and id_PuntoPago 3) and copies that resource's Seleccionado to Visible; points with no
        /// match keep their previous Visible. It then rebuilds all pin lists from the visible
        /// points, excluding "7", and finally adds the selected-position pin. Requires
        /// ListaCoordenadas to be non-null.
        /// </summary>
        public void RedrawPinsOnMap(CustomMap map, List<PuntoPagoResource> puntosPago)
        {
            IsRunning = true;
            foreach (var item in this.ListaCoordenadas)
            {
                foreach (var puntoPago in puntosPago)
                {
                    if (item.cd_PuntoPago == puntoPago.id_PuntoPago.ToString())
                    {
                        if (puntoPago.Seleccionado)
                        {
                            item.Visible = true;
                            // Stops at the first matching resource, so a duplicate id later in the
                            // list has no effect.
                            break;
                        }
                        else
                        {
                            item.Visible = false;
                            break;
                        }
                    }
                }
            }
            //Volver a dibujar pines
            map.Pins.Clear();
            App.CustomPins = new List<CustomPin>();
            map.CustomPins = new List<CustomPin>();
            ListPuntosPagosAtencion.Clear();
            // A new collection replaces the bound one and raises PropertyChanged. It is copied and
            // then cleared so the loop below can add back only the points it draws.
            ListPuntosPagosAtencion = new ObservableCollection<CoordenadaResponse>(ListaCoordenadas);
            var copiaListPuntosPagosAtencion = ListPuntosPagosAtencion.ToList();
            ListPuntosPagosAtencion.Clear();
            foreach (var coordenada in copiaListPuntosPagosAtencion)
            {
                if (coordenada.cd_PuntoPago != "7" && coordenada.Visible) //El id 7 no se mostrará en el mapa
                {
                    CustomPin pinPuntoPagoAtencion = new CustomPin
                    {
                        Address = coordenada.direccion,
                        Id = coordenada.centro,
                        Position = new Position(coordenada.latitud, coordenada.longitud),
                        Url = coordenada.horario,
                        Type = PinType.SavedPin,
                        Label = coordenada.CentroCiudad,
                        EsPuntoPago = coordenada.cd_PuntoPago
                    };
                    pinPuntoPagoAtencion.Clicked += Pin_ClickedAsync;
                    map.CustomPins.Add(pinPuntoPagoAtencion);
                    App.CustomPins.Add(pinPuntoPagoAtencion);
                    map.Pins.Add(pinPuntoPagoAtencion);
                    ListPuntosPagosAtencion.Add(coordenada);
                }
            }

            // Pins.Clear removed this pin, so it is rebuilt from PosicionSeleccionada and added
            // after the points.
            CustomPin pinPosicionSeleccionada = new CustomPin
            {
                Address = "",
                Label = "Posición seleccionada",
                Position = new Position(PosicionSeleccionada.Latitude, PosicionSeleccionada.Longitude),
                Type = PinType.SearchResult,
                EsPuntoPago = "0"
            };
            map.Pins.Add(pinPosicionSeleccionada);

            IsRunning = false;
        }
        private async void Pin_ClickedAsync(object sender, EventArgs e)
        {
            // The cast relies on the handler being attached only to CustomPins, as RefreshMapa and
            // RedrawPinsOnMap do.
            var pinSeleccionado = (CustomPin)sender;
            await PopupNavigation.Instance.PushAsync(new DetallePinPage(pinSeleccionado));
        }

        /// <summary>
        /// Searches again at the map's stored CurrentMapPosition rather than taking a new device
        /// reading. The increment comes first so that RefreshMapa clears the old pins.
        /// </summary>
        public async void PositionOnMap(object sender, EventArgs e)
        {
            contadorTaps++;
            await RefreshMapa(CurrentMapa, CurrentMapa.CurrentMapPosition);
        }
        public ICommand BusquedaExtendidaCommand
        {
            get
            {
                // A new command object is created on each get.
                return new RelayCommand(BusquedaExtendida);
            }
        }
        private void BusquedaExtendida()
        {
            PositionOnMap(new object(), new EventArgs());
        }
        public Command TapImageCommand
        {
            get
            {
                return new Command(TrazarRuta);
            }
        }

        /// <summary>
        /// Opens Google Maps directions from the start-up device position to the tapped point,
        /// using transit mode.
        /// </summary>
        private async void TrazarRuta(object coordenada)
        {
            var mapCoordenada = (CoordenadaResponse)coordenada;
            // With no position from start-up there is no route, only the location message.
            if (Posicion == null)
            {
                await messagingService.ShowMessage("Servicios de ubicación de Google", "Al parecer su dispositivo presenta problemas para obtener la ubicación.");
                return;
            }
            // Number formatting follows the current culture, so decimal commas are replaced with
            // dots; a latitude printed as "4,71" goes into the query as "4.71".
            Device.OpenUri(new Uri("http://maps.google.com/maps?" + "saddr=" + Convert.ToString(Posicion.Latitude).Replace(',', '.') + "," + Convert.ToString(Posicion.Longitude).Replace(',', '.') + "&daddr=" + mapCoordenada.latitud.ToString().Replace(',', '.') + "," + mapCoordenada.longitud.ToString().Replace(',', '.') + "&directionsmode=transit"));
        }

        /// <summary>
        /// FiltrarPunto ignores its parameter and reads the Seleccionado flags from the shared
        /// PuntoPagoResources.
        /// </summary>
        public Command FiltrarCommand
        {
            get
            {
                return new Command(FiltrarPunto);
            }
        }

        private async void FiltrarPunto(object PuntodePagoResource)
        {
            // The top popup is closed even when there is nothing to redraw.
            await PopupNavigation.Instance.PopAsync(true);
            // Without points (the start-up location lookup failed) there is nothing to redraw.
            if (ListaCoordenadas == null)
            {
                return;
            }
            // A list copy of the collection; it holds the same resource objects as
            // App.PuntosResources, so their current flags are used.
            var puntosAFiltrar = PuntoPagoResources.ToList();
            RedrawPinsOnMap(CurrentMapa, puntosAFiltrar);
        }


        public Command TapGpsActualCommand
        {
            get
            {
                return new Command(TapGpsActual);
            }
        }

        /// <summary>
        /// Recentres on the position captured at start-up, not on a new GPS reading. A null
        /// Posicion throws at the next dereference, and the catch shows the exception message.
        /// </summary>
        private async void TapGpsActual(object coordenada)
        {
            try
            {
                // Counted like a search, so RefreshMapa clears the old pins first.
                contadorTaps++;
                var posActual = new Position(Posicion.Latitude, Posicion.Longitude);
                CurrentMapa.CurrentMapPosition = posActual;
                await RefreshMapa(CurrentMapa, posActual);
                // RefreshMapa only toggles IsRunningSmall, so the busy flag is cleared here.
                IsRunning = false;
            }
            catch (Exception ex)
            {
                await messagingService.ShowMessage("Error", ex.Message);
                IsRunning = false;
                return;

            }
        }

    }
}
