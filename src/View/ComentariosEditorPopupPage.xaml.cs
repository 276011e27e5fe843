/*
 * Lets the user edit a comments text for one of two form view models: a constructor copies the
 * view model's Comentarios into the editor, accept writes the editor text back and closes the
 * popup, and cancel just closes it.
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
    public partial class ComentariosEditorPopupPage : PopupPage
    {
        /// <summary>
        /// Each view-model constructor sets only one of these fields, and BtnAceptar checks
        /// FormularioPQRViewModelOk for null to choose the target.
        /// </summary>
        FormularioPQR2ViewModel FormularioPQR2ViewModelOk;
        FormularioPQRViewModel FormularioPQRViewModelOk;

        public ComentariosEditorPopupPage()
        {
            InitializeComponent();
        }

        public ComentariosEditorPopupPage(FormularioPQR2ViewModel formularioPQR2ViewModel)
        {
            InitializeComponent();
            this.FormularioPQR2ViewModelOk = formularioPQR2ViewModel;
            this.ComentariosEditor.Text = this.FormularioPQR2ViewModelOk.Comentarios;
        }

        // The legacy PQR form's description.
        public ComentariosEditorPopupPage(FormularioPQRViewModel formularioPQRViewModel)
        {
            InitializeComponent();
            this.FormularioPQRViewModelOk = formularioPQRViewModel;
            this.ComentariosEditor.Text = formularioPQRViewModel.Comentarios;
        }

        private async void BtnAceptar(object sender, EventArgs e)
        {
            if (FormularioPQRViewModelOk != null) FormularioPQRViewModelOk.Comentarios = this.ComentariosEditor.Text;
            else this.FormularioPQR2ViewModelOk.Comentarios = this.ComentariosEditor.Text;
            // The popup closes, with animation, only after the text is written back.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }

        private async void BtnCancelar(object sender, EventArgs e)
        {
            // Editor changes are discarded, because nothing is copied into the view model.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }  
    }
}
