/*
 * Hosts the app's master-detail shell and uses a popup page in place of the built-in master pane.
 * Whenever the presented state changes, a popup is pushed if the shared view model holds none. On
 * appearing, the page publishes its detail navigator and itself through static App fields, then
 * hides the native master pane and its swipe gesture.
 */
using DORDAVIO.Services;
using DORDAVIO.ViewModel;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GarmeRoMasterDetailPage : MasterDetailPage
    {
        private NavigationService navigationService;
        private MainViewModel mainViewModel;

        public GarmeRoMasterDetailPage()
        {
            InitializeComponent();

            navigationService = new NavigationService();
            mainViewModel = MainViewModel.GetInstance();

            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(Navigator, false);
            }
            IsPresentedChanged += ShowPopupMenu;
        }

        private async void ShowPopupMenu(object sender, EventArgs args)
        {
            // The popup is created and pushed only while the shared view model's slot is null, so
            // repeated toggles don't stack popups. Once the slot is set, later toggles push
            // nothing until it is reset to null.
            if (mainViewModel.MasterDetailPageMasterPopupPage == null)
            {
                mainViewModel.MasterDetailPageMasterPopupPage = new GarmeRoMasterDetailPageMasterPopupPage();
                await PopupNavigation.Instance.PushAsync(mainViewModel.MasterDetailPageMasterPopupPage);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            App.Navigator = Navigator;

            //definimos la referencia al objeto MasterDetailPage en App.Xaml.cs estatico
            App.Master = this;

            //se deshabilita el gesto para mostrar el menú master en el iPhone y iPad y se oculta el menú master
            IsGestureEnabled = false;
            Master.IsVisible = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
