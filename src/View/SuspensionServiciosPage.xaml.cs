using System;
using System.Linq;
using System.Net.NetworkInformation;
using DORDAVIO.ViewModel;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuspensionServiciosPage : ContentPage
    {
        private SuspensionServiciosViewModel SuspensionServiciosVM;
        
        /// <summary>
        /// Not read or set anywhere in this class.
        /// </summary>
        public bool _canClose = false;

        public SuspensionServiciosPage()
        {
            InitializeComponent();
            // Declaramos el View Model
            SuspensionServiciosVM = new SuspensionServiciosViewModel();

            // Cargamos los datos en el BindingContext, de esta forma podemos acceder en la vista a las propiedades del 
            // ViewModelenlazadas a la vista
            BindingContext = SuspensionServiciosVM;
            
            // On Android the bar is hidden because the MainPageTemplate control template supplies
            // the header; iOS keeps the bar but with an empty title.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else //Sistemas IOS
            {
                Title = string.Empty;
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the framework does not pop the page
        /// itself; the pop happens only through ShowExitDialog, which avoids a double pop.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Al presionar el boton fisico de atras android/ios marcamos la referencia de despliegue en null para que pueda volver a desplegarse
            if(MainPageSingleton.GetInstance()._SuspensionServiciosPage != null)
                MainPageSingleton.GetInstance()._SuspensionServiciosPage = null;
            
            ShowExitDialog();
            return true;
        }
        
        private async void ShowExitDialog()
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Clears the shared reference only when this page is still on top of the stack, so pushing
        /// another page over it keeps the reference set.
        /// </summary>
        protected override void OnDisappearing()
        {
            // Si la pagina desaparece por estar navegando marcamos la referencia de visualizacion a null
            if (this.Navigation.NavigationStack.Last() == this)
                if (MainPageSingleton.GetInstance()._SuspensionServiciosPage != null)
                    MainPageSingleton.GetInstance()._SuspensionServiciosPage = null;
            
            base.OnDisappearing();
        }
    }
}
