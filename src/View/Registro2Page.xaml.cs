/*
 * Runs a registration form page that collects document type and number, NIC, cellphone, full name
 * and email, checks them, builds a Usuario and a RegistroRequest, and submits them through
 * RegistroViewModel and ApiService. The page and the view model share state: registroVM is the
 * BindingContext, carries IsRunning and holds the Usuario being registered. BtnRegistro_Clicked
 * disables the button and sets IsRunning, and each early return and the catch block restore both.
 * The remaining handlers open social links, show tooltip popups and recolor input underlines on
 * focus changes.
 */
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.ViewModel;
using Plugin.FirebasePushNotification;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Registro2Page : ContentPage
    {
        /// <summary>
        /// Shared with the XAML bindings through BindingContext, so IsRunning and UsuarioLocal set
        /// here are what the page displays.
        /// </summary>
        RegistroViewModel registroVM;
        MessagingService messagingService;
        ApiService apiService;
        NavigationService navigationService;
        public Registro2Page()
        {
            InitializeComponent();
            TipoDocumento.LineColor = Color.FromHex("#767676");
            messagingService = new MessagingService();
            registroVM = new RegistroViewModel();
            apiService = new ApiService();
            navigationService = new NavigationService();
            // Only the view model flag is set here; the terms check in BtnRegistro_Clicked reads
            // App.AceptaTermino instead.
            registroVM.AceptaTerminosYCondiciones = true;
            BindingContext = registroVM;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        public async void BtnRegistro_Clicked(object sender, EventArgs e)
        {
            // Disabled before the first await so that repeated taps cannot start a second
            // registration while network calls are pending.
            BtnRegistro.IsEnabled = false;
            try
            {
                registroVM.IsRunning = true;
                //Validación tipo documento
                int tipoDoc = 0;
                // With no picker selection, tipoDoc stays 0 and that value is passed to
                // ValidarEntradas2.
                if (TipoDocumento.SelectedItem != null)
                {
                    var td = (TipoDocumento)TipoDocumento.SelectedItem;
                    tipoDoc = td.Value;
                }
                if (!await registroVM.ValidarEntradas2(tipoDoc, NumeroDocumento.Text, true))
                {
                    registroVM.IsRunning = false;
                    BtnRegistro.IsEnabled = true;
                   
                    return;
                }

                if (String.IsNullOrEmpty(NIC.Text) || String.IsNullOrEmpty(NumeroCelular.Text))
                {
                    registroVM.IsRunning = false;
                    BtnRegistro.IsEnabled = true;
                    return;
                }


                // Convert.ToInt64 throws on non-digit text or values beyond the Int64 range; the
                // catch below then re-enables the button without showing any message.
                Int64 nic = Convert.ToInt64(NIC.Text);
                Int64 celular = Convert.ToInt64(NumeroCelular.Text);

                var nombres = new string[] { };
                var nombre = Nombre.Text.Trim();
                // Splitting on single spaces means "Ana Perez" gives ["Ana", "Perez"], while "Ana"
                // alone gives one element and is rejected with an alert.
                if (nombre.Split(' ').Length >= 2)
                {
                    nombres = nombre.Split(' ');
                }
                else
                {
                    await DisplayAlert("Error", "Debe ingresar el nombre y apellido separado por un espacio.", "Ok");
                    registroVM.IsRunning = false;
                    BtnRegistro.IsEnabled = true;
                    return;
                }

                string apellidos = "";
                // Starts at index 1 because index 0 is the first name; each part gets a leading
                // space, so ["Ana", "Maria", "Perez"] yields " Maria Perez".
                for (int i = 1; i < nombres.Length; i++)
                {
                    apellidos = apellidos + " " + nombres[i];
                }

                // Runs after the name checks, so a missing name is reported before the terms
                // message.
                if (!App.AceptaTermino)
                {
                    await messagingService.ShowMessage("Error", "Debe aceptar los términos y condiciones.");
                    registroVM.IsRunning = false;
                    BtnRegistro.IsEnabled = true;
                    return;
                }

                // The trimmed email is written back to the field so that the form shows the value
                // that is sent.
                CorreoElectronico.Text = CorreoElectronico.Text.Trim();

                Usuario user = new Usuario
                {
                    AceptaTerminosYCondiciones = true,
                    PQRPorMediosElectronicos = false,
                    CorreoElectronico = CorreoElectronico.Text,
                    NIC = nic,
                    NombreUsuario = nombres[0],
                    ApellidoUsuario = apellidos,
                    NumeroCelular = celular,
                    TipoDocumento = tipoDoc,
                    NumeroDocumento = NumeroDocumento.Text
                };
                registroVM.UsuarioLocal = user;
                // The reply is compared with "1" to show the connectivity alert and stop; any
                // other value goes on to RegistroUsuario unchanged.
                var response = await apiService.UserValidateWebPago(user.CorreoElectronico);
                if (response == "1")
                {
                    registroVM.IsRunning = false;
                    BtnRegistro.IsEnabled = true;
                    DependencyService.Get<IMessage>().ShortAlert("Verifique su conexión a internet para realizar el registro.");
                    return;
                }

                // ContactName joins names with no separator but relies on the leading space in
                // ApellidoUsuario, so "Ana" + " Perez" becomes "Ana Perez"; ContactLastname is
                // sent empty.
                RegistroRequest registro = new RegistroRequest
                {
                    ContactName = user.NombreUsuario + user.ApellidoUsuario,
                    Email = user.CorreoElectronico,
                    CellphoneNumber = user.NumeroCelular.ToString(),
                    numPoliza = user.NIC.ToString(),
                    IdentificationNumber = user.NumeroDocumento,
                    IdentificationType = user.TipoDocumento.ToString(),
                    MailAgree = true,
                    returnUrl = "/login",
                    LegalTerms = App.AceptaTermino,
                    DigitalCopy = App.AceptaTermino,
                    PQRPorMediosElectronicos = user.PQRPorMediosElectronicos,
                    ContactLastname = ""
                };

                var registrado = await registroVM.RegistroUsuario(response, registro);

                // A nonzero Celular leads to CodigoPage replacing the whole navigation stack and a
                // refresh of the push token; zero leads to the favorite-NIC calls instead.
                if (registrado.Celular != 0)
                {
                    App.Current.MainPage = new NavigationPage(new CodigoPage());
                    DependencyService.Get<IFirebaseIIDService>().RefrescarTokenPushNotification();
                }
                else
                {
                    FavoriteRequest favorite = new FavoriteRequest()
                    {
                        CorreoElectronico = user.CorreoElectronico,
                        IdUsuarioDnn = user.IdUsuarioDnn,
                        Nic = user.NIC.ToString(),
                        SuscribePoliza = false
                    };

                    // The favorite is added before its alias is edited, and the second call waits
                    // for the first to finish.
                    await apiService.AddFavoriteNic(favorite);

                    EditAliasRequest editAlias = new EditAliasRequest()
                    {
                        poliza = user.NIC.ToString(),
                        email = user.CorreoElectronico,
                        alias = "SIN ALIAS"
                    };
                    await apiService.EditFavoriteNic(editAlias);
                }
                // Only the button is restored on this path; IsRunning is not changed here.
                BtnRegistro.IsEnabled = true;
            }
            catch (Exception)
            {
                registroVM.IsRunning = false;
                BtnRegistro.IsEnabled = true;
            }
        }

        /// <summary>
        /// Clears the email, NIC, cellphone and name fields; the document type and number are left
        /// as they are.
        /// </summary>
        private void CleanFields()
        {
            CorreoElectronico.Text = string.Empty;
            NIC.Text = string.Empty;
            NumeroCelular.Text = string.Empty;
            Nombre.Text = string.Empty;
        }

        private void OnTapGestureRecognizerTappedFacebook(object sender, EventArgs e)
        {
            // Each social handler builds a Uri from a configured string and hands it to the
            // platform to open.
            Device.OpenUri(new Uri(AppConfiguration.urlFacebook));
        }
        private void OnTapGestureRecognizerTappedTwitter(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlTwitter));
        }

        private async void InfoNombre_Tapped(object sender, EventArgs e)
        {
            // The second argument animates the popup as it is pushed onto the popup stack.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new TooltipPopupPage("Ingrese su nombre y apellido en este campo, serán requeridos por la aplicación para el registro."), true);
        }

        private async void PQRLabel_Tapped(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new TooltipPopupPage("Texto por definir."), true);
        }

        private void TipoDocumento_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Entries get one underline color on focus and another on blur, through a cast on the
        /// sender that expects a CustomImageEntry.
        /// </summary>
        private void CustomImageEntry_Focused(object sender, FocusEventArgs e)
        {
            ((CustomRenderers.CustomImageEntry)sender).LineColor = Color.FromHex("#61c4d6");
        }

        private void CustomImageEntry_Unfocused(object sender, FocusEventArgs e)
        {
            ((CustomRenderers.CustomImageEntry)sender).LineColor = Color.FromHex("#a7a7a7");
        }

        private void CustomImagePicker_Focused(object sender, FocusEventArgs e)
        {
            // Hides tipoDocuBV once the picker gains focus; none of the handlers in this page make
            // it visible again.
            tipoDocuBV.IsVisible = false;
            ((CustomRenderers.CustomImagePicker)sender).LineColor = Color.FromHex("#61c4d6");
        }

        private void CustomImagePicker_Unfocused(object sender, FocusEventArgs e)
        {
            ((CustomRenderers.CustomImagePicker)sender).LineColor = Color.FromHex("#a7a7a7");
        }
    }
}
