/*
 * Backs a form for filing a PQR: it loads lookup lists from ApiService, prefills the requester's
 * data from App, validates the fields and sends a RadicacionPQR2 with an attached FileToApi. The
 * constructor starts the async loaders, which fill the bound collections as each response arrives.
 * The page calls GetConceptos, GetCiudades, SetTipoIdentificacion, SetConceptoAEnviar and
 * SetRegistradoPor as the user picks values. EnviarDatosCommand then runs BtnClickedCommand, which
 * checks the fields in a fixed order, builds the DTO from the properties, sends it, shows the
 * server's reply and navigates back. IsRunning is the shared busy flag that blocks a second
 * submission while one is in flight.
 */
using DORDAVIO.Clases;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.View;
using GalaSoft.MvvmLight.Command;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace DORDAVIO.ViewModel
{
    /// <summary>
    /// Bindable view model; every public property raises PropertyChanged so the form's bindings
    /// refresh, and the lookup collections are bound directly so items added after an await show up
    /// without reassigning the property.
    /// </summary>
    public class FormularioPQRViewModel : INotifyPropertyChanged
    {
        #region Attributes        
        private ApiService apiService;
        /// <summary>
        /// Attachment sent with every submission from BtnClickedCommand; the constructor creates
        /// it, and as a public field it can be filled from outside before the send.
        /// </summary>
        public FileToApi filedata;
        private MessagingService messageService;
        private NavigationService navigationService;
        private string _CorreoElectronico;
        private bool _AutorizacionNotificacionCorreo;
        private string _NumerodeIdentificacion;
        private string _Nombres;
        private string _Apellidos;
        private string _Direccion;
        private string _Telefono;
        private string _Celular;
        private string _Poliza;
        private string _Comentarios;
        private bool _IsVisibleComentarios;
        private string _Cd_Concepto;
        /// <summary>
        /// Backing flag for IsRunning, the busy indicator that also serves as the re-entry guard in
        /// BtnClickedCommand.
        /// </summary>
        bool isRun;
        private bool _LoadingCiudades;
        /// <summary>
        /// Backing flag for the indicator shown while GetConceptos waits for its concept list.
        /// </summary>
        private bool _IsVisIndTipoSolicitud;
        private ObservableCollection<string> _TipoUsuarioRegistraPQR;
        private RadicacionPQR _RadicacionPQR;
        private int _SelectedIndexTipoIdentificacion;
        private string _Ciudad;
        private string _Barrio;
        private string _Municipio;
        bool _NotElectronica;
        bool _NotPersonal;
        private string _NombreNotElectronica;
        private string _EmailNotElectronica;
        private string _NombreNotPersonal;
        private string _DireccionNotPersonal;
        private string _CiudadNotPersonal;
        private ObservableCollection<Pais> _Paises;
        private ObservableCollection<Ciudad> _Ciudades;
        bool _ListaVisible;
        bool _CiudadesHabilitadas;
        bool _ListaVisibleCiudad;
        /// <summary>
        /// False until GetConceptos has filled TipoConceptos; GetTipoSolicitud resets it to false
        /// when the request types load.
        /// </summary>
        private bool _ConceptoLoaded;
        private string _Pais;
        private int? _idPais;
        private int? _idCiudad;
        #endregion
        #region LifeCicle
        /// <summary>
        /// Raised by every property setter in this class; a null check on each raise lets the
        /// setters run before any view has subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Properties
        /// <summary>
        /// Assigned only through SetRegistradoPor within this class.
        /// </summary>
        public string RegistradoPor { get; set; }
        /// <summary>
        /// Holds cd_TipoIdentificacion of the chosen type; BtnClickedCommand rejects the form while
        /// it is null or empty, and within this class only SetTipoIdentificacion assigns it.
        /// </summary>
        public string TipoIdentificacion { get; set; }
        /// <summary>
        /// Numeric id that goes into the DTO as id_TipoIdentificacion, set together with
        /// TipoIdentificacion by SetTipoIdentificacion.
        /// </summary>
        public int id_TipoIdentificacion { get; set; }
        /// <summary>
        /// Set by GetConceptos before it awaits, so the submission carries the chosen request type
        /// even while the concepts are still loading.
        /// </summary>
        public int IdTipoSolicitud { get; set; }
        public string nm_TipoSolicitudPQR { get; set; }

        #region Formulario Create          
        public string CorreoElectronico
        {
            get { return _CorreoElectronico; }
            set
            {
                // String comparison is by value, so typing the same text again raises no event.
                if (_CorreoElectronico != value)
                {
                    _CorreoElectronico = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CorreoElectronico)));
                }
            }
        }
        public bool AutorizacionNotificacionCorreo
        {
            get { return _AutorizacionNotificacionCorreo; }
            set
            {
                if (_AutorizacionNotificacionCorreo != value)
                {
                    _AutorizacionNotificacionCorreo = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AutorizacionNotificacionCorreo)));
                }
            }
        }

        public string NumerodeIdentificacion
        {
            get { return _NumerodeIdentificacion; }
            set
            {
                if (_NumerodeIdentificacion != value)
                {
                    _NumerodeIdentificacion = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NumerodeIdentificacion)));
                }
            }
        }

        public string Nombres
        {
            get { return _Nombres; }
            set
            {
                if (_Nombres != value)
                {
                    _Nombres = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Nombres)));
                }
            }
        }

        public string Apellidos
        {
            get { return _Apellidos; }
            set
            {
                if (_Apellidos != value)
                {
                    _Apellidos = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Apellidos)));
                }
            }
        }
        public string Direccion
        {
            get { return _Direccion; }
            set
            {
                if (_Direccion != value)
                {
                    _Direccion = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Direccion)));
                }
            }
        }
        public string Telefono
        {
            get { return _Telefono; }
            set
            {
                if (_Telefono != value)
                {
                    _Telefono = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Telefono)));
                }
            }
        }
        public string Celular
        {
            get { return _Celular; }
            set
            {
                if (_Celular != value)
                {
                    _Celular = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Celular)));
                }
            }
        }
        public string Poliza
        {
            get { return _Poliza; }
            set
            {
                if (_Poliza != value)
                {
                    _Poliza = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Poliza)));
                }
            }
        }
        public string Comentarios
        {
            get { return _Comentarios; }
            set
            {
                if (_Comentarios != value)
                {
                    _Comentarios = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Comentarios)));
                }
            }
        }
        /// <summary>
        /// Unlike the text properties, this setter raises PropertyChanged even when the value is
        /// unchanged, so a repeated assignment of the same value still notifies the view.
        /// </summary>
        public bool IsVisibleComentarios
        {
            get { return _IsVisibleComentarios; }
            set
            {
                if (_IsVisibleComentarios != value)
                {
                    _IsVisibleComentarios = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisibleComentarios)));
            }
        }
        /// <summary>
        /// Copied from the chosen concept's id by SetConceptoAEnviar and sent as id_ConceptoPQR.
        /// </summary>
        public string Id_Concepto { get; set; }
        /// <summary>
        /// Holds the chosen concept's code; "Otro" is the code GetConceptos moves to the end of the
        /// list or synthesises when the service returns no concepts.
        /// </summary>
        public string Cd_Concepto
        {
            get { return _Cd_Concepto; }
            set
            {
                if (_Cd_Concepto != value)
                {
                    _Cd_Concepto = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Cd_Concepto)));
                }
            }
        }
        /// <summary>
        /// Raises on every assignment, not only on change; BtnClickedCommand sets it true just
        /// before the network send and false after the reply, and returns at once while it is true.
        /// </summary>
        public bool IsRunning//ActivityIndicator
        {
            get { return this.isRun; }
            set
            {
                if (this.isRun != value)
                {
                    this.isRun = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunning)));
            }
        }
        /// <summary>
        /// True while GetCiudades waits for the service; paired with CiudadesHabilitadas, which is
        /// false for the same span.
        /// </summary>
        public bool LoadingCiudades
        {
            get { return this._LoadingCiudades; }
            set
            {
                if (this._LoadingCiudades != value)
                {
                    this._LoadingCiudades = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LoadingCiudades)));
            }
        }
        public bool IsVisIndTipoSolicitud
        {
            get { return this._IsVisIndTipoSolicitud; }
            set
            {
                if (this._IsVisIndTipoSolicitud != value)
                {
                    this._IsVisIndTipoSolicitud = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisIndTipoSolicitud)));
            }
        }
        /// <summary>
        /// Backing store is itself an auto-property; the public property below adds the change
        /// notification.
        /// </summary>
        private ObservableCollection<ResponseFavorites> _Suscripciones { get; set; }
        public ObservableCollection<ResponseFavorites> Suscripciones
        {
            get { return this._Suscripciones; }
            set
            {
                if (this._Suscripciones != value)
                {
                    this._Suscripciones = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Suscripciones)));
            }
        }

        private ObservableCollection<TipoReclamo> _TipoReclamos { get; set; }
        public ObservableCollection<TipoReclamo> TipoReclamos
        {
            get { return _TipoReclamos; }
            set
            {
                if (_TipoReclamos != value)
                {
                    _TipoReclamos = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TipoReclamos)));
            }
        }
        private ObservableCollection<TipoSolicitud> _TipoSolicitud { get; set; }
        public ObservableCollection<TipoSolicitud> TipoSolicitud
        {
            get { return this._TipoSolicitud; }
            set
            {
                if (this._TipoSolicitud != value)
                {
                    this._TipoSolicitud = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TipoSolicitud)));
            }
        }
        private ObservableCollection<TipoConcepto> _TipoConcepto { get; set; }
        public ObservableCollection<TipoConcepto> TipoConceptos
        {
            get { return this._TipoConcepto; }
            set
            {
                if (this._TipoConcepto != value)
                {
                    this._TipoConcepto = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TipoConcepto)));
            }
        }

        private ObservableCollection<TipoIdentificacion> _TipoDeIdentificacion { get; set; }
        public ObservableCollection<TipoIdentificacion> TipoDeIdentificacion
        {
            get { return this._TipoDeIdentificacion; }
            set
            {
                if (this._TipoDeIdentificacion != value)
                {
                    this._TipoDeIdentificacion = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TipoIdentificacion)));
            }
        }
        /// <summary>
        /// Filled by the constructor with three fixed options in the order Arrendatario,
        /// Propietario, Otro.
        /// </summary>
        public ObservableCollection<string> TipoUsuarioRegistraPQR
        {
            get { return this._TipoUsuarioRegistraPQR; }
            set
            {
                if (this._TipoUsuarioRegistraPQR != value)
                {
                    this._TipoUsuarioRegistraPQR = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TipoUsuarioRegistraPQR)));
                }

            }
        }
        /// <summary>
        /// Raises only when a different instance is assigned; changes inside the same RadicacionPQR
        /// object raise nothing here.
        /// </summary>
        public RadicacionPQR RadicacionPQR
        {
            get { return this._RadicacionPQR; }
            set
            {
                if (this._RadicacionPQR != value)
                {
                    this._RadicacionPQR = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RadicacionPQR)));
                }

            }
        }

        /// <summary>
        /// Changing this index does not update TipoIdentificacion or id_TipoIdentificacion; those
        /// change only through SetTipoIdentificacion.
        /// </summary>
        public int SelectedIndexTipoIdentificacion
        {
            get { return this._SelectedIndexTipoIdentificacion; }
            set
            {
                if (_SelectedIndexTipoIdentificacion != value)
                {
                    _SelectedIndexTipoIdentificacion = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedIndexTipoIdentificacion)));
                }
            }
        }

        /// <summary>
        /// Required by BtnClickedCommand and copied into the DTO's nm_Municipio.
        /// </summary>
        public string Ciudad
        {
            get { return this._Ciudad; }
            set
            {
                if (_Ciudad != value)
                {
                    _Ciudad = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Ciudad)));
                }
            }
        }

        public string Barrio
        {
            get { return this._Barrio; }
            set
            {
                if (_Barrio != value)
                {
                    _Barrio = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Barrio)));
                }
            }
        }

        public string Municipio
        {
            get { return this._Municipio; }
            set
            {
                if (_Municipio != value)
                {
                    _Municipio = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Municipio)));
                }
            }
        }
        /// <summary>
        /// Copied as ind_NotElectronica; the name and email fields below go into the DTO whatever
        /// its value.
        /// </summary>
        public bool NotElectronica
        {
            get { return this._NotElectronica; }
            set
            {
                if (_NotElectronica != value)
                {
                    _NotElectronica = value;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NotElectronica)));
            }
        }
        /// <summary>
        /// Copied as ind_NotPersonal, with the name, address and city fields below sent alongside
        /// it.
        /// </summary>
        public bool NotPersonal
        {
            get { return this._NotPersonal; }
            set
            {
                if (_NotPersonal != value)
                {
                    _NotPersonal = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NotPersonal)));
            }
        }
        public string NombreNotElectronica
        {
            get { return this._NombreNotElectronica; }
            set
            {
                if (_NombreNotElectronica != value)
                {
                    _NombreNotElectronica = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NombreNotElectronica)));
                }
            }
        }
        public string EmailNotElectronica
        {
            get { return this._EmailNotElectronica; }
            set
            {
                if (_EmailNotElectronica != value)
                {
                    _EmailNotElectronica = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EmailNotElectronica)));
                }
            }
        }
        public string NombreNotPersonal
        {
            get { return this._NombreNotPersonal; }
            set
            {
                if (_NombreNotPersonal != value)
                {
                    _NombreNotPersonal = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NombreNotPersonal)));
                }
            }
        }
        public string DireccionNotPersonal
        {
            get { return this._DireccionNotPersonal; }
            set
            {
                if (_DireccionNotPersonal != value)
                {
                    _DireccionNotPersonal = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DireccionNotPersonal)));
                }
            }
        }
        public string CiudadNotPersonal
        {
            get { return this._CiudadNotPersonal; }
            set
            {
                if (_CiudadNotPersonal != value)
                {
                    _CiudadNotPersonal = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CiudadNotPersonal)));
                }
            }
        }
        /// <summary>
        /// GetPaises replaces this whole collection rather than adding to it, so this setter's
        /// notification is what makes the country list appear.
        /// </summary>
        public ObservableCollection<Pais> Paises
        {
            get { return this._Paises; }
            set
            {
                if (this._Paises != value)
                {
                    this._Paises = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Paises)));
            }
        }
        /// <summary>
        /// Cleared and refilled in place by GetCiudades, so the same instance stays bound across
        /// country changes.
        /// </summary>
        public ObservableCollection<Ciudad> Ciudades
        {
            get { return this._Ciudades; }
            set
            {
                if (this._Ciudades != value)
                {
                    this._Ciudades = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Ciudades)));
            }
        }
        public bool ListaVisible
        {
            get { return this._ListaVisible; }
            set
            {
                if (_ListaVisible != value)
                {
                    _ListaVisible = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ListaVisible)));
            }
        }
        public bool CiudadesHabilitadas
        {
            get { return this._CiudadesHabilitadas; }
            set
            {
                if (_CiudadesHabilitadas != value)
                {
                    _CiudadesHabilitadas = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CiudadesHabilitadas)));
            }
        }

        public bool ListaVisibleCiudad
        {
            get { return this._ListaVisibleCiudad; }
            set
            {
                if (_ListaVisibleCiudad != value)
                {
                    _ListaVisibleCiudad = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ListaVisibleCiudad)));
            }
        }
        public bool ConceptoLoaded
        {
            get { return this._ConceptoLoaded; }
            set
            {
                if (_ConceptoLoaded != value)
                {
                    _ConceptoLoaded = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ConceptoLoaded)));
            }
        }
        public string Pais
        {
            get { return this._Pais; }
            set
            {
                if (_Pais != value)
                {
                    _Pais = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Pais)));
            }
        }

        /// <summary>
        /// Like the other flag setters here, this raises PropertyChanged on every assignment,
        /// including a repeated null.
        /// </summary>
        public int? idPais
        {
            get { return this._idPais; }
            set
            {
                if (_idPais != value)
                {

                    _idPais = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(idPais)));
            }
        }

        public int? idCiudad
        {
            get { return this._idCiudad; }
            set
            {
                if (_idCiudad != value)
                {
                    _idCiudad = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(idCiudad)));
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Builds the service objects, creates empty collections so bindings have something to
        /// attach to before data arrives, starts the lookup loads and prefills the requester fields
        /// from the values kept on App.
        /// </summary>
        public FormularioPQRViewModel()
        {
            TipoDeIdentificacion = App.TipoDeIdentificacion;
            apiService = new ApiService();
            navigationService = new NavigationService();
            this.filedata = new FileToApi();
            Suscripciones = new ObservableCollection<ResponseFavorites>();
            TipoReclamos = new ObservableCollection<TipoReclamo>();
            TipoSolicitud = new ObservableCollection<TipoSolicitud>();
            TipoConceptos = new ObservableCollection<TipoConcepto>();
            // The collection from App assigned above is replaced here by an empty one that
            // GetTipoDocumentos fills.
            TipoDeIdentificacion = new ObservableCollection<TipoIdentificacion>();
            Paises = new ObservableCollection<Pais>();
            Ciudades = new ObservableCollection<Ciudad>();
            TipoUsuarioRegistraPQR = new ObservableCollection<string>();

            // Each loader is async void and hands control back at its first await, so these five
            // calls start their requests without waiting for one another and fill their
            // collections in whatever order the responses come back.
            IsRunning = true;
            GetSuscripciones();
            GetTipoReclamos();
            GetTipoSolicitud();
            GetPaises();
            GetTipoDocumentos();
            IsRunning = false;
            ListaVisible = false;
            CiudadesHabilitadas = false;
            // Created after the loaders start; only BtnClickedCommand uses it.
            messageService = new MessagingService();
            ConceptoLoaded = false;

            // Default is authorised; BtnClickedCommand sends this value as
            // ind_TerminosCondiciones.
            AutorizacionNotificacionCorreo = true;

            // RegistroPQR inquilino  
            TipoUsuarioRegistraPQR.Add("Arrendatario");
            TipoUsuarioRegistraPQR.Add("Propietario");
            TipoUsuarioRegistraPQR.Add("Otro");

            // Prefill from the values kept on App; Poliza takes App.NIC.
            this.CorreoElectronico = App.CorreoElectronico;
            this.NumerodeIdentificacion = App.NumeroDocumento;
            this.Nombres = App.Nombre;
            this.Celular = App.NumeroCelular;
            this.Poliza = App.NIC;
            // Index 1 preselects the second entry of the identification-type list.
            this.SelectedIndexTipoIdentificacion = 1;

            // A null surname is copied as is, because calling TrimStart on null would throw;
            // otherwise leading spaces are dropped, so "  Pérez" becomes "Pérez".
            if (App.Apellidos == null)
            {
                this.Apellidos = App.Apellidos;
            }
            else
            {
                this.Apellidos = App.Apellidos.TrimStart();
            }
            // Starts empty, so BtnClickedCommand asks for the description until the user types
            // one.
            this.Comentarios = "";
        }

        /// <summary>
        /// Loads the cities of one country: the list is disabled and the spinner shown before the
        /// await, the same collection is cleared and refilled, then the list is enabled again.
        /// Nothing here catches a failure from the service call; in that case the lines after the
        /// await do not run, so LoadingCiudades stays true and CiudadesHabilitadas stays false.
        /// </summary>
        public async void GetCiudades(int id_pais)
        {
            CiudadesHabilitadas = false;
            LoadingCiudades = true;
            var ciudades = await apiService.GetCiudades(id_pais);
            // Clearing after the await keeps the previous country's cities visible until the new
            // ones have arrived.
            Ciudades.Clear();
            foreach (var ciudad in ciudades)
            {
                Ciudades.Add(ciudad);
            }
            LoadingCiudades = false;
            CiudadesHabilitadas = true;

        }

        /// <summary>
        /// Fetches the countries once and wraps them in a new collection assigned to Paises.
        /// </summary>
        async void GetPaises()
        {
            var paises = await apiService.GetPaises();
            this.Paises = new ObservableCollection<Pais>(paises);
        }

        /// <summary>
        /// Loads the user's subscriptions, keyed by the email and the Dnn user id held on App, and
        /// appends them to the existing collection.
        /// </summary>
        async void GetSuscripciones()
        {
            var favorites = await apiService.GetFavoritos(App.CorreoElectronico, App.IdUsuarioDnn);
            foreach (var favorite in favorites) { Suscripciones.Add(favorite); }
        }

        /// <summary>
        /// Loads the request types, trims each name, passes it through FirstCharToUpper and writes
        /// a numbered label into nm_TipoSolicitudPQR_num. Numbering starts at 1 in the service's
        /// order: for three types the labels begin "1. ", "2. " and "3. ".
        /// </summary>
        async void GetTipoSolicitud()
        {
            // Reset before the await so no concept list counts as loaded while the request types
            // are being fetched.
            ConceptoLoaded = false;
            var tipoSolicitud = await apiService.GetTipoSolicitud();
            int index = 1;
            foreach (var solicitud in tipoSolicitud)
            {
                string nm_TipoSolicitudPQR = solicitud.nm_TipoSolicitudPQR.Trim().FirstCharToUpper();
                solicitud.nm_TipoSolicitudPQR = nm_TipoSolicitudPQR;
                solicitud.nm_TipoSolicitudPQR_num = $"{index}. " + nm_TipoSolicitudPQR;
                TipoSolicitud.Add(solicitud);
                index++;
            }
        }

        /// <summary>
        /// Loads the concepts of one request type, numbers them and keeps the one coded "Otro" at
        /// the end of the list; when the service returns none, a single "Otro" entry is added.
        /// IsVisIndTipoSolicitud shows an indicator during the load and ConceptoLoaded is set true
        /// at the end.
        /// </summary>
        public async void GetConceptos(int idTipoSolicitud)
        {
            this.IdTipoSolicitud = idTipoSolicitud;
            IsVisIndTipoSolicitud = true;
            // Cleared before the await so concepts of the previous request type disappear right
            // away.
            TipoConceptos.Clear();
            var tipoConceptos = await apiService.GetConceptoSolicitud(idTipoSolicitud);
            if (tipoConceptos.Count > 0)
            {
                // The index advances for every item, "Otro" included, so the labels follow the
                // service's positions: for A, Otro, B the labels are "1. A" and "3. B", the index
                // ends at 4 and "Otro" is appended last as "4. Otro".
                int index = 1;
                TipoConcepto conceptoOtro = null;
                foreach (var concepto in tipoConceptos)
                {
                    if (concepto.cd_ConceptoPQR != "Otro")
                    {
                        concepto.nm_ConceptoPQR = concepto.nm_ConceptoPQR.Trim().FirstCharToUpper();
                        concepto.nm_ConceptoPQR_num = $"{index}. " + concepto.nm_ConceptoPQR;
                        TipoConceptos.Add(concepto);
                    }
                    else
                    {
                        // Held back rather than added; if several items carry the "Otro" code,
                        // only the last one is kept and the others are dropped. Its name is not
                        // trimmed or recased.
                        conceptoOtro = concepto;
                    }
                    index++;
                }
                if (conceptoOtro != null)
                {
                    // "Otro" was not added in the loop, so this Remove finds nothing and the Add
                    // below puts it at the end.
                    TipoConceptos.Remove(conceptoOtro);
                    conceptoOtro.nm_ConceptoPQR_num = $"{index}. " + conceptoOtro.nm_ConceptoPQR;
                    TipoConceptos.Add(conceptoOtro);
                }
            }
            else
            {
                // Synthetic fallback with no id set, so after SetConceptoAEnviar picks it the DTO
                // gets a default id_ConceptoPQR and the code "Otro".
                TipoConceptos.Add(new TipoConcepto() { nm_ConceptoPQR = "Otro", cd_ConceptoPQR = "Otro" });
            }
            IsVisIndTipoSolicitud = false;
            ConceptoLoaded = true;
        }

        /// <summary>
        /// Loads the identification types into TipoDeIdentificacion. Names are trimmed for the
        /// comparison; all types except "NIT" get the trimmed, recased name written back, while a
        /// NIT entry keeps its name exactly as the service sent it, spaces included.
        /// </summary>
        public async void GetTipoDocumentos()
        {
            var tiposIdentificacion = await apiService.GetTiposIdentificacion();
            foreach (var tipoIdentificacion in tiposIdentificacion)
            {
                string nm_TipoIdentificacion = tipoIdentificacion.nm_TipoIdentificacion.Trim();
                if (nm_TipoIdentificacion != "NIT")
                {
                    nm_TipoIdentificacion = nm_TipoIdentificacion.FirstCharToUpper();
                    tipoIdentificacion.nm_TipoIdentificacion = nm_TipoIdentificacion;
                }
                TipoDeIdentificacion.Add(tipoIdentificacion);
            }
        }

        /// <summary>
        /// Called when the user picks a type; sets both the code that the required-field check
        /// reads and the id that goes into the DTO.
        /// </summary>
        internal void SetTipoIdentificacion(TipoIdentificacion tipoIdentificacion)
        {
            this.TipoIdentificacion = tipoIdentificacion.cd_TipoIdentificacion;
            this.id_TipoIdentificacion = tipoIdentificacion.id_TipoIdentificacion;
        }
        /// <summary>
        /// Appends the complaint types from the service to TipoReclamos in the order received.
        /// </summary>
        async void GetTipoReclamos()
        {
            var reclamos = await apiService.GetTipoReclamos();
            foreach (var reclamo in reclamos)
            {
                TipoReclamos.Add(reclamo);
            }
        }
        /// <summary>
        /// Sends the DTO with the attachment and returns the service's reply string, which
        /// BtnClickedCommand shows to the user verbatim.
        /// </summary>
        public async Task<string> EnviarPQR(FileToApi archivo, RadicacionPQR2 PQR)
        {
            return await apiService.EnviarPQR(archivo, PQR);
        }


        /// <summary>
        /// Copies the chosen concept's id and code; these are what the DTO carries, not the index
        /// shown in the list.
        /// </summary>
        public void SetConceptoAEnviar(TipoConcepto tipoConcepto)
        {
            this.Id_Concepto = tipoConcepto.id_ConceptoPQR;
            this.Cd_Concepto = tipoConcepto.cd_ConceptoPQR;
        }

        public void SetRegistradoPor(string registradoPor)
        {
            this.RegistradoPor = registradoPor;
        }

        /// <summary>
        /// Validates the form, builds a RadicacionPQR2 from the properties and sends it. Each check
        /// shows one message and returns, so the user sees only the first problem, in this order:
        /// names, surname, identification type, email, email format, identification number, city,
        /// address, mobile, description, then the email format again.
        /// </summary>
        private async void BtnClickedCommand()
        {
            // A tap while the request is in flight is ignored, so the PQR is filed once.
            if (IsRunning)
            {
                return;
            }
            if (string.IsNullOrEmpty(Nombres))
            {
                await messageService.ShowMessage("PQR", "El campo nombre es requerido.");
                return;
            }
            if (string.IsNullOrEmpty(Apellidos))
            {
                await messageService.ShowMessage("PQR", "El campo apellido es requerido.");
                return;
            }
            if (string.IsNullOrEmpty(TipoIdentificacion))
            {
                await messageService.ShowMessage("PQR", "El campo tipo identificación es requerido.");
                return;
            }
            if (string.IsNullOrEmpty(CorreoElectronico))
            {
                IsRunning = false;
                await messageService.ShowMessage("PQR", "El campo correo electrónico es requerido.");
                return;
            }

            string patternEmail = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
            if (Regex.IsMatch(CorreoElectronico, patternEmail))
            {
                if (Regex.Replace(CorreoElectronico, patternEmail, String.Empty).Length != 0)
                {
                    IsRunning = false;
                    await messageService.ShowMessage("PQR", "Correo invalido.");
                    return;
                }
            }
            else
            {
                IsRunning = false;
                await messageService.ShowMessage("PQR", "Correo invalido.");
                return;
            }
            if (string.IsNullOrEmpty(NumerodeIdentificacion))
            {
                await messageService.ShowMessage("PQR", "El campo número de identificación es requerido.");
                return;
            }
            // The city is sent as nm_Municipio below.
            if (string.IsNullOrEmpty(Ciudad)) {

                await messageService.ShowMessage("PQR", "El campo Ciudad es requerido.");
                return;
            }
            if (string.IsNullOrEmpty(Direccion))
            {
                await messageService.ShowMessage("PQR", "El campo dirección es requerido.");
                return;
            }
            if (string.IsNullOrEmpty(Celular))
            {
                await messageService.ShowMessage("PQR", "El campo Celular es requerido.");
                return;
            }
            if (string.IsNullOrEmpty(Comentarios))
            {
                await messageService.ShowMessage("PQR", "El campo Descripción de la PQR es requerido.");
                return;
            }
           
            string pattern = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
            if (Regex.IsMatch(CorreoElectronico, pattern))
            {
                if (Regex.Replace(CorreoElectronico, pattern, String.Empty).Length != 0)
                {
                    await messageService.ShowMessage("PQR", "El formato de correo electrónico no es correcto.");
                    return;
                }
            }
            else
            {
                await messageService.ShowMessage("PQR", "El formato de correo electrónico no es correcto.");
                return;
            }
            // ind_PQR and ind_App are fixed true for every submission from this form.
            RadicacionPQR2 userDto = new RadicacionPQR2();
            userDto.ind_PQR = true;
            userDto.ind_App = true;
            userDto.cd_Nombres = this.Nombres;
            userDto.cd_Apellidos = this.Apellidos;
            userDto.id_TipoIdentificacion = this.id_TipoIdentificacion;

            userDto.cd_Identificacion = NumerodeIdentificacion;
            userDto.cd_Poliza = Poliza;
            userDto.cd_Direccion = Direccion;
            userDto.nm_Municipio = Ciudad;
            userDto.cd_Email = CorreoElectronico;
            userDto.cd_Celular = Celular;
            userDto.ds_MotivoPQR = Comentarios;
            userDto.id_TipoSolicitudPQR = IdTipoSolicitud;
            // Id_Concepto and Cd_Concepto hold whatever SetConceptoAEnviar last stored; if no
            // concept was picked they are still at their defaults.
            userDto.id_ConceptoPQR = Id_Concepto;
            userDto.cd_ConceptoPQR = Cd_Concepto;
            userDto.ind_NotElectronica = NotElectronica;
            userDto.cd_NombreNotElectronica = NombreNotElectronica;
            userDto.cd_EmailNotElectronica = EmailNotElectronica;
            userDto.ind_NotPersonal = NotPersonal;
            userDto.cd_NombreNotPersonal = NombreNotPersonal;
            userDto.cd_DireccionNotPersonal = DireccionNotPersonal;
            userDto.cd_CiudadNotPersonal = CiudadNotPersonal;

            // The authorisation toggle, true unless the user cleared it, is sent as acceptance of
            // the terms.
            userDto.ind_TerminosCondiciones = AutorizacionNotificacionCorreo;
            // Submissions from this form never have a parent filing and are never reconsideration
            // or appeal requests.
            userDto.cd_RadicadoPadre = null;
            userDto.ind_RecursoReposicion = false;
            userDto.ind_RecursoReposicionApelacion = false;
            
            // Set only after every check has passed, so a failed check never leaves the busy flag
            // on.
            IsRunning = true;           

            var Response = await this.EnviarPQR(this.filedata, userDto);
            IsRunning = false;
            // The message shown is the service's reply text, then the page navigates back whatever
            // that reply says.
            await messageService.ShowMessage("PQR", Response);
            await this.navigationService.Navigate("Back");
        }       
        /// <summary>
        /// Each read of this property creates a new RelayCommand. No CanExecute is given, so the
        /// command is always enabled; BtnClickedCommand ignores it while a request is in flight.
        /// </summary>
        public ICommand EnviarDatosCommand
        {
            get
            {
                return new RelayCommand(BtnClickedCommand);
            }
        }
              

        /// <summary>
        /// Like EnviarDatosCommand, a new RelayCommand is built on each read and has no CanExecute.
        /// </summary>
        public ICommand AutorizacionTerminosClicCommand
        {
            get
            {
                return new RelayCommand(AutorizacionTerminosClic);
            }
        }

        /// <summary>
        /// Opens the authorisation terms as a popup over the form through the Rg.Plugins.Popup
        /// navigation stack.
        /// </summary>
        async void AutorizacionTerminosClic()
        {
            await PopupNavigation.Instance.PushAsync(new AutorizacionTerminosPage());
        }
    }
}
