/*
 * Registers a new user from a Xamarin.Forms page. The page builds its view model and helper
 * services, then binds the view model as the page context. When the register button is pressed,
 * the handler checks connectivity, runs the view model's validation, parses and splits the form
 * fields, and builds a Usuario. It then checks the email with the web-payment service, sends a
 * RegistroRequest through the view model, and either moves to the code page or registers the
 * policy as a favorite. The view model's IsRunning flag is set on entry and cleared on each early
 * exit.
 */
using System;
using DORDAVIO.Converters;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.ViewModel;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistroPage : ContentPage
    {
        RegistroViewModel registroVM;
        MessagingService messagingService;
        ApiService apiService;
        NavigationService navigationService;
        public RegistroPage()
        {
            InitializeComponent();
            messagingService = new MessagingService();
            registroVM = new RegistroViewModel();
            apiService = new ApiService();
            navigationService = new NavigationService();
            // Set before the binding context is assigned, so bound controls first read the flag as
            // true.
            registroVM.AceptaTerminosYCondiciones = true;
            this.BindingContext = registroVM;

            // Off iOS the navigation bar is hidden entirely; on iOS only the title is blanked.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = string.Empty;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// async void because it is a UI event handler, so exceptions from the awaited calls are
        /// not returned to any caller.
        /// </summary>
        public async void BtnRegistro_Clicked(object sender, EventArgs e)
        {
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                await messagingService.ShowMessage("Conectividad", "Verifique su conexión a internet para realizar el registro.");

                registroVM.IsRunning = false;
                return;
            }
            registroVM.IsRunning = true;
            // Stays 0 when no document type is picked, and that 0 is what validation receives.
            int tipoDoc = 0;

            if (TipoDocumento.SelectedItem != null)
            {
                TipoDocumento tipo = (TipoDocumento)TipoDocumento.SelectedItem;
                tipoDoc = tipo.Value;
            }

            if(!await registroVM.ValidarEntradas2(tipoDoc, NumeroDocumento.Text, true))
            {
                registroVM.IsRunning = false;
                return;
            }

            // This returns without a message, so any feedback for empty fields has to come from
            // the validation above. A policy or phone that is not a number returns the same way.
            if (string.IsNullOrEmpty(NIC.Text) || string.IsNullOrEmpty(NumeroCelular.Text)
                || !long.TryParse(NIC.Text, out long nic) || !long.TryParse(NumeroCelular.Text, out long numero))
            {
                registroVM.IsRunning = false;
                return;
            }

            string[] nameSplit = new string[0];
            string nombre = Nombre.Text.Trim();
            // A single word such as "Ana" splits into one element and triggers the alert. Each
            // space counts, so "Ana  Pérez" splits into three elements, one of them empty.
            if (nombre.Split(' ').Length >= 2)
            {
                nameSplit = nombre.Split(' ');
            }
            else
            {
                await DisplayAlert("Error", "Debe ingresar el nombre y apellido separado por un espacio.", "Ok");
                registroVM.IsRunning = false;
                return;
            }
            string apellidos = "";
            // Joins every word after the first, each with a leading space: "Ana María Pérez" gives
            // first name "Ana" and surnames " María Pérez".
            for (int i = 1; i < nameSplit.Length; i++)
            {
                 apellidos = apellidos + " " + nameSplit[i];
            }
            var user = new Usuario
            {
                AceptaTerminosYCondiciones = true,
                PQRPorMediosElectronicos = false,
                CorreoElectronico = CorreoElectronico.Text,
                NIC = nic,
                NombreUsuario = nameSplit[0],
                ApellidoUsuario = apellidos,
                NumeroCelular = numero,
                TipoDocumento = tipoDoc,
                NumeroDocumento = NumeroDocumento.Text
            };

            registroVM.UsuarioLocal = user;

            // The returned string decides whether to stop here, and it is also passed on to
            // RegistroUsuario below.
            string registrado = await apiService.UserValidateWebPago(user.CorreoElectronico);
            // A result of "1" ends the registration with the same connectivity message shown when
            // offline.
            if (registrado == "1")
            {
                await messagingService.ShowMessage("Conectividad", "Verifique su conexión a internet para realizar el registro.");

                registroVM.IsRunning = false;
                return;
            }

            // Because the surnames already start with a space, plain concatenation gives "Ana
            // María Pérez", and the last-name field is sent empty. The legal-terms flags come from
            // App.AceptaTermino, not from the Usuario.
            var registroRequest = new RegistroRequest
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

            var registro = await registroVM.RegistroUsuario(registrado, registroRequest);

            // A nonzero phone number in the result leads to the code page.
            if (registro.Celular != 0)
            {
                // Replacing MainPage discards this page's navigation stack, so the user cannot go
                // back to the form.
                Application.Current.MainPage = new NavigationPage(new CodigoPage());

            }
            else
            {
                // Otherwise the user's policy is added as a favorite, not subscribed.
                var favorito = new FavoriteRequest
                {
                    CorreoElectronico = user.CorreoElectronico,
                    IdUsuarioDnn = user.IdUsuarioDnn,
                    Nic = user.NIC.ToString(),
                    SuscribePoliza = false
                };

                await apiService.AddFavoriteNic(favorito);

                // The alias is set after the favorite add completes and names the same policy and
                // email, giving it the default "SIN ALIAS".
                var editAlias = new EditAliasRequest
                {
                    poliza = user.NIC.ToString(),
                    email = user.CorreoElectronico,
                    alias = "SIN ALIAS"
                };

                await apiService.EditFavoriteNic(editAlias);

            }

        }

        private void CleanFields()
        {
            CorreoElectronico.Text = string.Empty;
            NIC.Text = string.Empty;
            NumeroCelular.Text = string.Empty;
            Nombre.Text = string.Empty;
        }

        void OnTapGestureRecognizerTappedFacebook(Object sender, EventArgs args)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlFacebook));
        }

        void OnTapGestureRecognizerTappedTwitter(Object sender, EventArgs args)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlTwitter));
        }
        async void InfoNombre_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new TooltipPopupPage("Ingrese su nombre y apellido en este campo, serán requeridos por la aplicación para el registro."));
        }
        async void PQRLabel_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new TooltipPopupPage("Texto por definir."));
        }

        /// <summary>
        /// The hint label is visible only while no document type is selected.
        /// </summary>
        private void TipoDocumento_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (TipoDocumento.SelectedItem != null)
            {
                LabelTipoDocumento.IsVisible = false;
            }
            else
            {
                LabelTipoDocumento.IsVisible = true;
            }

        }
    }
}
