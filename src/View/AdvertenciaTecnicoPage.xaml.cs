/*
 * A popup page built from compiled XAML, whose cancel button closes the topmost popup on the
 * Rg.Plugins popup stack.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvertenciaTecnicoPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public AdvertenciaTecnicoPage()
        {
            InitializeComponent();
        }

        #region OnBackButtonPressed
        /// <summary>
        /// Defers to the base class, so the back button keeps the default popup behaviour.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        #endregion

        private async void BotonCancelar_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Passing true animates the close; any exception is caught and ignored, leaving
                // the popup open.
                await PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception)
            {

            }
        }
    }
}
