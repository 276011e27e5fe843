/*
 * Runs the fraud-report screen and sends its taps to other screens. The constructor takes the
 * DenunciaFraudes view model from the MainViewModel singleton, and that same Vm goes to the editor
 * popup and the map page, so all three work on one report. The map opens only if the GPS check
 * passes and location permission is granted, and the user is asked for permission when needed.
 */
using DORDAVIO.Behaviors;
using DORDAVIO.Interfaces;
using DORDAVIO.ViewModel;
using Plugin.FilePicker.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DenunciaFraudePage : ContentPage
    {
        public DenunciaFraudeViewModel Vm;
        public FileData filedata;

        public DenunciaFraudePage()
        {
            InitializeComponent();

            Vm = MainViewModel.GetInstance().DenunciaFraudes;

            // On platforms other than iOS the navigation bar is hidden completely; on iOS it
            // stays, with its title set to empty.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = string.Empty;
            }
        }

        async void EditorPopup(System.Object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new DescDenunciaFraudeEditorPopUpPage(this.Vm), true);
        }

        void OnTapGestureRecognizerTappedFacebook(System.Object sender, System.EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlFacebook));
        }

        void OnTapGestureRecognizerTappedTwitter(System.Object sender, System.EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlTwitter));
        }

        async void TapGestureRecognizer_OpenMapTapped(System.Object sender, System.EventArgs e)
        {
            if (DependencyService.Get<IPermisoGPS>().ActivarGPS())
            {
                // Checking first means the system prompt appears only when permission isn't
                // already granted.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    var newStatus = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    // The request returns results keyed by permission; a null result keeps the
                    // earlier non-granted status, which leads to the alert below.
                    if (newStatus != null)
                        status = newStatus[Permission.Location];
                }
                if (status == PermissionStatus.Granted)
                {
                    await Navigation.PushAsync(new MapaUbicacionPage(this.Vm));
                }
                else
                {
                    await DisplayAlert("Acceso a ubicación", "Debe otorgar permisos de acceso a ubicación para seleccionar las direcciones en el mapa.", "Ok");
                }
            }
            else {
                // Runs when the GPS check returns false, so no permission request or navigation
                // happens.
                DependencyService.Get<IMessage>().LongAlert("Para acceder a la selección de direcciones en el mapa es necesario activar el GPS de su teléfono.");
            }


        }
    }
}
