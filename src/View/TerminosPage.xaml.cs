/*
 * Shows a popup where the user toggles consent, stored in the app-wide App.AceptaTermino flag,
 * beside a web view that renders two consent statements as justified HTML. The constructor copies
 * the flag into the toggle, and BtnCerrar_Clicked writes the toggle back and closes the popup, so
 * closing it any other way leaves the flag unchanged.
 */
namespace DORDAVIO.View {
    using System;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TerminosPage : PopupPage {
        public TerminosPage() {
            this.InitializeComponent();
            this.AceptTerminos.IsToggled = App.AceptaTermino;
            var email = "El usuario acepta recibir una copia digital de su factura a su correo electr\u00F3nico.";
            var Direccion = "El usuario acepta recibir comunicaciones a su correo electr\u00F3nico o tel\u00E9fono por parte de Servicios Ejemplo.";
            this.webView.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.webView.VerticalOptions = LayoutOptions.FillAndExpand;
            
            var fuente = ".SF UI Text";
            
            this.webView.Source = new HtmlWebViewSource {
                Html = "<html>" +
                "<body  style=\"text-align: justify;font-family: \'" + fuente + "\'\">" +
                    $"<p>{email}</p>" +
                       $"<p>{Direccion}</p>" +
                    "</body>" +
                        "</html>"
                
                };
            this.webViewLayout.Children.Add(this.webView);
        }
        
        public async void BtnCerrar_Clicked(object sender, EventArgs e) {
            // Save the choice before popping, so the shared flag already holds it once the popup
            // is gone.
            App.AceptaTermino = this.AceptTerminos.IsToggled;
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
