/*
 * Shows one saving tip by binding the page to the given ConsejoAhorro; outside iOS the navigation
 * bar is hidden, and on iOS it stays with an empty title.
 */
using DORDAVIO.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    /// <summary>
    /// One saving tip: its image, description and observation.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DescripcionPage : ContentPage
    {
        public DescripcionPage(ConsejoAhorro consejo)
        {
            InitializeComponent();
            BindingContext = consejo;
            if (Device.RuntimePlatform != Device.iOS)
                NavigationPage.SetHasNavigationBar(this, false);
            else
                Title = string.Empty;
        }
    }
}
