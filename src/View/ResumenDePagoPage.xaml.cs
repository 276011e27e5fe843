/*
 * Shows a payment summary: the constructor creates a view model from the given payment reference
 * and binds it to the page, and a button click pops the page off the navigation stack.
 */
using DORDAVIO.Services;
using DORDAVIO.ViewModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.FirebasePushNotification;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using DORDAVIO.View;
using DORDAVIO.Converters;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResumenDePagoPage : ContentPage
    {       
        ResumenDePagoViewModel ResumenDePagoVM;
        public ResumenDePagoPage(string referenciaPago)
        {   
            InitializeComponent();

            // Outside iOS the navigation bar is hidden; on iOS it stays visible with an empty
            // title.
            if (Device.RuntimePlatform != "iOS") {

                NavigationPage.SetHasNavigationBar(this, false);

            }else{

                this.Title = string.Empty;
            }


            ResumenDePagoVM = new ResumenDePagoViewModel(referenciaPago);
            BindingContext = ResumenDePagoVM;

        }
      
        private void Button_Clicked(object sender, EventArgs e)
        {
            // The pop is not awaited, so this handler returns before the navigation finishes.
            Navigation.PopAsync();
        }
    }
}
