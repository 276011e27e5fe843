/*
 * Runs a PQR appeal form page whose view model is created here and shared with the comments popup
 * and the file picker handler. Paired checkboxes clear each other, so at most one of each pair is
 * checked. The attach button stores the picked file's bytes and name in the view model's filedata,
 * but only when the extension is accepted. A cancelled pick resets filedata to an empty FileToApi.
 */
using DORDAVIO.Clases;
using DORDAVIO.ViewModel;
using Newtonsoft.Json;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Permissions;
using Rg.Plugins.Popup.Services;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CarouselView.FormsPlugin.Abstractions;
using static Plugin.Media.CrossMedia;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormularioRecursoPQRPage : ContentPage
    {
        public FormularioPQR2ViewModel formularioPQR2ViewModel;
        /// <summary>
        /// Set while a pick is in progress so that repeated taps start no second picker; every exit
        /// path of BtnArchivoClickedAsync sets it back to false.
        /// </summary>
        bool loaded;
        /// <summary>
        /// Holds the picker's last result, which is null after a cancelled pick.
        /// </summary>
        public FileData filedata;

        public FormularioRecursoPQRPage()
        {
            InitializeComponent();


            formularioPQR2ViewModel = new FormularioPQR2ViewModel();
            BindingContext = formularioPQR2ViewModel;
            // The handler is attached here in code, so it runs once per tap for as long as this
            // page instance lives.
            BtnArchivo.Clicked += BtnArchivoClickedAsync;

            // On platforms other than iOS the navigation bar is hidden; on iOS the bar stays but
            // shows an empty title.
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
        /// Checking one box clears the other, but unchecking does not check the other, so both may
        /// end up unchecked; the other box's handler then sees false and does nothing, so the two
        /// never loop.
        /// </summary>
        private void CheBoxNotiElec_CheckChanged(object sender, EventArgs e)
        {
            if (cheBoxNotiElec.IsChecked == true)
            {
                cheBoxNotiPers.IsChecked = false;
            }
        }

        private void CheBoxNotiPers_CheckChanged(object sender, EventArgs e)
        {
            if (cheBoxNotiPers.IsChecked == true)
            {
                cheBoxNotiElec.IsChecked = false;
            }
        }



        private async void ComentariosEditorPopup(object sender, EventArgs e)
        {
            // The popup gets this same view model instance, so text edited there lands in the
            // form's own state; it closes only from its own controls.
            var myPopup = new ComentariosEditorPopupPage(formularioPQR2ViewModel)
            {
                CloseWhenBackgroundIsClicked = false
            };

            await PopupNavigation.Instance.PushAsync(myPopup);
        }

        private void PkrTipoIdentificacion_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private async void BtnArchivoClickedAsync(object sender, EventArgs e)
        {
            if (loaded)
            {
                return;
            }
            loaded = true;

            try
            {
                filedata = await CrossFilePicker.Current.PickFile();

                // A null result is taken as a cancel: filedata becomes an empty FileToApi, the
                // name label is hidden, and a denied storage permission is reported as a likely
                // cause.
                if (filedata == null)
                {
                    formularioPQR2ViewModel.filedata = new FileToApi();
                    NombreArchivo.IsVisible = false;
                    loaded = false;

                    var storagePermission = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                    if (storagePermission == Plugin.Permissions.Abstractions.PermissionStatus.Denied)
                    {
                        await DisplayAlert("PQR", "Debe otorgar permisos de acceso a almacenamiento para que la aplicación acceda a la galería de su dispositivo.", "Ok");
                    }

                    return;
                }

                string fileName = filedata.FileName;
                string extension = Path.GetExtension(fileName).ToLower();

                // The extension is compared in lower case, so ".PDF" or ".JPG" is accepted too.
                // ".doc" and ".xls" are also accepted here although only ".docx" and ".xlsx" are
                // otherwise listed.
                if (extension == ".pdf" || extension == ".doc" || extension == ".docx" || extension == ".xls" || extension == ".xlsx"
                    || extension == ".jpg" || extension == ".png")
                {
                    NombreArchivo.Text = fileName;
                    NombreArchivo.IsVisible = true;
                    loaded = false;

                    // Both branches copy the same two fields; the first only creates the object.
                    // After a cancel, filedata is an empty FileToApi, so the else branch
                    // overwrites it.
                    if (formularioPQR2ViewModel.filedata == null)
                    {
                       formularioPQR2ViewModel.filedata =  new FileToApi();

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
                    // Only DataArray is cleared, so the FileName from an earlier valid pick stays
                    // in the view model.
                    if (formularioPQR2ViewModel.filedata != null)
                    {
                        formularioPQR2ViewModel.filedata.DataArray = null;
                    }
                    NombreArchivo.IsVisible = false;
                    loaded = false;
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the picker or an alert releases the guard and shows its
                // message.
                loaded = false;
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Same mutual exclusion as the notification pair, here for the two kinds of appeal.
        /// </summary>
        private void CheBoxRecuRepo_CheckChanged(object sender, EventArgs e)
        {
                if (cheBoxRecuRepo.IsChecked == true)
                {
                    cheBoxRecuRepoSubsApela.IsChecked = false;
                }
           
        }

        private void cheBoxRecuRepoSubsApela_CheckChanged(object sender, EventArgs e)
        {
            if (cheBoxRecuRepoSubsApela.IsChecked == true)
            {
                cheBoxRecuRepo.IsChecked = false;

            }

        }

        void Entry_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // Each time the address entry gains focus, the cursor is put back at the start of its
            // text.
            txtDireccion.CursorPosition = 0;
        }
    }
}
