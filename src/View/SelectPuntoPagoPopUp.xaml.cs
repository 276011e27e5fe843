/*
 * Code-behind for a Rg.Plugins popup page that builds its XAML content and binds it to the view
 * model the caller passes in.
 */
using DORDAVIO.ViewModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Plugin.Geolocator;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
    public partial class SelectPuntoPagoPopUp : PopupPage
    {
        public SelectPuntoPagoPopUp(PuntosPagoYAtencionViewModel ppvm)
        {
            InitializeComponent();
            BindingContext = ppvm;
        }
    }
}
