/*
 * Code-behind for a map page of payment and service points. The constructor creates the view model
 * around MainMap and makes it the binding context. The search bar, both lists and the slide-up
 * panel then drive the map, centering it on a 500 m region around the chosen coordinates. On
 * appearing, the page tries a short GPS read to center on the user. The filter button opens a
 * popup that is given the same view model instance.
 */
using DORDAVIO.CustomRenderers;
using DORDAVIO.Model;
using DORDAVIO.ViewModel;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PuntosPagoYAtencionPage : ContentPage
    {
        /// <summary>
        /// Guards Filtrar_Clicked so extra taps do nothing while the popup push is still awaited;
        /// it is reset once the push completes.
        /// </summary>
        private bool btnFiltrarIsEnabled = true;
        PuntosPagoYAtencionViewModel ppavm;
        Position PosicionActual;

        public bool _canClose;

        public PuntosPagoYAtencionPage()
        {
            InitializeComponent();

            // The view model is handed MainMap itself, so it must be created after
            // InitializeComponent, once MainMap exists.
            ppavm = new PuntosPagoYAtencionViewModel(MainMap);
            base.BindingContext = this.ppavm;

            // Only iOS keeps the navigation bar, with its title blanked; other platforms hide the
            // bar entirely.
            if(Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = string.Empty;
            }
        }

        private void LoadPinsToMap()
        {
            // Each call starts a fresh CustomPins list, while each coordinate's pin is added to
            // both it and the map's Pins.
            MainMap.CustomPins = new System.Collections.Generic.List<CustomPin>();
            foreach (CoordenadaResponse coordenadaPago in ppavm.ListPuntosPagosAtencion)
            {
                // Id carries the centro value and Url carries the schedule (horario), not a web
                // address.
                var pin = new CustomPin
                {
                    Address = coordenadaPago.direccion,
                    Id = coordenadaPago.centro,
                    Position = new Position(coordenadaPago.latitud, coordenadaPago.longitud),
                    Url = coordenadaPago.horario,
                    Type = PinType.Place,
                    Label = coordenadaPago.CentroCiudad,
                    EsPuntoPago = coordenadaPago.cd_PuntoPago
                };

                MainMap.Pins.Add(pin);
                MainMap.CustomPins.Add(pin);
            }
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the text restores the full list as the source but hides the suggestion
            // list.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                ListaDireccionesBusqueda.ItemsSource = ppavm.ListPuntosPagosAtencion;
                ListaDireccionesBusqueda.IsVisible = false;
            }

            else
            {
                // Case-insensitive substring match on centro, so typing "nor" matches a centro
                // containing "Norte".
                ListaDireccionesBusqueda.ItemsSource =
                    ppavm.ListPuntosPagosAtencion.Where(x => x.centro.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0);

                // The same filter runs again to choose visibility: no matches hides the list
                // rather than showing it empty.
                if (ppavm.ListPuntosPagosAtencion.Where(x => x.centro.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0).ToList().Count() == 0)
                {
                    ListaDireccionesBusqueda.IsVisible = false;
                }

                else
                {
                    ListaDireccionesBusqueda.IsVisible = true;
                }
            }
        }


        //Ocultar o mostrar la lista
        public async void Handle_Tapped(object sender, EventArgs e)
        {

            // The panel counts as shown while TranslationY is at most half the height. For
            // example, with Main.Height 800 and TranslationY 400, it slides to 800 minus the label
            // height, leaving the label visible to tap again.
            if (PanelList.TranslationY <= Main.Height / 2)
            {
                //Ocultar
                LabelLista.Text = "Mostrar lista";
                await PanelList.TranslateTo(0, Main.Height - LabelLista.Height, 250, Easing.SinIn);

            }
            else
            {
                //Mostrar
                LabelLista.Text = "Ocultar lista";
                await PanelList.TranslateTo(0, Main.Height / 2, 250, Easing.SinInOut);
            }

        }

        //Atras fisico
        protected override bool OnBackButtonPressed()
        {
            // Above one, the back press is consumed: the page pops itself and returns true instead
            // of the default handling.
            if (App.ContadorMenuHamburguesa > 1)
            {
                ShowExitDialog();
                return this._canClose = true;
            }
            return base.OnBackButtonPressed();

        }

        public void PositionOnMap(object sender, EventArgs e)
        {
            ppavm.PositionOnMap(sender, e);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Starts the panel at half height, the state Handle_Tapped treats as shown.
            PanelList.TranslationY = main.Height / 2;

            try
            {
                // A 500 ms timeout keeps the wait short; if it runs out or the lookup fails (GPS
                // off, permission denied), the exception is swallowed and the map keeps its current
                // region.
                var puntoActual = await Plugin.Geolocator.CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromMilliseconds(500));
                var posicionConvertida = new Position(puntoActual.Latitude, puntoActual.Longitude);

                // The 500 m radius matches the region used when a list item is tapped.
                MainMap.MoveToRegion(
                MapSpan.FromCenterAndRadius(
                    new Position(posicionConvertida.Latitude, posicionConvertida.Longitude), Distance.FromMeters(500)));
            }

            catch (Exception) { }
        }

        private void ListaDirecciones_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            CoordenadaResponse coordenadaResponse = (CoordenadaResponse)e.Item;
            MainMap.MoveToRegion(
            MapSpan.FromCenterAndRadius(
                new Position(coordenadaResponse.latitud, coordenadaResponse.longitud), Distance.FromMeters(500)));
        }

        private void ListaDireccionesBusqueda_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            CoordenadaResponse coordenadaResponse = (CoordenadaResponse)e.Item;
            // Hides the suggestions first so they don't cover the map after the jump.
            ListaDireccionesBusqueda.IsVisible = false;
            MainMap.MoveToRegion(
            MapSpan.FromCenterAndRadius(
                new Position(coordenadaResponse.latitud, coordenadaResponse.longitud), Distance.FromMeters(500)));
        }

        private async void ShowExitDialog()
        {
            await Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            // _canClose is set only when this page is still on top of the stack as it disappears.
            if (Navigation.NavigationStack.Last() == this)
            {
                _canClose = true;
            }

            base.OnDisappearing();
        }

        private async void Filtrar_Clicked(object sender, EventArgs e)
        {
            if (btnFiltrarIsEnabled)
            {
                btnFiltrarIsEnabled = false;
                // The flag is restored only after this await returns.
                await PopupNavigation.Instance.PushAsync(new SelectPuntoPagoPopUp(ppavm), true);
                btnFiltrarIsEnabled = true;
            }

        }
    }
}
