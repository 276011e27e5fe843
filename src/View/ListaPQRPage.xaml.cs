/*
 * Shows a list of PQR records bound to a PQRViewModel, and hides the navigation bar except on iOS.
 * The add button opens the PQR form only when a connection is available. The back button pops this
 * page itself, and two handlers show the consulted record's reason text in a popup.
 */
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.ViewModel;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListaPQRPage : ContentPage
    {
        /// <summary>
        /// Exposed so the popup handlers below can read PQRConsultada from the same model the page
        /// binds to.
        /// </summary>
        public PQRViewModel vm;
        MessagingService messageService;

        public ListaPQRPage()
        {
            InitializeComponent();
            vm = new PQRViewModel();
            BindingContext = vm;
            messageService = new MessagingService();
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                this.Title = string.Empty;
            }
        }


        private async void Button_Clicked(object sender, EventArgs e)
        {
            // When offline, the user sees a message and the method returns before any navigation.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await messageService.ShowMessage("Conectividad", "Verifique su conexión a internet.");
                return;
            }
            await Navigation.PushAsync(new FormularioPQRPage());
        }

        public bool _canClose;

        protected override bool OnBackButtonPressed()
        {
            ShowExitDialog();
            // Returning true stops the default back handling, so the pop started by ShowExitDialog
            // is the only one.
            return _canClose = true;
        }

        /// <summary>
        /// The caller does not await this, so OnBackButtonPressed returns before the pop finishes.
        /// </summary>
        async void ShowExitDialog()
        {
            await Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            // The flag is set only when this page is still on top of the stack as it disappears.
            if (Navigation.NavigationStack.Last() == this)
            {
                _canClose = true;
            }
            base.OnDisappearing();
        }

        private async void ComentariosEditorPopup(object sender, EventArgs e)
        {
            string comentario = string.Empty;
            // When the reason text is null, no popup opens.
            if (vm.PQRConsultada.ds_MotivoPQR != null)
            {
                comentario = vm.PQRConsultada.ds_MotivoPQR;

                await PopupNavigation.Instance.PushAsync(new ComentariosEditorPopupViewPage("Comentarios", comentario));
            }
        }

        private async void ComentariosEditorPopupDs(object sender, EventArgs e)
        {
            string comentario = string.Empty;
            if (vm.PQRConsultada.ds_MotivoPQR != null)
            {
                comentario = vm.PQRConsultada.ds_MotivoPQR;

                await PopupNavigation.Instance.PushAsync(new ComentariosEditorPopupViewPage("Comentarios", comentario));
            }
        }
    }
}
