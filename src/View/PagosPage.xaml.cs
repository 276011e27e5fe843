/*
 * Opens an external payments web page in the device browser and shows a busy indicator until it is
 * launched. The constructor builds the services and view model, binds the view model and sets it
 * running, then starts the token lookup. That lookup builds either a login URL carrying the token
 * or a fallback URL from the user's stored details, opens it, and clears the busy flag.
 */
using DORDAVIO.Services;
using DORDAVIO.ViewModel;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PagosPage : ContentPage
    {
        DataBaseService dataBaseService;
        ApiService apiService;
        PagosViewModel pagosVM;
        string token = "";
        string url = "";
        public PagosPage()
        {
            dataBaseService = new DataBaseService();
            apiService = new ApiService();
            pagosVM = new PagosViewModel();
            InitializeComponent();
            BindingContext = pagosVM;
            pagosVM.IsRunning = true;
            // This is async void, so the constructor returns before the URL is opened.
            ConsultarToken();
            
            if (Device.RuntimePlatform == "iOS")
            {
                Title = string.Empty;
            }
            else
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
        }

        private async void ConsultarToken()
        {
            token = await apiService.UserValidateWebPago(App.CorreoElectronico);
            if (!String.IsNullOrEmpty(token))
            {
                url = AppConfiguration.ApiHostMitevik + "DesktopModules/Gateway.AppMobileExterno/LoginExterno.aspx?tokenJWT=" + token;
            }
            else
            {
                // With an empty or null token, the user's details go into the address as path
                // segments.
                url = AppConfiguration.ApiHostMitevik + "AppMobileExterno#/List/" + App.NIC + "//" + App.Nombre + "//" + App.CorreoElectronico + "/" + App.NumeroCelular + "//";
            }
       
            Device.OpenUri(new Uri(url));
            pagosVM.IsRunning = false;
        }

        public void BrowserNavigated(object sender, WebNavigatingEventArgs e)
        {
            pagosVM.Apagar(false);
        }

        protected override bool OnBackButtonPressed()
        {
            // After more than one menu navigation, back returns to the root page instead of the
            // default handling.
            if (App.ContadorMenuHamburguesa > 1)
            {
                Navigation.PopToRootAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
