/*
 * Popup for editing the description held by a shared view model: the editor is loaded from it,
 * accept copies the text back and closes, and cancel just closes.
 */
using DORDAVIO.ViewModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AseoDescPopupPage : PopupPage
    {
        AseoViewModel AseoVM;
        public AseoDescPopupPage(AseoViewModel aseoViewModel)
        {
            InitializeComponent();

            AseoVM = aseoViewModel;

            this.BindingContext = AseoVM;

            // The editor is filled directly rather than bound, so typing leaves the view model
            // untouched until accept.
            ComentariosEditor.Text = AseoVM.Descripcion;
        }

        private async void BtnAceptar(object sender, EventArgs e)
        {
            AseoVM.Descripcion = ComentariosEditor.Text;

            await PopupNavigation.Instance.PopAsync();
        }

        private async void BtnCancelar(object sender, EventArgs e)
        {
            // Edits in the editor are discarded.
            await PopupNavigation.Instance.PopAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
