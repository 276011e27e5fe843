/*
 * Lets the user start a damage report by sector in one of two ways. Tapping the sector image
 * checks that GPS is on and that location permission is granted, then pushes the nearby-addresses
 * page. The NIC image pushes its page with no checks. Two more handlers open social links from the
 * app configuration. All navigation goes through App.Navigator rather than this page's own
 * Navigation.
 */
using System;
using DORDAVIO.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReporteDanoSectorPor : ContentPage
    {
        public ReporteDanoSectorPor()
        {
            InitializeComponent();

            // On iOS only the title is blanked; on other platforms the whole navigation bar is
            // hidden.
            if (Device.RuntimePlatform == Device.iOS)
                this.Title = string.Empty;
            else
                NavigationPage.SetHasNavigationBar(this, false);
        }

        private async void OnSectorImagenTapAsync(object sender, EventArgs e)
        {

            // When GPS is off, only a long toast appears and location permission is never checked
            // or requested.
            if (DependencyService.Get<IPermisoGPS>().ActivarGPS())
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);

                if (status != PermissionStatus.Granted)
                {
                    // Asked only when the permission is not already granted. A null result keeps
                    // the earlier status, which then leads to the alert below.
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    if (results != null)
                    {
                        status = results[Permission.Location];
                    }

                }

                if (status == PermissionStatus.Granted)
                {
                  
                    await App.Navigator.PushAsync(new DireccionSectorReporte());
                }
                else
                {
                    await DisplayAlert("Acceso a ubicación", "Debe otorgar permisos de acceso a ubicación para ver las direcciones cercanas", "Ok");
                }
            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert("Para acceder a las direcciones cercanas es necesario activar el GPS de su teléfono");
            }
         
        }

        private async void OnNICImagenTapAsync(object sender, EventArgs e)
        {
            await App.Navigator.PushAsync(new ReporteDanosPorSectorNICPage());
        }

        void OnTapGestureRecognizerTappedFacebook(object sender, EventArgs args)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlFacebook));
        }

        void OnTapGestureRecognizerTappedTwitter(object sender, EventArgs args)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlTwitter));
        }
    }
}
