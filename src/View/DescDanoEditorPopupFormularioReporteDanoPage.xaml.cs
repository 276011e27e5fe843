/*
 * Popup editor for a damage description: it loads the view model's current text into the editor,
 * writes the edited text back when accepted, and closes without changes when cancelled.
 */
using DORDAVIO.Model;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DescDanoEditorPopupFormularioReporteDanoPage : PopupPage
    {
        /// <summary>
        /// Set only by the constructor that takes a view model; the accept handler writes the
        /// edited text into it.
        /// </summary>
        DORDAVIO.ViewModel.FormularioReporteDanosViewModel FormularioReporteDanosViewModelOk;
        public DescDanoEditorPopupFormularioReporteDanoPage()
        {
            InitializeComponent();
        }

        public DescDanoEditorPopupFormularioReporteDanoPage(DORDAVIO.ViewModel.FormularioReporteDanosViewModel formularioReporteDanosViewModel)
        {
            InitializeComponent();
            FormularioReporteDanosViewModelOk = formularioReporteDanosViewModel;
            // Prefills the editor so the user edits the existing description rather than starting
            // empty.
            ComentariosEditor.Text = FormularioReporteDanosViewModelOk.DescDano;
        }
        async void BtnAceptar(object sender, EventArgs e)
        {
            // The view model is changed only here, so cancelling leaves its description as it was.
            FormularioReporteDanosViewModelOk.DescDano = ComentariosEditor.Text;
            await PopupNavigation.Instance.PopAsync();
        }

        async void BtnCancelar(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        private void ComentariosEditor_Focused(object sender, FocusEventArgs e)
        {

        }
    }
}
