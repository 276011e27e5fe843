/*
 * Looks up a technician by document number and exposes the result for display. Typing into
 * NumDocumento toggles the search button's visibility and colour. The search command checks
 * connectivity and calls GetContratista. A hit fills the detail fields and sets up the Base64
 * photo, while a miss hides the details and opens a warning popup. IsRunning is raised at the
 * start of the search and lowered on every way out.
 */
using System;
using DORDAVIO.Model;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using DORDAVIO.Services;
using Xamarin.Forms;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using DORDAVIO.View;


namespace DORDAVIO.ViewModel
{
    public class VerificacionTecnicaViewModel : BaseViewModel
    {
        #region Constructor
        /// <summary>
        /// Cedula starts as an empty string rather than null, so bindings show empty text before
        /// any search.
        /// </summary>
        public VerificacionTecnicaViewModel()
        {
            apiService = new ApiService();
            messageService = new MessagingService();
            Cedula = string.Empty;
        }
        #endregion

        #region Propiedades
        public ApiService apiService;
        public MessagingService messageService;
        #endregion

        #region propiedades
        private bool _IsVisible;
        private bool _IsVisibleButton;
        private string _ColorButton;
        private bool _IsVisibleDet;

        private string _Cedula;
        private string _Nombre;
        private string _Apellidos;
        private string _EmpreContrat;
        private string _Cargo;
        private ImageSource _Foto;
        private string _numDocumento;
        private bool _IsRunning;






        public bool IsVisible
        {
            set { SetValue(ref _IsVisible, value); }
            get { return _IsVisible; }
        }

        public bool IsVisibleButton
        {
            set { SetValue(ref _IsVisibleButton, value); }
            get { return _IsVisibleButton; }
        }

        public string ColorButton
        {
            set { SetValue(ref _ColorButton, value); }
            get { return _ColorButton; }
        }

        public bool IsVisibleDet
        {
            set { SetValue(ref _IsVisibleDet, value); }
            get { return _IsVisibleDet; }
        }

        public string Cedula
        {
            set { SetValue(ref _Cedula, value); }
            get { return _Cedula; }
        }

        public string Nombre
        {
            set { SetValue(ref _Nombre, value); }
            get { return _Nombre; }
        }

        public string Apellidos
        {
            set { SetValue(ref _Apellidos, value); }
            get { return _Apellidos; }
        }

        public string EmpreContrat
        {
            set { SetValue(ref _EmpreContrat, value); }
            get { return _EmpreContrat; }
        }

        public string Cargo
        {
            set { SetValue(ref _Cargo, value); }
            get { return _Cargo; }
        }

        public ImageSource Foto
        {
            set { SetValue(ref _Foto, value); }
            get { return _Foto; }
        }

        /// <summary>
        /// The button state is updated before the value is stored. Any non-empty text, even "1" or
        /// a single space, shows the button in #0085CC, while null or "" hides it and greys it to
        /// #d8d8d8.
        /// </summary>
        public string NumDocumento
        {
            set
            {

                if (!string.IsNullOrEmpty(value))
                {
                    IsVisibleButton = true;
                    ColorButton = "#0085CC";
                }
                else
                {
                    IsVisibleButton = false;
                    ColorButton = "#d8d8d8";
                }

                SetValue(ref _numDocumento, value);
            }
            get { return _numDocumento; }
        }


        public bool IsRunning
        {
            set { SetValue(ref _IsRunning, value); }
            get { return _IsRunning; }
        }


        #endregion propiedades


        /// <summary>
        /// A new command object is built on every get.
        /// </summary>
        public ICommand buscarTecnicoCommand { get { return new RelayCommand(BuscarTecnico); } }
        private async void BuscarTecnico()
        {
            // Set before the connectivity check so the busy state covers the whole search,
            // including the early return.
            IsRunning = true;
            if (!CrossConnectivity.Current.IsConnected)
            {
                await messageService.ShowMessage("Conectividad", "Verifique su conexión a internet.");
                IsRunning = false;
                return;
            }

            // An empty document number skips the lookup silently, with no message shown.
            if (!String.IsNullOrEmpty(NumDocumento))
            {

                // The searched number comes from NumDocumento, while the displayed Cedula is taken
                // from the server's reply.
                Tecnico tecnico = await apiService.GetContratista(NumDocumento);

                if (tecnico != null)
                {
                    IsVisible = false;
                    // IsVisible and IsVisibleDet are switched together so the details replace the
                    // other view on a hit.
                    IsVisibleDet = true;
                    Cedula = tecnico.Cedula;
                    Nombre = tecnico.Nombre;
                    Apellidos = tecnico.Apellidos;
                    EmpreContrat = tecnico.EmpreContrat;
                    Cargo = tecnico.Cargo;
                    // The Base64 decode does not run here; it is deferred inside the factory until
                    // the image source asks for a stream, and each call builds a new MemoryStream
                    // from the captured tecnico.
                    Foto = ImageSource.FromStream(() =>
                    {
                        byte[] imgbyte = Convert.FromBase64String(tecnico.Foto);
                        return new System.IO.MemoryStream(imgbyte);
                    });
                }
                else
                {
                    // An earlier technician's data is hidden.
                    IsVisibleDet = false;
                    // Only Cedula is cleared on a miss; the name, company, role and photo keep
                    // their earlier values.
                    Cedula = string.Empty;
                    await PopupNavigation.Instance.PushAsync(new AdvertenciaTecnicoPage(), true);
                }


            }

            // Reached after a hit, after a miss, and when NumDocumento was empty.
            IsRunning = false;
        }
    }
}
