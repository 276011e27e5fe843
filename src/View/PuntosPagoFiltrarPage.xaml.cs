/*
 * Binds a filter page to the view model of a payment-and-service-points page and keeps a reference
 * to that page. The navigation bar is hidden except on iOS.
 */
using DORDAVIO.Model;
using DORDAVIO.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PuntosPagoFiltrarPage : ContentPage
    {
        PuntosPagoYAtencionPage puntosPagoYAtencionPage;
        public PuntosPagoFiltrarPage(object page,object viewmodel)
        {
            InitializeComponent();           

          
            // The check matches the view model's full type name, so any other type leaves
            // BindingContext unset.
            if (viewmodel.GetType().ToString()==("DORDAVIO.ViewModel.PuntosPagoYAtencionViewModel"))
            {
                BindingContext = viewmodel as PuntosPagoYAtencionViewModel;
                // The `as` cast leaves the field null if the page is not a
                // PuntosPagoYAtencionPage.
                puntosPagoYAtencionPage = page as PuntosPagoYAtencionPage;
            }       

            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);                
            }
            else
            {
                // On iOS the bar stays visible, and an empty title shows no heading text.
                Title = string.Empty;
            }
            
        }
    }

}
