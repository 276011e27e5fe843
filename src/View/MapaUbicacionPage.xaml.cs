/*
 * Lets the user pick the location of a fraud report on a map and writes it back into the report's
 * view model. The constructor clears App.DireccionSeleccionada so that an address left over from
 * an earlier visit can't be accepted. On appearing, the map centres on the device position with a
 * 500 m radius. The confirm button copies the selected address and the App.PosicionDelFraude
 * coordinates into the view model, then pops the page.
 */
using DORDAVIO.CustomRenderers;
using DORDAVIO.ViewModel;
using Plugin.Geolocator;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapaUbicacionPage : ContentPage
    {
        private DenunciaFraudeViewModel dfvm;

        public MapaUbicacionPage(DenunciaFraudeViewModel vm)
        {
            InitializeComponent();

            App.DireccionSeleccionada = null;
            dfvm = vm;

            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = string.Empty;
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                // Waits up to 30 seconds for a fix; on timeout or any other failure (GPS off,
                // permission denied) the map keeps its current region.
                var ubicacion = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(30));
                var position = new Position(ubicacion.Latitude, ubicacion.Longitude);
                MainMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(position.Latitude, position.Longitude), new Distance(500)));
            }
            catch (Exception)
            {
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // A null or empty address means nothing was picked, so the user is warned and the page
            // stays open. The coordinates are read only when an address exists.
            if (string.IsNullOrEmpty(App.DireccionSeleccionada))
            {
                await DisplayAlert("Selección de ubicación", "Debe seleccionar una ubicación válida en el mapa.", "Ok");
            }
            else
            {
                dfvm.Direccion = App.DireccionSeleccionada;
                dfvm.Latitud = App.PosicionDelFraude.Latitude;
                dfvm.Longitud = App.PosicionDelFraude.Longitude;
                await Navigation.PopAsync();
            }
        }
    }
}
