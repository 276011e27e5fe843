/*
 * Popup editor for the DescDenunciaFraude text of a shared DenunciaFraudeViewModel. The view-model
 * constructor copies the current text into ComentariosEditor. Accepting writes the edited text
 * back and closes the popup, while cancelling closes it and leaves the view model unchanged.
 */
using DORDAVIO.ViewModel;
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DescDenunciaFraudeEditorPopUpPage : PopupPage
    {
        /// <summary>
        /// Set only by the view-model constructor, and read back when the user accepts.
        /// </summary>
        DenunciaFraudeViewModel denunciaFraudeViewModelOk;
        public DescDenunciaFraudeEditorPopUpPage()
        {
            InitializeComponent();
        }

        public DescDenunciaFraudeEditorPopUpPage(DenunciaFraudeViewModel denunciaFraudeViewModel)
        {
            InitializeComponent();
            denunciaFraudeViewModelOk = denunciaFraudeViewModel;
            ComentariosEditor.Text = denunciaFraudeViewModelOk.DescDenunciaFraude;
        }

        async void BtnAceptar(object sender, EventArgs e)
        {
            denunciaFraudeViewModelOk.DescDenunciaFraude = ComentariosEditor.Text;
            // The edit is stored before the animated pop.
            await PopupNavigation.Instance.PopAsync(true);
        }

        async void BtnCancelar(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // At a width of 320 or less the label font drops to 16. Wider pages keep the size set
            // in the XAML.
            if (this.Width <= 320)
            {
                lblDescripcionFraude.FontSize = 16;
            }
        }
    }
}
