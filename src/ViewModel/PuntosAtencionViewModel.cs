/*
 * Runs the map screen of payment and service points. On construction it loads the pin resources,
 * downloads and stores an image for each active one, gets the device location and calls
 * RefreshMapa. RefreshMapa centers the map on that location, fetches nearby points, and draws a
 * pin for each point of type "7" plus a pin for the selected position. Later refreshes come from
 * PositionOnMap, BusquedaExtendida or the current-GPS command, and RedrawPinsOnMap rebuilds the
 * pins after a point type is shown or hidden. Pins are kept in three lists at once (the map's
 * Pins, its CustomPins and App.CustomPins), and each rebuild replaces both CustomPins lists.
 */
using DORDAVIO.Clases;
using DORDAVIO.CustomRenderers;
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.View;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json.Serialization;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Services;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Command = Xamarin.Forms.Command;
using Position = Xamarin.Forms.Maps.Position;

namespace DORDAVIO.ViewModel
{
    public class PuntosAtencionViewModel : INotifyPropertyChanged
    {
        #region Miembros de datos
        MessagingService messagingService;
        private ApiService apiService;

        /// <summary>
        /// Holds the last fetch from RefreshMapa. RedrawPinsOnMap filters it, and its items keep
        /// the Visible flag they were last given until the next refresh resets them.
        /// </summary>
        public List<CoordenadaResponse> ListaCoordenadas { get
            {
                return _ListaCoordenadas;
               
            } set
            {
                _ListaCoordenadas = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ListaCoordenadas"));
            } }

        /// <summary>
        /// Counts user-triggered refreshes. While it is zero, as on the first load, RefreshMapa
        /// adds pins without clearing the ones the map already has.
        /// </summary>
        public int contadorTaps;
        /// <summary>
        /// The center of the last RefreshMapa. RedrawPinsOnMap rebuilds the selected-position pin
        /// from it.
        /// </summary>
        private Position PosicionSeleccionada;


        private bool isRun;
        private List<CoordenadaResponse> _ListaCoordenadas;
        #endregion

        #region Propertys
        public Position TapPosition
        {
            get => _TapPosition;
            set
            {
                _TapPosition = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TapPosition"));
            }
        }

        public bool IsRunning
        {
            get { return this.isRun; }
            set
            {
                if (this.isRun != value)
                {
                    this.isRun = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsRunning"));
            }
        }

        /// <summary>
        /// The device fix from InitializeAsync, which stays null if that fails. TrazarRuta and
        /// TapGpsActual reuse this value rather than asking for a new fix.
        /// </summary>
        public Plugin.Geolocator.Abstractions.Position Posicion { get; set; }





        public List<Pin> _pines;

        public ObservableCollection<CoordenadaResponse> _ListPuntosPagosAtencion { get; set; }


        public ObservableCollection<CoordenadaResponse> ListPuntosPagosAtencion
        {
            get => _ListPuntosPagosAtencion;
            set
            {
                if (_ListPuntosPagosAtencion != value)
                {
                    _ListPuntosPagosAtencion = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ListPuntosPagosAtencion"));
            }
        }


        private Position _TapPosition;
        public List<Pin> Pines
        {
            get => _pines;
            set
            {
                if (_pines != value)
                {
                    _pines = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Pines"));
            }
        }


        private CustomMap currentMap;
        public CustomMap CurrentMapa
        {
            get => currentMap;
            set => currentMap = value;
        }

        public ObservableCollection<PuntoPagoResource> _PuntoPagoResources { get; set; }


        public ObservableCollection<PuntoPagoResource> PuntoPagoResources
        {
            get => _PuntoPagoResources;
            set
            {
                if (_PuntoPagoResources != value)
                {
                    _PuntoPagoResources = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PuntoPagoResources"));
            }
        }

        #endregion

        /// <summary>
        /// ListPuntosPagosAtencion must exist before RefreshMapa runs, because RefreshMapa clears
        /// it. InitializeAsync is not awaited, so the map fills in after the constructor returns,
        /// and IsRunning stays true until then.
        /// </summary>
        public PuntosAtencionViewModel(CustomMap mapa)
        {
            this.IsRunning = true;
            this.messagingService = new MessagingService();
            this.apiService = new ApiService();

            this.ListPuntosPagosAtencion = new ObservableCollection<CoordenadaResponse>();
            this.InitializeAsync(mapa);

        }

        #region Property Changed
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        /// <summary>
        /// Downloads the URL synchronously, blocking the caller until the body is read, and copies
        /// it into memory in 1024-byte chunks. The loop ends when Read returns 0. Any exception
        /// yields an empty array, which callers treat as no image.
        /// </summary>
        protected byte[] GetStream(string gazouUrl)
        {
            try

            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(gazouUrl);
                var httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (Stream stream = httpWebResponse.GetResponseStream())
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        int count = 0;
                        do
                        {
                            byte[] buf = new byte[1024];
                            count = stream.Read(buf, 0, 1024);
                            ms.Write(buf, 0, count);
                        } while (stream.CanRead && count > 0);

                        return ms.ToArray();
                    }
                }
            }
            catch (Exception)
            {
                return new byte[0];
            
            }


        }
        #region Metodos
        private async void InitializeAsync(CustomMap mapa)
        {
            this.CurrentMapa = mapa;
            mapa.OCPuntoPago = new ObservableCollection<PuntoPagoResource>();
            var puntos = await this.apiService.GetPuntosPagosResources();

            // From here one collection instance is shared by the map, this view model and
            // App.PuntosResources. The empty collection set just before only stands in until the
            // fetch returns.
            mapa.OCPuntoPago = puntos;
            this.PuntoPagoResources = mapa.OCPuntoPago;
            App.PuntosResources = this.PuntoPagoResources;

            foreach (PuntoPagoResource item in this.CurrentMapa.OCPuntoPago)
            {
                // Only active resources get an image. The file is named after the last URL
                // segment, so ".../pins/caja.png" is saved as "caja.png", and RutaImagenPin keeps
                // its old value when the download comes back empty.
                if (item.ind_Activo)
                {
                    byte[] datos = GetStream(item.url_PIN);
                    if (datos.Length != 0)
                    {
                        item.RutaImagenPin = DependencyService.Get<IFileService>().SavePicture(item.url_PIN.Split('/').LastOrDefault(), datos, "imagesFolder");
                    }
                }
            }


            // The location request waits at most 10 seconds. The catch also covers RefreshMapa, so
            // a failure while loading points shows the same location message.
            try
            {
                Posicion = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(10));
                var position = new Position(Posicion.Latitude, Posicion.Longitude);
                this.CurrentMapa.CurrentMapPosition = position;
                await this.RefreshMapa(mapa, position);
                this.IsRunning = false;
            }
            catch (Exception ex)
            {
                await this.messagingService.ShowMessage(
                "Servicios de ubicación de Google",
                $"Al parecer su dispositivo presenta problemas para obtener la ubicación."
                );
                this.IsRunning = false;
                return;
            }
           

            
        }

        public async Task RefreshMapa(CustomMap mapa, Position position)
        {
            PosicionSeleccionada = position;
            CustomPin posicionSeleccionada = new CustomPin
            {
                Address = "",
                Label = "Posición seleccionada",
                Position = new Position(position.Latitude, position.Longitude),
                Type = PinType.Generic,
                EsPuntoPago = "0"
            };

            // On the first load contadorTaps is zero, so nothing is cleared; later refreshes start
            // from an empty Pins list.
            if (contadorTaps > 0)
            {
                mapa.Pins.Clear();
            }
            mapa.Pins.Add(posicionSeleccionada);
            // The view is centered on the position with a 500-meter radius before the points are
            // fetched.
            mapa.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(position.Latitude, position.Longitude), Distance.FromMeters(500)));
            this.ListaCoordenadas = await this.apiService.GetPuntosPagosYAtencion(position.Latitude, position.Longitude);


            // An empty result only shows a notice. The loops below then add nothing, leaving just
            // the selected-position pin.
            if (this.ListaCoordenadas.Count() == 0)
            {
                await this.messagingService.ShowMessage(
                    "Puntos de pago y atención",
                    $"No hay puntos de pago y atención en la zona."
                    );
            }



            // Every fetched point starts visible, which resets any hiding done by an earlier
            // RedrawPinsOnMap.
            foreach (CoordenadaResponse item in this.ListaCoordenadas)
            {
                item.Visible = true;
            }



            // pines is built up but not read afterward.
            List<Pin> pines = new List<Pin>();


            // Only points of type "7" go into the bound list, and the second loop builds one
            // CustomPin for each of them.
            ListPuntosPagosAtencion.Clear();
            foreach (var item in ListaCoordenadas)
            {
                if (item.cd_PuntoPago == "7")
                {
                    ListPuntosPagosAtencion.Add(item);
                    pines.Add(new Pin
                    { Label = item.centro, Address = item.direccion, Position = new Position(item.latitud, item.longitud) });
                }
            }
            // Fresh lists replace the previous refresh's lists in both App.CustomPins and the map,
            // so pins are not duplicated there.
            App.CustomPins = new List<CustomPin>();
            mapa.CustomPins = new List<CustomPin>();

            foreach (var item in ListPuntosPagosAtencion)
            {
                if (item.cd_PuntoPago != "7")
                {
                    continue;

                }



                // CustomPin fields are reused: Id holds centro, Url holds horario, and Label holds
                // CentroCiudad.
                var pin = new CustomPin
                {
                    Address = item.direccion,
                    Id = item.centro,
                    Position = new Position(item.latitud, item.longitud),
                    Url = item.horario,
                    Type = PinType.Place,
                    Label = item.CentroCiudad,
                    EsPuntoPago = item.cd_PuntoPago,
                };


                // Each pin opens its detail popup when clicked. The same instance goes into all
                // three pin lists.
                pin.Clicked += Pin_ClickedAsync;
                mapa.CustomPins.Add(pin);
                App.CustomPins.Add(pin);
                mapa.Pins.Add(pin);


            }


        }


        /// <summary>
        /// Sets Visible for every point of the given type, then rebuilds the pins from the visible
        /// type "7" points, as RefreshMapa does, with the selected-position pin last.
        /// </summary>
        public void RedrawPinsOnMap(CustomMap map, string puntoPago, bool visible)
        {
            this.IsRunning = true;
            foreach (var item in ListaCoordenadas)
            {
                if (item.cd_PuntoPago == puntoPago)
                {
                    item.Visible = visible;
                }
            }
            map.Pins.Clear();
            App.CustomPins = new List<CustomPin>();
            map.CustomPins = new List<CustomPin>();
            // The old collection is cleared before a new one replaces it, so anything still
            // holding the old instance sees it empty. The new list is then copied to aux and
            // cleared too, so only the visible type "7" points are added back.
            ListPuntosPagosAtencion.Clear();

            // Reseteo lista
            ListPuntosPagosAtencion = new ObservableCollection<CoordenadaResponse>(ListaCoordenadas);

            var aux = ListPuntosPagosAtencion.ToList();
            ListPuntosPagosAtencion.Clear();



            // For points of types "7", "7" and "3" with "7" hidden, no place pins are drawn at
            // all, only the selected-position pin added below.
            foreach (var item in aux )
            {
                if (item.Visible)
                {
                    if (item.cd_PuntoPago == "7")
                    {
                        var pin = new CustomPin
                        {
                            Address = item.direccion,
                            Id = item.centro,
                            Position = new Position(item.latitud, item.longitud),
                            Url = item.horario,
                            Type = PinType.Place,
                            Label = item.CentroCiudad,
                            EsPuntoPago = item.cd_PuntoPago
                        };


                        pin.Clicked += Pin_ClickedAsync;
                        map.CustomPins.Add(pin);
                        App.CustomPins.Add(pin);

                        map.Pins.Add(pin);

                        ListPuntosPagosAtencion.Add(item);
                    }
                }
            }

            // CARGAR PINS NUEVAMENTE
            CustomPin posicionSeleccionada = new CustomPin
            {
                Address = "",
                Label = "Posición seleccionada",
                Position = new Position(this.PosicionSeleccionada.Latitude, this.PosicionSeleccionada.Longitude),
                Type = PinType.Generic,
                EsPuntoPago = "0"
            };

            map.Pins.Add(posicionSeleccionada);

            this.IsRunning = false;


        }




        async private void Pin_ClickedAsync(object sender, EventArgs e)
        {
            // The sender is cast to CustomPin, so this handler may only be attached to CustomPin
            // instances, as both pin builders do.
            var popup = new DetallePinPage((CustomPin)sender);
            await PopupNavigation.PushAsync(popup,true);
        }
        
        public async void PositionOnMap(object sender, System.EventArgs e)
        {
            // Incrementing first makes RefreshMapa clear the old pins. The refresh uses whatever
            // position is stored in CurrentMapa.CurrentMapPosition.
            this.contadorTaps++;
            await this.RefreshMapa(CurrentMapa, this.CurrentMapa.CurrentMapPosition);
        }
        #endregion


        #region Commands

        /// <summary>
        /// A new RelayCommand is built on each read. It runs the same refresh as PositionOnMap,
        /// with placeholder sender and arguments.
        /// </summary>
        public ICommand BusquedaExtendidaCommand { get { return new RelayCommand(BusquedaExtendida); } }

        private void BusquedaExtendida()
        {
            this.PositionOnMap(new object(), new EventArgs());
        }

        public Command TapImageCommand => new Command(TrazarRuta);        
        private async void TrazarRuta(object coordenada)
        {
            // The command parameter must be a CoordenadaResponse, or the cast throws. The route
            // runs from the stored device position to that point, in transit mode.
            CoordenadaResponse coordenadaResponse = (CoordenadaResponse)coordenada;
            // Posicion is null if location was never obtained: no route, the location message.
            if (this.Posicion == null)
            {
                await this.messagingService.ShowMessage("Servicios de ubicación de Google", "Al parecer su dispositivo presenta problemas para obtener la ubicación.");
                return;
            }
            // Decimal commas are replaced with dots so coordinates in a comma-decimal culture
            // still form a valid query, e.g. "4,61" becomes "4.61".
            Device.OpenUri(new Uri("http://maps.google.com/maps?saddr=" + Convert.ToString(this.Posicion.Latitude).Replace(',','.') + "," + Convert.ToString(this.Posicion.Longitude).Replace(',', '.') + "&daddr=" + coordenadaResponse.latitud.ToString().Replace(',', '.') + "," + coordenadaResponse.longitud.ToString().Replace(',', '.') + "&directionsmode=transit"));

        }

        public Command TapGpsActualCommand => new Command(TapGpsActual);
        /// <summary>
        /// Re-centers on the fix stored in Posicion rather than requesting a new one. If Posicion
        /// is null, the access throws and the catch shows the exception text.
        /// </summary>
        private async void TapGpsActual(object coordenada)
        {
            try
            {
                // Counted as a user refresh, so RefreshMapa clears the old pins.
                this.contadorTaps++;
                var position = new Position(this.Posicion.Latitude, this.Posicion.Longitude);
               
                    this.CurrentMapa.CurrentMapPosition = position;
                    await this.RefreshMapa(this.CurrentMapa, position);
                    this.IsRunning = false;
                
            }
            catch (Exception ex)
            {
                await this.messagingService.ShowMessage("Error", ex.Message);
                this.IsRunning = false;
            }
        }

        #endregion

    }
}
