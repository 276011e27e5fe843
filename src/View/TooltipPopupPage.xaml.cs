/*
 * Shows the text passed to the constructor in a popup label and closes the top page of the popup
 * navigation stack when its close button is pressed.
 */
namespace DORDAVIO.View {
    using System;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TooltipPopupPage : PopupPage {
        
        public TooltipPopupPage(string texto) {
            this.InitializeComponent();
            this.TextoTooltip.Text = texto;
        }
        
        private async void BtnCerrar_Clicked(object sender, System.EventArgs e) {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
