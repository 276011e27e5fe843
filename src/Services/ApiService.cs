/*
 * Wraps every remote call the mobile app makes. Each public method builds a URL from
 * AppConfiguration hosts and route constants, sends one or more HTTP requests on a fresh
 * HttpClient, and turns the JSON reply into model objects, strings or byte arrays. Most methods
 * catch failures and return an empty list, an empty object, null or a fixed Spanish message, so
 * callers tell failure from data by checking those values; a few rethrow instead. Several methods
 * read or write shared state on App, such as IdUsuarioDnn, CorreoElectronico, ListaFavoritos and
 * CodigoSecondStep, and GetUsuarioDnn runs first whenever a user id is missing. Attachment flows
 * upload a file before posting the form that references it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using System.Text;
using System.Threading.Tasks;
using DORDAVIO.Model;
using DORDAVIO.Clases;
using Plugin.Connectivity;
using Xamarin.Forms;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using DORDAVIO.Common;
using System.Net.Http.Headers;
using System.Globalization;
using System.Security.Cryptography;

namespace DORDAVIO.Services
{
    /// <summary>
    /// Clase para realizar todas las operaciones a los servicios web
    /// </summary>
    public class ApiService
    {
        /// <summary>
        /// Local store used by EnvioSMS to keep each generated verification code together with the
        /// moment it was created.
        /// </summary>
        private DataBaseService dataBaseService;

        private readonly HttpClient _httpClient = new HttpClient();

        private readonly JsonSerializer _serializer = new JsonSerializer();

        /// <summary>
        /// Supplies the connectivity probe used by CheckConnectionGenericAsync and
        /// GetTipoDocumento, and the Execute wrapper used by GetTipoDocumento2.
        /// </summary>
        private HelperService _helperService;
        /// <summary>
        /// Host that GetTipoDocumento probes before calling the API; it is set once in the
        /// constructor.
        /// </summary>
        private string _url;

        public ApiService()
        {
            // The helper, the probe host and the local database service are created per instance,
            // so each ApiService works with its own DataBaseService object.
            _helperService = new HelperService();
            _url = "www.google.com.co";
            dataBaseService = new DataBaseService();
        }

        /// <summary>
        /// Verifica la conexión a internet contra el host indicado
        /// </summary>
        public async Task<InternetModel> CheckConnectionGenericAsync(string host)
        {
            // Turns the helper's boolean into an InternetModel so callers get a ready-made
            // message; the host argument lets the caller choose which server to probe instead of
            // the fixed _url.
            if (await _helperService.CheckConnection(host))
            {
                return new InternetModel { IsSuccess = true, Message = "Ok" };
            }

            return new InternetModel { IsSuccess = false, Message = "Verifique su conexión a internet." };
        }

        /// <summary>
        /// Reads identification types from the PQR2 application route. A non-success status and any
        /// exception, whether network or JSON, both give an empty list, so an empty result does not
        /// tell an outage apart from a server with no types. The request uses the absolute url, and
        /// HttpClient sends an absolute request URI as is, ignoring BaseAddress.
        /// </summary>
        public async Task<List<TipoIdentificacion>> GetTiposIdentificacion()
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameMitevikRadicacionPQR2 + AppConfiguration.GETTIPOSDEIDENTIFICACION;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<List<TipoIdentificacion>>(result);
                    }

                    return new List<TipoIdentificacion>();
                }
            }
            catch (Exception ex)
            {
                return new List<TipoIdentificacion>();
            }


        }

        /// <summary>
        /// Método para obtener los tipos de documentos del cliente
        /// </summary>
        /// <returns></returns>
        public async Task<PagedTipoDocumento> GetTipoDocumento()
        {
            // Probes _url first; without connectivity it shows an alert on the current MainPage
            // and returns null before building any request. This path needs
            // Application.Current.MainPage to be set, and callers must handle the null result.
            if (!(await _helperService.CheckConnection(_url)))
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Check the internet connection.", "Accept");
                return null;
            }

            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecGatewayCommons + AppConfiguration.TIPOS_IDENTIFICACION;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<PagedTipoDocumento>(result);
                    }

                    // A reply with a non-success status also returns null, the same value as the
                    // no-connection path, so callers cannot tell the two apart.
                    return null;
                }
            }
            catch (Exception ex)
            {
                // When the request throws, for instance on a timeout or malformed JSON, a built-in
                // list of six identification types is returned so a picker still has choices. Its
                // values skip 2, so the codes do not form a contiguous range.
                return new PagedTipoDocumento
                {
                    items = new List<TipoDocumento>
                        {
                            new TipoDocumento { Value = 1, Description = "Cédula" },
                            new TipoDocumento { Value = 3, Description = "Tarjeta de Extranjería" },
                            new TipoDocumento { Value = 4, Description = "Cédula de Extranjería" },
                            new TipoDocumento { Value = 5, Description = "NIT" },
                            new TipoDocumento { Value = 6, Description = "Pasaporte" },
                            new TipoDocumento { Value = 7, Description = "Documento de Identificación Extranjero" }
                        }
                };
            }
        }

        public async Task<PagedTipoDocumento> GetTipoDocumento2()
        {
            // Sends the same request as GetTipoDocumento but runs it through
            // HelperService.Execute, which hands back a tuple whose Item1 is an error text and
            // whose Item2 is the lambda's result. Inside the lambda the fallback list on
            // exceptions and null on a non-success status are kept.
            var response = await _helperService.Execute<PagedTipoDocumento>(async () =>
            {
                try
                {
                    using (HttpClient httpClient = new HttpClient())
                    {
                        httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                        string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecGatewayCommons + AppConfiguration.TIPOS_IDENTIFICACION;

                        HttpResponseMessage response2 = new HttpResponseMessage();
                        response2 = await httpClient.GetAsync(url);

                        if (response2.IsSuccessStatusCode)
                        {
                            var result = await response2.Content.ReadAsStringAsync();
                            return JsonConvert.DeserializeObject<PagedTipoDocumento>(result);
                        }

                        return null;
                    }
                }
                catch (Exception ex)
                {
                    return new PagedTipoDocumento
                    {
                        items = new List<TipoDocumento>
                        {
                            new TipoDocumento { Value = 1, Description = "Cédula" },
                            new TipoDocumento { Value = 3, Description = "Tarjeta de Extranjería" },
                            new TipoDocumento { Value = 4, Description = "Cédula de Extranjería" },
                            new TipoDocumento { Value = 5, Description = "NIT" },
                            new TipoDocumento { Value = 6, Description = "Pasaporte" },
                            new TipoDocumento { Value = 7, Description = "Documento de Identificación Extranjero" }
                        }
                    };
                }
            });

            // An empty or whitespace Item1 means Execute reported no error, so Item2 is returned;
            // any error text gives null and discards whatever Item2 holds.
            if (string.IsNullOrWhiteSpace(response.Item1))
            {
                return response.Item2;
            }

            return null;
        }


        /// <summary>
        /// Asks the external gateway whether a user exists for the given email and returns the
        /// reply decoded as a JSON string. The email is appended to the query as given, without the
        /// escaping other methods here apply. If the status is not a success, resp stays empty and
        /// the empty string is returned.
        /// </summary>
        public async Task<string> UserValidateWebPago(string correoElectronico)
        {
            string resp = string.Empty;
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHost);
                    string url = AppConfiguration.ApiHostMitevik + "API/Gateway.AppMobileExterno/ConsultaUsuario/Consultar?usuario=" + correoElectronico;


                    HttpResponseMessage response = new HttpResponseMessage();
                    try
                    {
                        response = await httpClient.GetAsync(url);

                        if (response.IsSuccessStatusCode)
                        {
                            // A body that is not valid JSON, such as plain text or an HTML page,
                            // makes Json.NET throw a reader exception whose message contains the
                            // text tested below.
                            resp = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                        }
                    }
                    catch (Exception ex)
                    {
                        resp = ex.Message;
                        // That specific parse message maps to the result "1"; any other exception
                        // inside the request leaves its message text as the returned value.
                        if (resp.Contains("Unexpected character encountered while parsing value"))
                        {
                            return "1";
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // Errors outside the request, such as an invalid ApiHost when the Uri is built,
                // also become the returned text, so callers receive exception messages as ordinary
                // strings.
                resp = ex.Message;
            }
            return resp;

        }

        /// <summary>
        /// Resolves the numeric user id for an email. The email is posted as a JSON string body and
        /// the reply text is parsed with Convert.ToInt32, so a body 42 gives 42 while a quoted or
        /// non-numeric body throws FormatException. A non-success status gives 0; every exception
        /// is rethrown, so callers such as GetFavoritos and AddFavoriteNic depend on their own
        /// catch blocks.
        /// </summary>
        public async Task<int> GetUsuarioDnn(string email)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecMantenimiento + AppConfiguration.IDUSUARIO_DNN;

                    StringContent stringcontent = new StringContent(JsonConvert.SerializeObject(email), Encoding.UTF8, "application/json");
                    // Reassigning ContentType drops the charset parameter the StringContent
                    // constructor added, leaving a bare application/json header; several methods
                    // below repeat this step.
                    stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.PostAsync(url, stringcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        return Convert.ToInt32(await response.Content.ReadAsStringAsync());
                    }

                    return 0;
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Registra el token de notificaciones del dispositivo para el usuario
        /// </summary>
        public async Task UpdateToken(int idUsuarioDnn, string deviceToken, string email)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // Registers the device notification token for the numeric user id, which
                    // travels as a string inside the token request. The response is never
                    // inspected and every exception is swallowed, so the caller gets no signal
                    // whether registration worked. No BaseAddress is needed because the url is
                    // absolute.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecMantenimiento + "/" + AppConfiguration.ACTUALIZAR_TOKEN;

                    var token = new FirebaseTokenRequest { userId = idUsuarioDnn.ToString(), appToken = deviceToken };
                    var stringcontent = new StringContent(JsonConvert.SerializeObject(token), Encoding.UTF8, "application/json");
                    await httpClient.PostAsync(url, stringcontent);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Realiza el proceso de registro del usuario enviadno los datos básicos
        /// </summary>
        /// <param name="registroUsuario"></param>
        /// <returns></returns>
        public async Task<string> RegistrarUsuario(RegistroRequest registroUsuario)
        {
            // Posts the registration data and returns the raw response body whatever the status,
            // so success data and server validation messages both come back as text; only an
            // exception gives the empty string.
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // This url is relative, so it is resolved against the BaseAddress set just
                    // above; ApiHostMitevik must therefore form a valid base for the gateway
                    // route.
                    string url = AppConfiguration.AppNameJalvetecGatewayAppMobileExterno + AppConfiguration.REGISTRAR_USUARIO;

                    StringContent stringcontent = new StringContent(JsonConvert.SerializeObject(registroUsuario), Encoding.UTF8, "application/json");
                    stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.PostAsync(url, stringcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsStringAsync();

                    }


                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                return "";
            }

        }

        /// <summary>
        /// Metodo service para enviar el código de verificación del SMS
        /// </summary>
        /// <param name="numeroCelular"></param>
        /// <returns></returns>
        public async Task<ResponseSMS> EnvioSMS(long numeroCelular)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostSMS);
                    // Generates an eight-digit code, sends it by SMS to the number prefixed with
                    // 57, and returns the parsed gateway reply. Example: numeroCelular 3000000000
                    // becomes the number field 573000000000.
                    string codigoValidacion = GenerarCodigo();
                    string url = AppConfiguration.ApiHostSMS + "sms/envio/";

                    var keyValues = new Dictionary<string, string>
                    {
                        {"api", "YOUR_HABLAME_API_KEY" },
                        {"cliente", "YOUR_HABLAME_CLIENT_ID" },
                        {  "numero", "57"+ numeroCelular.ToString() },
                        {  "sms", "Su código de verificación es: " + codigoValidacion },
                        {  "fecha", "" },
                        {"referencia", "" }
                    };

                    // The code is stored in App.CodigoSecondStep and in the local database before
                    // the request is sent, so a later comparison can still use it even if the send
                    // fails or returns null; each call overwrites the previous App value.
                    App.CodigoSecondStep = codigoValidacion;
                    dataBaseService.InsertValidation(new CodigoValidacion
                    {
                        Codigovalidacion = codigoValidacion,
                        Fecha = DateTime.Now

                    });

                    using (var content = new FormUrlEncodedContent(keyValues))
                    {
                        // The default content headers are cleared and the form content type is
                        // added without a charset parameter before posting.
                        content.Headers.Clear();
                        content.Headers.Add("Content-Type", "application/x-www-form-urlencoded");

                        HttpResponseMessage response = await httpClient.PostAsync(url, content);

                        if (response.IsSuccessStatusCode)
                        {
                            var res = await response.Content.ReadAsStringAsync();
                            // The reply text is cut just before the "sms" key and a closing brace
                            // is appended, so only the fields before that key are deserialized
                            // into ResponseSMS. Example: a body {"a":1,"sms":{...}} is cut to
                            // {"a":1, and then gets }. If the key is missing, IndexOf returns -1,
                            // Substring throws, and the catch returns null.
                            string resHablame = res.Substring(0, res.IndexOf("\"sms\"")) + '}';
                            return JsonConvert.DeserializeObject<ResponseSMS>(resHablame);

                        }
                        // A non-success status returns null, the same result as an exception.
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Asks the gateway to email a verification code that the caller already generated. The
        /// email is escaped but the code is appended as is, and the body is empty JSON. The reply
        /// text is returned on success, otherwise the empty string; the absolute url targets
        /// ApiHostMitevik while BaseAddress names ApiHostSyriVia, and the absolute url is what is
        /// used.
        /// </summary>
        public async Task<string> EnviarCodVerificacionCorreo(string codigo, string correo)
        {

            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostSyriVia);
                    string url2 = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecGatewayAppMobileExterno + AppConfiguration.SEND_EMAIL_COD_VERIFICACION + "?email=" + Uri.EscapeDataString(correo) + "&codigoVerificacion=" + codigo;

                    HttpResponseMessage response = new HttpResponseMessage();
                    StringContent stringcontent = new StringContent(String.Empty, Encoding.UTF8, "application/json");
                    stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    response = await httpClient.PostAsync(url2, stringcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsStringAsync();
                    }

                    return "";
                }

            }
            catch (Exception ex)
            {
                return "";
            }

        }


        /// <summary>
        /// Consume el servicio que obtiene el listado de NIC's Favoritos Registrados.
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public async Task<List<ResponseFavorites>> GetFavoritos(string email, int idusuarioDnn)
        {
            try
            {
                // Loads the user's favorite policies, then adds circuit and alias from a second
                // endpoint. A null email returns an empty list without any request. When
                // idusuarioDnn is not positive it is resolved by email and stored in
                // App.IdUsuarioDnn, so later calls such as GetSuscripciones find it there.
                if (email == null)
                {
                    return new List<ResponseFavorites>();
                }

                if (idusuarioDnn <= 0)
                {
                    idusuarioDnn = await GetUsuarioDnn(email);
                    App.IdUsuarioDnn = idusuarioDnn;
                }
                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHost);
                    string url = AppConfiguration.ApiHost + AppConfiguration.AppNameJalvetecMantenimiento + "/NicFavorito/GetNicList?email=" + Uri.EscapeDataString(email) + "&idUsuarioDnn=" + idusuarioDnn;

                    HttpResponseMessage response = new HttpResponseMessage();
                    // The email and user id travel in the query string; the POST carries no body.
                    response = await httpClient.PostAsync(url, null);

                    if (response.IsSuccessStatusCode)
                    {
                        var resultado = await response.Content.ReadAsStringAsync();
                        List<ResponseFavorites> ListaNicFavoritos = JsonConvert.DeserializeObject<List<ResponseFavorites>>(resultado);
                        // App.ListaFavoritos is replaced as soon as the list is parsed, before the
                        // circuit and alias step, and stays replaced even if that step throws and
                        // the method then returns an empty list.
                        App.ListaFavoritos.Clear();
                        App.ListaFavoritos = new ObservableCollection<ResponseFavorites>(ListaNicFavoritos);

                        var lstDatosEnergyRequest = new List<DatosEnergyRequest>();
                        List<DatosEnergyResponse> LstDatosEnergyResponse = new List<DatosEnergyResponse>();
                        // Builds one request entry per favorite, pairing its Nic as poliza with
                        // the user's email, in the same order as the favorites list; the matching
                        // loop below relies on that order.
                        foreach (ResponseFavorites nic in ListaNicFavoritos)
                        {
                            lstDatosEnergyRequest.Add(
                               new DatosEnergyRequest
                               {
                                   poliza = nic.Nic,
                                   email = email
                               }
                               );
                        }

                        using (var client = new HttpClient())
                        {
                            // BaseAddress is set to a different route, but the absolute Uri below
                            // is what the request targets.
                            client.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetec + AppConfiguration.CIRCUITO_Y_ALIAS);
                            string Uri = AppConfiguration.ApiHostMitevik + "API/Gateway.Seguridad.AdministracionPolizas/DatosEnergy/Get";
                            var stringcontent = new StringContent(JsonConvert.SerializeObject(lstDatosEnergyRequest), Encoding.UTF8, "application/json");
                            HttpResponseMessage reponse = new HttpResponseMessage();

                            try
                            {
                                reponse = await client.PostAsync(Uri, stringcontent);
                                if (reponse.IsSuccessStatusCode)
                                {
                                    // The reply wraps the rows in a Table1 property; if it is
                                    // missing, ToString on null throws, the rethrow below hands it
                                    // to the outer catch, and the method returns an empty list.
                                    var res = JObject.Parse(await reponse.Content.ReadAsStringAsync());
                                    var obj = res["Table1"].ToString();
                                    LstDatosEnergyResponse = JsonConvert.DeserializeObject<List<DatosEnergyResponse>>(obj);
                                }
                            }
                            catch (Exception ex)
                            {
                                throw;
                            }
                        }

                        var ArrayFavorites = ListaNicFavoritos.ToArray();
                        var ArrayDatosEnergy = LstDatosEnergyResponse.ToArray();
                        // Rows are matched to favorites by position, not by key, and the loop
                        // stops at the shorter array. Example: three favorites and two energy rows
                        // set circuit and alias on the first two, and the third keeps whatever the
                        // first reply gave it. If the second request returned a non-success
                        // status, the energy array is empty and nothing is set.
                        for (int i = 0; i < ArrayFavorites.Count() && i < ArrayDatosEnergy.Length; i++)
                        {
                            ArrayFavorites[i].Circuito = ArrayDatosEnergy[i].circuito;
                            ArrayFavorites[i].Alias = ArrayDatosEnergy[i].alias;
                        }
                        ListaNicFavoritos = ArrayFavorites.ToList();
                        return ListaNicFavoritos;
                    }
                    // A failed status on the first request gives an empty list and leaves
                    // App.ListaFavoritos as it was.
                    return new List<ResponseFavorites>();
                }
            }
            catch (Exception ex)
            {
                return new List<ResponseFavorites>();
            }

        }


        /// <summary>
        /// Consume el servicio que agrega la poliza a los Favoritos por Usuario
        /// </summary>
        /// <param name="favorite"></param>
        /// <returns></returns>
        public async Task<FavoriteResponse> AddFavoriteNic(FavoriteRequest favorite)
        {
            // Adds a policy to the user's favorites. The result object is created first so every
            // failure path can fill Error and ErrorMsg on it; a missing user id is resolved by
            // email and written onto the request, not into App.IdUsuarioDnn.
            FavoriteResponse resp = new FavoriteResponse();
            try
            {
                if (favorite.IdUsuarioDnn <= 0)
                {
                    favorite.IdUsuarioDnn = await GetUsuarioDnn(favorite.CorreoElectronico);
                }

                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHost);
                    // The data is sent twice, as query parameters on a relative url resolved
                    // against ApiHost and as the serialized request body. SuscribePoliza is
                    // written as lower-case true or false, and a null value counts as false
                    // because only == true yields true.
                    string url = AppConfiguration.AppNameJalvetecMantenimiento + "/NicFavorito/AgregarNicFavorito" +
                                    "?email=" + Uri.EscapeDataString(favorite.CorreoElectronico) +
                                    "&nic=" + favorite.Nic +
                                    "&suscribirPoliza=" + (favorite.SuscribePoliza == true ? "true" : "false") +
                                    "&idUsuarioDnn=" + favorite.IdUsuarioDnn;

                    var stringcontent = new StringContent(JsonConvert.SerializeObject(favorite), Encoding.UTF8, "application/json");
                    HttpResponseMessage response = new HttpResponseMessage();

                    try
                    {
                        response = await httpClient.PostAsync(url, stringcontent);
                        if (response.IsSuccessStatusCode)
                        {
                            resp = JsonConvert.DeserializeObject<FavoriteResponse>(await response.Content.ReadAsStringAsync());
                            // Two known server messages are reworded from NIC to póliza so users
                            // see the app's term; any other message passes through unchanged, and
                            // a null message is left alone.
                            if (resp.ErrorMsg != null)
                            {
                                resp.ErrorMsg = resp.ErrorMsg.Replace("El NIC ingresado ya se encuentra asociado al usuario.", "La póliza ingresada ya se encuentra asociada al usuario.");
                                resp.ErrorMsg = resp.ErrorMsg.Replace("El NIC ingresado no se encuentra registrado en el sistema.", "La póliza ingresada no se encuentra registrada en el sistema.");
                            }
                           
                        }
                    }
                    catch (Exception ex)
                    {
                        // Network and parse failures set Error and carry the exception text, while
                        // a non-success status sets nothing, so the caller then gets a default
                        // FavoriteResponse.
                        resp.Error = true;
                        resp.ErrorMsg = ex.Message;
                    }

                    return resp;
                }
            }
            catch (Exception ex)
            {
                resp.Error = true;
                resp.ErrorMsg = ex.Message;
                return resp;
            }
        }


        /// <summary>
        /// Consume el servicio que edita el alias de la poliza a los Favoritos por Usuario
        /// </summary>
        /// <param name="favorite"></param>
        /// <returns></returns>
        public async Task<EditAliasResponse> EditFavoriteNic(EditAliasRequest favorite)
        {
            EditAliasResponse resp = new EditAliasResponse();
            // An empty or null alias is replaced with SIN ALIAS on the caller's own request object
            // before it is serialized, so the caller sees the change too. Any failure or
            // non-success status returns a default EditAliasResponse rather than null.
            if(string.IsNullOrEmpty(favorite.alias))
            {
                favorite.alias = "SIN ALIAS";
            }
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    string url = AppConfiguration.ApiHostMitevik + "API/Gateway.Seguridad.AdministracionPolizas/DatosEnergy/UpdateAlias";
                    var stringcontent = new StringContent(JsonConvert.SerializeObject(favorite), Encoding.UTF8, "application/json");
                    HttpResponseMessage response = new HttpResponseMessage();

                    try
                    {
                        response = await httpClient.PostAsync(url, stringcontent);
                        if (response.IsSuccessStatusCode)
                        {
                            resp= JsonConvert.DeserializeObject<EditAliasResponse>(await response.Content.ReadAsStringAsync());
                        }
                    }
                    catch (Exception ex)
                    {
                        return resp;
                    }

                    return resp;
                }
            }
            catch (Exception ex)
            {
                return resp;
            }
        }

        /// <summary>
        /// Metodo service que elimina los favoritos de un usuario enviados en una lista
        /// </summary>
        /// <param name="lstFavoritos"></param>
        /// <returns></returns>
        public async Task DeleteFavoritos(List<ResponseFavorites> lstFavoritos)
        {

            // Removes every favorite marked Seleccionado in a single request. The user id is
            // resolved from App.CorreoElectronico and stored in App when not yet known; unlike
            // most methods here, exceptions, including those from GetUsuarioDnn, reach the caller.
            if (App.IdUsuarioDnn <= 0)
            {
                App.IdUsuarioDnn = await GetUsuarioDnn(App.CorreoElectronico);
            }

            using (var httpClient = new HttpClient())
            {
                foreach (var item in lstFavoritos)
                {
                    // The outer loop only looks for the first selected item; the inner loop then
                    // collects every selected item and the break ends the outer loop, so one POST
                    // is sent however many are selected, and none when nothing is selected.
                    // Example: items A, B, C with A and C selected send [A, C] once.
                    if (item.Seleccionado == true)
                    {
                        var url = AppConfiguration.ApiHost + AppConfiguration.AppNameJalvetecMantenimiento + "/NicFavorito/BorrarNicFavoritos"
                                + "?email=" + Uri.EscapeDataString(App.CorreoElectronico)
                                + "&idUsuarioDnn=" + App.IdUsuarioDnn;
                        // BaseAddress is assigned here once; the break below keeps this line from
                        // running a second time on the same client.
                        httpClient.BaseAddress = new Uri(url);

                        List<ResponseFavorites> datosUsuario = new List<ResponseFavorites>();
                        foreach (var favorite in lstFavoritos)
                        {
                            if (favorite.Seleccionado == true)
                                datosUsuario.Add(favorite);

                        }
                        try
                        {
                            var stringcontent = new StringContent(JsonConvert.SerializeObject(datosUsuario), Encoding.UTF8, "application/json");
                            stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                            HttpResponseMessage response = new HttpResponseMessage();

                            response = await httpClient.PostAsync(url, stringcontent);
                            FavoriteResponse pr = new FavoriteResponse();
                            if (response.IsSuccessStatusCode)
                            {
                                // The parsed reply is kept only in a local; the method returns
                                // nothing, so the caller does not see the server's answer.
                                pr = JsonConvert.DeserializeObject<FavoriteResponse>(await response.Content.ReadAsStringAsync());
                            }
                        }
                        catch (Exception)
                        {

                            throw;
                        }
                        break;
                    }
                }
            }


        }

        /// <summary>
        /// Obtiene la lista de mantenimientos programados
        /// </summary>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <param name="registros"></param>
        /// <returns></returns>
        public async Task<List<MantenimientoResponse>> GetMantenimientos(double latitude, double longitude, int registros, int radio)
        {
            // Switches the current thread to en-US so Convert.ToString writes the coordinates with
            // a dot. Example: under a culture with comma decimals 10.9639 would be written
            // 10,9639; under en-US it is written 10.9639.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                CoordenadaRequest coordenadasAntigua = new CoordenadaRequest
                {
                    latitude = latitude,
                    longitude = longitude
                };

                HttpClient httpClient = new HttpClient();

                httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                // Relative url resolved against ApiHostMitevik; registros and radio go as
                // numRowGet and radioGet, and any failure yields an empty list.
                string url = AppConfiguration.AppNameJalvetecMantenimiento + "/" + AppConfiguration.MANTENIMIENTOS + "?latitud=" + Convert.ToString(coordenadasAntigua.latitude) + "&longitud=" + Convert.ToString(coordenadasAntigua.longitude) + "&numRowGet=" + registros.ToString() + "&radioGet=" + radio.ToString();

                HttpResponseMessage response = new HttpResponseMessage();
                response = await httpClient.GetAsync(url);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<List<MantenimientoResponse>>(result);
                }

                return new List<MantenimientoResponse>();
            }
            catch (Exception ex)
            {
                return new List<MantenimientoResponse>();
            }
        }

        /// <summary>
        /// Checks a policy number for an email and returns the raw reply body. A failed status and
        /// any exception both return the text NIC no existe, so callers compare against that
        /// string. The nic is appended as given while the email is escaped.
        /// </summary>
        public async Task<string> ValidarNIC(string nic, string email)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    string url = AppConfiguration.ApiHostMitevik + "DesktopModules/Gateway.Maestro.MantProgramado/API/NicFavorito/ValidarNic?nic=" + nic + "&email=" + Uri.EscapeDataString(email);

                    HttpResponseMessage response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsStringAsync();
                    }

                    return "NIC no existe";
                }

            }
            catch (Exception)
            {
                return "NIC no existe";
            }
        }
        /// <summary>
        /// Returns only the Poliza field of the address lookup reply. A body of null gives a null
        /// object whose field access throws, and that, like a failed status or network error,
        /// returns the text NoExisteDireccion.
        /// </summary>
        public async Task<string> GetNicDireccion(string nic)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    string url = AppConfiguration.ApiHostMitevik + "DesktopModules/Gateway.Maestro.MantProgramado/API/NicFavorito/GetNicDireccion?nic=" + nic;

                    HttpResponseMessage response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        ValidacionNicResponse validacionResponse = JsonConvert.DeserializeObject<ValidacionNicResponse>(await response.Content.ReadAsStringAsync());

                        return validacionResponse.Poliza;

                    }

                    return "NoExisteDireccion";
                }

            }
            catch (Exception)
            {
                return "NoExisteDireccion";
            }
        }

        /// <summary>
        /// Metodo para obtener los consejos de ahorro definidos en el aplicativo
        /// </summary>
        /// <returns></returns>
        public async Task<List<ConsejoAhorro>> GetConsejosAhorro()
        {
            // Fetches the savings tips; an empty list stands both for no data and for any failure.
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecMantenimiento + "/" + AppConfiguration.CONSEJOS;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<List<ConsejoAhorro>>(result);
                    }

                    return new List<ConsejoAhorro>();
                }
            }
            catch (Exception ex)
            {
                return new List<ConsejoAhorro>();
            }


        }
        /// <summary>
        /// Lists the user's subscriptions using App.IdUsuarioDnn as it stands; this method does not
        /// resolve the id, so it sends 0 unless an earlier call such as GetFavoritos or
        /// DeleteFavoritos stored it. The POST carries no body and failures give an empty list.
        /// </summary>
        public async Task<List<ResponseFavorites>> GetSuscripciones()
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecMantenimiento + "/" + AppConfiguration.USUARIO_SUSCRIPCIONES + "?idUsuarioDnn=" + App.IdUsuarioDnn;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.PostAsync(url, null);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<List<ResponseFavorites>>(result);
                    }

                    return new List<ResponseFavorites>();
                }
            }
            catch (Exception ex)
            {
                return new List<ResponseFavorites>();
            }


        }


        /// <summary>
        /// Requests active claim types in a single page of up to 1000 and unwraps the items array
        /// of the paged reply. A reply without items makes ToString throw on null, which the catch
        /// turns into an empty list.
        /// </summary>
        public async Task<List<TipoReclamo>> GetTipoReclamos()
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecOficinaVirtualMaestroTipoReclamo + "/" + AppConfiguration.TIPO_RECLAMO + "?Estado=true&PageNumber=1&PageSize=1000";

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var res = JObject.Parse(await response.Content.ReadAsStringAsync());
                        var obj = res["items"].ToString();
                        return JsonConvert.DeserializeObject<List<TipoReclamo>>(obj);

                    }

                    return new List<TipoReclamo>();
                }
            }
            catch (Exception ex)
            {
                return new List<TipoReclamo>();
            }

        }




        /// <summary>
        /// Metodo service para subir el archivo
        /// </summary>
        /// <param name="archivo"></param>
        /// <param name="peticion"></param>
        /// <returns></returns>
        public async Task<string> EnviarPQR2(FileToApi archivo, RadicacionPQR2 peticion)
        {
            try
            {
                // Files a request with an optional image in two steps. With file bytes, the file
                // is sent first as multipart form data, the returned fileInfo becomes the
                // request's Adjunto, and only then is the request posted; without bytes the
                // request is posted directly. archivo itself must not be null, since DataArray is
                // read on it; a null archivo throws and ends in the unstable-connection message
                // like every other exception.
                if (archivo.DataArray != null)
                {

                    using (HttpClient httpClient = new HttpClient())
                    {

                        // The same fixed multipart boundary string is used for every upload.
                        MultipartFormDataContent form = new MultipartFormDataContent("------WebKitFormBoundaryYQbBspMPnZEDXVlB");

                        // The metadata declares the whole file as one chunk with a fresh id.
                        // Example: a 250000-byte photo gives TotalFileSize 250000, ChunkIndex 0
                        // and TotalChunks 1.
                        var metadata = new FileMetadata
                        {
                            IsSingleChunkUpload = true,
                            TotalFileSize = archivo.DataArray.Length,
                            UploadID = Guid.NewGuid().ToString("N"),
                            ChunkIndex = 0,
                            TotalChunks = 1
                        };

                        var jsonv = JsonConvert.SerializeObject(metadata);
                        StringContent s1 = new StringContent(jsonv);
                        s1.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
                        form.Add(s1, "metadata");

                        // A rauPostData form field is sent with a fixed value next to the metadata
                        // part.
                        StringContent s2 = new StringContent("YOUR_RAU_POST_DATA");
                        form.Add(s2, "rauPostData");

                        ByteArrayContent content = new ByteArrayContent(archivo.DataArray);
                        // The file part is always labeled image/jpeg and sent under the field
                        // Archivo with its own file name, whatever the bytes actually contain.
                        content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("image/jpeg");
                        form.Add(content, "Archivo", archivo.FileName);
                        HttpResponseMessage response2 = new HttpResponseMessage();
                        response2 = await httpClient.PostAsync(AppConfiguration.ApiHostMitevik + AppConfiguration.FILE_UPLOAD, form);
                        if (response2.IsSuccessStatusCode)
                        {
                            // The upload reply holds the stored file description under fileInfo,
                            // which is mapped straight into Anexo; a missing fileInfo throws and
                            // ends in the catch.
                            var webresponse = JObject.Parse(await response2.Content.ReadAsStringAsync());
                            var dpa = webresponse["fileInfo"].ToString();
                            Anexo adjunto = JsonConvert.DeserializeObject<Anexo>(dpa);
                            peticion.Adjunto = adjunto;

                            using (HttpClient httpClient2 = new HttpClient())
                            {

                                httpClient2.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                                string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameMitevikRadicacionPQR + "/" + AppConfiguration.PETICION_POST;

                                HttpResponseMessage response = new HttpResponseMessage();
                                var stringcontent = new StringContent(JsonConvert.SerializeObject(peticion), Encoding.UTF8, "application/json");
                                response = await httpClient2.PostAsync(url, stringcontent);

                                if (response.IsSuccessStatusCode)
                                {
                                    Radicado radicado = JsonConvert.DeserializeObject<Radicado>(await response.Content.ReadAsStringAsync());
                                    // On success the returned text includes the filing code from
                                    // the Radicado reply; both the upload and the request must
                                    // succeed to get here.
                                    return "Solicitud enviada con éxito. Número de radicado: " + radicado.codigo;
                                }
                                return "Ocurrio un error al enviar tu solicitud";
                            }
                        }
                        // Reached when the upload status is not a success; the request is then not
                        // posted at all.
                        return "Ocurrio un error al enviar tu solicitud";
                    }
                }
                else
                {
                    using (HttpClient httpClient = new HttpClient())
                    {
                        httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                        string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameMitevikRadicacionPQR + "/" + AppConfiguration.PETICION_POST;

                        HttpResponseMessage response = new HttpResponseMessage();
                        var stringcontent = new StringContent(JsonConvert.SerializeObject(peticion), Encoding.UTF8, "application/json");
                        response = await httpClient.PostAsync(url, stringcontent);

                        if (response.IsSuccessStatusCode)
                        {
                            Radicado radicado = JsonConvert.DeserializeObject<Radicado>(await response.Content.ReadAsStringAsync());
                            return "Solicitud enviada con éxito. Número de radicado: " + radicado.codigo;
                        }
                        return "Ocurrio un error al enviar tu solicitud";
                    }
                }
            }
            catch (Exception ex)
            {
                return "La señal de su conexión a internet se encuentra inestable para enviar la PQR, por favor intente mas tarde.";
            }
        }


        /// <summary>
        /// Metodo service para subir el archivo
        /// </summary>
        /// <param name="archivo"></param>
        /// <param name="peticion"></param>
        /// <returns></returns>
        public async Task<string> EnviarPQR(FileToApi archivo, RadicacionPQR2 peticion)
        {
            try
            {
                // Files a request with the attachment stored in Azure Blob Storage instead of the
                // multipart endpoint. The container is created on first use, and the blob name is
                // the file name, so a later upload with the same name replaces the earlier blob.
                if (archivo.DataArray != null)
                {
                    CloudStorageAccount storageAccount = CloudStorageAccount.Parse(AppConfiguration.AZURE_STORAGE_CONNECTIONSTRING);

                    CloudBlobClient blobClient = storageAccount.CreateCloudBlobClient();
                    CloudBlobContainer container = blobClient.GetContainerReference(AppConfiguration.AZURE_STORAGE_BLOB_CONTAINER_PQR);

                    await container.CreateIfNotExistsAsync();
                    var blockBlob = container.GetBlockBlobReference(archivo.FileName);

                    // The whole byte array is wrapped in a memory stream and uploaded in one call
                    // before the request object is completed.
                    var stream = new MemoryStream(archivo.DataArray);
                    await blockBlob.UploadFromStreamAsync(stream);

                    using (HttpClient httpClient = new HttpClient())
                    {
                        // Si cuenta con evidencias adjuntas .zip, se graban
                        if (archivo != null)
                        {
                            // The blob Uri becomes the attachment Location, and the Anexo always
                            // declares a zip file whose length is the byte count.
                            if (!string.IsNullOrEmpty(blockBlob.Uri.ToString()))
                            {
                                Anexo adjunto = new Anexo
                                {
                                    Location = blockBlob.Uri.ToString(),
                                    Extension = "zip",
                                    ContentType = "application/zip",
                                    FileName = archivo.FileName,
                                    ContentLength = archivo.DataArray.Length
                                };
                                peticion.Adjunto = adjunto;
                            }
                            else
                            {
                                return "Ocurrio un error al enviar PQR.";
                            }
                        }
                    }

                }


                // Requests without file bytes skip the upload and reach this post directly.
                using (HttpClient httpClient = new HttpClient())
                {

                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameMitevikRadicacionPQR + "/" + AppConfiguration.PETICION_POST;

                    HttpResponseMessage response = new HttpResponseMessage();
                    var stringcontent = new StringContent(JsonConvert.SerializeObject(peticion), Encoding.UTF8, "application/json");
                    response = await httpClient.PostAsync(url, stringcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        // The Radicado reply is parsed, so an invalid body still ends in the
                        // catch, but the returned text is a fixed thank-you saying the filing
                        // number will arrive by email, not the code itself as in EnviarPQR2.
                        Radicado radicado = JsonConvert.DeserializeObject<Radicado>(await response.Content.ReadAsStringAsync());
                        return "Para Servicios Costeros del Norte S.A. E.S.P es un placer servirle." + Environment.NewLine + Environment.NewLine +
                            "Su PQR ha sido recibida y para su seguimiento, por correo electrónico le informaremos el número del radicado."
                               + Environment.NewLine + Environment.NewLine + "¡Gracias por contactarnos!";
                    }
                    return "Ocurrio un error al enviar tu solicitud";
                }

            }
            catch (Exception ex)
            {
                return "La señal de su conexión a internet se encuentra inestable para enviar la PQR, por favor intente mas tarde.";
            }
        }





        /// <summary>
        /// Método para obtener los tipos de persona y los bancos de PSE
        /// </summary>
        /// <returns></returns>
        public async Task<List<object>> GetDatosInicialesPSE()
        {
            // Loads person types and banks in one call for the contract set in AppConfiguration.
            // The result is an untyped list with the person types at index 0 and the banks at
            // index 1; on any failure it is empty, so callers must check its count before casting
            // either element.
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostSyriVia);
                    string url = AppConfiguration.ApiHostSyriVia + AppConfiguration.DATOS_INICIALES_PSE + "?Contrato=" + AppConfiguration.CONTRATO_JALVETEC + "&Gateway=PSE";

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    List<TipoPersona> tiposPersonas = new List<TipoPersona>();
                    List<Banco> bancos = new List<Banco>();
                    if (response.IsSuccessStatusCode)
                    {
                        var res = JObject.Parse(await response.Content.ReadAsStringAsync());

                        // A reply missing TipoPersona or ListadoBancos makes ToString throw on
                        // null, which ends in the empty list.
                        tiposPersonas = JsonConvert.DeserializeObject<List<TipoPersona>>(res["TipoPersona"].ToString());
                        bancos = JsonConvert.DeserializeObject<List<Banco>>(res["ListadoBancos"].ToString());

                        return new List<object> { tiposPersonas, bancos };

                    }

                    return new List<object>();
                }
            }
            catch (Exception ex)
            {
                return new List<object>();
            }

        }

        /// <summary>
        /// Método para obtener la lista documentos
        /// </summary>
        /// <returns></returns>
        public async Task<List<Documento>> GetDocumentos(string Poliza, string EstadoPago, short Pagina, short Registros, int IdUsuarioDnn)
        {
            try
            {
                // Lists a policy's documents page by page. When the id is not positive it is
                // resolved from App.CorreoElectronico for this call only, without storing it in
                // App.
                if (IdUsuarioDnn <= 0)
                {
                    IdUsuarioDnn = await GetUsuarioDnn(App.CorreoElectronico);
                }

                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // Pagina and Registros go as pageIndex and pageSize; the policy and the
                    // payment state are appended as given.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecMantenimiento + "/" + AppConfiguration.LISTADO_DOCUMENTOS + "?Poliza=" + Poliza + "&pageIndex=" + Pagina + "&pageSize=" + Registros + "&estadoPago=" + EstadoPago + "&id_UsuarioDNN=" + IdUsuarioDnn;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<List<Documento>>(await response.Content.ReadAsStringAsync());
                    }

                    return new List<Documento>();
                }
            }
            catch (Exception ex)
            {
                return new List<Documento>();
            }

        }

        /// <summary>
        /// Método para obtener los estados del pago de los documentos
        /// </summary>
        /// <returns></returns>
        public async Task<List<EstadoDocumento>> GetEstadosDocumentos()
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // Asks for page 1 with size 99999 so every payment state arrives in one page,
                    // then unwraps the items array; failures give an empty list.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecOficinaVirtualCommons + AppConfiguration.ESTADO_PAGO + "?pageIndex=1&pageSize=99999";

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var res = JObject.Parse(await response.Content.ReadAsStringAsync());
                        var obj = res["items"].ToString();
                        return JsonConvert.DeserializeObject<List<EstadoDocumento>>(obj);
                    }

                    return new List<EstadoDocumento>();
                }
            }
            catch (Exception ex)
            {
                return new List<EstadoDocumento>();
            }

        }

        /// <summary>
        /// Registrar el pago de los documentos
        /// </summary>
        /// <returns></returns>
        public Task<UrlPago> RegistrarDocumentoPago(PagoDocumento pago)
        {
            // Entry point for a plain payment; it only picks the route, and the private overload
            // below does the request.
            return RegistrarDocumentoPago(pago, AppConfiguration.PAGO);
        }

        /// <summary>
        /// Registrar el pago de los documentos con aporte voluntario
        /// </summary>
        /// <returns></returns>
        public Task<UrlPago> RegistrarDocumentoPagoAporte(PagoDocumento pago)
        {
            // Same flow with the route for payments that include a voluntary contribution.
            return RegistrarDocumentoPago(pago, AppConfiguration.PAGO_APORTE);
        }

        /// <summary>
        /// Posts the payment to ApiHostSyriVia plus AppName plus the chosen route and returns the
        /// UrlPago from the reply. A non-success status or exception returns a default UrlPago, so
        /// callers check its fields rather than testing for null.
        /// </summary>
        private async Task<UrlPago> RegistrarDocumentoPago(PagoDocumento pago, string ruta)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    string url = AppConfiguration.ApiHostSyriVia + AppConfiguration.AppName + ruta;

                    HttpResponseMessage response = new HttpResponseMessage();

                    var stringcontent = new StringContent(JsonConvert.SerializeObject(pago), Encoding.UTF8, "application/json");
                    stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    response = await httpClient.PostAsync(url, stringcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<UrlPago>(await response.Content.ReadAsStringAsync());
                    }

                    return new UrlPago();
                }
            }
            catch (Exception ex)
            {
                return new UrlPago();
            }

        }

        /// <summary>
        /// Metodo para obtener la información del pago
        /// </summary>
        /// <returns></returns>
        public async Task<Pago> ObtenerInformacionPago(string referenciaPago)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostSyriVia);
                    // Looks up a payment by its reference under the configured contract; failure
                    // returns an empty Pago.
                    string url = AppConfiguration.ApiHostSyriVia + AppConfiguration.CHECKOUT_PAGO + "?Contrato=" + AppConfiguration.CONTRATO_JALVETEC + "&ReferenciaPago=" + referenciaPago;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<Pago>(await response.Content.ReadAsStringAsync());
                    }

                    return new Pago();
                }
            }
            catch (Exception ex)
            {
                return new Pago();
            }

        }

        /// <summary>
        /// Nuevo Metodo para obtener la información del pago
        /// </summary>
        /// <returns></returns>
        public async Task<PagoResponse> IniciarPago(PagoRequest pagoReq)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostSyriVia);
                    // Starts a payment by posting the request to the payment host; failure returns
                    // an empty PagoResponse, so callers check its fields.
                    string url = AppConfiguration.ApiHostSyriVia + AppConfiguration.PSE_INICIARPAGO;

                    HttpResponseMessage response = new HttpResponseMessage();

                    var stringcontent = new StringContent(JsonConvert.SerializeObject(pagoReq), Encoding.UTF8, "application/json");
                    stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    response = await httpClient.PostAsync(url, stringcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<PagoResponse>(await response.Content.ReadAsStringAsync());
                    }

                    return new PagoResponse();
                }
            }
            catch (Exception ex)
            {
                return new PagoResponse();
            }
        }

        /// <summary>
        /// Metodo para obtener la información del pago
        /// </summary>
        /// <returns></returns>
        public async Task<RespuestaPago> ConfirmarPago(PagoConfirmRequest pagoConfirmReq)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // One of two ConfirmarPago overloads, chosen by the argument's type. This one
                    // posts to the virtual office payment route on ApiHostMitevik and returns an
                    // empty RespuestaPago on failure.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecOficinaVirtualPago + "/" + AppConfiguration.CONFIRMAR_PAGO;

                    HttpResponseMessage response = new HttpResponseMessage();

                    var stringcontent = new StringContent(JsonConvert.SerializeObject(pagoConfirmReq), Encoding.UTF8, "application/json");
                    stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    response = await httpClient.PostAsync(url, stringcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<RespuestaPago>(await response.Content.ReadAsStringAsync());
                    }

                    return new RespuestaPago();
                }
            }
            catch (Exception ex)
            {
                return new RespuestaPago();
            }

        }

        /// <summary>
        /// Metodo para agrupar varias facturas
        /// </summary>
        /// <param name="DocAgrup"></param>
        /// <returns></returns>
        public async Task<string> AgruparFacturas(DocumentoAgrupado DocAgrup)
        {
            try
            {
                // Groups several invoices into one document. A missing user id is resolved from
                // App.CorreoElectronico and written onto the request before it is serialized.
                // Returns the raw reply on success and the empty string otherwise.
                if (DocAgrup.id_UsuarioDNN <= 0)
                {
                    DocAgrup.id_UsuarioDNN = await GetUsuarioDnn(App.CorreoElectronico);
                }

                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostSyriVia);
                    // The absolute url goes to ApiHostMitevik although BaseAddress names
                    // ApiHostSyriVia; the absolute url is what HttpClient uses.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecMantenimiento + AppConfiguration.AGRUPAR_DOCUMENTOS;

                    HttpResponseMessage response = new HttpResponseMessage();

                    var stringcontent = new StringContent(JsonConvert.SerializeObject(DocAgrup), Encoding.UTF8, "application/json");
                    stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    response = await httpClient.PostAsync(url, stringcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsStringAsync();
                    }

                    return "";
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Metodo para desagrupar facturas agrupadas
        /// </summary>
        /// <param name="factura"></param>
        /// <returns></returns>
        public async Task<string> DesagruparFacturas(string factura)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostSyriVia);
                    // The invoice id travels only in the query and the POST body is empty JSON;
                    // the raw reply or the empty string is returned.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecMantenimiento + AppConfiguration.DESAGRUPAR_DOCUMENTOS + "?id_Documento=" + factura;

                    HttpResponseMessage response = new HttpResponseMessage();

                    var stringcontent = new StringContent(String.Empty, Encoding.UTF8, "application/json");
                    stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    response = await httpClient.PostAsync(url, stringcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsStringAsync();
                    }

                    return "";
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Método para descargar el documento en formato pdf
        /// </summary>
        /// <returns></returns>
        public async Task<byte[]> DescargarPdf(Documento documento)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // A 30-second timeout bounds the download, and the client's response buffer
                    // limit is raised to int.MaxValue.
                    httpClient.Timeout = new TimeSpan(0, 0, 30);
                    httpClient.MaxResponseContentBufferSize = int.MaxValue;
                    string url = string.Empty;

                    // Documents of type CAF use the grouped-invoice PDF route and any other type
                    // uses the normal one, both keyed by NumeroFactura.
                    if (documento.TipoDocumento == "CAF")
                    {
                        url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecOficinaVirtualCommons + AppConfiguration.PDF_GETAGRUPADA + "?id=" + documento.NumeroFactura;
                    }
                    else
                    {
                        url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecOficinaVirtualCommons + AppConfiguration.PDF_GET + "?id=" + documento.NumeroFactura;
                    }
                    // GetStreamAsync throws on a non-success status, so a missing document and a
                    // timeout both end in the catch and return null; otherwise the stream is
                    // copied into memory and returned as a byte array.
                    var stream = await httpClient.GetStreamAsync(url);

                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        stream.CopyTo(memoryStream);
                        return memoryStream.ToArray();
                    }
                }

            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Método para descargar el documento en formato de volante de pago
        /// </summary>
        /// <returns></returns>
        public async Task<byte[]> DescargarVolantePago(Documento documento)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    httpClient.Timeout = new TimeSpan(0, 0, 30);
                    httpClient.MaxResponseContentBufferSize = int.MaxValue;
                    string url = string.Empty;

                    // The payment slip route needs the invoice number, the document type and
                    // ind_Representacion=true; the download then follows the same steps as
                    // DescargarPdf, with null on any failure.
                    url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecOficinaVirtualCommons + AppConfiguration.PDF_GETVOLANTEPAGO + "?id=" + documento.NumeroFactura + "&tipoDocumento=" + documento.TipoDocumento + "&ind_Representacion=true";

                    var stream = await httpClient.GetStreamAsync(url);

                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        stream.CopyTo(memoryStream);
                        return memoryStream.ToArray();
                    }
                }


            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Método para descargar recibo de pago
        /// </summary>
        /// <returns></returns>
        public async Task<byte[]> DescargarReciboCaja(Documento documento)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    httpClient.Timeout = new TimeSpan(0, 0, 30);
                    httpClient.MaxResponseContentBufferSize = int.MaxValue;
                    string url = string.Empty;

                    // Receipts are keyed by cd_NumeroReciboCaja rather than the invoice number;
                    // null on any failure.
                    url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecOficinaVirtualCommons + AppConfiguration.PDF_GETRECIBOCAJA + "?id=" + documento.cd_NumeroReciboCaja;
                    var stream = await httpClient.GetStreamAsync(url);

                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        stream.CopyTo(memoryStream);
                        return memoryStream.ToArray();
                    }
                }


            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Metodo para obtener los bancos
        /// </summary>
        /// <returns></returns>
        public async Task<List<Banco>> GetBancos()
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // Reads the bank list from the payment host; the absolute url takes precedence
                    // over the BaseAddress set above, and failures give an empty list.
                    string url = AppConfiguration.ApiHostSyriVia + AppConfiguration.ListadoBancos;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<List<Banco>>(result);
                    }

                    return new List<Banco>();
                }
            }

            catch (Exception ex)
            {
                return new List<Banco>();
            }


        }

        /// <summary>
        /// Metodo para obtener los estados de las transacciones de PSE
        /// </summary>
        /// <returns></returns>
        public async Task<List<EstadoTransaccion>> GetEstadosTransacciones()
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecMantenimiento + AppConfiguration.GET_ESTADOS_TRANSACCIONES;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        // The states sit under a data property; a missing property throws and
                        // gives an empty list.
                        var jdoc = JObject.Parse(result);
                        var estadosJdoc = jdoc["data"].ToString();
                        return JsonConvert.DeserializeObject<List<EstadoTransaccion>>(estadosJdoc);
                    }

                    return new List<EstadoTransaccion>();
                }

            }

            catch (Exception ex)
            {
                return new List<EstadoTransaccion>();
            }


        }

        /// <summary>
        /// Método para obtener el historial de pagos
        /// </summary>
        /// <param name="hp"></param>
        /// <returns></returns>
        public async Task<List<Item>> GetHistorialPagos(ConsultaHistorial hp)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    string url = AppConfiguration.ApiHostSyriVia + AppConfiguration.HistorialDePago;

                    HttpResponseMessage response = new HttpResponseMessage();

                    var stringcontent = new StringContent(JsonConvert.SerializeObject(hp), Encoding.UTF8, "application/json");
                    response = await httpClient.PostAsync(url, stringcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        // The rows are wrapped under historial and unwrapped before deserializing;
                        // any failure gives an empty list.
                        JObject jdoc = JObject.Parse(result);
                        var historialesJdoc = jdoc["historial"].ToString();
                        return JsonConvert.DeserializeObject<List<Item>>(historialesJdoc);
                    }

                    return new List<Item>();
                }
            }

            catch (Exception ex)
            {
                return new List<Item>();
            }


        }

        /// <summary>
        /// Confirma el pago realizado
        /// </summary>
        /// <param name="confirmarRequest"></param>
        /// <returns></returns>
        public async Task<RespuestaConfirmacionPago> ConfirmarPago(ConfirmarPagoRequest confirmarRequest)
        {
            // Overload for the payment host. The response object is created up front, so a failed
            // status or an exception returns it with default values rather than null.
            RespuestaConfirmacionPago respuestaPago = new RespuestaConfirmacionPago();
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    string url = AppConfiguration.ApiHostSyriVia + AppConfiguration.ConfirmarPago;

                    HttpResponseMessage response = new HttpResponseMessage();

                    var stringcontent = new StringContent(JsonConvert.SerializeObject(confirmarRequest), Encoding.UTF8, "application/json");
                    stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    response = await httpClient.PostAsync(url, stringcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        respuestaPago = JsonConvert.DeserializeObject<RespuestaConfirmacionPago>(await response.Content.ReadAsStringAsync());
                    }

                    return respuestaPago;
                }
            }
            catch (Exception ex)
            {
                return respuestaPago;
            }

        }

        /// <summary>
        /// Metodo para obtener las noticias
        /// </summary>
        /// <returns></returns>
        public async Task<List<Noticia>> GetNoticias(string cd_Telefono, string id_Noticias, string pageIndex, string pageSize, string Tipo)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // The query always asks for page 1 with up to 1000 items, filtered by phone
                    // and Tipo. Concatenating the bool true writes True with a capital T into the
                    // url.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameGatewayCommons + AppConfiguration.GETNOTICIAS + "?cd_Telefono=" + cd_Telefono +
                        "&pageIndex=1&pageSize=1000&isMobileRequest=" + true +
                        "&Tipo=" + Tipo;
                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        JObject jdoc = JObject.Parse(result);
                        // News rows are unwrapped from items; a missing items property or any
                        // failure gives an empty list.
                        var noticiasJdoc = jdoc["items"].ToString();
                        return JsonConvert.DeserializeObject<List<Noticia>>(noticiasJdoc);

                    }
                    return new List<Noticia>();
                }
            }

            catch (Exception ex)
            {
                return new List<Noticia>();
            }

        }


        /// <summary>
        /// Método para obtener los tipos de solicitudes de las PQR
        /// </summary>
        /// <returns></returns>
        public async Task<List<TipoSolicitud>> GetTipoSolicitud()
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // Reads the PQR request types as a plain JSON array; empty list on failure.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameMitevikRadicacionPQR + AppConfiguration.GETTIPOSOLICITUDESPQR;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();

                        return JsonConvert.DeserializeObject<List<TipoSolicitud>>(result);
                    }

                    return new List<TipoSolicitud>();
                }

            }

            catch (Exception ex)
            {
                return new List<TipoSolicitud>();
            }


        }

        /// <summary>
        /// Método para obtener los conceptos de un tipo de solicitud de las PQR
        /// </summary>
        /// <returns></returns>
        public async Task<List<TipoConcepto>> GetConceptoSolicitud(int idTipoSolicitud)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // Concepts are filtered by the chosen request type id; empty list on failure.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameMitevikRadicacionPQR + AppConfiguration.GETCONCEPTOSOLICITUD + "?id_TipoSolicitudPQR=" + idTipoSolicitud;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();

                        return JsonConvert.DeserializeObject<List<TipoConcepto>>(result);
                    }

                    return new List<TipoConcepto>();
                }

            }

            catch (Exception ex)
            {
                return new List<TipoConcepto>();
            }


        }


        /// <summary>
        /// Metodo para obtener el detalle de la PQR por radicado
        /// </summary>
        /// <returns></returns>

        public async Task<PQRRadicada2> GetPQR(string radicado, string Cedula, int tipoIdentificacion)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // Looks up a filed request by its code, the holder's identification number and
                    // its type, all three appended as given.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameMitevikRadicacionPQR2 + "/" + AppConfiguration.CON_RAD_GETRAD2 +
                                "?cdRadicado=" + radicado +
                                "&cdNumeroIdentificacion=" + Cedula +
                                "&idTipoIdentificacion=" + tipoIdentificacion;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        PQRRadicada2 resp = new PQRRadicada2();
                        resp = JsonConvert.DeserializeObject<PQRRadicada2>(result);
                        // A body of null means no match and returns null, while a failed status or
                        // exception returns an empty PQRRadicada2, so callers can tell not found
                        // from failure.
                        if (resp == null)
                        {
                            return null;
                        }

                        // Null fields are normalized so the UI can bind without null checks: the
                        // parent code becomes an empty string and each nullable flag becomes
                        // false.
                        if(resp.cd_RadicadoPadre == null)
                        {
                            resp.cd_RadicadoPadre= string.Empty;
                        }

                        if(resp.ind_RecursoReposicion==null)
                        {
                            resp.ind_RecursoReposicion = false;
                        }

                        if(resp.ind_RecursoReposicionApelacion==null)
                        {
                            resp.ind_RecursoReposicionApelacion = false;
                        }

                        if(resp.ind_NotElectronica==null)
                        {
                            resp.ind_NotElectronica = false;
                        }

                        if(resp.ind_NotPersonal==null)
                        {
                            resp.ind_NotPersonal = false;
                        }
                        return resp;

                    }

                    return new PQRRadicada2();
                }

            }

            catch (Exception ex)
            {
                return new PQRRadicada2();
            }
        }

        /// <summary>
        /// Metodo para obtener los técnicos que realizan trabajos a las casas
        /// </summary>
        /// <returns></returns>
        public async Task<Tecnico> GetContratista(string num_Ident)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // Looks up a technician by identification number. The reply is a list and only
                    // its first element is returned; an empty list makes the index throw, which,
                    // like a failed request, returns null.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecMantenimiento + AppConfiguration.GET_CONTRATISTA + "?num_Identificacion=" + num_Ident;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<List<Tecnico>>(result)[0];
                    }

                    return null;
                }

            }

            catch (Exception ex)
            {
                return null;
            }


        }


        /// <summary>
        /// Metodo para obtener las noticias desde una fecha
        /// </summary>
        /// <param name="cd_Telefono">celular del usuario</param>
        /// <param name="FechaAsync">Fecha de la última sincronización</param>
        /// <returns></returns>
        public async Task<List<Noticia>> GetNoticiasCount(string cd_Telefono, string FechaAsync)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // Same news route as GetNoticias but filtered by FechaAsync, the last sync
                    // date, instead of Tipo, so the length of the returned list is the number of
                    // newer items.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameGatewayCommons + AppConfiguration.GETNOTICIAS + "?cd_Telefono=" + cd_Telefono +
                        "&pageIndex=1&pageSize=1000&isMobileRequest=" + true +
                        "&FechaAsync=" + FechaAsync;
                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        JObject jdoc = JObject.Parse(result);
                        var noticiasJdoc = jdoc["items"].ToString();

                        return JsonConvert.DeserializeObject<List<Noticia>>(noticiasJdoc);

                    }

                    return new List<Noticia>();
                }

            }

            catch (Exception ex)
            {
                return new List<Noticia>();
            }

        }

        /// <summary>
        /// Metodo para obtener el listado con nombres de Pais
        /// </summary>
        /// <returns></returns>
        public async Task<List<Pais>> GetPaises()
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // Reads the country list; empty list on failure.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecGatewayCommons + AppConfiguration.PAISES;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<List<Pais>>(result);
                    }

                    return new List<Pais>();
                }
            }
            catch (Exception ex)
            {
                return new List<Pais>();
            }


        }

        /// <summary>
        /// Metodo para obtener el listado de ciudades por Pais
        /// </summary>
        /// <returns></returns>
        public async Task<List<Ciudad>> GetCiudades(int idPais)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // Reads the cities for one country id; empty list on failure.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecGatewayCommons + AppConfiguration.CIUDADES + "?id_Pais=" + idPais;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<List<Ciudad>>(result);
                    }

                    return new List<Ciudad>();
                }
            }
            catch (Exception ex)
            {
                return new List<Ciudad>();
            }


        }

        /// <summary>
        /// Envía un indicador a la base de datos del OV que identifica que se hizo un pago por APP
        /// </summary>
        /// <returns></returns>
        public async Task<string> EnviarIndicadorPagoDesdeApp(string cd_Ticket, string ds_ConceptoGeneral)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // Marks a transaction as paid from the app. The ticket and concept go into the
                    // query as given and the body is empty JSON; returns the reply text or the
                    // empty string.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecMantenimiento + "/" + AppConfiguration.MARCAR_TRANSACCION_APP + "?cd_Ticket=" + cd_Ticket + "&ds_ConceptoGeneral=" + ds_ConceptoGeneral;

                    HttpResponseMessage response = new HttpResponseMessage();

                    var stringcontent = new StringContent(String.Empty, Encoding.UTF8, "application/json");
                    stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    response = await httpClient.PostAsync(url, stringcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsStringAsync();
                    }

                    return "";
                }
            }
            catch (Exception ex)
            {
                return "";
            }

        }

        /// <summary>
        /// Metodo service para subir el archivo
        /// </summary>
        /// <param name="archivo"></param>
        /// <param name="denuncia"></param>
        /// <returns></returns>
        public async Task<string> DenunciarFraude(FileToApi archivo, DenunciaFraude denuncia)
        {
            try
            {
                // Files a fraud report with an optional zip of evidence. When a file is given it
                // is uploaded to the fraud container under its own file name before the report is
                // posted, and the report's Adjunto points at that blob; blockBlob stays null
                // without a file, and the later archivo check keeps it from being read.
                CloudBlockBlob blockBlob = null;

                if (archivo != null)
                {
                    CloudStorageAccount storageAccount = CloudStorageAccount.Parse(AppConfiguration.AZURE_STORAGE_CONNECTIONSTRING);

                    CloudBlobClient blobClient = storageAccount.CreateCloudBlobClient();
                    CloudBlobContainer container = blobClient.GetContainerReference(AppConfiguration.AZURE_STORAGE_BLOB_CONTAINER_DENUNCIAS);

                    await container.CreateIfNotExistsAsync();
                    blockBlob = container.GetBlockBlobReference(archivo.FileName);

                    var stream = new MemoryStream(archivo.DataArray);
                    await blockBlob.UploadFromStreamAsync(stream);
                }

                using (HttpClient httpClient = new HttpClient())
                {

                    // Si cuenta con evidencias adjuntas .zip, se graban
                    if (archivo != null)
                    {
                        if (!string.IsNullOrEmpty(blockBlob.Uri.ToString()))
                        {
                            // The Anexo always describes the upload as a zip whose length is the
                            // byte count.
                            Anexo adjunto = new Anexo
                            {
                                Location = blockBlob.Uri.ToString(),
                                Extension = "zip",
                                ContentType = "application/zip",
                                FileName = archivo.FileName,
                                ContentLength = archivo.DataArray.Length
                            };
                            denuncia.Adjunto = adjunto;
                        }
                        else
                        {
                            return "Ocurrió un error al enviar tu denuncia de fraude.";
                        }
                    }

                    using (HttpClient httpClient2 = new HttpClient())
                    {

                        httpClient2.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                        // The report, with Adjunto set or left as the caller built it, is posted
                        // to the fraud route.
                        string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameDenunciaFraudes + "/" + AppConfiguration.DENUNCIA_FRAUDE;

                        HttpResponseMessage response = new HttpResponseMessage();
                        var stringcontent = new StringContent(JsonConvert.SerializeObject(denuncia), Encoding.UTF8, "application/json");
                        stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        response = await httpClient2.PostAsync(url, stringcontent);

                        if (response.IsSuccessStatusCode)
                        {
                            Dictionary<string, string> dic = new Dictionary<string, string>();

                            // The reply must be a flat JSON object with an id key; a missing key
                            // throws KeyNotFoundException. Every exception in this method returns
                            // its message text, so callers may receive raw error text instead of
                            // one of the fixed messages.
                            var jsonres = response.Content.ReadAsStringAsync().Result;
                            dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonres);
                            var ticket = dic["id"];

                            return "Denuncia de fraude " + ticket + " guardada con éxito.";
                        }
                        return "Ocurrio un error al enviar tu denuncia de fraude.";
                    }
                }


            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Metodo service para subir el archivo Aseo
        /// </summary>
        /// <param name="archivo"></param>
        /// <param name="Reporte"></param>
        /// <returns></returns>
        public async Task<string> EnviarZipAseo(FileToApi archivo, ReporteAseoModel Reporte)
        {
            try
            {
                // Same two-step flow as DenunciarFraude for cleaning-service reports, using the
                // ASEO container and the form route from AppConfiguration.
                CloudBlockBlob blockBlob = null;

                if (archivo != null)
                {
                    CloudStorageAccount storageAccount = CloudStorageAccount.Parse(AppConfiguration.AZURE_STORAGE_CONNECTIONSTRING);

                    CloudBlobClient blobClient = storageAccount.CreateCloudBlobClient();
                    CloudBlobContainer container = blobClient.GetContainerReference(AppConfiguration.AZURE_STORAGE_BLOB_CONTAINER_ASEO);

                    await container.CreateIfNotExistsAsync();
                    blockBlob = container.GetBlockBlobReference(archivo.FileName);

                    var stream = new MemoryStream(archivo.DataArray);
                    await blockBlob.UploadFromStreamAsync(stream);
                }

                using (HttpClient httpClient = new HttpClient())
                {

                    // Si cuenta con evidencias adjuntas .zip, se graban
                    if (archivo != null)
                    {
                        if (!string.IsNullOrEmpty(blockBlob.Uri.ToString()))
                        {
                            Anexo adjunto = new Anexo
                            {
                                Location = blockBlob.Uri.ToString(),
                                Extension = "zip",
                                ContentType = "application/zip",
                                FileName = archivo.FileName,
                                ContentLength = archivo.DataArray.Length
                            };
                            Reporte.Adjunto = adjunto;
                        }
                        else
                        {
                            return "Ocurrio un error al enviar tu reporte de daños.";
                        }
                    }

                    using (HttpClient httpClient2 = new HttpClient())
                    {

                        httpClient2.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                        string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameMitevikDORDAVIOFormularioAseo;

                        HttpResponseMessage response = new HttpResponseMessage();
                        var stringcontent = new StringContent(JsonConvert.SerializeObject(Reporte), Encoding.UTF8, "application/json");
                        stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        response = await httpClient2.PostAsync(url, stringcontent);

                        if (response.IsSuccessStatusCode)
                        {
                            Dictionary<string, string> dic = new Dictionary<string, string>();

                            var jsonres = response.Content.ReadAsStringAsync().Result;
                            dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonres);
                            // The id is read, so a reply without it still fails into the catch,
                            // but the returned text is a fixed thank-you that does not include it.
                            var ticket = dic["id"];

                            string newLine = Environment.NewLine;
                            return "Estimado usuario," + newLine + newLine + "Para Servicios Costeros del Norte S.A. E.S.P es un placer servirle." + newLine + "Su reporte ha sido recibido y para su seguimiento, por correo electrónico le informaremos el número del reporte."
                                   + newLine + newLine + "¡Gracias por contactarnos!";
                        }
                        return "Ocurrio un error al enviar tu reporte de daños.";
                    }
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Metodo service para subir el archivo
        /// </summary>
        /// <param name="archivo"></param>
        /// <param name="Reporte"></param>
        /// <returns></returns>
        public async Task<string> EnviarZip(FileToApi archivo, ReporteDanosModel Reporte)
        {
            try
            {
                // Damage report variant of the same flow using the default container; the
                // attachment is set in a first client block and the report is posted from a second
                // one.
                CloudBlockBlob blockBlob = null;

                if (archivo != null)
                {
                    CloudStorageAccount storageAccount = CloudStorageAccount.Parse(AppConfiguration.AZURE_STORAGE_CONNECTIONSTRING);

                    CloudBlobClient blobClient = storageAccount.CreateCloudBlobClient();
                    CloudBlobContainer container = blobClient.GetContainerReference(AppConfiguration.AZURE_STORAGE_BLOB_CONTAINER);

                    await container.CreateIfNotExistsAsync();
                    blockBlob = container.GetBlockBlobReference(archivo.FileName);

                    var stream = new MemoryStream(archivo.DataArray);
                    await blockBlob.UploadFromStreamAsync(stream);
                }

                using (HttpClient httpClient = new HttpClient())
                {

                    // Si cuenta con evidencias adjuntas .zip, se graban
                    if (archivo != null)
                    {
                        if (!string.IsNullOrEmpty(blockBlob.Uri.ToString()))
                        {
                            Anexo adjunto = new Anexo
                            {
                                Location = blockBlob.Uri.ToString(),
                                Extension = "zip",
                                ContentType = "application/zip",
                                FileName = archivo.FileName,
                                ContentLength = archivo.DataArray.Length
                            };
                            Reporte.Adjunto = adjunto;
                        }
                        else
                        {
                            return "Ocurrio un error al enviar tu reporte de daños.";
                        }
                    }
                }

                using (HttpClient httpClient = new HttpClient())
                {

                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // Posts the report, carrying the blob attachment when a file was given, to the
                    // damage report route.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameMitevikReporteDanos + AppConfiguration.REPORTE_DANO;

                    HttpResponseMessage response = new HttpResponseMessage();
                    var stringcontent = new StringContent(JsonConvert.SerializeObject(Reporte), Encoding.UTF8, "application/json");
                    stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    response = await httpClient.PostAsync(url, stringcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        Dictionary<string, string> dic = new Dictionary<string, string>();

                        var jsonres = response.Content.ReadAsStringAsync().Result;
                        dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonres);
                        // As in EnviarZipAseo, the id must be present for the fixed thank-you text
                        // to be returned.
                        var ticket = dic["id"];

                        string newLine = Environment.NewLine;
                        return "Hemos recibido su reporte por nuestra App ServiciosCosteros." + newLine + newLine + "Para Servicios Costeros del Norte S.A. E.S.P es un placer servirle." + newLine + "Su reporte ha sido recibido y para su seguimiento, por correo electrónico le informaremos el número del reporte."
                               + newLine + newLine + "¡Gracias por contactarnos!";
                    }
                    return "Ocurrio un error al enviar tu reporte de daños.";
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Obtiene la lista de mis reportes realizados
        /// </summary>
        /// <param name="correo"></param>
        /// <param name="Pagina"></param>
        /// <param name="Registros"></param>
        /// <returns></returns>
        public async Task<List<MiReporte>> GetMisReportes(string correo, short Pagina, short Registros)
        {

            // Lists reports filed by an email, page by page. Unlike most methods here, exceptions
            // are rethrown to the caller, and a null email throws from EscapeDataString before any
            // request. A non-success status returns an empty list.
            using (HttpClient httpClient = new HttpClient())
            {

                string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameMitevikGetReporteDanos + AppConfiguration.GET_REPORTE_DANO
                    + "?cdEmail=" + Uri.EscapeDataString(correo)
                    + "&pageIndex=" + Pagina
                    + "&pageSize=" + Registros;

                httpClient.BaseAddress = new Uri(AppConfiguration.ApiHost);
                HttpResponseMessage response = new HttpResponseMessage();

                try
                {
                    response = await httpClient.GetAsync(url);
                    List<MiReporte> data = new List<MiReporte>();
                    if (response.IsSuccessStatusCode)
                    {
                        var res = JObject.Parse(await response.Content.ReadAsStringAsync());
                        // The rows are unwrapped from the items property of the paged reply.
                        var dpa = res["items"].ToString();
                        data = JsonConvert.DeserializeObject<List<MiReporte>>(dpa);

                    }
                    return data;

                }
                catch (Exception ex)
                {
                    throw;
                }
            }


        }

        /// <summary>
        /// Metodo service para obtener las fincas según la ubicació (latitud, longitud)
        /// </summary>
        /// <param name="latitud"></param>
        /// <param name="longitud"></param>
        /// <returns></returns>
        public async Task<List<Finca>> GetFincas(string latitud, string longitud)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // Latitude and longitude are passed exactly as the caller formatted them, so
                    // the caller controls the decimal separator; empty list on failure.
                    string url = AppConfiguration.ApiHostMitevik + "DesktopModules/Gateway.Maestro.MantProgramado/API/Mantenimiento/GetDireccion?latitud=" + latitud + "&longitud=" + longitud;

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.GetAsync(url);

                    if (response.IsSuccessStatusCode)
                    {
                        string result = await response.Content.ReadAsStringAsync();
                        return JsonConvert.DeserializeObject<List<Finca>>(result);
                    }

                    return new List<Finca>();
                }
            }
            catch (Exception ex)
            {
                return new List<Finca>();
            }
        }

        /// <summary>
        /// Metodo service que obtiene las causas padre
        /// </summary>
        /// <returns></returns>
        public async Task<ObservableCollection<Causa>> GetCausasPadreBySector(int tipo = 1)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHost);
                    // Loads top-level causes for a type, 1 by default, and copies them into an
                    // ObservableCollection for binding. A failed status falls through to the final
                    // return null, the same result as an exception, and a body of null makes the
                    // copy loop throw into the inner catch.
                    string url = AppConfiguration.ApiHostMitevik + "DesktopModules/Gateway.Maestro.MantProgramado/API/Mantenimiento/getTipologias?tipo=" + tipo;

                    HttpResponseMessage response = new HttpResponseMessage();
                    try
                    {
                        response = await httpClient.GetAsync(url);

                        if (response.IsSuccessStatusCode)
                        {
                            List<Causa> lista = JsonConvert.DeserializeObject<List<Causa>>(await response.Content.ReadAsStringAsync());
                            ObservableCollection<Causa> lista2 = new ObservableCollection<Causa>();
                            foreach (var item in lista)
                            {
                                lista2.Add(item);
                            }
                            return lista2;
                        }
                    }
                    catch (Exception ex)
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Metodo service que obtiene las causas hija
        /// </summary>
        /// <returns></returns>
        public async Task<ObservableCollection<Causa>> GetCausasHija(string codigo, string afectacion = "0")
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHost);
                    // Loads child causes for a parent code and an afectacion value, 0 by default,
                    // with the same null results as GetCausasPadreBySector.
                    string url = AppConfiguration.ApiHostMitevik + "DesktopModules/Gateway.Maestro.MantProgramado/API/Mantenimiento/getCausales?afectacion=" + afectacion + "&tipologia=" + codigo;

                    HttpResponseMessage response = new HttpResponseMessage();
                    try
                    {
                        response = await httpClient.GetAsync(url);

                        if (response.IsSuccessStatusCode)
                        {
                            List<Causa> lista = JsonConvert.DeserializeObject<List<Causa>>(await response.Content.ReadAsStringAsync());
                            ObservableCollection<Causa> lista2 = new ObservableCollection<Causa>();
                            foreach (var item in lista)
                            {
                                lista2.Add(item);
                            }
                            return lista2;
                        }
                    }
                    catch (Exception ex)
                    {
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Metodo service para generar un codigo aleatorio
        /// </summary>
        /// <returns></returns>
        private string GenerarCodigo()
        {
            // Builds an 8-character code from the ten digits using a cryptographic random source.
            // Each character reads 4 random bytes as an unsigned integer and uses its remainder
            // modulo 10 as the index. Example: 1234567893 % 10 = 3 picks index 3, the digit 4.
            // Leading zeros stay because the result is a string.
            string str_build = "1234567890";

            int len = str_build.Length;
            char letter;
            int str_size = 8;
            string Code = "";
            byte[] buffer = new byte[4];

            using (RandomNumberGenerator rd = RandomNumberGenerator.Create())
            {
                for (int i = 0; i < str_size; i++)
                {
                    rd.GetBytes(buffer);
                    letter = str_build[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)len)];

                    Code += letter.ToString();
                }
            }
            return Code;
        }

        /// <summary>
        /// Hace el reporte de daños
        /// </summary>
        /// <param name="reporte"></param>
        /// <returns></returns>
        public async Task<string> ReportarDanoAsync(ReporteDanosModel reporte)
        {

            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(AppConfiguration.ApiHostMitevik);
                    // Posts a damage report to a relative route on ApiHostMitevik and returns the
                    // Mensaje field of the reply for both success and error statuses, so server
                    // errors reach the caller as text.
                    string url = AppConfiguration.AppNameMitevikReporteDanos + AppConfiguration.REPORTE_DANO;

                    var stringcontent = new StringContent(JsonConvert.SerializeObject(reporte), Encoding.UTF8, "application/json");
                    stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    HttpResponseMessage response = new HttpResponseMessage();
                    response = await httpClient.PostAsync(url, stringcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<ReporteDanoResponse>(await response.Content.ReadAsStringAsync()).Mensaje;
                    }

                    return JsonConvert.DeserializeObject<ReporteDanoResponse>(await response.Content.ReadAsStringAsync()).Mensaje;
                }
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a plain Exception carrying only the message, so
                // callers do not see the original exception type.
                throw new Exception(e.Message);
            }

        }

        /// <summary>
        /// Método para obtener la información de usuario que había ingresado por TU INFORMACION DE CONTACTO
        /// </summary>
        /// <param name="correoElectronico"></param>
        /// <returns></returns>
        public async Task<TuInformacion> GetTuInformacion(string correoElectronico)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                // Reads the contact information the user entered earlier. The email goes both
                // escaped in the query and as a JSON string body, and the absolute url is used
                // instead of BaseAddress. A failed status returns an empty TuInformacion;
                // exceptions, including a null email at escaping, reach the caller.
                string url = AppConfiguration.ApiHost + AppConfiguration.AppNameJalvetecMantenimiento + AppConfiguration.INFORMACION_USUARIO
                        + "?email=" + Uri.EscapeDataString(correoElectronico);

                httpClient.BaseAddress = new Uri(AppConfiguration.ApiHost + AppConfiguration.AppName);
                var stringcontent = new StringContent(JsonConvert.SerializeObject(correoElectronico), Encoding.UTF8, "application/json");
                stringcontent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                HttpResponseMessage response = new HttpResponseMessage();

                try
                {
                    response = await httpClient.PostAsync(url, stringcontent);
                    TuInformacion data = new TuInformacion();
                    if (response.IsSuccessStatusCode)
                    {
                        data = JsonConvert.DeserializeObject<TuInformacion>(await response.Content.ReadAsStringAsync());

                    }
                    return data;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }

        public async Task<List<CoordenadaResponse>> GetPuntosPagosYAtencion(double latitude, double longitude)
        {
            try
            {

                // Finds payment and service points near a coordinate. Instead of switching culture
                // like GetMantenimientos, commas in the formatted values are replaced by dots.
                // Example: -74,7813 under a comma culture becomes -74.7813. Empty list on failure.
                CoordenadaRequest coordenadasAntigua = new CoordenadaRequest
                {
                    latitude = latitude,
                    longitude = longitude
                };

                HttpClient httpClient = new HttpClient();

                string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecMantenimiento + "/" + AppConfiguration.PUNTOS_PAGOS_ATENCION + "?latitud=" + Convert.ToString(coordenadasAntigua.latitude).Replace(",", ".") + "&longitud=" + Convert.ToString(coordenadasAntigua.longitude).Replace(",", ".");

                HttpResponseMessage response = new HttpResponseMessage();
                response = await httpClient.GetAsync(url);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<List<CoordenadaResponse>>(result);
                }

                return new List<CoordenadaResponse>();
            }
            catch (Exception ex)
            {
                return new List<CoordenadaResponse>();
            }
        }


        /// <summary>
        /// Consume el servicio que obtiene los recursos de los puntos de pago y atención
        /// </summary>
        /// <returns></returns>
        public async Task<ObservableCollection<PuntoPagoResource>> GetPuntosPagosResources()
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // Fetches the resources for the payment and service points and copies them
                    // into an ObservableCollection; a failed status or any exception returns null.
                    string url = AppConfiguration.ApiHostMitevik + AppConfiguration.AppNameJalvetecMantenimiento + AppConfiguration.PUNTOS_PAGOS_ATENCION_RESOURCES;

                    HttpResponseMessage response = new HttpResponseMessage();
                    try
                    {
                        response = await httpClient.GetAsync(url);
                        if (response.IsSuccessStatusCode)
                        {
                            List<PuntoPagoResource> lista = JsonConvert.DeserializeObject<List<PuntoPagoResource>>(await response.Content.ReadAsStringAsync());
                            ObservableCollection<PuntoPagoResource> lista2 = new ObservableCollection<PuntoPagoResource>();
                            foreach (var item in lista)
                            {
                                lista2.Add(item);
                            }
                            return lista2;
                        }
                    }
                    catch (Exception ex)
                    {
                        return null;
                    }
                    return null;
                }

            }
            catch (Exception ex)
            {
                return null;
            }
        }

    }
}
