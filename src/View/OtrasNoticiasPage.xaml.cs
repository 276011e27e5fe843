/*
 * Shows a list bound to the page's own OtrasNoticiasViewModel, which loads its data through
 * GetNoticia each time the page appears. When the page leaves, either by the back button or by
 * disappearing while still on top of its stack, it clears the _OtrasNoticiasPage held by the
 * MainPageSingleton.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DORDAVIO.ViewModel;

namespace DORDAVIO.View
{
    /// <summary>
    /// The tips list; twin of BoletinesPrensaPage on OtrasNoticiasViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtrasNoticiasPage : ContentPage
    {
        OtrasNoticiasViewModel OtrasNoticiasVm;
        public OtrasNoticiasPage()
        {
            InitializeComponent();
            OtrasNoticiasVm = new OtrasNoticiasViewModel();
            BindingContext = OtrasNoticiasVm;
            if (Device.RuntimePlatform != Device.iOS)
                NavigationPage.SetHasNavigationBar(this, false);
            else
                Title = string.Empty;
        }

        protected override bool OnBackButtonPressed()
        {
            MainPageSingleton.GetInstance()._OtrasNoticiasPage = null;
            Navigation.PopAsync();
            // Returning true marks the back press as handled, so the platform does not pop the
            // page a second time; PopAsync above has already done it.
            return true;
        }

        protected override void OnDisappearing()
        {
            // Only a page that is leaving (still on top) frees the menu's cached page.
            if (Navigation.NavigationStack.Last() == this)
            {
                MainPageSingleton.GetInstance()._OtrasNoticiasPage = null;
            }

            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so coming back from a page pushed on top reloads the
            // list too.
            OtrasNoticiasVm.GetNoticia();
        }
    }
}
