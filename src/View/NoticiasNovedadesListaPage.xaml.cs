/*
 * Lists news in a page bound to a new view model; the navigation bar is hidden on every platform
 * but iOS, where only the title is cleared. Back presses return to the root page while the app's
 * menu counter exceeds one.
 */
using DORDAVIO.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View

{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoticiasNovedadesListaPage : ContentPage

    {
        NoticiasNovedadesListaViewModel nnlVm;
        public NoticiasNovedadesListaPage()

        {
            InitializeComponent();

            nnlVm = new NoticiasNovedadesListaViewModel();
            BindingContext = nnlVm;

            if (Device.RuntimePlatform != "iOS")
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = string.Empty;
            }
        }
        protected override bool OnBackButtonPressed()
        {
            if (App.ContadorMenuHamburguesa > 1)
            {
                Navigation.PopToRootAsync();
                // Returning true marks the back press as handled, so the default back navigation
                // does not also run.
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }
    }
}
