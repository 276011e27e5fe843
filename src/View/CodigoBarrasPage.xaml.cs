/*
 * Builds the page from XAML and binds it to a view model made from the given bill. It hides the
 * navigation bar on every platform except iOS, where it blanks the title instead.
 */
using DORDAVIO.Model;
using DORDAVIO.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    /// <summary>
    /// A bill's barcode, for paying it at a payment point.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodigoBarrasPage : ContentPage
    {
        public CodigoBarrasPage(Documento documento)
        {
            InitializeComponent();
            BindingContext = new CodigoBarrasViewModel(documento);
            if (Device.RuntimePlatform != Device.iOS)
                NavigationPage.SetHasNavigationBar(this, false);
            else
                Title = string.Empty;
        }
    }
}
