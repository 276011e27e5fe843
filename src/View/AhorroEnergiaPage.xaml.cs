/*
 * Builds a Xamarin.Forms page bound to an AhorroEnergiaViewModel, created either from a supplied
 * collection of ConsejoAhorro items or empty. Both constructors end the same way: the navigation
 * bar is hidden on every platform other than iOS, and on iOS the title is cleared instead.
 */
using DORDAVIO.Model;
using DORDAVIO.ViewModel;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CarouselView.FormsPlugin.Abstractions;

namespace DORDAVIO.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AhorroEnergiaPage : ContentPage
	{
        /// <summary>
        /// Same instance is assigned as BindingContext, so XAML bindings resolve against it.
        /// </summary>
        AhorroEnergiaViewModel AhorroVM;

        public AhorroEnergiaPage (ObservableCollection<ConsejoAhorro> consejos)
		{
			InitializeComponent ();
            AhorroVM = new AhorroEnergiaViewModel(consejos);
            BindingContext = AhorroVM;

            // Exact string comparison, so any platform name other than "iOS" hides the bar.
            if (Device.RuntimePlatform != "iOS")
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                // The iOS navigation bar stays visible but shows no title text.
                this.Title = string.Empty;
            }
        }

        public AhorroEnergiaPage()
        {
            InitializeComponent();
            AhorroVM = new AhorroEnergiaViewModel();
            BindingContext = AhorroVM;

            if (Device.RuntimePlatform != "iOS")
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                this.Title = string.Empty;
            }
        }
    }
}
