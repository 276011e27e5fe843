/*
 * Payment-history page that binds a HistorialPagoViewModel, feeds it bank, status and date filters
 * from its pickers, and reloads the list through GetHistorial when the page appears and after a
 * bank, status or record-count change. The two date pickers move each other so the range stays six
 * months long, and also set the view model's minimum and maximum bounds. Bank filtering opens a
 * popup picker that works on the same view model instance.
 */
using System;
using System.Linq;
using DORDAVIO.Model;
using DORDAVIO.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HistorialPagoPage : ContentPage {
    /// <summary>
    /// One view model instance is shared by the bindings, the event handlers and the bank popup, so
    /// a filter set anywhere applies to the next GetHistorial call.
    /// </summary>
    public HistorialPagoViewModel hpvm;
    public bool _canClose;
    
    public HistorialPagoPage() {
            InitializeComponent();
            hpvm = new HistorialPagoViewModel();
            
            BindingContext = hpvm;
            // Non-iOS platforms hide the navigation bar, while iOS keeps the bar with an empty
            // title.
            if (Device.RuntimePlatform != "iOS")
                NavigationPage.SetHasNavigationBar(this, false);
            else
                Title = string.Empty;
            // The start date defaults to six months before today.
            DatePickerInicial.Date = DateTime.Today.AddMonths(-6);
        }
     protected override void OnAppearing()
        {
            base.OnAppearing();
            hpvm.GetHistorial();
        }
        void PickerBancoFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The type test skips null or non-Banco selections, so only a real bank's code becomes
            // the filter.
            if (((Picker)sender).SelectedItem is Banco)
            {
                string select = (((Picker)sender).SelectedItem as Banco).financialInstitutionCode;
                hpvm.BancoFilter = select;
                hpvm.GetHistorial();
            }
        }
        void PickerEstadoTransaccionFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (((Picker)sender).SelectedItem is EstadoTransaccion)
            {
                EstadoTransaccion select = ((Picker)sender).SelectedItem as EstadoTransaccion;
                if (select == null) return;
                hpvm.EstadoTransaccionFilter = select.Key;
                hpvm.GetHistorial();
            }
        }
        void PickerRegistros_SelectedIndexChanged(object sender, EventArgs e)
        {
            hpvm.GetHistorial();
        }
        void DatePicker_DateSelected_Inicio(object sender, DateChangedEventArgs e)
        {
            hpvm.FechaInicialFilter = e.NewDate;
            hpvm.FechaFinalMinima = e.NewDate;
            // Picking 1 January as the start moves the end to 1 July and makes 1 January the
            // earliest selectable end date.
            DatePickerFinal.Date = DatePickerInicial.Date.AddMonths(+6);
        }

        void DatePicker_DateSelected_Final(object sender, DateChangedEventArgs e)
        {
            hpvm.FechaFinalFilter = e.NewDate;
            hpvm.FechaInicialMaxima = e.NewDate;
            DatePickerInicial.Date = DatePickerFinal.Date.AddMonths(-6);
        }
        protected override bool OnBackButtonPressed()
        {
            ShowExitDialog();
            // Returning true consumes the hardware back press, and the page pops itself instead.
            return _canClose = true;
        }

        async void ShowExitDialog()
        {
            await Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            // The flag is set only when this page is still the top of the navigation stack.
            if (Navigation.NavigationStack.Last() == this)
                _canClose = true;

            base.OnDisappearing();
        }
        async void TapGestureRecognizer_FiltBanco(object sender, System.EventArgs e)
        {
            if ((hpvm.BancosFilter).Any())
            {
                PickerConf config = new PickerConf
                {
                    Title = "Filtrar bancos",
                    TitleColor = "ffffff",
                    TitleBackgroundColor = "#71b841",
                    DisplayName = "financialInstitutionName"
                };
                ControlPickerPage pickerPage = new ControlPickerPage(hpvm, config);
				// The underline stays darkened while the popup push is awaited, and it is
				// lightened again once the push completes.
				BvLinea.BackgroundColor= Color.FromHex("#767676");
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(pickerPage);
                BvLinea.BackgroundColor = Color.FromHex("#a7a7a7");
            }
            else
                await DisplayAlert("Mensaje", "No hay bancos disponibles, intente mas tardes.", "OK");
        }

        /// <summary>
        /// The underline darkens on focus, and the unfocus handler below restores the lighter
        /// color.
        /// </summary>
        void NomBanc_Focused(object sender, FocusEventArgs e)
        {
            BvLinea.BackgroundColor = Color.FromHex("#767676");
        }

         void NomBanc_Unfocused(object sender, FocusEventArgs e)
        {
            BvLinea.BackgroundColor = Color.FromHex("#a7a7a7");
        }
}
}
