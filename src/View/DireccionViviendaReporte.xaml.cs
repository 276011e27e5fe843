/*
 * Shows a map with a sliding panel that lists properties and records which one the user picks for
 * a report. The view model is built around MainMap and serves as the page's binding context.
 * Tapping a list item stores its nic, address and the VIVIENDA origin in static App fields, then
 * passes the nic to the view model. Tapping the panel toggles it between half height and nearly
 * off screen. Each time the page appears, the map centres on the device position.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using DORDAVIO.ViewModel;
using DORDAVIO.Model;

namespace DORDAVIO.View
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DireccionViviendaReporte : ContentPage
    {
        FincaViewModel fvm;

        public DireccionViviendaReporte()
        {
            InitializeComponent();

            // The view model gets the map instance itself.
            fvm = new FincaViewModel(MainMap);
            this.BindingContext = fvm;

            // Outside iOS the navigation bar is hidden entirely; on iOS it stays, with an empty
            // title.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                this.Title = string.Empty;
            }
        }


        public void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Finca item = (Finca)e.Item;
            // The App fields are filled before ValidarNIC runs.
            App.NicReporte = item.nic;
            App.OrigenDano = Enum.OrigenDano.VIVIENDA.ToString();
            App.DireccionReporte = item.direccion;

            fvm.ValidarNIC(item.nic);
        }



        async void Handle_Tapped(object sender, System.EventArgs e)
        {
            // With Main.Height 800, a TranslationY of 400 or less slides the panel to 800 minus
            // the label height so only the label shows; otherwise it returns to 400.
            if (body.TranslationY <= (Main.Height / 2))
            {
                //Cuando el lblDireccionEncontradas esta comprimido
                await body.TranslateTo(0, Main.Height - lblDirEncontradas.Height, 250, Easing.SinIn);
            }
            else
            {
                //Cuando el body esta en la mitad de la pantalla
                await body.TranslateTo(0, Main.Height / 2, 250, Easing.SinInOut);
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Each appearance resets the panel to half height, the position Handle_Tapped compares
            // against.
            body.TranslationY = main.Height / 2;

            IGeolocator locator = CrossGeolocator.Current;
            Plugin.Geolocator.Abstractions.Position posicion = new Plugin.Geolocator.Abstractions.Position();

            // A failed or timed-out fix is swallowed, so the map centres on a default Position.
            try
            {
                posicion = await locator.GetPositionAsync(TimeSpan.FromMilliseconds(5000));
            }
            catch (Exception)
            {
            }

            // The region has a 0.5 km radius around the fix.
            MainMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(posicion.Latitude, posicion.Longitude), Distance.FromKilometers(0.5)));
        }

    }
}
