/*
 * Shows scheduled maintenance on a map, with a searchable list of sectors and a sliding list
 * panel. The constructor sets the current thread's culture to en-US, builds the view model around
 * MainMap and binds it. Handlers filter the view model's ListMantenimiento by sector text and
 * center the map 500 m around a tapped item's coordinates. OnAppearing centers the map on the
 * device position when a fix arrives. ObtenerUbicacion checks GPS and location permission before
 * pushing PuntosAtencionPage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DORDAVIO.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MantenimientoProgramadoPage : ContentPage
	{
        Task Inicializacion { get; set; }
        /// <summary>
        /// Created once in the constructor with MainMap, and read by every handler that needs
        /// ListMantenimiento.
        /// </summary>
        MantenimientoProgramadoViewModel MttoProgVM;
        public MantenimientoProgramadoPage()
        {
            InitializeComponent();
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            MttoProgVM = new MantenimientoProgramadoViewModel(MainMap);
            BindingContext = MttoProgVM;

            // On iOS the title is cleared and the bar kept; on other platforms the navigation bar
            // is hidden entirely.
            if (Device.RuntimePlatform == "iOS")
                Title = string.Empty;
            else
                NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Metodo para obtener la ubicacion
        /// </summary>
        /// <returns></returns>
        public async Task<Plugin.Geolocator.Abstractions.Position> ObtenerUbicacion()
        {
            try
            {
                var locator = Plugin.Geolocator.CrossGeolocator.Current;
                // The fix is discarded; the call only has to succeed within 10 seconds. Any
                // exception here or in the later calls lands in the catch block and shows the
                // permissions alert.
                await locator.GetPositionAsync(TimeSpan.FromSeconds(10));

                if (DependencyService.Get<Interfaces.IPermisoGPS>().ActivarGPS())
                {
                    var permissionStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);

                    Dictionary<Plugin.Permissions.Abstractions.Permission, Plugin.Permissions.Abstractions.PermissionStatus> results = null;
                    // Permission is requested only when not already granted; otherwise results
                    // stays null and the checked status is used as is.
                    if (permissionStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);                        
                    }

                    if (results != null)
                    {
                        // A request result replaces the checked status, so a user who just granted
                        // access proceeds to navigation below.
                        permissionStatus = results[Plugin.Permissions.Abstractions.Permission.Location];

                    }

                    if (permissionStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        await App.Navigator.PushAsync(new PuntosAtencionPage());
                    }
                }
                else
                {
                    DependencyService.Get<Interfaces.IMessage>().LongAlert("Para acceder a los puntos de pago y atención es necesario activar el GPS de su teléfono.");
                }

                // Every path returns null, so callers get nothing from the value; the method's
                // effect is the navigation or the alert.
                return null; //marco solo para que no me salte el error

            }
            catch (Exception)
            {
                DependencyService.Get<Interfaces.IMessage>().LongAlert("Para acceder a los mantenimientos programados es necesario otorgar los permisos del GPS de su teléfono.");
                return null;
            }
        }
        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the text restores the full list as source but hides the results.
            if(string.IsNullOrEmpty( e.NewTextValue ) ) 
            {
                ListaDireccionesBusqueda.ItemsSource = MttoProgVM.ListMantenimiento;
                ListaDireccionesBusqueda.IsVisible = false;
            }
            else
            {
                // Case-insensitive substring match on sectores, so typing "nor" matches an entry
                // containing "Norte".
                ListaDireccionesBusqueda.ItemsSource = MttoProgVM.ListMantenimiento.Where(x => x.sectores.IndexOf(e.NewTextValue,StringComparison.OrdinalIgnoreCase) >=0);

                // The same filter is evaluated again to count matches; zero matches hide the list
                // rather than showing it empty.
                var coincidencias = (MttoProgVM.ListMantenimiento.Where(x => x.sectores.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0)).ToList().Count();                
                if (coincidencias == 0)
                {
                    ListaDireccionesBusqueda.IsVisible = false;
                }
                else
                {
                    ListaDireccionesBusqueda.IsVisible = true;
                }
            }
        }

        private async void Handle_Tapped(object sender, EventArgs e)
        {
            // A panel offset at or above half the page height counts as open. With Main.Height 800
            // and a 40-high label, an open panel slides to 760, leaving only the label visible,
            // and a closed one returns to 400.
            if (PanelList.TranslationY <= (Main.Height / 2))
            {
                LabelLista.Text = "Mostrar lista";
                await PanelList.TranslateTo(0, Main.Height - LabelLista.Height, 250, Easing.SinIn);
            }
            else
            {
                LabelLista.Text = "Ocultar lista";
                await PanelList.TranslateTo(0, Main.Height / 2, 250, Easing.SinInOut);
            }
        }

        private void ListaDireccionesBusqueda_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            DORDAVIO.Model.MantenimientoResponse item = (DORDAVIO.Model.MantenimientoResponse)e.Item;
            ListaDireccionesBusqueda.IsVisible = false;
            // Coordinates are stored as strings and parsed with the invariant culture; a
            // non-numeric value throws FormatException.
            MainMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(double.Parse(item.latitud, CultureInfo.InvariantCulture), double.Parse(item.longitud, CultureInfo.InvariantCulture)), Distance.FromMeters(500)));
        }

        private void ListaDirecciones_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            DORDAVIO.Model.MantenimientoResponse item = (DORDAVIO.Model.MantenimientoResponse)e.Item;
            MainMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(double.Parse(item.latitud, CultureInfo.InvariantCulture), double.Parse(item.longitud, CultureInfo.InvariantCulture)), Distance.FromMeters(500)));
        }

        protected override bool OnBackButtonPressed()
        {
            // When the hamburger-menu counter exceeds 1, the back press returns to the root page
            // and is reported as handled.
            if (App.ContadorMenuHamburguesa > 1)
            {
                Navigation.PopToRootAsync();
                return true;
            }
            
            return base.OnBackButtonPressed();  // to perform the default action
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Each appearance resets the panel to its half-open position.
            PanelList.TranslationY = main.Height / 2;

            try
            {
                var locator = Plugin.Geolocator.CrossGeolocator.Current;
                // Waits up to 30 seconds for a fix; on timeout or any other failure (GPS off,
                // permission denied) the map keeps its current region.
                var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(30));

                // Copies the plugin's coordinates into the Xamarin.Forms.Maps Position type that
                // MapSpan needs.
                var position2 = new Position(position.Latitude, position.Longitude);
                MainMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(position2.Latitude, position2.Longitude), Distance.FromMeters(500)));
            }
            catch (Exception)
            {
            }
        }
    }
}
