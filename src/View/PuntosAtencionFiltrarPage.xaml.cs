/*
 * Builds a compiled XAML page that binds to a passed PuntosAtencionViewModel and adjusts its
 * navigation bar by platform.
 */
using DORDAVIO.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PuntosAtencionFiltrarPage : ContentPage
    {
        public PuntosAtencionFiltrarPage()
        {
            InitializeComponent();
        }

        public PuntosAtencionFiltrarPage(Object page, Object viewmodel)
        {
            InitializeComponent();

            // Matches the exact runtime type name, so a subclass or any other type leaves
            // BindingContext unset.
            if (viewmodel.GetType().ToString() == "DORDAVIO.ViewModel.PuntosAtencionViewModel")
            {
                BindingContext = viewmodel as PuntosAtencionViewModel;
            }
            // Off iOS the navigation bar is hidden; on iOS the bar stays but shows an empty title.
            if (Device.RuntimePlatform != "iOS")
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = string.Empty;
            }
        }

    }
}
