/*
 * Asks for an optional voluntary contribution before paying invoices. The switch shows or hides
 * the amount entry, and keystrokes are filtered to digits. The next button writes the amount and
 * switch state into static App fields, then calls the view model's PagarConAporte and closes.
 * Cancel clears those fields instead.
 */
using DORDAVIO.ViewModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmarApoyoVoluntarioPopUp : PopupPage
    {
        ListadoFacturasViewModel vm;
        /// <summary>
        /// The view model is set as BindingContext before InitializeComponent and kept so the next
        /// button can start payment.
        /// </summary>
        public ConfirmarApoyoVoluntarioPopUp(ListadoFacturasViewModel viewmodel)
        {
            vm = viewmodel;
            this.BindingContext = vm;
            InitializeComponent();
        }

        async void ClosePopUp_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// With the switch on, an empty entry or any amount under 1000 shows an alert and keeps the
        /// popup open. For example, "500" is rejected but "1500" is stored.
        /// </summary>
        async void Siguiente_Clicked(System.Object sender, System.EventArgs e)
        {
            decimal valor = string.IsNullOrEmpty(cantidad.Text) ? 0 : Decimal.Parse(cantidad.Text);
            if (valor < 1000 || string.IsNullOrEmpty(cantidad.Text))
            {
                if (SwitchAporte.IsToggled == true)
                {
                    await DisplayAlert("Información", "El valor ingresado debe ser mínimo de $1000.", "Ok");
                }
                else
                {
                    // With the switch off, an empty entry becomes "0" so Decimal.Parse succeeds.
                    if (string.IsNullOrEmpty(cantidad.Text))
                    {
                        cantidad.Text = "0";
                    }
                    App.ValorAporte = Decimal.Parse(cantidad.Text);
                    App.AporteVoluntario = SwitchAporte.IsToggled;
                    vm.PagarConAporte();
                    await PopupNavigation.Instance.PopAsync(true);

                }
            }
            else
            {
                App.ValorAporte = Decimal.Parse(cantidad.Text);
                App.AporteVoluntario = SwitchAporte.IsToggled;
                vm.PagarConAporte();
                await PopupNavigation.Instance.PopAsync(true);
            }
        }
        async void Cancelar_Clicked(System.Object sender, System.EventArgs e)
        {
            // Resets both App fields and closes without calling PagarConAporte.
            App.ValorAporte = 0;
            App.AporteVoluntario = false;
            await PopupNavigation.Instance.PopAsync(true);
        }

        void Valor_Cambiado(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                // A non-digit character, or the text "00", drops the entry's last character. For
                // example, "12a" becomes "12", and setting Text fires this handler again.
                if (!e.NewTextValue.ToCharArray().All(x => Char.IsDigit(x)) || e.NewTextValue == "00")
                {
                    string texto = this.cantidad.Text;
                    texto = texto.Remove(texto.Length - 1);
                    this.cantidad.Text = texto;
                }
                Decimal.TryParse(e.NewTextValue, out Decimal valor);
            }

        }

        void Cambiado(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            // Hiding the entry does not clear its text.
            if (e.Value == true)
            {
                cantidad.IsVisible = true;
            }
            else
            {
                cantidad.IsVisible = false;

            }
        }
    }
}
