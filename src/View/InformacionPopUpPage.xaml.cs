/*
 * Code-behind for a popup page whose close handler stores a true "MostrarDenuevo" preference when
 * the switch is on, then closes the topmost popup.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformacionPopUpPage : PopupPage
    {
        public InformacionPopUpPage()
        {
            InitializeComponent();
        }

        void Cerrar_Clicked(System.Object sender, System.EventArgs e)
        {
            // Nothing is written when the switch is off, so any true value saved earlier stays in
            // place.
            if(SwitchMostrar.IsToggled)
            {
                Preferences.Set("MostrarDenuevo", true);
            }
            PopupNavigation.Instance.PopAsync();
        }
    }
}
