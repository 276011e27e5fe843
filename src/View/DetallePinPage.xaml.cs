/*
 * Shows a map pin's details in a popup and can open a Google Maps transit route from the device's
 * current position to that pin. The constructor fills the labels from the pin after
 * InitializeComponent has created them, and keeps the pin in CusPin for the route handler.
 */
using DORDAVIO.CustomRenderers;
using Plugin.Geolocator;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DetallePinPage : Rg.Plugins.Popup.Pages.PopupPage
	{
        public CustomPin CusPin;

        public DetallePinPage(CustomPin pin)
		{
            CusPin = pin;
			InitializeComponent ();

            LblDirCiudad.Text = pin.Label;
            LblDireccion.Text = pin.Address;
            LblHorario.Text = pin.Url;
            LblServicioOFormaPago.Text = pin.ServicioFormaPago;
		}

        public async void AceptarClicked (object sender, EventArgs e) {
			// Closes the topmost popup on the popup stack.
			await PopupNavigation.Instance.PopAsync();
        }

		public async void ComoLlegarClicked (object sender, EventArgs e) {
            try
            {
                // Waits up to 5000 ms for a position; any exception here goes to the catch below.
                var position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromMilliseconds(5000));
                // Convert.ToString follows the current culture, so Replace turns -12,05 into
                // -12.05 and leaves the comma to separate latitude from longitude.
                Device.OpenUri(new Uri("http://maps.google.com/maps?saddr=" + Convert.ToString(position.Latitude).Replace(',', '.') + "," + Convert.ToString(position.Longitude).Replace(',', '.') + "&daddr=" + Convert.ToString(CusPin.Position.Latitude).Replace(',', '.') + "," + Convert.ToString(CusPin.Position.Longitude).Replace(',', '.') + "&directionsmode=transit"));
            }
            catch (Exception)
            {
                // No fix in time, GPS off or permission denied: no route, the location message.
                await DisplayAlert("Servicios de ubicación de Google", "Al parecer su dispositivo presenta problemas para obtener la ubicación.", "Ok");
            }
		}
    }
}
