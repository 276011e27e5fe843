/*
 * Drives the invoice list screen. CargarDatosAsync runs from the constructor and creates Facturas
 * before its first await, so the list exists before any loader runs. FiltrarFacturasPoliza,
 * Refrescar and FiltrarFacturasEstado each fetch one page of documents from ApiService, decorate
 * each row, drop AV rows into nothing and refill Facturas in place. After every fill,
 * controlarPaginacion derives the Next, Previous and SinRegistros flags from Pagina, Registros and
 * the first row's total count. Commands route row actions to payment, PDF or receipt downloads,
 * barcode navigation, and grouping or ungrouping of accounts, most of which toggle IsRunning
 * around their awaits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Plugin.Connectivity;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using DORDAVIO.Services;
using DORDAVIO.Model;
using DORDAVIO.Clases;
using DORDAVIO.Interfaces;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Newtonsoft.Json.Linq;
using System.IO;

namespace DORDAVIO.ViewModel
{
    /// <summary>
    /// Keeps the list state, paging counters and selected filter as bindable properties, and starts
    /// async work from async void methods. Callers therefore cannot await completion and can only
    /// watch IsRunning.
    /// </summary>
    public class ListadoFacturasViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Public so that code outside can reach the message helper through ns.Ms, as
        /// DescargarReciboCaja and DescargarPdf do.
        /// </summary>
        public NavigationService ns;
        public ApiService apiService;
        private MessagingService messagingService;
        /// <summary>
        /// Legend icons for the document states. They are filled once by CargarDatosAsync from
        /// base64 strings and are not tied to any row.
        /// </summary>
        private ImageSource _FacturaCorriente;
        private ImageSource _CuponDePago;
        private ImageSource _DocumentoPorPagar;
        private ImageSource _CuentaAgrupada;
        private ImageSource _DocumentoNoPagable;
        private ImageSource _DocumentoPagado;
        private ImageSource _ReciboDeCaja;
        private ImageSource _PagoEnProceso;
        private ImageSource _PagoBloqueado;
        /// <summary>
        /// The ObservableCollection instance is cleared and refilled by the loaders rather than
        /// replaced. Only CargarDatosAsync assigns a new one.
        /// </summary>
        private ObservableCollection<Documento> _Facturas;
        private ObservableCollection<ResponseFavorites> _polizas;
        private ResponseFavorites _poliza;
        /// <summary>
        /// The document last passed to Pagar. PagarConAporte reads its NumeroFactura, so Pagar must
        /// run first.
        /// </summary>
        private Documento _documentoConAporte;
        /// <summary>
        /// Its Value is turned into the estado filter string. A value whose string form is "0"
        /// means no state filter and is sent as an empty string.
        /// </summary>
        private EstadoDocumento _estadoDocumento;
        private bool isRun;
        private bool _Next;
        private bool _Previous;
        private string _TxtMensaje;
        private bool _SinRegistros;
        /// <summary>
        /// One-based current page. PreviousPage keeps it at 1 or above, and NextPage raises it
        /// without an upper check.
        /// </summary>
        private short _Pagina;
        /// <summary>
        /// Page size sent to GetDocumentos and used as the divisor in controlarPaginacion. The
        /// constructor sets it to 5.
        /// </summary>
        private short _Registros;
        private string _PolizasStr;
        /// <summary>
        /// Filled by Pagar from GetTuInformacion and reused by PagarConAporte, which needs it
        /// non-null.
        /// </summary>
        private TuInformacion _infoUsuario;
        /// <summary>
        /// Each property setter in this class stores the value only when it differs, but raises
        /// PropertyChanged on every assignment, equal or not. Bindings therefore refresh even when
        /// the same value is set again.
        /// </summary>
        public ImageSource FacturaCorriente
        {
            get => _FacturaCorriente;
            set
            {
                if (_FacturaCorriente != value)
                {
                    _FacturaCorriente = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FacturaCorriente)));
            }
        }
        public ImageSource CuponDePago
        {
            get => _CuponDePago;
            set
            {
                if (_CuponDePago != value)
                {
                    _CuponDePago = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CuponDePago)));
            }
        }
        public ImageSource DocumentoPorPagar
        {
            get => _DocumentoPorPagar;
            set
            {
                if (_DocumentoPorPagar != value)
                {
                    _DocumentoPorPagar = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DocumentoPorPagar)));
            }
        }
        public ImageSource CuentaAgrupada
        {
            get => _CuentaAgrupada;
            set
            {
                if (_CuentaAgrupada != value)
                {
                    _CuentaAgrupada = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CuentaAgrupada)));
            }
        }
        public ImageSource DocumentoNoPagable
        {
            get => _DocumentoNoPagable;
            set
            {
                if (_DocumentoNoPagable != value)
                {
                    _DocumentoNoPagable = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DocumentoNoPagable)));
            }
        }
        public ImageSource DocumentoPagado
        {
            get => _DocumentoPagado;
            set
            {
                if (_DocumentoPagado != value)
                {
                    _DocumentoPagado = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DocumentoPagado)));
            }
        }
        public ImageSource ReciboDeCaja
        {
            get => _ReciboDeCaja;
            set
            {
                if (_ReciboDeCaja != value)
                {
                    _ReciboDeCaja = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ReciboDeCaja)));
            }
        }
        public ImageSource PagoEnProceso
        {
            get => _PagoEnProceso;
            set
            {
                if (_PagoEnProceso != value)
                {
                    _PagoEnProceso = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PagoEnProceso)));
            }
        }
        public ImageSource PagoBloqueado
        {
            get => _PagoBloqueado;
            set
            {
                if (_PagoBloqueado != value)
                {
                    _PagoBloqueado = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PagoBloqueado)));
            }
        }
        public ObservableCollection<Documento> Facturas
        {
            get => _Facturas;
            set
            {
                if (_Facturas != value)
                {
                    _Facturas = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Facturas)));
            }
        }
        public ObservableCollection<ResponseFavorites> Polizas
        {
            get => _polizas;
            set
            {
                if (_polizas != value)
                {
                    _polizas = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Polizas)));
            }
        }

        public ResponseFavorites Poliza
        {
            get => _poliza;
            set
            {
                if (_poliza != value)
                {
                    _poliza = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Poliza)));
            }
        }
        public Documento DocumentoConAporte
        {
            get => _documentoConAporte;
            set
            {
                if (_documentoConAporte != value)
                {
                    _documentoConAporte = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DocumentoConAporte)));
            }
        }

        public EstadoDocumento EstadoDocumento
        {
            get => _estadoDocumento;
            set
            {
                if (_estadoDocumento != value)
                {
                    _estadoDocumento = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EstadoDocumento)));
            }
        }
        /// <summary>
        /// The busy flag bound by the view. Each action sets it to true and back to false itself,
        /// so overlapping actions can clear it while another is still awaiting.
        /// </summary>
        public bool IsRunning
        {
            get { return isRun; }
            set
            {
                if (isRun != value)
                {
                    isRun = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunning)));
            }
        }
        /// <summary>
        /// Set only by controlarPaginacion. It is true when a later page exists according to the
        /// total row count.
        /// </summary>
        public bool Next
        {
            get { return _Next; }
            set
            {
                if (_Next != value)
                {
                    _Next = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Next)));
            }
        }
        /// <summary>
        /// Set only by controlarPaginacion. It is false on page 1 and true on any other page.
        /// </summary>
        public bool Previous
        {
            get { return _Previous; }
            set
            {
                if (_Previous != value)
                {
                    _Previous = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Previous)));
            }
        }

        /// <summary>
        /// Holds the last message for offline or empty results. A successful load does not reset
        /// it, so the old text stays until the next message replaces it.
        /// </summary>
        public string TxtMensaje
        {
            get { return _TxtMensaje; }
            set
            {
                if (_TxtMensaje != value)
                {
                    _TxtMensaje = value;
                }
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TxtMensaje)));

            }
        }
        /// <summary>
        /// True when Facturas ends up empty, whether the cause is being offline, an empty response,
        /// or a page whose rows were all AV.
        /// </summary>
        public bool SinRegistros
        {
            get { return _SinRegistros; }
            set
            {
                if (_SinRegistros != value)
                {
                    _SinRegistros = value;
                }
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SinRegistros)));
            }
        }

        public short Pagina
        {
            get { return _Pagina; }
            set
            {
                if (_Pagina != value)
                {
                    _Pagina = value;
                }
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Pagina)));
            }
        }

        public short Registros
        {
            get { return _Registros; }
            set
            {
                if (_Registros != value)
                {
                    _Registros = value;
                }
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Registros)));
            }
        }

        public string PolizasStr
        {
            get => _PolizasStr;
            set
            {
                if (_PolizasStr != value)
                {
                    _PolizasStr = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PolizasStr)));
            }
        }

        public TuInformacion infoUsuario
        {
            get => _infoUsuario;
            set
            {
                if (_infoUsuario != value)
                {
                    _infoUsuario = value;
                }

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(infoUsuario)));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The order matters here. Poliza is set before CargarDatosAsync starts. CargarDatosAsync
        /// runs synchronously up to its GetFavoritos await, so the icons and an empty Facturas
        /// exist when the next line runs. PolizasStr is then copied while the favourites may still
        /// be loading.
        /// </summary>
        public ListadoFacturasViewModel()
        {
            this.apiService = new ApiService();
            this.ns = new NavigationService();
            this.messagingService = new MessagingService();
            // Paging starts on the first page with five rows per request.
            this.Pagina = 1;
            this.Registros = 5;
            this.Poliza = App.PolizaDefault;
            // Not awaited. The constructor returns at the first await inside CargarDatosAsync, and
            // the rest of that method finishes later on its own.
            this.CargarDatosAsync();
            PolizasStr = App.PolizasStr;
        }

        /// <summary>
        /// Each read of this property creates a new RelayCommand wrapping PreviousPage. The same
        /// holds for every command property in the class.
        /// </summary>
        public ICommand PreviousPageCommand => new RelayCommand(this.PreviousPage);

        private void PreviousPage()
        {
            // Stops at the first page so that Pagina never drops below 1.
            if (this.Pagina == 1)
                return;

            // The short cast is needed because the arithmetic on a short produces an int.
            this.Pagina = (short)(this.Pagina - 1);
            this.IsRunning = true;
            // Not awaited. FiltrarFacturasPoliza clears IsRunning when its fetch finishes.
            this.FiltrarFacturasPoliza();
        }

        public ICommand NextPageCommand => new RelayCommand(this.NextPage);

        /// <summary>
        /// Always increments. It does not read Next, which holds the only upper bound, computed by
        /// controlarPaginacion.
        /// </summary>
        private void NextPage()
        {
            this.Pagina = (short)(this.Pagina + 1);
            this.IsRunning = true;
            // A page past the last one comes back empty, and controlarPaginacion then shows
            // SinRegistros with Next unchanged.
            this.FiltrarFacturasPoliza();

        }

        /// <summary>
        /// Loads the current page under the current state filter. It expects the caller to have set
        /// IsRunning already, as PreviousPage and NextPage do, and clears IsRunning itself at the
        /// end.
        /// </summary>
        public async void FiltrarFacturasPoliza()
        {
            // Offline, the list is emptied and the empty state is shown without calling the API.
            // Paging flags keep their previous values.
            if (!CrossConnectivity.Current.IsConnected)
            {
                TxtMensaje = "Verifique su conexión a internet para cargar las facturas.";
                this.IsRunning = false;
                this.SinRegistros = true;
                // Relies on Facturas already being created by CargarDatosAsync.
                Facturas.Clear();
                return;
            }

            string estado = "";

            // A missing state or a state of "0" both produce the empty filter. For example, a
            // Value whose string is "3" is sent as "3", while "0" is sent as "".
            if (EstadoDocumento != null)
            {
                estado = EstadoDocumento.Value.ToString();
                if (estado == "0")
                {
                    estado = "";
                }
            }

            List<Documento> documentos = new List<Documento>();
            // The document list is requested for App.Polizas, not for the Poliza property. Pagina
            // and Registros choose which slice of rows comes back.
            documentos = await apiService.GetDocumentos(App.Polizas, estado, this.Pagina, this.Registros, App.IdUsuarioDnn);
            // Cleared only after the response arrives, so the old page stays visible while the
            // request is pending.
            Facturas.Clear();
            // Only an empty response sets the message. A page that empties because every row is AV
            // leaves TxtMensaje as it was.
            if (documentos.Count == 0)
            {
                TxtMensaje = "No hay registro para mostrar";
            }
                
            
            else
            { 
                foreach (Documento doc in documentos)
                {
                    // Only rows in the POR_PAGAR state get the PSE image. Every row gets the
                    // VerPdf image. Each ImageSource.FromStream factory decodes a fresh
                    // MemoryStream whenever the image is loaded.
                    if (doc.Estado == "POR_PAGAR")
                    {
                        doc.PSE = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.BotonPSE)); });
                    }
                    doc.VerPdf = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.BotonPdf)); });
                    
                    // The first favourite whose Nic equals the row's NIC decides the label, and
                    // the loop then stops. A row with no match keeps whatever Alias it arrived
                    // with.
                    foreach (ResponseFavorites fav in App.ListaFavoritos)
                    {
                        //Recorro los favoritos del usuario y comparo con el NUI que viene en el documento
                        //cuando encuentre uno que sea igual le asigno el alias que tenga la poliza
                        if (doc.NIC == fav.Nic)
                        {
                            // An empty alias, or one equal to "sin alias" ignoring case and outer
                            // spaces, gives the plain label "Póliza". Any other alias, such as
                            // "Casa", gives "Póliza/Casa".
                            if (string.IsNullOrEmpty(fav.Alias))
                            {
                                doc.Alias = "Póliza";
                                break;
                            }
                            if (fav.Alias.ToLower().Trim() == "SIN ALIAS".ToLower().Trim())
                            {
                                doc.Alias = "Póliza";
                                break;
                            }
                            doc.Alias = "Póliza/" + fav.Alias;
                            break;
                        }
                    }

                    //Si no es una cuenta AV la muestro en listado
                    if (doc.TipoDocumento != "AV")
                        Facturas.Add(doc);
                }
            }

            // Must run after the list is refilled, because it reads Facturas.Count and the first
            // row's num_TotalFilas.
            this.controlarPaginacion();


            this.IsRunning = false;
        }

        /// <summary>
        /// Bound to RefreshListCommand and called after grouping and ungrouping. It follows the
        /// same steps as FiltrarFacturasPoliza but sets IsRunning itself. It keeps the current
        /// Pagina, so a refresh reloads the same page.
        /// </summary>
        public async void Refrescar()
        {
            IsRunning = true;
            // When offline, this path and the end of the method both clear IsRunning, so the busy
            // flag never stays set after a refresh.
            if (!CrossConnectivity.Current.IsConnected)
            {
                TxtMensaje = "Verifique su conexión a internet para cargar las facturas.";
                this.IsRunning = false;
                this.SinRegistros = true;
                Facturas.Clear();
                return;
            }
            string estado = "";

            // The filter here follows the same rule as in FiltrarFacturasPoliza. A null state or
            // "0" means no state filter.
            if (EstadoDocumento != null)
            {
                estado = EstadoDocumento.Value.ToString();
                if (estado == "0")
                {
                    estado = "";
                }
            }

            List<Documento> documentos = new List<Documento>();
            // Waits for the page of documents. The old rows are cleared only after the response
            // arrives.
            documentos = await apiService.GetDocumentos(App.Polizas, estado, this.Pagina, this.Registros, App.IdUsuarioDnn);
            Facturas.Clear();
            if (documentos.Count == 0)
            {
                TxtMensaje = "No hay registro para mostrar";
            }

            else
            {
                foreach (Documento doc in documentos)
                {
                    // Each row is decorated and labelled in the same way as in
                    // FiltrarFacturasPoliza, and then AV rows are dropped.
                    if (doc.Estado == "POR_PAGAR")
                    {
                        doc.PSE = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.BotonPSE)); });
                    }
                    doc.VerPdf = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.BotonPdf)); });
                    
                    foreach (ResponseFavorites fav in App.ListaFavoritos)
                    {
                        //Recorro los favoritos del usuario y comparo con el NUI que viene en el documento
                        //cuando encuentre uno que sea igual le asigno el alias que tenga la poliza
                        if (doc.NIC == fav.Nic)
                        {
                            if (string.IsNullOrEmpty(fav.Alias))
                            {
                                doc.Alias = "Póliza";
                                break;
                            }
                            if (fav.Alias.ToLower().Trim() == "SIN ALIAS".ToLower().Trim())
                            {
                                doc.Alias = "Póliza";
                                break;
                            }
                            doc.Alias = "Póliza/" + fav.Alias;
                            break;
                        }
                    }                   

                    //Si no es una cuenta AV la muestro en listado
                    if(doc.TipoDocumento != "AV")
                        Facturas.Add(doc);

                }
            }

            this.controlarPaginacion();


            this.IsRunning = false;
        }

        /// <summary>
        /// Derives the paging flags from state that is already loaded, without calling the API. Any
        /// loader calls it after refilling Facturas.
        /// </summary>
        public void controlarPaginacion()
        {
            //Si la pagina es 1 no hay pagina anterior
            //De lo contrario se habilita para paginar hacia atras
            if (Pagina == 1)
            {
                Previous = false;
            }
            else
            {
                Previous = true;
            }


            // The total row count comes from the first row only, so every row of a response is
            // expected to carry the same num_TotalFilas.
            if (Facturas.Count() != 0)
            {
                //Se realiza calculo para determinar cuantas paginas hay en total
                //Total de Resistros/Registros a mostrar
                double div = Math.Ceiling(Convert.ToDouble(Facturas.First().num_TotalFilas) / Convert.ToDouble(Registros));

                //Si es menor la pagina actual por el evaluado habilito el siguiente
                if (Convert.ToDouble(Pagina) < div)
                {
                    Next = true;
                }
                else
                {
                    Next = false;
                }


                SinRegistros = false;
            }

            else
            {
                // Next is not touched on an empty page, so it keeps its last value.
                SinRegistros = true;
            }


        }

        /// <summary>
        /// Row commands take the tapped Documento as the parameter. The parameterless ones act on
        /// the whole list or its selection.
        /// </summary>
        public ICommand PagarCommand => new RelayCommand<Documento>(this.Pagar);
        public ICommand DescargarPdfCommand => new RelayCommand<Documento>(this.DescargarPdf);
        public ICommand DescargarVolantePagoCommand => new RelayCommand<Documento>(this.DescargarVolantePago);
        public ICommand RefreshListCommand => new RelayCommand(this.Refrescar);
        public ICommand AgruparCommand => new RelayCommand(this.Agrupar);
        public ICommand DesagruparCommand => new RelayCommand(this.Desagrupar);
        public ICommand DescargarReciboCajaCommand => new RelayCommand<Documento>(this.DescargarReciboCaja);

        /// <summary>
        /// Checks the storage permission first and asks for it only when it is missing. The answer
        /// from the request replaces the checked status. If permission is not granted, the user
        /// gets a message and nothing is downloaded.
        /// </summary>
        private async void DescargarReciboCaja(Documento documento)
        {
            this.IsRunning = true;

            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            Dictionary<Permission, PermissionStatus> results = null;
            if (status != PermissionStatus.Granted)
            {
                results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
            }
            if (results != null)
            {
                // Reached only when a request was made. A status that was already granted skips
                // the request and keeps the result of the check.
                status = results[Permission.Storage];
            }

            if (status == PermissionStatus.Granted)
            {
                string nombre = "";

                // The saved file name is "RCA" followed by the invoice number, for example
                // RCA12345.
                if (documento.TipoDocumento == "WA")
                    nombre = "RCA";
                else
                    nombre = "RCA";

                byte[] archivo = await apiService.DescargarReciboCaja(documento);
                // The bytes returned by the API are handed to the platform ILocalFileProvider
                // implementation, which writes them to disk under the given name.
                await DependencyService.Get<ILocalFileProvider>().SaveFileToDisk(archivo, $"{nombre}{documento.NumeroFactura}");
            }

            else
            {
                await ns.Ms.ShowMessage("Información", "Debe otorgar permisos de almacenamiento para ver el recibo de caja.");
            }
            this.IsRunning = false;
        }

        /// <summary>
        /// Unlike the other loaders, this reads EstadoDocumento.Value without a null check, so a
        /// state must already be selected. It also does not check connectivity.
        /// </summary>
        public async void FiltrarFacturasEstado()
        {
            // Resets Poliza to the app default when it has been cleared. The documents are still
            // requested for App.Polizas.
            this.IsRunning = true;
            if(Poliza == null)
            {
                Poliza = App.PolizaDefault;
            }

            // A state of "0" is sent as an empty string, meaning no state filter.
            string estado = EstadoDocumento.Value.ToString();
            if( estado == "0" )
            {
                estado = "";
            }

            List<Documento> documentos = new List<Documento>();
            // After the fetch, rows are decorated, labelled and filtered in the same way as in
            // FiltrarFacturasPoliza.
            documentos = await apiService.GetDocumentos(App.Polizas, estado, this.Pagina, this.Registros, App.IdUsuarioDnn);
            Facturas.Clear();
            if (documentos.Count == 0)
            {
                TxtMensaje = "No hay registro para mostrar";
            }

            else
            {
                foreach (Documento doc in documentos)
                {
                    if (doc.Estado == "POR_PAGAR")
                    {
                        doc.PSE = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.BotonPSE)); });
                    }
                    doc.VerPdf = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.BotonPdf)); });
                    
                    foreach (ResponseFavorites fav in App.ListaFavoritos)
                    {
                        //Recorro los favoritos del usuario y comparo con el NUI que viene en el documento
                        //cuando encuentre uno que sea igual le asigno el alias que tenga la poliza
                        if (doc.NIC == fav.Nic)
                        {
                            if (string.IsNullOrEmpty(fav.Alias))
                            {
                                doc.Alias = "Póliza";
                                break;
                            }
                            if (fav.Alias.ToLower().Trim() == "SIN ALIAS".ToLower().Trim())
                            {
                                doc.Alias = "Póliza";
                                break;
                            }
                            doc.Alias = "Póliza/" + fav.Alias;
                            break;
                        }
                    }
                    //Si no es una cuenta AV la muestro en listado
                    if (doc.TipoDocumento != "AV")
                        Facturas.Add(doc);

                }
            }

            this.controlarPaginacion();

            this.IsRunning = false;
        }

        /// <summary>
        /// The payment variant that includes a voluntary contribution. It reuses DocumentoConAporte
        /// and infoUsuario, which Pagar sets, so calling it before Pagar has run leaves both unset.
        /// It has no try block, so parse and network exceptions are not turned into the alert that
        /// Pagar shows.
        /// </summary>
        public async void PagarConAporte()
        {
            List<long> documentos = new List<long>();
            // NumeroFactura must parse as a 64-bit integer. For example, "12345" becomes 12345L.
            documentos.Add(Int64.Parse(DocumentoConAporte.NumeroFactura));
            PagoDocumento objetoPago = new PagoDocumento();
            objetoPago.NumeroDocumento = documentos;
            objetoPago.uid_Contrato = AppConfiguration.CONTRATO_JALVETEC;

            this.IsRunning = true;

           
            string Apellido = "";
            // The surname comes from the profile when present, and from App.Apellidos otherwise.
            if (string.IsNullOrEmpty(infoUsuario.Apellido))
            {
                Apellido = App.Apellidos;
            }
            else
            {
                Apellido = infoUsuario.Apellido;
            }


            // Unlike Pagar, this puts the full name in Nombre and sends a single space as
            // Apellido.
            objetoPago.userInfo = new UserInfo()
            {
                num_identificacion = App.NumeroDocumento,
                Nombre = App.Nombre + " " + Apellido,
                correo = App.CorreoElectronico,
                Apellido = " ",
                tipo_identificacion = infoUsuario.TipoIdentificacion
            };

            // These values are taken from App state at call time, not from the document.
            objetoPago.aporteVoluntario = App.AporteVoluntario;
            objetoPago.valorAporte = App.ValorAporte;

            UrlPago responsePago = new UrlPago();

            // aporteVoluntario is read through .Value, so App.AporteVoluntario must be set. true
            // routes the request through the contribution endpoint, and false through the plain
            // payment endpoint.
            if (objetoPago.aporteVoluntario.Value)
                responsePago = await apiService.RegistrarDocumentoPagoAporte(objetoPago);

            else
                responsePago = await apiService.RegistrarDocumentoPago(objetoPago);


            // An empty or missing url means the gateway did not start a payment.
            if (!string.IsNullOrEmpty(responsePago.url))
            {
                // The reference is the second-to-last path segment. For example, "pay/REF42/step"
                // splits into pay, REF42 and step, which gives REF42. A URL with no '/' has only
                // one segment, so index -1 throws.
                var x = responsePago.url.Split('/');
                App.ReferenciaPago = x[x.Length - 2];

                // Opens the BancoPageNew page with the payment URL as its parameter. The reference
                // is stored in App first so that the later pages can read it.
                await ns.NavigateParameter("BancoPageNew", responsePago.url);
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert("Ocurrio un error al iniciar el pago de esta factura, por favor contacte a soporte.");
            }

            this.IsRunning = false;
        }

        /// <summary>
        /// Starts a plain payment for one document. It stores the document in DocumentoConAporte
        /// and the fetched profile in infoUsuario for a later PagarConAporte call. It always calls
        /// RegistrarDocumentoPago, whatever the value of App.AporteVoluntario.
        /// </summary>
        public async void Pagar(Documento documento)
        {
            // Any exception in this block, a parse, network or navigation failure, gives the same
            // alert as a payment that could not start, and IsRunning is cleared after the try block.
            try
            {
                DocumentoConAporte = documento;
                List<long> documentos = new List<long>();
                documentos.Add(Int64.Parse(documento.NumeroFactura));
                PagoDocumento objetoPago = new PagoDocumento();
                objetoPago.NumeroDocumento = documentos;
                objetoPago.uid_Contrato = AppConfiguration.CONTRATO_JALVETEC;

                // The profile is fetched by email before the payer data is built. A failure here
                // jumps straight to the catch.
                infoUsuario = await apiService.GetTuInformacion(App.CorreoElectronico);

                objetoPago.userInfo = new UserInfo()
                {
                    num_identificacion = App.NumeroDocumento,
                    tipo_identificacion = infoUsuario.TipoIdentificacion,
                    Nombre = App.Nombre,
                    Apellido = infoUsuario.Apellido,
                    direccion = "",
                    telefono_principal = infoUsuario.Telefono,
                    correo = App.CorreoElectronico,
                    tel_domicilio = "",
                    tel_oficina = "",
                    tel_celular = infoUsuario.Telefono,
                    UserID = "1"
                };
                // The busy flag is raised only after the profile fetch has completed.
                this.IsRunning = true;

                string Apellido = "";
                if (string.IsNullOrEmpty(infoUsuario.Apellido))
                {
                    Apellido = App.Apellidos;
                }
                else
                {
                    Apellido = infoUsuario.Apellido;
                }
                // Replaces the Apellido set in the initializer with the fallback surname, for when
                // the profile has none.
                objetoPago.userInfo.Apellido = Apellido;

                objetoPago.aporteVoluntario = App.AporteVoluntario;
                objetoPago.valorAporte = App.ValorAporte;

                // The contribution fields above are sent, but this method always uses the plain
                // payment endpoint.
                UrlPago responsePago = await apiService.RegistrarDocumentoPago(objetoPago);


                if (!string.IsNullOrEmpty(responsePago.url))
                {
                    // The payment reference is taken from the URL in the same way as in
                    // PagarConAporte.
                    var x = responsePago.url.Split('/');
                    App.ReferenciaPago = x[x.Length - 2];

                    await ns.NavigateParameter("BancoPageNew", responsePago.url);
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert("Ocurrio un error al iniciar el pago de esta factura, por favor contacte a soporte.");
                }
            }
            catch (Exception)
            {
                DependencyService.Get<IMessage>().ShortAlert("Ocurrio un error al iniciar el pago de esta factura, por favor contacte a soporte.");
            }

            this.IsRunning = false;
        }
        /// <summary>
        /// Uses the same permission flow as DescargarReciboCaja. The file is saved under the bare
        /// invoice number. The nombre prefix chosen here does not reach the file name.
        /// </summary>
        public async void DescargarPdf(Documento documento)
        {

            IsRunning = true;
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            Dictionary<Permission, PermissionStatus> results = null;
            if (status != PermissionStatus.Granted)
            {
                results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
            }
            if (results != null)
            {
                status = results[Permission.Storage];
            }

            if (status == PermissionStatus.Granted)
            {
                string nombre = "";

                if (documento.TipoDocumento == "WA")
                    nombre = "Factura";
                else
                    nombre = "CA";


                DependencyService.Get<IMessage>().LongAlert("Espere un momento mientas se visualiza el documento en su teléfono.");

                // Waits one second after showing the alert and before starting the download.
                await Task.Delay(1000);
                byte[] archivo = await apiService.DescargarPdf(documento);
                await DependencyService.Get<ILocalFileProvider>().SaveFileToDisk(archivo, $"{documento.NumeroFactura}");
            }

            else
            {
                await ns.Ms.ShowMessage("Información", "Debe otorgar permisos de almacenamiento para ver el pdf.");
            }
            IsRunning = false;
        }

        /// <summary>
        /// Opens the barcode page with the whole document when it has a barcode. Otherwise it shows
        /// an alert and does nothing more. It does not change IsRunning.
        /// </summary>
        public async void DescargarVolantePago(Documento documento)
        {
            if (string.IsNullOrEmpty(documento.cd_CodigoBarras))
            {
                DependencyService.Get<IMessage>().ShortAlert("No existe código de barras para esta factura.");
            }
            else
            {
                await ns.NavigateParameter("CodigoBarrasPage", documento);
            }

            
        }

        /// <summary>
        /// Groups the rows currently marked as Seleccionado. Only the loaded page can be selected,
        /// so grouping cannot span pages.
        /// </summary>
        private async void Agrupar()
        {
            List<string> cuentas = new List<string>();

            foreach(var cuenta in Facturas)
            {
                if (cuenta.Seleccionado)
                {
                    cuentas.Add(cuenta.NumeroFactura);
                }
            }

            // At least two invoices are required. One or zero shows an error and makes no API
            // call.
            if (cuentas.Count >= 2)
            {
                string[] arrCuentas = cuentas.ToArray();

                DocumentoAgrupado docAgrup = new DocumentoAgrupado();
                // The API receives the numbers joined with commas and no spaces. For example, 101
                // and 102 become "101,102".
                docAgrup.documentos = String.Join(",", arrCuentas);
                // This call uses CONTRATO_GATEWAY, while the payment calls use a different
                // contract constant.
                docAgrup.uid_Contrato = AppConfiguration.CONTRATO_GATEWAY;
                docAgrup.id_UsuarioDNN = App.IdUsuarioDnn;
                string resultado = string.Empty;

                // Nothing is sent unless the user confirms with "Si".
                if (await messagingService.ShowAllMessage("Agrupar", "¿Desea agrupar las facturas seleccionadas?", "Si", "No"))
                {
                    this.IsRunning = true;
                    resultado = await apiService.AgruparFacturas(docAgrup);
                    // The returned value is shown inside brackets, for example "Cuenta agrupada
                    // [555] creada con éxito."
                    DependencyService.Get<IMessage>().ShortAlert("Cuenta agrupada [" + resultado + "] creada con éxito.");
                    // Refrescar reloads the same page and clears the IsRunning flag set above.
                    this.Refrescar();
                }
            }
            else
            {
                await messagingService.ShowMessage("Error", "Selecciones mínimo dos facturas");
            }
        }

        /// <summary>
        /// Only selected rows of type CA count. Other selected rows are ignored.
        /// </summary>
        private async void Desagrupar()
        {
            string[] res = Facturas.Where(f => f.Seleccionado == true && f.TipoDocumento == "CA")
            .Select(f => f.NumeroFactura).ToArray();

            // Without a selected CA row nothing is asked, removed or reloaded.
            if (res.Length > 0 && await messagingService.ShowAllMessage("Eliminar cuentas agrupadas", "¿Esta seguro que desea eliminar las cuentas agrupadas seleccionadas?", "Si", "No"))
            {

                // Each grouped account is removed with its own call, awaited in order. The success
                // alert and the reload happen only after the last call returns.
                foreach(string cuenta in res)
                {
                    await apiService.DesagruparFacturas(cuenta);
                }

                DependencyService.Get<IMessage>().ShortAlert("Cuentas agrupadas eliminadas con éxito.");
                this.Refrescar();
            }

        }

        /// <summary>
        /// Builds the nine legend icons, creates an empty Facturas and loads the user's favourites
        /// into Polizas. It does not load documents, so the first page appears only after one of
        /// the loaders runs.
        /// </summary>
        public async void CargarDatosAsync()
        {
            this.IsRunning = true;

            PagoBloqueado = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.PagoBloqueado)); });
            PagoEnProceso = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.PagoEnProceso)); });
            ReciboDeCaja = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.ReciboDeCaja)); });
            DocumentoPagado = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.DocumentoPagado)); });
            DocumentoNoPagable = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.DocumentoNoPagable)); });
            CuentaAgrupada = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.CuentaAgrupada)); });
            DocumentoPorPagar = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.DocumentoPorPagar)); });
            CuponDePago = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.CuponDePago)); });
            FacturaCorriente = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(DORDAVIO.Clases.Base64StringImages.FacturaCorriente)); });


            // Created before the first await, so it already exists when the constructor returns.
            Facturas = new ObservableCollection<Documento>();
            // Favourites are looked up by email and user id. The result is copied one item at a
            // time into a new collection, and a null result would throw in the loop below.
            List<ResponseFavorites> response = await apiService.GetFavoritos(App.CorreoElectronico, App.IdUsuarioDnn);
            Polizas = new ObservableCollection<ResponseFavorites>();

            foreach(ResponseFavorites poliza in response)
            {
                Polizas.Add(poliza);
            }

            this.IsRunning = false;
        }
    }
}
