/*
 * Shows a popup whose label text is built once in the constructor; the close button removes the
 * topmost popup, with animation, through the shared popup navigation stack.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AutorizacionTerminosPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public AutorizacionTerminosPage()
        {
            InitializeComponent();

            var mensaje = new StringBuilder();
            mensaje.Append("Texto por definir.\n\n");

            LblTerminos.Text = mensaje.ToString();
        }

        private async void BtnCerrar_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
