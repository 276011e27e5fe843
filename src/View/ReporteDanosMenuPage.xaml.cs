/*
 * Menu page for damage reports: it binds a new ReporteDanosViewModel, and tapping a list item
 * pushes either the report form or the reports list. Each target page is cached and reused unless
 * its _canClose flag is set, in which case a fresh page is built. The view model's IsOpen flag
 * gates taps during navigation.
 */
using DORDAVIO.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReporteDanosMenuPage : ContentPage
    {
        ReporteDanosViewModel rdvm;
        FormularioReporteDano _FormularioReporteDano;
        MisReportesPage _MisReportesPage;

        public ReporteDanosMenuPage()
        {
            InitializeComponent();

            rdvm = new ReporteDanosViewModel();
            BindingContext = rdvm;

            // Off iOS the navigation bar is hidden; on iOS it stays but shows no title.
            if (Device.RuntimePlatform != Device.iOS)
                NavigationPage.SetHasNavigationBar(this, false);
            else
                Title = string.Empty;
        }

        private async void MenuItemTapped(object sender, ItemTappedEventArgs e)
        {
            // IsOpen is cleared before the awaited push and restored after it, so taps arriving
            // while a push is in progress are ignored.
            if (rdvm.IsOpen)
            {
                rdvm.IsOpen = false;
                // Only an item whose text is exactly "Reporte de daños" opens the form; any other
                // item opens MisReportesPage.
                if (((Model.ReporteDanoMenuItem)e.Item).texto == "Reporte de daños")
                {
                    // The shared form view model is created only when absent.
                    if (MainViewModel.GetInstance().FormularioReporteDanos == null)
                        MainViewModel.GetInstance().FormularioReporteDanos = new FormularioReporteDanosViewModel();
                    if (_FormularioReporteDano == null)
                        _FormularioReporteDano = new FormularioReporteDano();
                    if (_FormularioReporteDano._canClose)
                        _FormularioReporteDano = new FormularioReporteDano();
                    await Navigation.PushAsync(_FormularioReporteDano);
                }
                else
                {
                    if (_MisReportesPage == null)
                        _MisReportesPage = new MisReportesPage();
                    if (_MisReportesPage._canClose)
                        _MisReportesPage = new MisReportesPage();
                    await Navigation.PushAsync(_MisReportesPage);
                }
                rdvm.IsOpen = true;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Above one, back pops to the root without awaiting, and returning true consumes the
            // press.
            if (App.ContadorMenuHamburguesa > 1)
            {
                Navigation.PopToRootAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }

        private void OnTapGestureRecognizerTappedFacebook(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlFacebook));
        }

        void OnTapGestureRecognizerTappedTwitter(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlTwitter));
        }
    }
}
