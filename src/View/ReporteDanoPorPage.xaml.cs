using DORDAVIO.Interfaces;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    /// <summary>
    /// Página para seleccionar página REPORTE DAÑO POR POLIZA ó REPORTE DAÑO POR DIRECCIÓN
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReporteDanoPorPage : ContentPage
    {
        /// <summary>
		/// Constructor de la página ReporteDanoPorPage
		/// </summary>
		public ReporteDanoPorPage()
		{
			InitializeComponent();
			// On iOS the navigation bar is kept and the title is blanked; on other platforms the
			// bar is hidden.
			if (Device.RuntimePlatform != Device.iOS)
			{
				NavigationPage.SetHasNavigationBar(this, false);
			}
			else
			{
				Title = string.Empty;
			}
		}

        /// <summary>
        /// Método que permite navegar a la página DireccionViviendaReporte. 
        /// </summary>
        private async void OnDireccionImagenTapAsync(object sender, EventArgs e)
        {
            // The GPS check runs before any permission prompt, so a user with GPS off never sees
            // the permission request and gets only the toast message.
            if (DependencyService.Get<IPermisoGPS>().ActivarGPS())
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    // Only the Location entry is read, since that is the only permission
                    // requested; any result other than Granted, including a denial or a restricted
                    // state, falls through to the alert below.
                    status = results[Permission.Location];
                }
                if (status == PermissionStatus.Granted)
                {
                    // ConfigureAwait(true) keeps the continuation on the UI thread, which page
                    // navigation and later UI updates require.
                    await App.Navigator.PushAsync(new DireccionViviendaReporte() { }).ConfigureAwait(true);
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

        /// <summary>
        /// Método que permite navegar a la página ReporteDanosNICPage. 
        /// </summary>
        private async void OnNICImagenTapAsync(object sender, EventArgs e)
        {
            // Exceptions thrown while creating the page or pushing it are shown to the user as a
            // toast instead of escaping the async void handler.
            try
            {
                await App.Navigator.PushAsync(new ReporteDanosNICPage()).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongAlert(ex.Message);
            }
        }

        /// <summary>
        /// Método para abrir un URL en el navegador. (Enviar a URL de Facebook de la empresa)
        /// </summary>
        void OnTapGestureRecognizerTappedFacebook(object sender, EventArgs e)
		{
			Device.OpenUri(new Uri(AppConfiguration.urlFacebook));
        }

        /// <summary>
        /// Método para abrir un URL en el navegador. (Enviar a URL de Twitter de la empresa)
        /// </summary>
        void OnTapGestureRecognizerTappedTwitter(object sender, EventArgs e)
		{
			Device.OpenUri(new Uri(AppConfiguration.urlTwitter));
		} 
    }
}
