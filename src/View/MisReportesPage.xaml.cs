/*
 * Code-behind for a reports page that binds to a MisReportesViewModel created in its constructor.
 * Both picker handlers set the view model's page back to 1 and call FiltrarMisReportes to reload
 * the list. The hardware back button is intercepted and replaced by an explicit PopAsync.
 */
using System;
using System.Linq;
using DORDAVIO.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MisReportesPage : ContentPage
    {
        MisReportesViewModel MisReportesVM;
        bool controlFiltro;
        public bool _canClose;

        public MisReportesPage()
        {
            InitializeComponent();
            MisReportesVM = new MisReportesViewModel();
            BindingContext = MisReportesVM;

            // Only iOS keeps the navigation bar, with an empty title.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                this.Title = string.Empty;
            }
        }

        void PickerRegistros_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            // Raises the busy flag before filtering; the state picker handler does not.
            MisReportesVM.IsRunning = true;
            MisReportesVM.Pagina = 1;
            MisReportesVM.FiltrarMisReportes();
        }

        protected override bool OnBackButtonPressed()
        {
            ShowExitDialog();
            // Returning true marks the press as handled, so leaving goes through ShowExitDialog's
            // PopAsync.
            return _canClose = true;
        }

        async void ShowExitDialog()
        {
            await Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            // Sets _canClose only when this page is still on top of the stack.
            var currentPage = Navigation.NavigationStack.Last();
            if (currentPage == this)
            {
                _canClose = true;
            }

            base.OnDisappearing();
        }

        void PickerEstado_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            // A new state filter starts from page one.
            MisReportesVM.Pagina = 1;
            MisReportesVM.FiltrarMisReportes();
        }
    }
}
