/*
 * Sets up the application: a static configuration class holds base hosts, gateway route fragments,
 * storage container names and outbound links, and App holds process-wide static state that pages
 * share, such as the stored user's details, favourite account lists and payment flags. The
 * constructor first copies the locally stored user into those statics, then reads two locally
 * stored validation records to choose the first page: the master-detail shell or the registration
 * page. OnStart later gets the push token for the running platform, looks up the user's numeric id
 * from the stored e-mail and, when that id is positive, sends the token to the backend. The
 * remaining handlers open the side menu popup or external links.
 */
using DORDAVIO.CustomRenderers;
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.View;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace DORDAVIO
{
    /// <summary>
    /// Every value is a public static field that is not readonly, so any code can reassign it at
    /// runtime. Route values differ in whether they begin with a slash, so whatever joins them to a
    /// host or prefix has to handle both forms.
    /// </summary>
    public static class AppConfiguration
    {
        /// <summary>
        /// ApiHost and ApiHostMitevik hold the same value but are separate fields, so changing one
        /// leaves the other as it is.
        /// </summary>
        public static string ApiHost = "https://web-prod.example/";
        public static string ApiHostMitevik = "https://web-prod.example/";
        public static string ApiHostSyriVia = "https://payments-gateway.example/";
        public static string ApiHostSMS = "https://api.hablame.co/";
        public static string AppName = "api";

        public static string AZURE_STORAGE_CONNECTIONSTRING = "DefaultEndpointsProtocol=https;AccountName=<storage-account-name>;AccountKey=<storage-account-key>";

        public static string urlFacebook = "https://es-la.facebook.com/ExampleUtility/";
        public static string urlTwitter = "https://twitter.com/exampleutility";
        public static string urlInstagram = "https://www.instagram.com/exampleutility/";
        public static string urlWhatsApp = "https://wa.me/3000000001";
        public static string urlTrabajeConNosotros = "https://www.utility.example/formulario-hoja-de-vida/";
        public static string urlSolicitudReconexion = "https://www.utility.example/solicitud-reinstalacion-servicio/";
        public static string urlYoutube = "https://www.youtube.com/c/ExampleUtility";

        public static String AldeamoApiTelCodigoSMS = " https://apitellit.aldeamo.com/SmsiWS/smsSendPost";

        public static string AppNameJalvetec = "API/Gateway.Seguridad.AdministracionPolizas/";
        public static string AppNameJalvetecMantenimiento = "API/Gateway.Maestro.MantProgramado";
        public static string HistorialPagoGetBancos = "API/Gateway.Pago.HistorialPagos/HistorialPago/GetBancos";
        public static string AppNameJalvetecMantenimientoMitevik = "DesktopModules/Gateway.Maestro.MantProgramadosMitevik/API/";
        public static string AppNameJalvetecOficinaVirtualMaestroTipoReclamo = "DesktopModules/GatewayOficinaVirtual.Maestro.TipoReclamo/API";
        public static string AppNameJalvetecOficinaVirtualCommons = "DesktopModules/Gateway.Commons/API";
        public static string AppNameJalvetecMaestroPQR = "DesktopModules/GatewayOficinaVirtual.Maestro.PQROV/API";
        public static string AppNameJalvetecGatewayCommons = "API/Gateway.Commons/";
        public static string AppNameJalvetecGatewayAppMobileExterno = "API/Gateway.AppMobileExterno/";

        public static string AppNameJalvetecOficinaVirtualPago = "/API/Gateway.Pago.ConfirmacionPago/";


        public static string AppNameMitevikRadicacionPQR = "DesktopModules/API/GatewayMitevik.Formularios/RadicacionPQR";
        public static string AppNameMitevikGetReporteDanos = "API/GatewayMitevik.ListadoReporteDano/";

        /// <summary>
        /// Names of separate blob containers, one for each kind of uploaded attachment.
        /// </summary>
        public static string AZURE_STORAGE_BLOB_CONTAINER = "reporte-danos-adjuntos";
        public static string AZURE_STORAGE_BLOB_CONTAINER_PQR = "adjuntos-pqr";
        public static string AZURE_STORAGE_BLOB_CONTAINER_ASEO = "reporte-aseo";
        public static string AZURE_STORAGE_BLOB_CONTAINER_DENUNCIAS = "denuncia-fraudes-adjuntos";


        public static string AppNameCONSULTA_PQR = "API/GatewayMitevik.RadicacionPQR_Consulta";
        public static string AppNameGatewayCommons = "API/Gateway.Commons/";



        public static string AppNameDenunciaFraudes = "API/GatewayMitevik.FormularioDenunciaFraudes";


        public static string PagosIniciarTransaccion = "api/Payments/IniciarTransaccion";
        public static string ListadoBancos = "api/Payments/BankList";
        public static string ConfirmarPago = "api/Payments/ConfirmarPago";
        public static string HistorialDePago = "api/Payments/HistorialDePago";
        public static string INFORMACION_USUARIO = "/InformacionUsuario/TuInformacion/TuInformacion";
        public static string IDUSUARIO_DNN = "/InformacionUsuario/UsuarioDnn";
        public static string PUNTOS_PAGOS_ATENCION = "PuntoPago/Get";
        public static string PUNTOS_PAGOS_ATENCION_RESOURCES = "/PuntoPago/GetPuntoPago";
        public static string DIRECCIONES_REPORTE = "Mantenimiento/GetDireccion";
        public static string MANTENIMIENTOS = "AcuaMantenimiento/GetMantenimientosMitevik";
        public static string ACTUALIZAR_ALIAS = "DatosEnergy/UpdateAlias";
        public static string CIRCUITO_Y_ALIAS = "DatosEnergy/Get";
        public static string REPORTE_DANO = "PostApp";
        public static string GET_REPORTE_DANO = "ReporteDanos/Get";
        public static string MIS_REPORTES = "Mantenimiento/GetListarReportes";
        public static string CONSEJOS = "AcuaMantenimiento/GetConsejos";
        public static string TIPOS_IDENTIFICACION = "IdentificationType/Get";
        public static string REGISTRAR_USUARIO = "Registro/Save";
        public static string REGISTRO_USUARIO_URL = "Registro-Usuario";
        public static string USUARIO_SUSCRIPCIONES = "NicFavorito/GetSuscripciones";
        public static string TIPO_RECLAMO = "TipoReclamo/List";
        public static string FILE_UPLOAD = "Belrenia/Upload.ashx";
        public static string PETICION_POST = "Post";
        public static string DATOS_INICIALES_PSE = "api/PSE/ObtenerDatosIniciales";

        public static string LISTADO_DOCUMENTOS = "DocumentoCuenta/GetFacturasApp";
        public static string AGRUPAR_DOCUMENTOS = "/DocumentoCuenta/AgruparCuenta";
        public static string DESAGRUPAR_DOCUMENTOS = "/DocumentoCuenta/EliminarCuentaAgrupada";
        public static string ESTADO_PAGO = "/EstadoPago/Get";
        public static string PAGO = "/Pago/DocSinLogeado";
        public static string PAGO_APORTE = "/Pago/DocSinLogeadoAporte";

        public static string CONTRATO_GATEWAY = "<gateway-contract-id>";
        public static string CONTRATO_JALVETEC = "<service-contract-id>";
        public static string CHECKOUT_PAGO = "api/CheckOut/StartCheckOut";

        public static string CONFIRMAR_PAGO = "ConfirmacionPago/ObtenerInformacionPago";

        public static string PDF_GET = "/Pdf/Get";
        public static string PDF_GET2023 = "/Pdf/GetOPEN";
        public static string PDF_GETAGRUPADA = "/Pdf/GetCuentaAgrupada";
        public static string PDF_GETVOLANTEPAGO = "/Pdf/GetVolantePagoCBView";
        public static string PDF_GETRECIBOCAJA = "/Pdf/GetReciboCaja";
        public static string PASS_POL = "<password>";
        public static string GET_BANCOS = "/Pagos/GetBancos";
        public static string GET_ESTADOS_TRANSACCIONES = "/Pagos/GetEstadosTransacciones";
        public static string GETPAGOS = "/Pagos/Get";
        public static string GETNOTICIAS = "Mobile/GetNoticias";

        public static string GETTIPOSOLICITUDESPQR = "/GetTiposSolicitudesPQR";

        public static string GETCONCEPTOSOLICITUD = "/GetConceptosPQR";

        public static string GETTIPOSDEIDENTIFICACION = "/GetTiposIdentificacion";

        public static string CON_RAD_GETRAD = "ConsultaRadicadoPQR/getRadicadoPQR";
        /// <summary>
        /// CON_RAD_GETRAD2 is the last segment of CON_RAD_GETRAD without its leading controller
        /// part.
        /// </summary>
        public static string CON_RAD_GETRAD2 = "getRadicadoPQR";

        public static string GET_CONTRATISTA = "/AcuaMantenimiento/GetContratista";
        public static string SEND_EMAIL_COD_VERIFICACION = "Registro/codigoVerificacionEmailApp";

        public static string PAISES = "Localization/GetPais";
        public static string CIUDADES = "Localization/GetCiudad";

        public static string MARCAR_TRANSACCION_APP = "InformacionUsuario/TransaccionAppMarcar";

        public static string DENUNCIA_FRAUDE = "/DenunciaFraudes/PostApp";


        public static string AppNameMitevikRadicacionPQR2 = "Api/Gateway.Commons/FormularioReportePQR";
        public static string AppNameMitevikDORDAVIOFormularioAseo = "API/Gateway.Commons/Formularios/PostApp";
        public static string AppNameMitevikReporteDanos = "Api/Gateway.Commons/FormularioReporteDanos/";
        public static string PSE_INICIARPAGO = "api/Payments/PagoPse";
        public static string ACTUALIZAR_TOKEN = "Notification/UpdateToken";
    }

    public partial class App : Application
    {
        private MessagingService messagingService;


        /// <summary>
        /// Created in the constructor; OnStart uses it for the user-id lookup and the token update.
        /// </summary>
        public ApiService apiService;
        public static GarmeRoMasterDetailPage Master { get; internal set; }
        public static NavigationPage Navigator { get; internal set; }
        public static bool AceptaTermino { get; internal set; } = true;
        public static string NumeroCelular { get; set; }
        public static string TokenHubNotification { get; set; }
        public static string NIC { get; set; }
        public static string NicReporte { get; set; }
        public static string OrigenDano { get; set; }
        public static string Nombre { get; set; }
        public static string CorreoElectronico { get; set; }
        public static bool AceptaPQRMail { get; internal set; }
        public static string Ahorro { get; internal set; }
        public static int IdUsuarioDnn { get; internal set; }
        public static string CodigoSecondStep { get; internal set; }
        public static string DireccionReporte { get; set; }
        public static int ContadorMenuHamburguesa { get; set; }
        public static string NumeroDocumento { get; set; }
        public static int TipoDocumento { get; set; }
        public static string DireccionNicAfectado { get; set; }

        public static ConsejoAhorro ConsejoAhorro { get; set; }

        public static string ReferenciaPago { get; set; }

        public static ResponseFavorites PolizaDefault { get; set; }

        public static ObservableCollection<ResponseFavorites> ListaFavoritos { get; set; }

        public static ObservableCollection<ResponseFavorites2> ListaFavoritos2 { get; set; }
        public static bool SwupdateListaFavoritos2 { get; set; }
        /// <summary>
        /// Bare and parenthesized forms of the same selection; keep the two in step when either one
        /// changes.
        /// </summary>
        public static string Polizas = "Todas";
        public static string PolizasStr = "(Todas)";

        public static List<CustomPin> CustomPins { get; set; }

        public static List<TipoSolicitud> TipoSolicitudes { get; set; }

        public static List<TipoConcepto> ConceptoSolicitudes { get; set; }

        /// <summary>
        /// While true, MenuLateralPopup_Swiped opens nothing; SW_IsRunning leaves it unchanged.
        /// </summary>
        public static bool IsRunning { get; set; } = false;
        public static ObservableCollection<TipoIdentificacion> TipoDeIdentificacion { get; set; }
        public static ObservableCollection<Model.TipoDocumento> ListTipoDeIdentificacion { get; set; }

        /// <summary>
        /// Created eagerly, unlike TipoDeIdentificacion and EstadosDocumento, which stay null until
        /// some code assigns them.
        /// </summary>
        public static ObservableCollection<PuntoPagoResource> PuntosResources { get; set; } = new ObservableCollection<PuntoPagoResource>();

        public static ObservableCollection<EstadoDocumento> EstadosDocumento { get; set; }

        public static string Apellidos { get; internal set; }

        public static string AbsolutePath { get; set; }
        public static string DireccionSeleccionada { get; set; }
        public static Position PosicionDelFraude { get; set; }

        public static string VIDEO_CORTADO = string.Empty;
        public static string RUTA_ZIP_IOS = string.Empty;

        /// <summary>
        /// Starts as a successful result, so code that reads it before any connectivity check sees
        /// the app as online.
        /// </summary>
        public static InternetModel ConnectedInternet { get; set; } = new InternetModel { IsSuccess = true, Message = "Ok" };

        public static bool AporteVoluntario { get; set; } = false;

        private static decimal valorAporte;

        /// <summary>
        /// Plain pass-through to valorAporte with no range check; it stays zero until set.
        /// </summary>
        public static decimal ValorAporte
        {
            get { return valorAporte; }
            set { valorAporte = value; }
        }

        /// <summary>
        /// Set by Current_OnTokenRefresh. On iOS, OnStart sends whatever this holds at that moment,
        /// which is null if no refresh event has arrived yet.
        /// </summary>
        public string deviceTokenIOS { get; set; }
        /// <summary>
        /// Field initializers run before the constructor body, so ReadLocalUserInfo and the
        /// validation lookups can already use this store.
        /// </summary>
        DataBaseService dataBaseService = new DataBaseService();
        /// <summary>
        /// Guard shared by the button and swipe handlers. It is cleared before a popup push and set
        /// again after the push completes, so taps or swipes during the push open no second popup.
        /// </summary>
        private bool IsOpenMenuLateral = true;

        public App()
        {
            // Loads the XAML-defined resources before any page is built further down.
            InitializeComponent();
            apiService = new ApiService();
            ListaFavoritos = new ObservableCollection<ResponseFavorites>();
            ListTipoDeIdentificacion = new ObservableCollection<Model.TipoDocumento>();
            messagingService = new MessagingService();
            // Must run before the page choice below, because that check reads NumeroCelular, which
            // is set only here.
            ReadLocalUserInfo();
            ListaFavoritos2 = new ObservableCollection<ResponseFavorites2>();
            AceptaTermino = true;


            MainPageSingleton.GetInstance();

            // May be null when no two-step record has been stored yet.
            DORDAVIO.Model.ValidarCodigo validacionFor2Step = dataBaseService.GetValidarCodigo();
            // A stored phone number plus an existing two-step record that is marked validated
            // (Validado == 1) goes straight to the main page. Otherwise the decision falls to the
            // validation code below.
            if (!String.IsNullOrEmpty(NumeroCelular) && validacionFor2Step != null && validacionFor2Step.Validado == 1)
            {
                MainPage = new GarmeRoMasterDetailPage();
            }
            else
            {
                // Reached when there is no stored phone number or the two-step record is missing
                // or not validated. For example, with no phone number but a code record whose
                // Validado is 1, the user still lands on the master page; with no code record, the
                // user gets the registration page.
                DORDAVIO.Model.CodigoValidacion codigo = dataBaseService.GetCodigoValidacion();
                if (validacionFor2Step == null)
                {
                    validacionFor2Step = new DORDAVIO.Model.ValidarCodigo();
                }
                if (codigo == null)
                {
                    MainPage = new Registro2Page();
                }
                else
                {
                    // Only a Validado value of 1 counts; 0 or any other value sends the user to
                    // registration.
                    if (codigo != null && codigo.Validado == 1)
                    {
                        MainPage = new GarmeRoMasterDetailPage();
                    }
                    else
                    {
                        MainPage = new Registro2Page();
                    }

                }
            }
        }

        /// <summary>
        /// Keeps the latest token for iOS; Android reads its token directly in OnStart instead.
        /// </summary>
        private void Current_OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            deviceTokenIOS = e.Token;
        }

        /// <summary>
        /// Because this is async void, the base start sequence does not wait for the network calls
        /// below. An exception from them is not returned to any caller.
        /// </summary>
        protected override async void OnStart()
        {
            // Handle when your app starts
            string deviceToken = "";

            if (Device.RuntimePlatform == Device.Android)
            {
                // Reads the token synchronously through the platform-registered Firebase service.
                deviceToken = DependencyService.Get<IFirebaseIIDService>().GetToken();
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                deviceToken = deviceTokenIOS;
            }

            // When no stored user was read, CorreoElectronico is still null and is passed as it
            // is. An id of 0 or below skips the token update.
            int id = await this.apiService.GetUsuarioDnn(CorreoElectronico);
            if (id > 0)
            {
                await this.apiService.UpdateToken(id, deviceToken, CorreoElectronico);
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        /// <summary>
        /// Copies the stored user into the statics only when the record has a user name. The result
        /// of GetUsuario is dereferenced without a null check, so the store has to return an object
        /// even when no user exists.
        /// </summary>
        private void ReadLocalUserInfo()
        {
            Usuario user = dataBaseService.GetUsuario("");
            if (user.NombreUsuario != null)
            {
                // Phone and NIC are converted to strings with ToString, so the statics hold their
                // text form.
                NumeroCelular = user.NumeroCelular.ToString();
                NIC = user.NIC.ToString();
                Nombre = user.NombreUsuario;
                Apellidos = user.ApellidoUsuario;
                CorreoElectronico = user.CorreoElectronico;
                IdUsuarioDnn = user.IdUsuarioDnn;
                TipoDocumento = user.TipoDocumento;
                NumeroDocumento = user.NumeroDocumento;
            }
        }

        public void SW_IsRunning(bool sw)
        {
        }

        /// <summary>
        /// Builds a new popup on each accepted tap instead of reusing one.
        /// </summary>
        private async void MenuButtonClicked(object sender, EventArgs e)
        {
            if (IsOpenMenuLateral)
            {
                IsOpenMenuLateral = false;
                var MenuLateralPopup = new GarmeRoMasterDetailPageMasterPopupPage();
                await PopupNavigation.Instance.PushAsync(MenuLateralPopup);
                IsOpenMenuLateral = true;
            }
        }

        private void TapGestureRecognizer_Facebook(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlFacebook));
        }

        private void TapGestureRecognizer_Twitter(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlTwitter));
        }

         /// <summary>
         /// Same flow as MenuButtonClicked, with the added IsRunning gate checked first.
         /// </summary>
         async private void MenuLateralPopup_Swiped(object sender, SwipedEventArgs e)
        {
            if (!IsRunning)
            {
                if (IsOpenMenuLateral)
                {
                    IsOpenMenuLateral = false;
                    var MenuLateralPopup = new GarmeRoMasterDetailPageMasterPopupPage();
                    await PopupNavigation.Instance.PushAsync(MenuLateralPopup);
                    IsOpenMenuLateral = true;
                }
            }
        }

        private void Instagram_Tapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlInstagram));
        }

        /// <summary>
        /// On iOS, the web link opens only when the platform launch service reports true; other
        /// platforms open the web link directly.
        /// </summary>
        private async void Whatsapp_Tapped(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                var service = DependencyService.Get<IOpenAppService>();
                if (await service.Launch("whatsapp://send?phone=+300000002", "300000002"))
                    Device.OpenUri(new Uri(AppConfiguration.urlWhatsApp));
            }
            else
            {
                Device.OpenUri(new Uri(AppConfiguration.urlWhatsApp));
            }

        }

        private void Youtube_Tapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlYoutube));
        }

    }

    internal class Esquema
    {
        public Esquema(){}
    }

}
