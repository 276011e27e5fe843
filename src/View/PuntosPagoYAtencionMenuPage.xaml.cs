/*
 * Menu page that gates entry to payment-point and service-point pages on getting a GPS fix.
 * Tapping an item sets the view model's busy flag, asks for the current position with a 3-second
 * timeout, and only then pushes the matching page. Each target page is cached in a field and
 * reused, unless it is missing or its _canClose flag is set. Any exception clears the busy flag
 * and shows a long alert asking for GPS permission.
 */
using System;
using DORDAVIO.Clases;
using DORDAVIO.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PuntosPagoYAtencionMenuPage : ContentPage
    {
        /// <summary>
        /// Cached between taps, so returning to the menu can push the same page instance again.
        /// </summary>
        PuntosPagoYAtencionPage puntosPagoYAtencion;
        PuntosAtencionPage puntosAtencion;      
        ViewModel.PuntoPagoYAtencionMenuViewModel pfmVm;


        public PuntosPagoYAtencionMenuPage()
        {
            InitializeComponent();
            pfmVm = new ViewModel.PuntoPagoYAtencionMenuViewModel();
            BindingContext = pfmVm;

            // On platforms other than iOS the navigation bar is hidden; on iOS it stays visible
            // with an empty title.
            if (Device.RuntimePlatform != Device.iOS)
                NavigationPage.SetHasNavigationBar(this, false);
            else
                Title = string.Empty;
        }

        private async void MenuItemTapped(Object sender, ItemTappedEventArgs e)
        {
            try
            {
                pfmVm.IsRunning = true;
                // The position is discarded; the call is only a check, since a timeout or denied
                // permission throws here and skips navigation.
                await Plugin.Geolocator.CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(3));
                GenericMenuItem item = (GenericMenuItem)e.Item;
                // Only this exact text opens the payment page; any other item opens the
                // service-points page.
                if (item.texto == "Puntos de pago")
                {
                    if (puntosPagoYAtencion == null)
                        puntosPagoYAtencion = new PuntosPagoYAtencionPage();
                        
                    // A page with _canClose set is replaced by a new instance rather than pushed
                    // again.
                    if (puntosPagoYAtencion._canClose)
                    {
                        puntosPagoYAtencion = new PuntosPagoYAtencionPage();
                    }

                    await Navigation.PushAsync(puntosPagoYAtencion);
                    pfmVm.IsRunning = false;
                }
                else
                {
                    item.IsRunning = true;
                    if (puntosAtencion == null)
                        puntosAtencion = new PuntosAtencionPage();

                    if (puntosAtencion._canClose)
                    {
                        puntosAtencion = new PuntosAtencionPage();
                    }

                    await Navigation.PushAsync(puntosAtencion);
                    pfmVm.IsRunning = false;
                }
            }
            catch (Exception m)
            {
                pfmVm.IsRunning = false;
                DependencyService.Get<IMessage>().LongAlert("Para acceder a los puntos de pago y atención es necesario otorgar los permisos del GPS de su teléfono.");

            }
        }       

        protected override bool OnBackButtonPressed()
        {
            // Above 1, back returns to the root page and returns true to consume the press; the
            // pop is not awaited.
            if (App.ContadorMenuHamburguesa > 1)
            {
                Navigation.PopToRootAsync();
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }

        
        void OnTapGestureRecognizerTappedFacebook(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlFacebook));
        }

        void OnTapGestureRecognizerTappedTwitter(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlTwitter));
        }
    }
}
