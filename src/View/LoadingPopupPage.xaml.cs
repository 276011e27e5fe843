/*
 * Popup page from the Rg.Plugins.Popup library whose constructor only loads its compiled XAML
 * layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPopupPage : PopupPage
    {
        public LoadingPopupPage()
        {
            InitializeComponent();
        }
    }
}
