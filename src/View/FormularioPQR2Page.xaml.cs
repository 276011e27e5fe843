using DORDAVIO.Clases;
using DORDAVIO.ViewModel;
using Plugin.FilePicker;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormularioPQR2Page : ContentPage
    {
        public FormularioPQR2ViewModel formularioPQR2ViewModel;
        
        private bool loaded = false; // Usado para consultar si ya cargó el selecionador de archivos.
        public Plugin.FilePicker.Abstractions.FileData filedata; // FileData = { byte[] DataArray, string FileName, string FilePath

        public FormularioPQR2Page ()
        {
            InitializeComponent ();

            // Inicializa comboBox tipo de solicitud de consentimiento.
            formularioPQR2ViewModel = new FormularioPQR2ViewModel();
            BindingContext = formularioPQR2ViewModel;

            BtnArchivo.Clicked += BtnArchivoClickedAsync; // Cuando se presione el botón cargar archivo.

            // Only iOS keeps the navigation bar, with an empty title; other platforms hide it.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = string.Empty;
            }
        }
        /// <summary>
        /// Together with the handler below, this makes the two notification options mutually
        /// exclusive; unchecking one never checks the other, so both may end up unchecked.
        /// </summary>
        void CheBoxNotiElec_CheckChanged(object sender, EventArgs e)
        {
            if (cheBoxNotiElec.IsChecked)
            {
                cheBoxNotiPers.IsChecked = false;
            }
        }
        void CheBoxNotiPers_CheckChanged(object sender, EventArgs e)
        {
            if (cheBoxNotiPers.IsChecked)
            {
                cheBoxNotiElec.IsChecked = false;
            }
        }       
        private async void ComentariosEditorPopup(object sender, EventArgs e)
        {
            // The background tap does not close the popup, so the description is only closed by
            // the popup's own controls.
            var page = new ComentariosEditorPopupPage(formularioPQR2ViewModel)
            {
                CloseWhenBackgroundIsClicked = false
            };
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(page);
        }
        private void PkrTipoIdentificacion_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the single attachment. The loaded flag makes a second tap return while the
        /// picker is open. It is cleared on every path, the catch included.
        /// </summary>
        private async void BtnArchivoClickedAsync(object sender, EventArgs e)
        {
            if (loaded) // Si usuario toca el botón para cargar archivo dos veces.
            {
                return;
            }
            loaded = true; // Usado para consultar si ya cargó el selecionador de archivos.

            try
            {
                filedata = await CrossFilePicker.Current.PickFile();

                if (filedata is null) // Si no selecciona archivo
                {
                    formularioPQR2ViewModel.filedata = new FileToApi();
                    NombreArchivo.IsVisible = false;
                    loaded = false; // Usado para consultar si ya cargó el selecionador de archivos.

                    // The permission is checked only after the picker returns nothing, since a
                    // denied storage permission shows up as a null pick rather than as an error.
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);// Valida si la aplicación tiene permisos de acceso a Almacenamiento.
                    if (status == PermissionStatus.Denied) 
                    {
                        await DisplayAlert("PQR", "Debe otorgar permisos de acceso a almacenamiento para que la aplicación acceda a la galería de su dispositivo.", "Ok");
                    }

                    return;
                }
                string file = filedata.FileName; // Obtiene el nombre del archivo.
                string extension = Path.GetExtension(file).ToLower(); // Para obtener la extensión del archivo.

                // Verifica si la extensión del archivo es permitida.
                if (extension == ".pdf" || extension == ".doc" || extension == ".docx" || extension == ".xls" || extension == ".xlsx" || extension == ".jpg" || extension == ".png")
                {
                    NombreArchivo.Text = file;
                    NombreArchivo.IsVisible = true;
                    loaded = false; // Usado para consultar si ya cargó el selecionador de archivos.
                    // The view model keeps one FileToApi that later picks overwrite, so only the
                    // last valid file is sent.
                    if (formularioPQR2ViewModel.filedata == null)
                    {
                        formularioPQR2ViewModel.filedata = new FileToApi();
                        formularioPQR2ViewModel.filedata.DataArray = filedata.DataArray;
                        formularioPQR2ViewModel.filedata.FileName = filedata.FileName;
                    }
                    else
                    {
                        formularioPQR2ViewModel.filedata.DataArray = filedata.DataArray;
                        formularioPQR2ViewModel.filedata.FileName = filedata.FileName;
                    }
                }
                else
                {
                    await DisplayAlert("Extensión inválida", "La extensión del archivo no es válida.", "Ok");
                    if (formularioPQR2ViewModel.filedata != null)
                    {
                        // After a rejected pick only DataArray is cleared; FileName keeps the
                        // previous valid name.
                        formularioPQR2ViewModel.filedata.DataArray = null;
                    }
                    NombreArchivo.IsVisible = false;
                    loaded = false; // Usado para consultar si ya cargó el selecionador de archivos.
                }
            }
            catch (Exception ex)
            {
                loaded = false; // Usado para consultar si ya cargó el selecionador de archivos.
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Any field's focus resets the address entry to its start and removes its focus, so a long
        /// address shows from the beginning instead of its tail.
        /// </summary>
        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            txtDireccion.CursorPosition = 0;
            txtDireccion.Unfocus();
        }
    }
}
