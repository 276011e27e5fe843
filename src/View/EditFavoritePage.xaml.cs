/*
 * Edits a favorite's alias in a popup: the alias entry is forced to uppercase and capped at nine
 * characters as the user types, then Aceptar rejects an empty alias, sends the favorite's Nic, the
 * app's stored email and the new alias to ApiService, shows the outcome, refreshes the shared
 * TusDatosViewModel list on success, and closes the popup after any server reply.
 */
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.ViewModel;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditFavoritePage
    {
        ApiService apiService;
        MessagingService messagingService;
        ResponseFavorites favoritoEdit;

        public EditFavoritePage(ResponseFavorites favoritoEditar)
        {
            InitializeComponent();

            favoritoEdit = favoritoEditar;

            apiService = new ApiService();

            messagingService = new MessagingService();
        }

        public async void Aceptar(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(eAlias.Text))
            {
                await messagingService.ShowMessage("Error", "El Alias no puede estar vacío");
                return;
            }

            // Disabling the button and popup blocks a second submission while the request is
            // pending; they are re-enabled only on the success path.
            BotonAceptar.IsEnabled = false;
            PopUp.IsEnabled = false;

            EditAliasRequest request = new EditAliasRequest();
            request.poliza = favoritoEdit.Nic.ToString();
            request.email = App.CorreoElectronico;
            request.alias = eAlias.Text;

            EditAliasResponse response = await apiService.EditFavoriteNic(request);

            if (!response.Enviado)
            {
                await messagingService.ShowMessage("Error", response.Descripcion);
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert("Se ha actualizado el alias correctamente.");
                TusDatosViewModel.GetInstance().InicializarLista();
                BotonAceptar.IsEnabled = true;
                BotonCancelar.IsEnabled = true;
                PopUp.IsEnabled = true;
            }

            // Runs after both failure and success, so the popup closes whenever the server
            // answered; only the empty-alias check keeps it open.
            Cancelar(sender, e);
        }

        public async void Cancelar(object sender, EventArgs e)
        {
            try
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception ex)
            {
                // Any exception from closing the popup is caught and not reported.
                var a = ex.Message;
            }
        }

        private void eAlias_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue ?? string.Empty;

            text = text.ToUpper();

            // Example: typing a tenth character gives a length of 10, so the entry reverts to its
            // previous nine-character value.
            if (text.Count() <= 9)
            {
                eAlias.Text = text;
            }
            else
            {
                eAlias.Text = e.OldTextValue;
            }
        }
    }
}
