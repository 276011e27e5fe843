/*
 * Hosts a page bound to a new VerificacionTecnicaViewModel, adjusting navigation-bar chrome per
 * platform and routing hardware back presses through an animated pop while tracking a _canClose
 * flag.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DORDAVIO.ViewModel;
using System.Linq;
using Plugin.Connectivity;
using Plugin.InputKit.Shared.Controls;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerificacionTecnicaPage : ContentPage
    {
        VerificacionTecnicaViewModel VerificacionTecnicaVM;
        public bool _canClose;

        public VerificacionTecnicaPage()
        {
            InitializeComponent();
            VerificacionTecnicaVM = new VerificacionTecnicaViewModel();
            BindingContext = VerificacionTecnicaVM;

            // Hides the navigation bar on every platform except iOS, where the bar stays but shows
            // no title.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = string.Empty;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            ShowExitDialog();
            // Returning true marks the back press as handled, so the animated pop started without
            // awaiting in ShowExitDialog replaces the default navigation.
            return _canClose = true;
        }

        async void ShowExitDialog()
        {
            //En caso que lo cierre
            await this.Navigation.PopAsync(true);
        }
        protected override void OnDisappearing()
        {
            // Sets _canClose only when this page is still the top of the navigation stack as it
            // disappears.
            if (Navigation.NavigationStack.Last() == this)
            {
                _canClose = true;
            }

            base.OnDisappearing();
        }
    }
}
