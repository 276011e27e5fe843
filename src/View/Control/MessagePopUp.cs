/*
 * Lays out a centred white card in code: a bold title, a grey message, then a green Aceptar
 * button.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace DORDAVIO.View.Control
{
    /// <summary>
    /// Popup that shows a title and a message; its button closes it.
    /// </summary>
    public class MessagePopUp : PopupPage
    {
        /// <summary>
        /// The parameters come message first, then title, the reverse of their order on screen.
        /// </summary>
        public MessagePopUp(string message, string title)
        {
            var aceptar = new Button { Text = "Aceptar", TextColor = Color.White, BackgroundColor = Color.FromHex("#71B841") };
            // The button pops the top page of the popup stack with animation, so it closes this
            // popup only while it is the topmost one.
            aceptar.Clicked += async (sender, e) => await PopupNavigation.Instance.PopAsync(true);
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 40),
                Padding = 15,
                BackgroundColor = Color.White,
                Children =
                {
                    new Label { Text = title, FontAttributes = FontAttributes.Bold, TextColor = Color.FromHex("#61C4D6"), HorizontalTextAlignment = TextAlignment.Center },
                    new Label { Text = message, TextColor = Color.FromHex("#767676") },
                    aceptar
                }
            };
        }
    }
}
