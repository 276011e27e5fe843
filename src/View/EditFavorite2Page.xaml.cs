using DORDAVIO.ViewModel;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    /// <summary>
    /// Popup that edits a favourite's alias; TusDatosViewModel holds the alias and both commands.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditFavorite2Page
    {
        public EditFavorite2Page(TusDatosViewModel tusDatosViewModel)
        {
            InitializeComponent();
            BindingContext = tusDatosViewModel;
        }
    }
}
