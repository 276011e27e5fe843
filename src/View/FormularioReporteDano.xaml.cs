/*
 * Runs a damage-report form page whose data lives in a view model kept on the MainViewModel
 * singleton, so it outlives the page. The constructor reuses that view model or creates one, then
 * sets the contact number. Picker handlers copy the user's choices into the view model, and a
 * choice with Nic "0" shows a free-text entry instead. OnDisappearing clears the shared view model
 * when the page is still last in the navigation stack, so a later visit starts with an empty form.
 */
using DORDAVIO.Model;
using DORDAVIO.ViewModel;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.InputKit.Shared.Controls;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormularioReporteDano : ContentPage
    {
        bool loaded;
        public FormularioReporteDanosViewModel Vm;
        public FileData filedata;
        bool IsTapped;
        public bool _canClose = false;
        public FormularioReporteDano()
        {
            InitializeComponent();
            // An existing instance is reused, keeping values already entered; a new one is made
            // only when none is set, for example after OnDisappearing cleared it.
            if (DORDAVIO.ViewModel.MainViewModel.GetInstance().FormularioReporteDanos == null)
            {
                DORDAVIO.ViewModel.MainViewModel.GetInstance().FormularioReporteDanos = new FormularioReporteDanosViewModel();
            }
            Vm = DORDAVIO.ViewModel.MainViewModel.GetInstance().FormularioReporteDanos;
            Vm.NumeroContacto = App.NumeroCelular;
            ctPoliza.IsVisible = false;
            ctDireccion.IsVisible = false;

            // Other platforms hide the navigation bar; iOS keeps it but with an empty title.
            if (Device.RuntimePlatform != Device.iOS) NavigationPage.SetHasNavigationBar(this, false);
            else
            {
                Title = string.Empty;
            }
        }

        public void OnSelectedIndexChanged(Object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;

            // Index -1 means nothing is selected, and an empty item is skipped, so in both cases
            // TipoDano keeps its previous value.
            if (selectedIndex != -1)
            {
                string strselectedItem = (string)picker.ItemsSource[selectedIndex];
                if (!string.IsNullOrEmpty(strselectedItem))
                {
                    Vm.TipoDano = strselectedItem;
                }
            }
        }

        public void OnSelectedIndexChangedHijas(Object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            Causa causaselectedItem = (Causa)picker.SelectedItem;
        }

        private void OnTapGestureRecognizerTappedFacebook(object sender, System.EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlFacebook));
        }

        private void OnTapGestureRecognizerTappedTwitter(object sender, System.EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlTwitter));
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the page closes only through the
        /// PopAsync in ShowExitDialog.
        /// </summary>
        protected override bool OnBackButtonPressed()
        { 
            ShowExitDialog();
            return _canClose = true;
        }

        async void ShowExitDialog()
        {
            await this.Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            if (Navigation.NavigationStack.Last() == this) { _canClose = true; DORDAVIO.ViewModel.MainViewModel.GetInstance().FormularioReporteDanos = null; }
            base.OnDisappearing();
        }

        async void EditorPopup(object sender, System.EventArgs e)
        {
            // IsTapped stops a quick second tap from pushing a second popup; it is reset once
            // PushAsync completes.
            if (!IsTapped)
            {
                IsTapped = true;
                await PopupNavigation.Instance.PushAsync(new DescDanoEditorPopupFormularioReporteDanoPage(Vm));
                IsTapped = false;
            }
        }

        void SelectedPoliza(Object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            var selectedItem = (ResponseFavorites2)picker.SelectedItem;
            // A Nic of "0" means the user types the policy, so the entry is shown empty and
            // Vm.Poliza is not set from the list.
            if (selectedItem.Nic == "0")
            {
                ctPoliza.IsVisible = true;
                ctPoliza.Text = string.Empty;
            }
            else
            {
                ctPoliza.IsVisible = false;
                Vm.Poliza = selectedItem.Nic;
            }
        }

        void SelectedDirecPuntoRef(Object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            var selectedItem = (ResponseFavorites)picker.SelectedItem;
            // A Nic of "0" or the Vm.sinDirec entry means the user must type the address. The
            // entry is shown empty and Vm.Direccion is not set from the list.
            if (selectedItem.Nic == "0" || selectedItem.Direccion == Vm.sinDirec)
            {
                ctDireccion.IsVisible = true;
                ctDireccion.Text = string.Empty;
            }
            else
            {
                ctDireccion.IsVisible = false;
                Vm.Direccion = selectedItem.Direccion;
            }

            // This selects the same position in the policy picker, so the address and policy lists
            // are expected to line up item for item.
            PikPolizas.SelectedIndex = picker.SelectedIndex;
        }

        void Entry_Focused(Object sender, FocusEventArgs e)
        {
            // Each time the address entry gains focus, the cursor goes back to the start of the
            // text.
            ctDireccion.CursorPosition = 0;
        }
    }
}
