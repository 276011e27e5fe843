using Rg.Plugins.Popup.Services;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    /// <summary>
    /// Clase que muestra el PopUp con los comentarios seleccionados
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComentariosEditorPopupViewPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Constructor de la clase ComentariosEditorPopupViewPage que inicializa sus componentes xaml
        /// </summary>
        public ComentariosEditorPopupViewPage()
        {
            // Leaves both labels without text.
            InitializeComponent();
        }

        /// <summary>
        /// Constructor de la clase ComentariosEditorPopupViewPage sobrecargado recibe el titulo y el cuerpo
        /// </summary>
        /// <param name="titulo"></param>
        /// <param name="cuerpo"></param>
        public ComentariosEditorPopupViewPage( string titulo, string cuerpo)
        {
            // The named Titulo and ComentariosEditor labels exist only after InitializeComponent,
            // so the texts must be assigned after it; a null cuerpo leaves the scrollable 100-unit
            // box empty.
            InitializeComponent();
            Titulo.Text = titulo;
            ComentariosEditor.Text = cuerpo;
        }

        /// <summary>
        /// Evento del  boton aceptar para cerrar el popup
        /// </summary>
        /// <param name="sender">Componente que lanza el evento</param>
        /// <param name="e">Evento</param>
        private async void BtnAceptar(System.Object sender, System.EventArgs e)
        {
            // Pops the topmost popup from the shared popup stack, which is this page only when
            // nothing else was pushed above it.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
