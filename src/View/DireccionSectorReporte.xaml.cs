/*
 * A map page with a list of addresses and a sliding panel. The view model is built around the map
 * and used as the binding context. Tapping an address stores its nic, a sector origin and its
 * address in App-wide fields, then asks the view model to validate that nic. On appearing, the
 * panel starts at half height and the map centres on the device position. Tapping the panel moves
 * it between half height and collapsed.
 */
using System;
using DORDAVIO.Enum;
using DORDAVIO.Model;
using DORDAVIO.ViewModel;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DireccionSectorReporte : ContentPage
    {
        private FincaViewModel fvm;
        public DireccionSectorReporte()
        {
            InitializeComponent();
            fvm = new FincaViewModel(MainMap);
            BindingContext = fvm;

            // The App fields are set before ValidarNIC runs, so they are already filled in when
            // validation starts.
            ListaDirecciones.ItemTapped += delegate (object sender, ItemTappedEventArgs e)
            {
                Finca f = (Finca)e.Item;
                if (f != null)
                {
                    App.NicReporte = f.nic;
                    App.OrigenDano = Enum.OrigenDano.SECTOR.ToString();
                    App.DireccionReporte = f.direccion;

                    fvm.ValidarNIC(f.nic);
                }
            };

            // Only non-iOS platforms hide the navigation bar. On iOS the bar stays, but its title
            // is blank.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                this.Title = string.Empty;
            }

            
        }

        /// <summary>
        /// At half height or above, the panel slides down until only the label's height shows.
        /// Otherwise it returns to half. With Main.Height 800 and a 40-high label, 400 goes to 760
        /// and 760 goes back to 400.
        /// </summary>
        async void Handle_Tapped(object sender, EventArgs e)
        {
            if (body.TranslationY <= Main.Height / 2)
            {
                await body.TranslateTo(0, Main.Height - lblDirEncontradas.Height, 250, Easing.SinIn);
            }
            else
            {
                await body.TranslateTo(0, Main.Height / 2, 250, Easing.SinInOut);
            }
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            body.TranslationY = main.Height / 2;
            var locator = CrossGeolocator.Current;
            Plugin.Geolocator.Abstractions.Position position = new Plugin.Geolocator.Abstractions.Position();
            // A location failure is caught and the map centres on a default Position.
            if(Device.RuntimePlatform == Device.iOS)
            {
                try
                {
                    // iOS waits up to 1000 ms for a fix, while other platforms wait 500 ms.
                    position = await locator.GetPositionAsync(TimeSpan.FromMilliseconds(1000));
                }catch(Exception ex)
                {
                    var mensaje = ex.Message;
                }
            }
            else
            {
                try
                {
                    position = await locator.GetPositionAsync(TimeSpan.FromMilliseconds(500));
                }
                catch (Exception)
                {
                }
            }
            // The map shows a 500 m radius around whichever position is in hand.
            MainMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(position.Latitude, position.Longitude), Distance.FromMeters(500)));
        }
    }
}
