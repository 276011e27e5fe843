/*
 * Builds a page whose view model is created once and set as its binding context, and reloads its
 * data through GetNoticia each time it appears. Leaving through the back button or disappearing
 * while it is the last page in the stack clears the singleton's reference to it.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DORDAVIO.ViewModel;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BoletinesPrensaPage : ContentPage
    {
        BoletinesPrensaViewModel BoletinesPrensaVm;
        public BoletinesPrensaPage()
        {
            InitializeComponent();
            BoletinesPrensaVm = new BoletinesPrensaViewModel();
            BindingContext = BoletinesPrensaVm;
            if (Device.RuntimePlatform != Device.iOS)
                NavigationPage.SetHasNavigationBar(this, false);
            else
                Title = string.Empty;
        }
         protected override bool OnBackButtonPressed()
         {
             MainPageSingleton.GetInstance()._BoletinesPrensaPage = null;
             ShowExitDialog();
             // Returning true marks the back press as handled, so the page is popped only by
             // ShowExitDialog and not a second time by default handling.
             return true;
         }
         private async void ShowExitDialog()
         {
            await Navigation.PopAsync();
         }

        protected override void OnDisappearing()
        {
            
            // The reference is cleared only while this page is the stack's last entry, so it is
            // kept when that check fails.
            if (Navigation.NavigationStack.Last() == this)
            {
                MainPageSingleton.GetInstance()._BoletinesPrensaPage = null;
            }

            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BoletinesPrensaVm.GetNoticia();
        }
    }
}
