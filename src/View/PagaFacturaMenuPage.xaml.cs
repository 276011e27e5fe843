/*
 * Menu page for paying invoices. Tapping a list item opens either the invoice list or the payment
 * history page, and the page kept in a field decides whether a repeated tap pushes another one. A
 * back press goes straight to the root page when a counter on App is above one. Two tap handlers
 * open the configured social links.
 */
using System;
using DORDAVIO.Model;
using DORDAVIO.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagaFacturaMenuPage : ContentPage
    {
        //Pages
        ListadoFacturas listadoFacturas;
        HistorialPagoPage historialPago;

        public PagaFacturaMenuPage()
        {
            InitializeComponent();
            BindingContext = new PagaFacturaMenuViewModel();
            //El título.
            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the title is cleared, while other platforms hide the navigation bar.
                Title = "";
            }
            else
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }

        }
        async void MenuItemTapped(object sender, ItemTappedEventArgs e)
        {
            var menuItem = (ReporteDanoMenuItem)e.Item;

            // Every item whose text is not "Mis facturas" opens the payment history.
            if (menuItem.texto == "Mis facturas")
            {
                if (listadoFacturas == null)
                {
                    listadoFacturas = new ListadoFacturas();
                    await Navigation.PushAsync(listadoFacturas);
                }
                // When the page already exists, a tap pushes a new instance only if that page's
                // _canClose is true. Otherwise the tap does nothing.
                if (listadoFacturas._canClose)
                {
                    listadoFacturas = new ListadoFacturas();
                    await Navigation.PushAsync(listadoFacturas);
                }
            }
            else
            {
                if (historialPago == null)
                {
                    historialPago = new HistorialPagoPage();
                    await Navigation.PushAsync(historialPago);
                }
                if (historialPago._canClose)
                {
                    historialPago = new HistorialPagoPage();
                    await Navigation.PushAsync(historialPago);
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (App.ContadorMenuHamburguesa > 1)
            {
                Navigation.PopToRootAsync();
                // Returning true marks the back press as handled, so the default single-page back
                // does not also run.
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }

        void OnTapGestureRecognizerTappedFacebook(object sender, System.EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlFacebook));
        }
        void OnTapGestureRecognizerTappedTwitter(object sender, System.EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlTwitter));
        }
    }
}
