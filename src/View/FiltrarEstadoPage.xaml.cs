/*
 * Shows the document states from App.EstadosDocumento in a popup. Tapping one closes the popup,
 * stores the chosen state on the shared invoice-list view model, and reruns its filter from page
 * one. Cancel only closes the popup.
 */
using DORDAVIO.ViewModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FiltrarEstadoPage : PopupPage
    {
        private ListadoFacturasViewModel LFVM;
        public FiltrarEstadoPage(ListadoFacturasViewModel lfVM)
        {
            InitializeComponent();
            this.LFVM = lfVM;
            this.EstadoDocumento.ItemsSource = App.EstadosDocumento;
        }

        public async void Cancelar(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void EstadoDocumento_Tapped(object sender, ItemTappedEventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
            // The cast throws InvalidCastException if a tapped item is not a
            // Model.EstadoDocumento.
            Model.EstadoDocumento f = (Model.EstadoDocumento)e.Item;
            LFVM.EstadoDocumento = f;
            LFVM.IsRunning = true;
            // Paging restarts at 1 before the filter runs, so results for the new state are read
            // from their first page.
            LFVM.Pagina = 1;
            LFVM.FiltrarFacturasPoliza();
        }
    }
}
