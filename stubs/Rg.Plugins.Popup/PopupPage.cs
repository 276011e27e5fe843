// Stand-in for the Rg.Plugins.Popup package: the popup page the app's popups derive from.
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public MoveAnimation Animation { get; set; }

        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        // The phone calls this when the user taps outside the popup.
        public void SendBackgroundClick()
        {
            if (CloseWhenBackgroundIsClicked)
                PopupNavigation.Instance.Quitar(this);
        }

        // A popup that doesn't take the back button leaves it to the phone, which closes it.
        protected override bool OnBackButtonPressed() => false;
    }
}
