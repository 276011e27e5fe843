/*
 * Backs a form that files a PQR or a recurso request: it fills in the user's session data,
 * validates the entries and sends them with an attached file through ApiService. The constructor
 * fills the fields from App's session values and favourites through loadData. The view then binds
 * to the properties, and the poliza and address pickers drive the Poliza and Direccion text fields
 * and whether those fields are visible. EnviarDatosCommand passes a mode string to EnviarDatos,
 * which runs the matching validation, builds a RadicacionPQR2, sends it, shows the reply in a
 * popup and navigates back.
 */
using DORDAVIO.Clases;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.View.Control;
using GalaSoft.MvvmLight.Command;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DORDAVIO.ViewModel
{
    /// <summary>
    /// Every bindable property stores into its backing field through BaseViewModel.SetValue; the
    /// two picker setters add side effects after that call.
    /// </summary>
    public class FormularioPQR2ViewModel : BaseViewModel
    {
        #region Services
        /// <summary>
        /// Used in EnviarDatos to send the request together with filedata.
        /// </summary>
        ApiService apiService;
        /// <summary>
        /// Public field; EnviarDatos rewrites its FileName and passes the object to EnviarPQR on
        /// each send.
        /// </summary>
        public FileToApi filedata;
        /// <summary>
        /// Shows each validation message; the validators await it before returning false.
        /// </summary>
        MessagingService messageService;
        NavigationService navigationService;
        #endregion

        #region Constructor
        /// <summary>
        /// Services are created and the switch defaults are set before loadData, which fills the
        /// fields from App's session values. The busy flags are raised and lowered within this
        /// synchronous body, so both are false again by the time loadData runs.
        /// </summary>
        public FormularioPQR2ViewModel()
        {
            App.IsRunning = true;
            IsRunning = true;
            BtnEnviarDatosIsEnabled = true;
            // Assigns App's collection itself, not a copy, so the picker shows the same instance
            // that loadData later searches for the selected type.
            TipoDeIdentificacion = App.ListTipoDeIdentificacion;
            apiService = new ApiService();
            navigationService = new NavigationService();
            filedata = new FileToApi();
            messageService = new MessagingService();
            // Electronic notification and terms acceptance start switched on while personal
            // notification starts off, so the check for at least one notification channel passes
            // by default.
            SwNotElectronica = true;
            SwTerminosCondiciones = true;
            App.IsRunning = false;
            IsRunning = false;
            loadData();
        }
        #endregion

        #region Variables
        private bool _IsRunning;
        private string _Nombres;
        private string _Apellidos;
        private ObservableCollection<TipoDocumento> _TipoDeIdentificacion;
        private TipoDocumento _SelectedTipoDeIdentificacion;
        private string _NumerodeIdentificacion;
        private string _Poliza;
        private string _Direccion;
        private string _Municipio;
        private string _CorreoElectronico;
        private string _Celular;
        private string _Comentarios;
        private bool _SwNotElectronica;
        private string _NombreNotElectronica;
        private string _EmailNotElectronica;
        private bool _SwNotPersonal;
        private string _NombreNotPersonal;
        private string _DireccionNotPersonal;
        private string _CiudadNotPersonal;
        private bool _SwTerminosCondiciones;

        private bool _swRecursoReposicion;
        private bool _swRecursoReposicionApelacion;
        /// <summary>
        /// Required only in recurso mode, where it is sent as cd_RadicadoPadre.
        /// </summary>
        private string _radicadoPadre;
        private ObservableCollection<ResponseFavorites2> _lstPolizas;
        private ResponseFavorites2 _selectedPolizas;
        private ObservableCollection<ResponseFavorites> _lstDirecPuntoRef;
        private ResponseFavorites _selectedDireccion;
        private bool _btnEnviarDatosIsEnabled;
        private bool _polizaIsVisible;
        private bool _direccionIsVisible;
        /// <summary>
        /// Placeholder shown for favourites without an address; the address setter and
        /// ValidarDatosPQR also treat it as meaning no address was given.
        /// </summary>
        private string sinDirec = "Sin dirección";
        #endregion

        #region Propiedades

        public bool IsRunning
        {
            get { return _IsRunning; }
            set { SetValue(ref _IsRunning, value); }
        }
        public string Nombres
        {
            get { return _Nombres; }
            set { SetValue(ref _Nombres, value); }
        }

        public string Apellidos
        {
            get { return _Apellidos; }
            set { SetValue(ref _Apellidos, value); }
        }

        public ObservableCollection<TipoDocumento> TipoDeIdentificacion
        {
            get { return _TipoDeIdentificacion; }
            set { SetValue(ref _TipoDeIdentificacion, value); }
        }

        public TipoDocumento SelectedTipoDeIdentificacion
        {
            get { return _SelectedTipoDeIdentificacion; }
            set { SetValue(ref _SelectedTipoDeIdentificacion, value); }
        }

        public string NumerodeIdentificacion
        {
            get { return _NumerodeIdentificacion; }
            set { SetValue(ref _NumerodeIdentificacion, value); }
        }

        public string Poliza
        {
            get { return _Poliza; }
            set { SetValue(ref _Poliza, value); }
        }

        public string Direccion
        {
            get { return _Direccion; }
            set { SetValue(ref _Direccion, value); }
        }
        public string Municipio
        {
            get { return _Municipio; }
            set { SetValue(ref _Municipio, value); }
        }

        public string CorreoElectronico
        {
            get { return _CorreoElectronico; }
            set { SetValue(ref _CorreoElectronico, value); }
        }

        public string Celular
        {
            get { return _Celular; }
            set { SetValue(ref _Celular, value); }
        }

        public string Comentarios
        {
            get { return _Comentarios; }
            set { SetValue(ref _Comentarios, value); }
        }

        public bool SwNotElectronica
        {
            get { return _SwNotElectronica; }
            set { SetValue(ref _SwNotElectronica, value); }
        }

        public string NombreNotElectronica
        {
            get { return _NombreNotElectronica; }
            set { SetValue(ref _NombreNotElectronica, value); }
        }

        public string EmailNotElectronica
        {
            get { return _EmailNotElectronica; }
            set { SetValue(ref _EmailNotElectronica, value); }
        }

        public bool SwNotPersonal
        {
            get { return _SwNotPersonal; }
            set { SetValue(ref _SwNotPersonal, value); }
        }

        public string NombreNotPersonal
        {
            get { return _NombreNotPersonal; }
            set { SetValue(ref _NombreNotPersonal, value); }
        }

        public string DireccionNotPersonal
        {
            get { return _DireccionNotPersonal; }
            set { SetValue(ref _DireccionNotPersonal, value); }
        }

        public string CiudadNotPersonal
        {
            get { return _CiudadNotPersonal; }
            set { SetValue(ref _CiudadNotPersonal, value); }
        }

        public bool SwTerminosCondiciones
        {
            get { return _SwTerminosCondiciones; }
            set { SetValue(ref _SwTerminosCondiciones, value); }
        }

        public bool SwRecursoReposicion
        {
            get { return _swRecursoReposicion; }
            set { SetValue(ref _swRecursoReposicion, value); }
        }
        public bool SwRecursoReposicionApelacion
        {
            get { return _swRecursoReposicionApelacion; }
            set { SetValue(ref _swRecursoReposicionApelacion, value); }
        }
        public string RadicadoPadre
        {
            get { return _radicadoPadre; }
            set { SetValue(ref _radicadoPadre, value); }
        }

        public ObservableCollection<ResponseFavorites2> LstPolizas
        {
            get { return _lstPolizas; }
            set { SetValue(ref _lstPolizas, value); }
        }
        public ResponseFavorites2 SelectedPolizas
        {
            get { return _selectedPolizas; }
            // A poliza Nic of "0" is the "Otra" entry added in loadData: it clears Poliza and
            // shows the free-text field. Any other entry copies its Nic into Poliza and hides the
            // field.
            set { SetValue(ref _selectedPolizas, value); 
                if(value.Nic == "0")
                {
                    PolizaIsVisible = true;
                    Poliza = string.Empty;

                }
                else
                {
                    PolizaIsVisible = false;
                    Poliza = value.Nic;
                }

                // Keeps the address picker on the favourite with the same Nic once an address has
                // been selected. During loadData this runs before LstDirecPuntoRef exists, while
                // SelectedDireccion is still null, so the guard skips the lookup. Picking "Otra"
                // here moves the address picker to its "Otra" entry, since both use Nic "0".
                if(SelectedDireccion != null)
                {
                    SelectedDireccion = LstDirecPuntoRef.Where(p => p.Nic == SelectedPolizas.Nic).FirstOrDefault();
                }
            }
        }
        public ObservableCollection<ResponseFavorites> LstDirecPuntoRef
        {
            get { return _lstDirecPuntoRef; }
            set { SetValue(ref _lstDirecPuntoRef, value); }
        }
        public ResponseFavorites SelectedDireccion
        {
            get { return _selectedDireccion; }
            set { SetValue(ref _selectedDireccion, value); 
                // Both the "Otra" entry and a favourite shown with the sinDirec placeholder open
                // the free-text field with an empty Direccion, so a selection never copies the
                // placeholder text into Direccion.
                if(value.Nic == "0" || value.Direccion == sinDirec)
                {
                    DireccionIsVisible = true;
                    Direccion = string.Empty;
                }
                else
                {
                    DireccionIsVisible = false;
                    Direccion = value.Direccion;
                }
            }
        }
        public bool BtnEnviarDatosIsEnabled
        {
            get { return _btnEnviarDatosIsEnabled; }
            set { SetValue(ref _btnEnviarDatosIsEnabled, value); }
        }
        public bool PolizaIsVisible
        {
            get { return _polizaIsVisible; }
            set { SetValue(ref _polizaIsVisible, value); }
        }
        public bool DireccionIsVisible
        {
            get { return _direccionIsVisible; }
            set { SetValue(ref _direccionIsVisible, value); }
        }
        #endregion

        #region Metodos privados
        /// <summary>
        /// Fills the form from App's session values, builds the poliza list and selects an entry,
        /// and only then builds the address list and selects the entry matching the chosen poliza.
        /// The order matters: the SelectedPolizas setter reads SelectedDireccion, which must still
        /// be null on its first call.
        /// </summary>
        private void loadData()
        {
            Nombres = App.Nombre;
            // TrimStart is called only on a non-null value; a null surname stays null and
            // validation reports it.
            if(App.Apellidos == null)
            {
                Apellidos = App.Apellidos;
            }
            else
            {
                Apellidos = App.Apellidos.TrimStart();
            }

            NumerodeIdentificacion = App.NumeroDocumento;
            CorreoElectronico = App.CorreoElectronico;
            Celular = App.NumeroCelular;
            // The motive starts empty, so it has to be typed before either validation passes.
            Comentarios = "";

            // Picks the document type whose Value equals App.TipoDocumento; with no match the
            // selection stays null and validation asks for it.
            SelectedTipoDeIdentificacion = App.ListTipoDeIdentificacion.Where(t => t.Value == App.TipoDocumento).FirstOrDefault();

            // Copies each favourite's Nic and Alias into a new ResponseFavorites2, so the poliza
            // list does not hold App's favourite objects.
            var listaSeleccionados = App.ListaFavoritos.OrderBy(x => x.Nic).ToList().Select(y => new ResponseFavorites2
            {
                Nic = y.Nic,
                Alias = y.Alias
            }).ToList();
            listaSeleccionados.Add(new ResponseFavorites2 { Nic = "0", Alias = "Otra" });
            // Sorting compares Nic as text, so "0" comes before the other numeric Nics and, for
            // example, "10" sorts before "9". With favourites "200" and "100", the list becomes
            // "0" (Otra), "100", "200".
            LstPolizas = new ObservableCollection<ResponseFavorites2>(listaSeleccionados.OrderBy(x => x.Nic));

            // Prefers the favourite matching App.NIC; with App.NIC "100" in the example above,
            // Poliza becomes "100" and its text field is hidden.
            var marked = LstPolizas.Where(p => p.Nic == App.NIC).FirstOrDefault();
            if (marked == null)
            {
                // Falls back to index 1, which is normally the first real favourite after "Otra";
                // with no favourites the list holds only "Otra", which is then chosen.
                SelectedPolizas = LstPolizas[LstPolizas.Count > 1 ? 1 : 0];
            }
            else
            {
                SelectedPolizas = marked;
            }

            // The new list holds the same ResponseFavorites objects, so the placeholder written
            // below also changes the favourites stored in App.
            List<ResponseFavorites> listaDirecPuntoRef = new List<ResponseFavorites>(App.ListaFavoritos);
            foreach (ResponseFavorites direc in listaDirecPuntoRef)
            {
                if (string.IsNullOrEmpty(direc.Direccion)) //Si la dirección viene nula o vacía, mostrar campo texto: Sin dirección
                {
                    direc.Direccion = sinDirec;
                }
            }
            listaDirecPuntoRef.Add(new ResponseFavorites { Nic = "0", Direccion = "Otra" });//Agregar la opción de dirección "otra"
            LstDirecPuntoRef = new ObservableCollection<ResponseFavorites>(listaDirecPuntoRef.OrderBy(x => x.Nic));
            // Looks up the address favourite with the selected poliza's Nic; when the poliza is
            // "Otra", this finds the "Otra" address entry, which also uses Nic "0".
            var markedDirec = LstDirecPuntoRef.Where(p => p.Nic == SelectedPolizas.Nic).FirstOrDefault();
            if (string.IsNullOrEmpty(markedDirec.Direccion))
            {
                SelectedDireccion = LstDirecPuntoRef[0];
            }
            else
            {
                // Setting it runs the address setter, which either copies the address into
                // Direccion or opens the text field for a placeholder entry.
                SelectedDireccion = markedDirec;
            }

        }
        #endregion

        #region Commands
        /// <summary>
        /// Checks the fields in form order and returns false at the first failure after awaiting
        /// its message, so the user sees one problem per attempt. Personal data, poliza, address,
        /// municipality, phone and motive are required, and the sinDirec placeholder counts as a
        /// missing address.
        /// </summary>
        async Task<bool> ValidarDatosPQR()
        {
            if (string.IsNullOrEmpty(Nombres))
            {
                await messageService.ShowMessage("PQR", "El campo nombre es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(Apellidos))
            {
                await messageService.ShowMessage("PQR", "El campo apellido es requerido.");
                return false;
            }
            if (SelectedTipoDeIdentificacion == null)
            {
                await messageService.ShowMessage("PQR", "El campo tipo identificación es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(NumerodeIdentificacion))
            {
                await messageService.ShowMessage("PQR", "El campo número de identificación es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(Poliza))
            {
                await messageService.ShowMessage("PQR", "El campo póliza es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(Direccion) || Direccion == sinDirec)
            {
                await messageService.ShowMessage("PQR", "El campo dirección es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(Municipio))
            {
                await messageService.ShowMessage("PQR", "El campo municipio es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(Celular))
            {
                await messageService.ShowMessage("PQR", "El campo celular es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(Comentarios))
            {
                await messageService.ShowMessage("PQR", "El campo motivo de la PQR es requerido.");
                return false;
            }

            // Each enabled notification channel must be complete; both channels may be enabled,
            // and then both blocks are checked.
            if (SwNotElectronica)
            {
                if (string.IsNullOrEmpty(NombreNotElectronica))
                {
                    await messageService.ShowMessage("NOTIFICACIÓN ELECTRÓNICA", "El campo nombre completo es requerido.");
                    return false;
                }
                if (string.IsNullOrEmpty(EmailNotElectronica))
                {
                    IsRunning = false;
                    await messageService.ShowMessage("NOTIFICACIÓN ELECTRÓNICA", "El campo correo electrónico es requerido.");
                    return false;
                }
                string strRegex = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
                if (Regex.IsMatch(EmailNotElectronica.Trim(), strRegex))
                {
                    if (Regex.Replace(EmailNotElectronica.Trim(), strRegex, string.Empty).Length != 0)
                    {
                        IsRunning = false;
                        await messageService.ShowMessage("NOTIFICACIÓN ELECTRÓNICA", "Correo inválido.");
                        return false;
                    }

                }
                else
                {
                    IsRunning = false;
                    await messageService.ShowMessage("NOTIFICACIÓN ELECTRÓNICA", "Correo inválido.");
                    return false;
                }


            }
            if (SwNotPersonal)
            {
                if (string.IsNullOrEmpty(NombreNotPersonal))
                {
                    await messageService.ShowMessage("NOTIFICACIÓN PERSONAL", "El campo nombre completo es requerido.");
                    return false;
                }
                if (string.IsNullOrEmpty(DireccionNotPersonal))
                {
                    await messageService.ShowMessage("NOTIFICACIÓN PERSONAL", "El campo dirección es requerido.");
                    return false;
                }
                if (string.IsNullOrEmpty(CiudadNotPersonal))
                {
                    await messageService.ShowMessage("NOTIFICACIÓN PERSONAL", "El campo ciudad es requerido.");
                    return false;
                }
            }
            // Reached only when neither switch is on; the constructor turns on electronic
            // notification, so this message appears only after the user switches it off.
            if(SwNotElectronica == false && SwNotPersonal == false)
            {
                await messageService.ShowMessage("NOTIFICACIÓN", "Seleccione con una X, una de las siguientes dos opciones de notificación.\n\n1. NOTIFICACIÓN ELECTRÓNICA.\n2. NOTIFICACIÓN PERSONAL.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the same field rules as ValidarDatosPQR under the "Presentación de recursos"
        /// title. It adds a first check that at least one recurso option is chosen and requires
        /// RadicadoPadre.
        /// </summary>
        async Task<bool> ValidarDatosPQRRecurso()
        {
            // Both options may be on at once; only the case with neither is rejected.
            if (SwRecursoReposicion == false && SwRecursoReposicionApelacion == false)
            {
                await messageService.ShowMessage("PQR", "Seleccione con una X, una de las siguientes dos opciones.\n\n 1. Recurso de reposición.\n 2. Recurso de reposición y en subsidio apelación.");
                return false;
            }

            if (string.IsNullOrEmpty(Nombres))
            {
                await messageService.ShowMessage("Presentación de recursos", "El campo nombre es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(Apellidos))
            {
                await messageService.ShowMessage("Presentación de recursos", "El campo apellido es requerido.");
                return false;
            }
            if (SelectedTipoDeIdentificacion == null)
            {
                await messageService.ShowMessage("Presentación de recursos", "El campo tipo identificación es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(NumerodeIdentificacion))
            {
                await messageService.ShowMessage("Presentación de recursos", "El campo número de identificación es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(Poliza))
            {
                await messageService.ShowMessage("Presentación de recursos", "El campo póliza es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(RadicadoPadre))
            {
                await messageService.ShowMessage("Presentación de recursos", "El campo radicado padre es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(Direccion))
            {
                await messageService.ShowMessage("Presentación de recursos", "El campo dirección es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(Municipio))
            {
                await messageService.ShowMessage("Presentación de recursos", "El campo municipio es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(Celular))
            {
                await messageService.ShowMessage("Presentación de recursos", "El campo celular es requerido.");
                return false;
            }
            if (string.IsNullOrEmpty(Comentarios))
            {
                await messageService.ShowMessage("Presentación de recursos", "El campo motivo de la PQR es requerido.");
                return false;
            }

            if (SwNotElectronica)
            {
                if (string.IsNullOrEmpty(NombreNotElectronica))
                {
                    await messageService.ShowMessage("NOTIFICACIÓN ELECTRÓNICA", "El campo nombre completo es requerido.");
                    return false;
                }
                if (string.IsNullOrEmpty(EmailNotElectronica))
                {
                    IsRunning = false;
                    await messageService.ShowMessage("NOTIFICACIÓN ELECTRÓNICA", "El campo correo electrónico es requerido.");
                    return false;
                }
                // Same whole-text test as in ValidarDatosPQR: the trimmed address must be consumed
                // entirely by the pattern matches.
                string strRegex = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
                if (Regex.IsMatch(EmailNotElectronica.Trim(), strRegex))
                {
                    if (Regex.Replace(EmailNotElectronica.Trim(), strRegex, string.Empty).Length != 0)
                    {
                        IsRunning = false;
                        await messageService.ShowMessage("NOTIFICACIÓN ELECTRÓNICA", "Correo inválido.");
                        return false;
                    }

                }
                else
                {
                    IsRunning = false;
                    await messageService.ShowMessage("NOTIFICACIÓN ELECTRÓNICA", "Correo inválido.");
                    return false;
                }


            }
            if (SwNotPersonal)
            {
                if (string.IsNullOrEmpty(NombreNotPersonal))
                {
                    await messageService.ShowMessage("NOTIFICACIÓN PERSONAL", "El campo nombre completo es requerido.");
                    return false;
                }
                if (string.IsNullOrEmpty(DireccionNotPersonal))
                {
                    await messageService.ShowMessage("NOTIFICACIÓN PERSONAL", "El campo dirección es requerido.");
                    return false;
                }
                if (string.IsNullOrEmpty(CiudadNotPersonal))
                {
                    await messageService.ShowMessage("NOTIFICACIÓN PERSONAL", "El campo ciudad es requerido.");
                    return false;
                }
            }
            // Like the PQR check, this passes by default because the constructor switches
            // electronic notification on.
            if (SwNotElectronica == false && SwNotPersonal == false)
            {
                await messageService.ShowMessage("NOTIFICACIÓN", "Seleccione con una X, una de las siguientes dos opciones de notificación.\n\n1. NOTIFICACIÓN ELECTRÓNICA.\n2. NOTIFICACIÓN PERSONAL.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each read returns a new RelayCommand; the view's command parameter, "PQR" or
        /// "PQR_Recurso", chooses the mode in EnviarDatos.
        /// </summary>
        public ICommand EnviarDatosCommand
        {
            get
            {
                return new RelayCommand<string>(EnviarDatos);
            }
        }

        /// <summary>
        /// Declared async void so it can run as the command's handler. A failed validation returns
        /// before the busy flags or the button change, so the form stays editable for a retry.
        /// </summary>
        async void EnviarDatos(string parametro)
        {

            RadicacionPQR2 pqr = new RadicacionPQR2();

            pqr.ind_App = true;
            string titleRespuesta = string.Empty;
            // Any parameter other than the two handled here runs no validation and leaves
            // titleRespuesta empty.
            if (parametro == "PQR")
            {
                if(await ValidarDatosPQR() == false)
                {
                    return;
                }
                pqr.ind_PQR = true;

                titleRespuesta = "PQR";
            }
            else if (parametro == "PQR_Recurso")
            {
                if (await ValidarDatosPQRRecurso() == false)
                {
                    return;
                }
                // Recurso mode marks the request as not a PQR and carries the parent radicado and
                // both recurso switches.
                pqr.ind_PQR = false;
                pqr.cd_RadicadoPadre = RadicadoPadre;
                pqr.ind_RecursoReposicion = SwRecursoReposicion;
                pqr.ind_RecursoReposicionApelacion = SwRecursoReposicionApelacion;
                titleRespuesta = "Presentación de recursos";
            }

            pqr.cd_Nombres = Nombres;
            pqr.cd_Apellidos = Apellidos;
            // After either validation has passed, SelectedTipoDeIdentificacion is non-null,
            // because both validations reject a missing type.
            pqr.id_TipoIdentificacion = SelectedTipoDeIdentificacion.Value;
            pqr.cd_Identificacion = NumerodeIdentificacion;
            pqr.cd_Poliza = Poliza;
            pqr.cd_Direccion = Direccion;
            pqr.nm_Municipio = Municipio;
            // The email sent here comes from App's session value, not from the CorreoElectronico
            // property bound to the form.
            pqr.cd_Email = App.CorreoElectronico;
            pqr.cd_Celular = Celular;
            pqr.ds_MotivoPQR = Comentarios;

            // Notification fields are copied only for enabled channels; a disabled channel keeps
            // RadicacionPQR2's default values.
            if (SwNotElectronica)
            {
                pqr.ind_NotElectronica = SwNotElectronica;
                pqr.cd_NombreNotElectronica = NombreNotElectronica;
                pqr.cd_EmailNotElectronica = EmailNotElectronica;
            }
            if (SwNotPersonal)
            {
                pqr.ind_NotPersonal = SwNotPersonal;
                pqr.cd_NombreNotPersonal = NombreNotPersonal;
                pqr.cd_DireccionNotPersonal = DireccionNotPersonal;
                pqr.cd_CiudadNotPersonal = CiudadNotPersonal;
            }
            pqr.ind_TerminosCondiciones = SwTerminosCondiciones;

            // The busy state and the disabled button cover only the API call, which starts after
            // validation has passed.
            App.IsRunning = true;
            IsRunning = true;
            BtnEnviarDatosIsEnabled = false;

            // Builds the upload name from "PQR", the current local time formatted as
            // day-month-year_hour-minute-second, and then the existing FileName. A null FileName
            // concatenates as empty, which leaves just the prefix and the time stamp.
            filedata.FileName = "PQR" + DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss") + filedata.FileName;
            string responseApi = await apiService.EnviarPQR(filedata, pqr);

            App.IsRunning = false;
            IsRunning = false;
            BtnEnviarDatosIsEnabled = true;
            // The API's response string becomes the popup message under the mode title, and the
            // page then navigates back without inspecting that response.
            await PopupNavigation.Instance.PushAsync(new MessagePopUp(responseApi, titleRespuesta), true);
            await navigationService.Navigate("Back");

        }
        #endregion
    }
}
