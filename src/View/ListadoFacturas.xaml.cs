/*
 * Code-behind for a page that lists invoices through a ListadoFacturasViewModel, which is both its
 * binding context and the object handed to every popup it opens, so filters chosen in a popup act
 * on the same list. Picker changes reset paging to page 1 and rerun FiltrarFacturasPoliza.
 * Selection switches enable or dim the group and ungroup buttons. A detail tap opens a web page in
 * the browser. Leaving the page can reset app-wide policy filters.
 */
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.ViewModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListadoFacturas : ContentPage
    {
        /// <summary>
        /// Tracks whether the conventions panel is slid up, so each tap toggles between the two
        /// positions.
        /// </summary>
        public bool ConvencionesVisibles = false;
        private string token = "";
        private string url = "";
        public double tamanoOriginal;
        public ListadoFacturasViewModel ListadoFacturasVM;
        ApiService apiService;

        public ListadoFacturas()
        {
            InitializeComponent();
            apiService = new ApiService();
            ListadoFacturasVM = new ListadoFacturasViewModel();
            BindingContext = ListadoFacturasVM;
            // ItemsSource is set before SelectedIndex so that index 2, the third state, exists to
            // be preselected; the list needs at least three entries.
            EstadoDocumentoPicker.ItemsSource = App.EstadosDocumento;
            EstadoDocumentoPicker.SelectedIndex = 2;

            // Other platforms hide the navigation bar; iOS keeps it but with an empty title.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = String.Empty;
            }

        }

        protected override void OnAppearing()
        {            
            base.OnAppearing();
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (ConvencionesVisibles == true)
            {
                tamanoOriginal = this.ConvencionesPanel.TranslationY;
                ConvencionesVisibles = false;
                textoConvenciones.Text = "Mostrar convenciones";
                // Translating back to Y 0 returns the panel to its resting place.
                await ConvencionesPanel.TranslateTo(0, 0, 250, Easing.SinIn);
            }
            else
            {
                ConvencionesVisibles = true;
                textoConvenciones.Text = "Ocultar convenciones";
                // Slides the panel up by 90% of its height; for a height of 200 it moves to -180.
                await ConvencionesPanel.TranslateTo(0, -ConvencionesPanel.Height * 0.9, 250, Easing.SinIn);
            }
        }

        private void PickerEstadoDocumento_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Paging restarts at page 1 so the new state is not filtered from a page number left
            // over from the previous state.
            ListadoFacturasVM.IsRunning = true;
            ListadoFacturasVM.Pagina = 1;
            ListadoFacturasVM.FiltrarFacturasPoliza();
        }

        private void PickerRegistros_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The page size is set when the page binds, before the state picker has its state:
            // the list loads once, when that state is chosen.
            if (ListadoFacturasVM.EstadoDocumento == null)
                return;
            ListadoFacturasVM.IsRunning = true;
            ListadoFacturasVM.Pagina = 1;
            ListadoFacturasVM.FiltrarFacturasPoliza();
            ListadoFacturasVM.IsRunning = false;
        }

        private async void VerDetalle_Tapped(object sender, EventArgs e)
        {
            // A non-empty token selects the external login URL with the JWT as a query value. An
            // empty token falls back to a route built from NIC, name, email and phone, split by
            // "//" and "/" segments.
            token = await apiService.UserValidateWebPago(App.CorreoElectronico);
            if (!string.IsNullOrEmpty(token))
            {
                url = AppConfiguration.ApiHostMitevik + "DesktopModules/Gateway.AppMobileExterno/LoginExterno.aspx?tokenJWT=" + token;
            }
            else
            {
                url = AppConfiguration.ApiHostMitevik + "AppMobileExterno#/List/" + App.NIC +
                   "//" + App.Nombre +
                   "//" + App.CorreoElectronico +
                   "/" + App.NumeroCelular + "//";
            }

            Device.OpenUri(new Uri(url));
            ListadoFacturasVM.IsRunning = false;
        }

        private void SwSeleccionarFactura(object sender, ToggledEventArgs e)
        {
            // Grouping needs at least two selected invoices; otherwise the button is disabled and
            // dimmed to 0.3 opacity.
            if (ListadoFacturasVM.Facturas.Where(f => f.Seleccionado == true).Count() >= 2)
            {
                btAgrupar.IsEnabled = true;
                btAgrupar.Opacity = 1;
            }
            else
            {
                btAgrupar.IsEnabled = false;
                btAgrupar.Opacity = 0.3;
            }

            // Ungrouping is offered once any selected invoice has TipoDocumento "CA".
            if (ListadoFacturasVM.Facturas.Where(f => f.Seleccionado == true && f.TipoDocumento == "CA").Count() >= 1)
            {
                btDesagrupar.IsEnabled = true;
                btDesagrupar.Opacity = 1;
            }
            else
            {
                btDesagrupar.IsEnabled = false;
                btDesagrupar.Opacity = 0.3;
            }
        }

        async void BtSeleccionarPoliza(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new SeleccionarPolizaPage(ListadoFacturasVM));
        }

        public bool _canClose = false;
        /// <summary>
        /// Returning true marks the back press as handled, so the default back action is skipped
        /// and the page pops itself through ShowExitDialog.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ShowExitDialog();
            return _canClose = true;            
        }
        async void ShowExitDialog()
        {
            await Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            // Shared favourites and policy filters are reset only when the last page on the
            // navigation stack is this one; otherwise they are kept.
            if (Navigation.NavigationStack.Last() == this)
            {
                _canClose = true;
                App.ListaFavoritos2.Clear();
                App.Polizas = "Todas";
                App.PolizasStr = "(Todas)";
            }
            base.OnDisappearing();
        }

        async void TapGestureRecognizer_FiltEsta(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new FiltrarEstadoPage(ListadoFacturasVM));
        }

        /// <summary>
        /// Focusing the entry opens the same state-filter popup as the tap gesture, so the entry
        /// acts as a trigger for the popup.
        /// </summary>
        async void Entry_Focused(object sender, FocusEventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new FiltrarEstadoPage(ListadoFacturasVM));
        }
    }
}
