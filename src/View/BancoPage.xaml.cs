/*
 * Hosts a payment web page in a WebView and watches its navigations for the confirmation route.
 * When that route appears, it confirms the payment reference stored on App through the API,
 * reports approved payments back, and then removes the top page from the app navigator's stack.
 * Both constructors set up the same state from either a payment response or a plain URL, and the
 * view model's IsRunning flag is set at the start of each navigation and cleared at its end.
 */
using DORDAVIO.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BancoPage : ContentPage
    {
        private Services.ApiService apiService;
        private BancoViewModel bvm;

        public BancoPage(Model.PagoResponse pagoRes)
		{
			InitializeComponent();
            bvm = new BancoViewModel();
            BindingContext = bvm;
            PaginaBanco.Source = pagoRes.BankUrl;

            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = String.Empty;
            }

            apiService = new Services.ApiService();
        }

        public BancoPage(string url)
        {
            InitializeComponent();
            bvm = new BancoViewModel();
            PaginaBanco.Source = url;
            BindingContext = bvm;

            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = String.Empty;
            }

            apiService = new Services.ApiService();
        }

        private async void PaginaBanco_Navigating(object sender, WebNavigatingEventArgs e)
        {
            var url = e.Url;
            bvm.IsRunning = true;

            // Only navigations whose URL contains the confirmation route start confirmation; every
            // other navigation just sets and then clears the running flag.
            if (url.Contains("/Confirmacion-Pago#/"))
            {
                var requestConfirmar = new Model.PagoConfirmRequest
                {
                    ReferenciaPago = App.ReferenciaPago,
                    Contrato = AppConfiguration.CONTRATO_JALVETEC
                };

                var confirmarPago = await apiService.ConfirmarPago(requestConfirmar);

                // The indicator is sent only when a response exists and its status string is
                // exactly "APROBADA"; any other status skips it but still removes the page.
                if (confirmarPago != null && confirmarPago.PaymentStatus == "APROBADA")
                {
                    await apiService.EnviarIndicadorPagoDesdeApp(confirmarPago.Transaccion.cd_Ticket, confirmarPago.Transaccion.ds_ConceptoGeneral);
                }

                // Removes the last entry of the navigator's stack, which is the page on top.
                App.Navigator.Navigation.RemovePage(App.Navigator.Navigation.NavigationStack[App.Navigator.Navigation.NavigationStack.Count - 1]);
            }
            bvm.IsRunning = false;
        }
    }
}
