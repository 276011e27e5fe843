/*
 * Shows a map of service points with a search list and a sliding list panel. The view model gets
 * the map control, and PositionOnMap hands map positioning to it. LoadPinsToMap turns each entry
 * of the view model's ListPuntosPagosAtencion into a pin. Searching and tapping a list item both
 * recenter the map on a point at a 500 m radius. OnAppearing tries a quick GPS fix to center the
 * map, and the back button can pop the page.
 */
using DORDAVIO.CustomRenderers;
using DORDAVIO.Model;
using DORDAVIO.ViewModel;
using Plugin.Geolocator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PuntosAtencionPage : ContentPage
    {
        PuntosAtencionViewModel ppavm;
        Position PosicionActual;

        public bool _canClose;

        public PuntosAtencionPage()
        {
            InitializeComponent();

            // The view model holds the map so its own methods, such as PositionOnMap, can move or
            // change the map directly.
            ppavm = new PuntosAtencionViewModel(MainMap);
            BindingContext = ppavm;

            // On iOS the title is cleared and the navigation bar stays. On other platforms the
            // navigation bar is hidden.
            if (Device.RuntimePlatform == "iOS")
            {
                Title = string.Empty;
            }
            else
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
        }

        void LoadPinsToMap()
        {
            // CustomPins gets a fresh list on each call. Each CustomPin object is added both to
            // MainMap.Pins and to CustomPins, so the two hold the same instances.
            MainMap.CustomPins = new List<CustomPin>();
            foreach (CoordenadaResponse item in ppavm.ListPuntosPagosAtencion)
            {
                var _pin = new CustomPin()
                {
                    Address = item.direccion,
                    Id = item.centro,
                    Position = new Position(item.latitud, item.longitud),
                    Url = item.horario,
                    Type = PinType.Place,
                    Label = item.CentroCiudad,
                    EsPuntoPago = item.cd_PuntoPago
                };
                MainMap.Pins.Add(_pin);
                MainMap.CustomPins.Add(_pin);
            }
        }

        void SearchBar_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // An empty search box shows every point again.
            if (String.IsNullOrEmpty(e.NewTextValue))
            {
                ListaDireccionesBusqueda.ItemsSource = ppavm.ListPuntosPagosAtencion;
                ListaDireccionesBusqueda.IsVisible = true;
            }
            else
            {
                // Matching is a case-insensitive substring test on centro, so "nor" matches
                // "NORTE". The same query runs again below to count matches, and the list is
                // hidden when nothing matches.
                ListaDireccionesBusqueda.ItemsSource = (from direcciones in ppavm.ListPuntosPagosAtencion where direcciones.centro.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0 select direcciones);
                if (((from direcciones in ppavm.ListPuntosPagosAtencion
                      where direcciones.centro.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0
                      select direcciones).ToList()).Count() == 0)
                {
                    ListaDireccionesBusqueda.IsVisible = false;
                }
                else
                {
                    ListaDireccionesBusqueda.IsVisible = true;
                }
            }
        }

        public async void Handle_Tapped(object sender, EventArgs e)
        {
            // The panel toggles between two resting spots. For example, with Main.Height 800 and a
            // label height of 40, a panel at 400 (≤ 400) slides down to 760, leaving only the
            // label showing. Any lower position slides back up to 400.
            if (PanelList.TranslationY <= Main.Height / 2)
            {
                LabelLista.Text = "Mostrar lista";
                await PanelList.TranslateTo(0, Main.Height - LabelLista.Height, 250, Easing.SinIn);
            }
            else
            {

                LabelLista.Text = "Ocultar lista";
                await PanelList.TranslateTo(0, Main.Height /2 , 250, Easing.SinInOut);
            }
        }

        protected override bool OnBackButtonPressed()
        {
             // When App.ContadorMenuHamburguesa is above 1, the page pops itself and returns true.
             // This marks the back press as handled, so the default back action is skipped.
             if (App.ContadorMenuHamburguesa > 1)
             {
                 ShowExitDialog();
                 return _canClose = true;
             }
            return base.OnBackButtonPressed();
        }

        public void PositionOnMap(object sender, EventArgs e)
        {
            ppavm.PositionOnMap(sender, e);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

               // The panel starts at half the page height each time the page appears.
               PanelList.TranslationY = main.Height / 2;
            try
            {
                // A 500 ms timeout keeps the page from waiting long for a fix. A timeout or any
                // other failure (GPS off, permission denied) is swallowed, so the map keeps its
                // current region.
                var _position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromMilliseconds(500));
                var _resultPosition = new Position(_position.Latitude, _position.Longitude);

                MainMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(_resultPosition.Latitude, _resultPosition.Longitude), Distance.FromMeters(500)));
            }
            catch (Exception)
            {

            }
        }

        void ListaDirecciones_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var puntos = e.Item as CoordenadaResponse;
            // Both list tap handlers zoom to the tapped point at a 500 m radius. The search
            // handler also hides its list.
            MainMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(puntos.latitud, puntos.longitud), Distance.FromMeters(500)));
        }

        void ListaDireccionesBusqueda_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var puntos = e.Item as CoordenadaResponse;
            ListaDireccionesBusqueda.IsVisible = false;
            MainMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(puntos.latitud, puntos.longitud), Distance.FromMeters(500)));
        }

        async void ShowExitDialog()
        {
            await Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            // _canClose is set only when this page is still on top of the navigation stack as it
            // disappears.
            if (Navigation.NavigationStack.Last() == this)
            {
                _canClose = true;
            }

            base.OnDisappearing();
        }
    }
}
