/*
 * Code-behind for a PQR request form: it feeds user choices from pickers, a file picker, country
 * and city search boxes and a comments popup into the FormularioPQRViewModel that it creates and
 * sets as BindingContext. The view model is the shared state that every handler writes to. Picking
 * a request type reloads the concepts, and tapping a country clears the city and reloads the
 * cities. Leaving the page, by the back button or by the custom back action, always goes through a
 * yes/no confirmation before popping.
 */
using DORDAVIO.Behaviors;
using DORDAVIO.Clases;
using DORDAVIO.CustomRenderers;
using DORDAVIO.Model;
using Plugin.FilePicker.Abstractions;
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormularioPQRPage : ContentPage
    {
        /// <summary>
        /// Re-entry guard for BtnArchivoClickedAsync: set at the start of a pick and reset on every
        /// exit path (cancel, accepted file, rejected extension, exception), so a second tap while
        /// the picker is open is ignored.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Defaults to false, but the constructor sets it to true, so the confirmation action below
        /// is always assigned.
        /// </summary>
        public static readonly BindableProperty EnableBackButtonOverrideProperty = BindableProperty.Create(propertyName: "EnableBackButtonOverride", returnType: typeof(bool), declaringType: typeof(FormularioPQRPage), defaultValue: false);
        public Action CustomBackButtonAction { get; set; }
        public ViewModel.FormularioPQRViewModel formularioPQRViewModel;
        ComentariosPopup comentariosPopup;
        public FileData filedata;

        public bool EnableBackButtonOverride
        {
            get { return (bool)GetValue(EnableBackButtonOverrideProperty); }
            set { SetValue(EnableBackButtonOverrideProperty, value); }
        }

        /// <summary>
        /// Trimmed name of the last tapped country (and city below). When the entry text equals it,
        /// the TextChanged handlers hide the suggestion list instead of reopening it for the text
        /// the tap wrote back.
        /// </summary>
        private string paisSelec = "";
        private string ciudadSelec = "";

        public FormularioPQRPage()
        {
            InitializeComponent();
            EnableBackButtonOverride = true;

            if (EnableBackButtonOverride)
            {
                // Pops the page with animation only when the user answers "Si". Answering "No"
                // leaves the page in place.
                CustomBackButtonAction = async () =>
                {
                    var result = await DisplayAlert("Confirmación", "Esta seguro que desea cancelar el envío su PQR", "Si", "No");
                    if (result)
                    {
                        await Navigation.PopAsync(true);
                    }
                };
            }

            loaded = false;
            BtnArchivo.Clicked += new System.EventHandler(BtnArchivoClickedAsync);
            formularioPQRViewModel = new ViewModel.FormularioPQRViewModel();
            
            BindingContext = formularioPQRViewModel;

            PrivacidadLabel.Html = "<span style=\"color: black\">Autorizo el uso de mis datos para que me contacten y acepto los <span/>" +
                "<a href=\"\">términos del aviso de privacidad.</a>";

            // Only iOS keeps the navigation bar, and there it shows an empty title.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = string.Empty;
            }

            comentariosPopup = new ComentariosPopup();

            pkrTipoIdentificacion.ItemsSource = formularioPQRViewModel.TipoDeIdentificacion;
            pkrTipoIdentificacion.SelectedIndex = App.TipoDocumento;

            // The free-text concept entry stays hidden until the concept "Otro" is chosen.
            ctCd_Concepto.IsVisible = false;
        }



        /// <summary>
        /// Opens the platform file picker and copies the chosen file's bytes and name into the view
        /// model's FileToApi. The file is accepted only if its extension is one of seven listed
        /// types.
        /// </summary>
        private async void BtnArchivoClickedAsync(object sender, EventArgs e)
        {
            if (loaded == true)
            {
                return;
            }
            else
            {
                loaded = true;
            }
            try
            {
                filedata = await Plugin.FilePicker.CrossFilePicker.Current.PickFile();
                // No file came back: the view model gets an empty FileToApi and the name label is
                // hidden. Storage permission is then checked so that a denied status can be
                // explained to the user.
                if (filedata == null)
                {
                    formularioPQRViewModel.filedata = new FileToApi();
                    NombreArchivo.IsVisible = false;
                    loaded = false;
                    var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                    if (status == Plugin.Permissions.Abstractions.PermissionStatus.Denied)
                    {
                        await DisplayAlert("PQR", "Debe otorgar permisos de acceso a almacenamiento para que la aplicación acceda a la galería de su dispositivo.", "Ok");
                    }
                    return;
                }

                var filename = filedata.FileName;
                // Path.GetExtension keeps the leading dot; it is compared in lower case, so
                // "FOTO.JPG" is accepted and ".jpeg" is rejected.
                var extension = Path.GetExtension(filename).ToLower();
                // The single | operators evaluate every comparison, which gives the same result as
                // ||. Example: "informe.xlsx" passes and "notas.txt" goes to the alert branch.
                if (extension == ".pdf" | extension == ".doc" |  extension == ".docx" | extension == ".xls" | extension == ".xlsx" | extension == ".jpg" | extension == ".png")
                {
                    NombreArchivo.Text = filename;
                    NombreArchivo.IsVisible = true;
                    loaded = false;
                    // Creates the FileToApi only if none exists yet; otherwise the existing
                    // instance is overwritten with the new bytes and name.
                    if (formularioPQRViewModel.filedata == null)
                    {
                        formularioPQRViewModel.filedata = new FileToApi();
                        formularioPQRViewModel.filedata.DataArray = filedata.DataArray;
                        formularioPQRViewModel.filedata.FileName = filedata.FileName;
                    }
                    else
                    {
                        formularioPQRViewModel.filedata.DataArray = filedata.DataArray;
                        formularioPQRViewModel.filedata.FileName = filedata.FileName;
                    }
                }
                else
                {
                    await DisplayAlert("Extensión inválida", "La extensión del archivo no es válida.", "Ok");
                    // A rejected file clears only DataArray. FileName keeps whatever the previous
                    // accepted file set.
                    if (formularioPQRViewModel.filedata != null)
                        formularioPQRViewModel.filedata.DataArray = null;
                    NombreArchivo.IsVisible = false;
                    loaded = false;
                }
            }
            catch (Exception ex) 
            {
                loaded = false;
                await DisplayAlert("Error", ex.Message, "Ok");
            }
            
        }

        /// <summary>
        /// A new request type marks the concepts as not loaded and asks the view model for the
        /// concepts of that type. The type's id string must parse as an integer for int.Parse. The
        /// free-text concept entry is emptied and hidden.
        /// </summary>
        private void TipoSolicitud_SelectedIndexChanged(object sender, EventArgs e)
        {
            formularioPQRViewModel.ConceptoLoaded = false;
            var picker = sender as Picker;
            TipoSolicitud tipoSeleccionado = picker.SelectedItem as TipoSolicitud;
            formularioPQRViewModel.GetConceptos(int.Parse(tipoSeleccionado.id_TipoSolicitudPQR));
            ctCd_Concepto.Text = string.Empty;
            ctCd_Concepto.IsVisible = false;
        }


        private void ConceptoSolicitud_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            TipoConcepto conceptoSeleccionado = picker.SelectedItem as TipoConcepto;

            if (conceptoSeleccionado != null)
            {
                // Exact, case-sensitive match. For "Otro" only the concept id is stored and the
                // user types the concept text; any other concept is handed whole to
                // SetConceptoAEnviar.
                if (conceptoSeleccionado.nm_ConceptoPQR == "Otro")
                {
                    ctCd_Concepto.IsVisible = true;
                    formularioPQRViewModel.Id_Concepto = conceptoSeleccionado.id_ConceptoPQR;
                    ctCd_Concepto.Text = string.Empty;
                }
                else
                {
                    ctCd_Concepto.IsVisible = false;
                    formularioPQRViewModel.SetConceptoAEnviar(conceptoSeleccionado);
                }
            }
        }
        private void RegistradoPor_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            // The selected item is passed on as its ToString text, not as an object.
            String tipoUsuarioSeleccionado = picker.SelectedItem.ToString();
            
            formularioPQRViewModel.SetRegistradoPor(tipoUsuarioSeleccionado);
        }

        private void PkrTipoIdentificacion_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            var tipoIdentificacion = picker.SelectedItem as TipoIdentificacion;
            formularioPQRViewModel.SetTipoIdentificacion(tipoIdentificacion);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        #region BACK BUTTON 
        public bool _canClose = false;

        /// <summary>
        /// Returning true cancels the default back navigation. ShowExitDialog is not awaited, so
        /// the dialog's answer alone decides whether PopAsync runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ShowExitDialog();
            return _canClose = true;
        }

        private async void ShowExitDialog()
        {
            var result = await DisplayAlert("Confirmación", "Esta seguro que desea cancelar el envío su PQR", "Si", "No");

            if (result)
            {
                await Navigation.PopAsync();
            }
        }

        protected override void OnDisappearing()
        {
            // Marks the page closable when it disappears while still at the top of the navigation
            // stack.
            if (Navigation.NavigationStack.Last() == this)
                _canClose = true;
            base.OnDisappearing();
        }

        #endregion

        private async void ComentariosEditorPopup(object sender, EventArgs e)
        {
            // The popup gets the same view model instance, so comments edited there land in the
            // form's state.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new ComentariosEditorPopupPage(formularioPQRViewModel));
        }

        private void Pais_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (paisSelec == e.NewTextValue)
            {
                formularioPQRViewModel.ListaVisible = false;
            }
            else if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                formularioPQRViewModel.ListaVisible = true;
                // Case-insensitive substring filter: typing "col" matches "Colombia". The same
                // filter runs again below, and with zero matches the list is hidden even though it
                // was just shown.
                ListaPaises.ItemsSource = formularioPQRViewModel.Paises.Where(x => x.nm_Pais.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0);
                if (formularioPQRViewModel.Paises.Where(x => x.nm_Pais.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0).Count() == 0)
                    formularioPQRViewModel.ListaVisible = false;
            }
            else
            {
                formularioPQRViewModel.ListaVisible = false;
            }
        }

        private void ListaPaises_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var selectItem = (Pais)e.Item;
            // TrimEnd removes trailing spaces from the stored name, so the text comparison in
            // Pais_TextChanged matches what was written.
            formularioPQRViewModel.Pais = selectItem.nm_Pais.TrimEnd();
            paisSelec = selectItem.nm_Pais.TrimEnd();
            formularioPQRViewModel.ListaVisible = false;
            // Clearing the city text keeps a city from the previous country from staying on screen
            // before GetCiudades loads the list for the new country id.
            entryCiudad.Text = "";
            formularioPQRViewModel.GetCiudades(selectItem.id_Pais);
        }

        private void Ciudad_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ciudadSelec == e.NewTextValue)
            {
                formularioPQRViewModel.ListaVisibleCiudad = false;
            }
            else if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                formularioPQRViewModel.ListaVisibleCiudad = true;
                ListaCiudades.ItemsSource = formularioPQRViewModel.Ciudades.Where(x => x.nm_Ciudad.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0);
                if (formularioPQRViewModel.Ciudades.Where(x => x.nm_Ciudad.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0).Count() == 0)
                {
                    // If the typed text matches no city, the city id is reset to 0, so a
                    // previously tapped city no longer counts as selected. The country search has
                    // no such reset.
                    formularioPQRViewModel.idCiudad = 0;
                    formularioPQRViewModel.ListaVisibleCiudad = false;
                }
                    
            }
            else
            {
                formularioPQRViewModel.ListaVisibleCiudad = false;
            }
        }

        private void ListaCiudades_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var selectItem = (Ciudad)e.Item;
            formularioPQRViewModel.Ciudad = selectItem.nm_Ciudad.TrimEnd();
            ciudadSelec = selectItem.nm_Ciudad.TrimEnd();
            formularioPQRViewModel.ListaVisibleCiudad = false;
            // Only a tap on a suggestion sets a non-zero city id. Typing a name alone never does.
            formularioPQRViewModel.idCiudad = selectItem.id_Ciudad;
        }
    }
}
