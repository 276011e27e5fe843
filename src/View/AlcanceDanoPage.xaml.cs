/*
 * Backs a XAML page whose tap handlers push ReporteDanoSectorPor or ReporteDanoPorPage onto the
 * navigation stack, or open the Facebook or Twitter address from AppConfiguration.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlcanceDanoPage : ContentPage
    {
        public AlcanceDanoPage()
        {
            InitializeComponent();

            // Off iOS the navigation bar is hidden entirely; on iOS it stays, with an empty title.
            if (Device.RuntimePlatform != Device.iOS)
                NavigationPage.SetHasNavigationBar(this, false);
            else
                Title = string.Empty;
        }

        private async void OnSectorTapAsync(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new ReporteDanoSectorPor());
        }

        private async void OnViviendaTapAsync(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new ReporteDanoPorPage());
        }

        private void OnTapGestureRecognizerTappedFacebook(object sender, System.EventArgs e)
        {
            // The Uri constructor throws if the configured string is not a valid absolute URI.
            Device.OpenUri(new System.Uri(AppConfiguration.urlFacebook));
        }

        private void OnTapGestureRecognizerTappedTwitter(object sender, System.EventArgs e)
        {
            Device.OpenUri(new System.Uri(AppConfiguration.urlTwitter));
        }
    }
}
