using DORDAVIO.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcesoDePagoPage : ContentPage
    {
        /// <summary>
        /// Builds the page for one payment; the string is handed unchanged to the view model, which
        /// becomes the binding source for every label, picker and the pay command.
        /// </summary>
        public ProcesoDePagoPage(string objetoPago)
        {
            InitializeComponent();

            // Hides the navigation bar except on iOS, where it stays and only its title is
            // blanked.
            if (Device.RuntimePlatform != "iOS")
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {

                Title = string.Empty;
            }
            BindingContext = new ProcesoDePagoViewModel(objetoPago);
        }

        /// <summary>
        /// Leaves BindingContext unset, so bound labels and pickers stay empty and the pay button
        /// has no command.
        /// </summary>
        public ProcesoDePagoPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform != "iOS")
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {

                Title = string.Empty;
            }
        }


        /// <summary>
        /// Pops without awaiting, so the handler returns before the page leaves the stack.
        /// </summary>
        private void ButtonCancelar_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PopAsync();
        }
    }
}
