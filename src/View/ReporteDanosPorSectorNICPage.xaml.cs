/*
 * Hosts a Xamarin.Forms page whose view model is created and bound in the constructor and marked
 * as running straight away. Choosing an item in a picker copies that favorite's nic into the view
 * model and into App-wide values, and records the damage origin as the sector. Two tap handlers
 * open the configured social URLs.
 */
using DORDAVIO.Enum;
using DORDAVIO.Model;
using DORDAVIO.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReporteDanosPorSectorNICPage : ContentPage
    {
        ReporteDanoPorSectorNICViewModel rdpsvm;

        public ReporteDanosPorSectorNICPage()
        {
            InitializeComponent();
            rdpsvm = new ReporteDanoPorSectorNICViewModel();
            BindingContext = rdpsvm;

            rdpsvm.IsRunning = true;

            if (Device.RuntimePlatform != Device.iOS)
                NavigationPage.SetHasNavigationBar(this, false);
            else
                Title = string.Empty;
        }

        public void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Expects the sender to be a Picker whose selected item is a NicFavorito.
            NicFavorito f = (NicFavorito)((Picker)sender).SelectedItem;
            this.rdpsvm.NIC = f.nic;
            App.NicReporte = f.nic;
            App.OrigenDano = OrigenDano.SECTOR.ToString();
            // Keeps the stored affected-NIC address unless it holds the "NoExisteDireccion"
            // marker, in which case the chosen favorite's own direccion is used.
            App.DireccionReporte = (App.DireccionNicAfectado != "NoExisteDireccion") ? App.DireccionNicAfectado : f.direccion;
        }

        private void OnTapGestureRecognizerTappedFacebook(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlFacebook));
        }

        private void OnTapGestureRecognizerTappedTwitter(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlTwitter));
        }
    }
}
