/*
 * Shows a popup form that adds a policy to the user's favorites and, if that succeeds, saves its
 * alias in a second API call. Aceptar disables the controls and sets the shared IsRunning flag
 * while the requests run. On success it shows a short alert, reloads the shared list and
 * re-enables the controls. In every case it then calls Cancelar, which clears IsRunning and closes
 * the popup.
 */
using System;
using System.Linq;
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.ViewModel;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddFavoritePage
    {
        /// <summary>
        /// Shared view-model instance: the busy flag and the favorites reload both go through it,
        /// so other views using the same instance see the changes.
        /// </summary>
        private TusDatosViewModel tusDatos = TusDatosViewModel.GetInstance();
        private ApiService apiService;
        private MessagingService messagingService;

        public AddFavoritePage()
        {
            InitializeComponent();
            apiService = new ApiService();
            messagingService = new MessagingService();
        }

        public void EntryTextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e) { }

        public async void Aceptar(object sender, EventArgs e)
        {
            // Only the policy field is checked; an empty alias is still sent in the edit request.
            if (String.IsNullOrEmpty(eNic.Text))
            {
                await messagingService.ShowMessage("Error", "El campo póliza no puede estar vacío");
            }
            else
            {
                // Disabling both buttons and the popup blocks a second submission while the
                // requests are awaited.
                BotonAceptar.IsEnabled = false;
                PopUp.IsEnabled = false;
                tusDatos.IsRunning = true;
                BotonCancelar.IsEnabled = false;
                FavoriteRequest f = new FavoriteRequest
                {
                    CorreoElectronico = App.CorreoElectronico,
                    IdUsuarioDnn = App.IdUsuarioDnn,
                    Nic = eNic.Text,
                    SuscribePoliza = false,
                };
                // The alias is sent in a second call, only when the add succeeded.
                var resp = await apiService.AddFavoriteNic(f);

                EditAliasRequest r = new EditAliasRequest
                {
                    poliza = eNic.Text,
                    email = App.CorreoElectronico,
                    alias = eAlias.Text
                };

                if (!resp.Error)
                {
                    await apiService.EditFavoriteNic(r);
                }

                // On the error path the controls stay disabled, but the Cancelar call below still
                // closes the popup.
                if (resp.Error)
                {
                    await messagingService.ShowMessage("Error", resp.ErrorMsg);
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert("Se ha guardado la póliza.");
                    tusDatos.InicializarLista();
                    BotonAceptar.IsEnabled = true;
                    BotonCancelar.IsEnabled = true;
                    PopUp.IsEnabled = true;
                    tusDatos.IsRunning = false;
                }


                Cancelar(sender, e);
            }
        }

        public async void Cancelar(object sender, EventArgs e)
        {
            try
            {
                // Reset before closing, because Aceptar leaves the flag set when the add fails.
                tusDatos.IsRunning = false;
                await PopupNavigation.Instance.PopAsync();
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Uppercases the alias and limits it to nine characters: typing "abcdefghij" restores the
        /// previous nine-character text, while "abc" becomes "ABC"; empty or null text is left as
        /// is.
        /// </summary>
        private void eAlias_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                string name = e.NewTextValue.ToUpper();
                if ((name.Count()) <= 9)
                {
                    eAlias.Text = name;
                }
                else { eAlias.Text = e.OldTextValue; }
            }
        }
    }
}
