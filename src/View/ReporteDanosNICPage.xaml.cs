/*
 * Damage-report page that binds a fresh view model and, when a saved NIC favorite is picked,
 * copies its NIC and address into the view model and into static App fields shared with other
 * code.
 */
using DORDAVIO.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReporteDanosNICPage : ContentPage
    {
        ReporteDanoNICViewModel rdvm;
        public ReporteDanosNICPage()
        {
            InitializeComponent();
            this.rdvm = new ReporteDanoNICViewModel();
            this.BindingContext = this.rdvm;
            rdvm.IsRunning = true;

            // Non-iOS platforms hide the navigation bar entirely, while iOS keeps the bar but
            // gives it an empty title.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = string.Empty;
            }

        }

        public void OnSelectedIndexChanged(object sender, System.EventArgs e)
        {
            var favorito = (Model.NicFavorito)((Picker)sender).SelectedItem;
            this.rdvm.NIC = favorito.nic;
            App.NicReporte = favorito.nic;
            // Every selection sets the origin to VIVIENDA, replacing whatever origin was stored
            // before.
            App.OrigenDano = Enum.OrigenDano.VIVIENDA.ToString();
            // The text "NoExisteDireccion" marks that no affected-NIC address is known, so the
            // picked favorite's own address is used instead.
            App.DireccionReporte = App.DireccionNicAfectado != "NoExisteDireccion" ? App.DireccionNicAfectado : favorito.direccion;

        }

        void OnTapGestureRecognizerTappedFacebook(object sender, System.EventArgs e)
        {
            Device.OpenUri(new System.Uri(AppConfiguration.urlFacebook));
        }

        void OnTapGestureRecognizerTappedTwitter(object sender, System.EventArgs e)
        {
            Device.OpenUri(new System.Uri(AppConfiguration.urlTwitter));
        }
    }
}
