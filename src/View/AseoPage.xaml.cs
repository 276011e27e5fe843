/*
 * Sets up a Xamarin.Forms page whose view model it creates itself and uses as the binding context.
 * It hides the navigation bar on every platform but iOS, where it clears the title instead. A
 * picker's chosen string is written to the view model's TipoSolicitud. The hardware back button
 * returns to the root page once App.ContadorMenuHamburguesa exceeds 1.
 */
using DORDAVIO.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AseoPage : ContentPage
    {
        /// <summary>
        /// The same instance is assigned to BindingContext, so the picker handler writes to the
        /// object the XAML bindings read.
        /// </summary>
        private AseoViewModel AseoVM;

        public AseoPage()
        {
            InitializeComponent();
            AseoVM = new AseoViewModel();
            BindingContext = AseoVM;
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = string.Empty;               
            }
        }      

        private void Entry_Focused(object sender, FocusEventArgs e)
        {
        }
        private void SelectedDirecPuntoRef(object sender, System.EventArgs e)
        {
         
        }
        private void SelectedPoliza(object sender, System.EventArgs e)
        {
        }

        private void OnSelectedIndexChanged(object sender, System.EventArgs e)
        {
            var picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;

            // SelectedIndex is -1 when nothing is chosen; a null or empty item also leaves
            // TipoSolicitud at its previous value.
            if (selectedIndex != -1)
            {
                var tipoSolicitud = (string)picker.ItemsSource[selectedIndex];
                if (!string.IsNullOrEmpty(tipoSolicitud))
                {
                    AseoVM.TipoSolicitud = tipoSolicitud;
                }
            }
        }

        private void EditorPopup(object sender, System.EventArgs e)
        {
        }

        protected override bool OnBackButtonPressed()
        {
            // With the counter at 2, the whole stack pops and returning true consumes the press;
            // at 1 or below the default back handling runs.
            if (App.ContadorMenuHamburguesa > 1)
            {
                Navigation.PopToRootAsync();
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }
    }
}
