/*
 * Routes taps on a menu, whose items come from the bound PQRMenuViewModel, to form pages or a list
 * page. Each branch checks connectivity first and shows a message instead of navigating when
 * offline. Form pages are built fresh on every tap, while the list page is held in a field and
 * replaced only when its _canClose flag is set.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.ViewModel;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PQRMenuPage : ContentPage
    {
        PQRMenuViewModel PQRMenuVM;
        MessagingService messageService;
        FormularioPQR2Page formularioPQR;
        FormularioRecursoPQRPage formularioRecursoPQRPage;
        ListaPQRPage listaPQR;
        public PQRMenuPage()
        {
            InitializeComponent();
            PQRMenuVM = new PQRMenuViewModel();
            BindingContext = PQRMenuVM;
            messageService = new MessagingService();
            // Non-iOS platforms hide the navigation bar; iOS keeps the bar but with an empty
            // title.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = string.Empty;
            }
        }

        async void MenuItemTapped(Object sender, ItemTappedEventArgs e)
        {

            // The cast assumes each tapped item is a ReporteDanoMenuItem; any other type throws
            // InvalidCastException.
            ReporteDanoMenuItem escogido = (ReporteDanoMenuItem)e.Item;
            
            // Items are matched by display text, so renaming a label in the view model sends its
            // tap to the list-page branch.
            if (escogido.texto == "Radicación de PQR")
            {
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    await messageService.ShowMessage("Conectividad", "Verifique su conexión a internet.");
                    return;
                }
                formularioPQR = new FormularioPQR2Page();
                await Navigation.PushAsync(formularioPQR);
            }
            else if (escogido.texto == "Presentación de recursos")
            {
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    await messageService.ShowMessage("Conectividad", "Verifique su conexión a internet.");
                    return;
                }
                formularioRecursoPQRPage = new FormularioRecursoPQRPage();
                await Navigation.PushAsync(formularioRecursoPQRPage);
            }
            else
            {
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    await messageService.ShowMessage("Conectividad", "Verifique su conexión a internet.");
                    return;
                }
                // With no page yet, one is created and pushed; then, if that page has _canClose
                // set, a new one is pushed.
                if (listaPQR == null)
                {
                    listaPQR = new ListaPQRPage();
                    await Navigation.PushAsync(listaPQR);
                }
                if (listaPQR._canClose)
                {
                    listaPQR = new ListaPQRPage();
                    await Navigation.PushAsync(listaPQR);
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // A counter of 2 pops to the root and returns true, skipping default back handling; a
            // counter of 1 falls through to the base behavior.
            if (App.ContadorMenuHamburguesa > 1)
            {
                Navigation.PopToRootAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
