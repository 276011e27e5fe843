/*
 * Serves as the shared view model behind the main screen: it fills the drawer menu, loads the
 * document-type and document-state lists into App-wide collections, and exposes commands that hand
 * a page name to NavigationService. The constructor registers itself as the static instance that
 * GetInstance returns and that other view models such as MantenimientoProgramadoViewModel read. It
 * then starts the two list loads as async void calls that keep running after it returns.
 * LoadNoticiasCountNoLoading merges server news into the local database, stores a sync timestamp
 * and republishes the unread count as text. IsRunning is a busy flag that code here and in other
 * view models sets and clears around navigation.
 */
using DORDAVIO.Clases;
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.View;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DORDAVIO.ViewModel
{
    public class MainViewModel : INotifyPropertyChanged
    {
        #region Attributes
        NavigationService navigationService;
        ApiService apiService;
        DataBaseService dataBaseService;
        MainViewModel mainViewModel;

        bool swOpen = true;
        private bool swInternet;
        /// <summary>
        /// _IsOpen and _IsLoading start true; isRunning starts false until a command or another
        /// view model sets it.
        /// </summary>
        bool _IsOpen = true, _IsLoading = true, isRunning;
        private string token = "", _TotalNoticiasSinLeer;
        static MainViewModel instance;
        #endregion

        #region Properties
        /// <summary>
        /// Every bindable property below raises this from its setter even when the new value equals
        /// the old one, so any assignment refreshes bindings.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<MenuItemViewModel> Menu { get; set; }
        public TusDatosViewModel TusDatosVM { get; set; }
        public bool IsRunning
        {
            get => this.isRunning;

            set
            {
                if (this.isRunning != value)
                {
                    this.isRunning = value;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunning)));
            }
        }

        /// <summary>
        /// Holds the unread-news count as a string; LoadNoticiasCountNoLoading rewrites it from the
        /// local database count on both of its counting paths.
        /// </summary>
        public String TotalNoticiasSinLeer
        {
            get => this._TotalNoticiasSinLeer;

            set
            {
                {
                    this._TotalNoticiasSinLeer = value;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TotalNoticiasSinLeer)));
            }
        }

        public ObservableCollection<ConsejoAhorro> ConsejosAhorro { get; set; }

        public PQRMenuViewModel PQRMenu { get; set; }

        public FormularioPQRViewModel FormularioPQR { get; set; }

        public FormularioReporteDanosViewModel FormularioReporteDanos { get; set; }

        public DenunciaFraudeViewModel DenunciaFraudes { get; set; }

        public bool IsOpen
        {
            get => this._IsOpen; set
            {
                if (this._IsOpen != value)
                    this._IsOpen = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsOpen)));
            }
        }

        public bool IsLoading
        {
            get => this._IsLoading;
            set
            {
                if (this._IsLoading != value)
                    this._IsLoading = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsLoading)));
            }
        }

        /// <summary>
        /// Keeps the task of the latest CallNavigate call; each call overwrites it, and nothing in
        /// this class awaits it.
        /// </summary>
        private Task Inicializacion { get; set; }

        #endregion

        #region PropertiesPages
        /// <summary>
        /// MantenimientoProgramadoViewModel pushes this page once its map data is ready and then
        /// sets it back to null, so a page must be stored here before that push happens.
        /// </summary>
        public MantenimientoProgramadoPage ManteProgPage { get; set; }

        public GarmeRoMasterDetailPageMasterPopupPage MasterDetailPageMasterPopupPage { get; set; }

        #endregion

        #region Constructor

        public MainViewModel()
        {
            // Any later construction replaces the shared instance, so GetInstance returns the most
            // recently built MainViewModel rather than the first.
            instance = this;
            IsOpen = true;

            //Instancia a Clases
            Menu = new ObservableCollection<MenuItemViewModel>();
            navigationService = new NavigationService();
            apiService = new ApiService();
            dataBaseService = new DataBaseService();
            ConsejosAhorro = new ObservableCollection<ConsejoAhorro>();
            // The menu is filled synchronously, but the two loads after it finish after the
            // constructor has returned, so App.ListTipoDeIdentificacion and App.EstadosDocumento
            // may still be empty right after construction.
            LoadMenuOptions();
            LoadTipoDocumentos();
            LoadEstadosDocumento();
        }
        #endregion

        #region Instance
        /// <summary>
        /// Creates an instance only when none has been constructed yet; because the constructor
        /// assigns instance itself, an explicit new MainViewModel also becomes the value returned
        /// here.
        /// </summary>
        public static MainViewModel GetInstance()
        {
            if (instance == null)
            {
                instance = new MainViewModel();
            }

            return instance;
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each command getter here returns a new RelayCommand on every read, wrapping the handler
        /// that follows it.
        /// </summary>
        public ICommand ReporteDaniosCommand
        {
            get
            {
                return new RelayCommand(ReporteDanios);
            }
        }

        private void ReporteDanios()
        {
            CallNavigate("ReporteDanosMenuPage");
        }

        #endregion

        #region Methods
        /// <summary>
        /// Refills ConsejosAhorro in place with only the items whose estado is true and returns
        /// that same collection, so existing bindings see the change; five fetched tips with two
        /// inactive leave three. IsRunning is cleared as soon as the fetch returns, before
        /// filtering.
        /// </summary>
        async Task<ObservableCollection<ConsejoAhorro>> ObtenerConsejosAhorro()
        {
            var result = await this.apiService.GetConsejosAhorro();
            this.IsRunning = false;
            ConsejosAhorro.Clear();
            foreach (var item in result)
            {
                if (item.estado == true)
                {
                    ConsejosAhorro.Add(item);
                }
            }
            return ConsejosAhorro;
        }
        #endregion

        #region Command
        public ICommand PagosCommand
        {
            get
            {
                return new RelayCommand(Pagos);
            }
        }

        /// <summary>
        /// The busy flag set here is cleared by ConsultarToken once the "ListadoFacturas"
        /// navigation completes.
        /// </summary>
        private void Pagos()
        {
            this.IsRunning = true;
            this.ConsultarToken();
        }

        public ICommand MantenimientosCommand
        {
            get
            {
                return new RelayCommand(Mantenimientos);
            }
        }

        private void Mantenimientos()
        {
            CallNavigate("MantenimientoProgramadoPage");
        }

        public ICommand ActualizacionDatosCommand
        {
            get
            {
                return new RelayCommand(ActualizacionDatos);
            }
        }

        private void ActualizacionDatos()
        {
            CallNavigate("ActualizacionDatosPage");
        }

        public ICommand AhorroEnergiaCommand
        {
            get
            {
                return new RelayCommand(AhorroEnergiaAsync);
            }
        }

        private async void AhorroEnergiaAsync()
        {
            CallNavigate("AhorroEnergiaPage");
        }

        public ICommand NoticiasNovedadesListaPage
        {
            get
            {
                return new RelayCommand(NoticiasNovedadesListaPageAsync);
            }
        }

        private async void NoticiasNovedadesListaPageAsync()
        {
            CallNavigate("NoticiasNovedadesMenuPage");
        }

        public ICommand PuntosPagoCommand
        {
            get
            {
                return new RelayCommand(PuntosPago);
            }
        }

        private void PuntosPago()
        {
            CallNavigate("PuntosPagoYAtencionMenuPage");
        }

        public ICommand VerificacionTecnicaCommand
        {
            get
            {
                return new RelayCommand(VerificacionTecnica);
            }
        }

        private void VerificacionTecnica()
        {
            CallNavigate("VerificacionTecnicaPage");
        }

        public ICommand SolicitudReconexionCommand
        {
            get
            {
                return new RelayCommand(SolicitudReconexion);
            }
        }

        private void SolicitudReconexion()
        {
            CallNavigate("SolicitudReconexionPage");
        }

        public ICommand PQRCommand
        {
            get
            {
                return new RelayCommand(PQR);
            }
        }

        private void PQR()
        {
            CallNavigate("PQRMenuPage");
        }

        public ICommand DenunciaFraudeCommand
        {
            get
            {
                return new RelayCommand(DenunciaFraude);
            }
        }

        private void DenunciaFraude()
        {
            CallNavigate("DenunciaFraudePage");
        }

        public ICommand AseoCommand
        {
            get
            {
                return new RelayCommand(Aseo);
            }
        }

        private void Aseo()
        {
            CallNavigate("AseoPage");
        }

        public ICommand TrabajeConNosotrosCommand
        {
            get
            {
                return new RelayCommand(TrabajeConNosotros);
            }
        }

        private void TrabajeConNosotros()
        {
            // Hands the configured address to the platform, which opens it outside the app instead
            // of pushing a page.
            Device.OpenUri(new Uri(AppConfiguration.urlTrabajeConNosotros));
        }

        public ICommand FacebookCommand
        {
            get
            {
                return new RelayCommand(Facebook);
            }
        }

        private async void Facebook()
        {
            // Pops the top page from App.Navigator.
            await App.Navigator.PopAsync();
        }

        /// <summary>
        /// Being async void, this lets Pagos return at once; IsRunning stays true until the awaited
        /// navigation ends.
        /// </summary>
        private async void ConsultarToken()
        {
            await this.navigationService.Navigate("ListadoFacturas");
            this.IsRunning = false;
        }

        #endregion

        #region VoidCallNavigate

        /// <summary>
        /// Lets the synchronous command handlers start an async navigation without awaiting it; the
        /// resulting task goes into Inicializacion.
        /// </summary>
        private void CallNavigate(string pageName)
        {
            Inicializacion = CallNavigateAsync(pageName);
        }

        private async Task CallNavigateAsync(string pageName)
        {
            await this.navigationService.Navigate(pageName);
        }

        /// <summary>
        /// Passes objeto through to NavigationService.NavigateParameter; as async void, its caller
        /// cannot await it.
        /// </summary>
        private async void CallNavigateParameter(string pageName, object objeto)
        {
            await this.navigationService.NavigateParameter(pageName, objeto);
        }

        #endregion

        #region Voids

        /// <summary>
        /// Menu order here is the order shown in the drawer. PageName is what NavigationService
        /// receives.
        /// </summary>
        private void LoadMenuOptions()
        {
            Menu.Add(new MenuItemViewModel
            {
                Icon = "ic_pagos_blanco.png",
                Title = "Paga tu factura",
                PageName = "PagosPage"
            });

            Menu.Add(new MenuItemViewModel
            {
                Icon = "ic_actualizacion_datos_blanco.png",
                Title = "Tu información",
                PageName = "ActualizacionDatosPage"
            });
            Menu.Add(new MenuItemViewModel
            {
                Icon = "ic_puntos_pago_atencion_blanco.png",
                Title = "Puntos de pago y atención",
                PageName = "PuntosPagoYAtencionMenuPage"
            });
            Menu.Add(new MenuItemViewModel
            {
                Icon = "iconopqrBlanco.png",
                Title = "PQR",
                PageName = "PQRMenuPage"
            });
            Menu.Add(new MenuItemViewModel
            {
                Icon = "ic_mantenimientos_programados_blanco.png",
                Title = "Suspensiones programadas",
                PageName = "MantenimientoProgramadoPage"
            });
            Menu.Add(new MenuItemViewModel
            {
                Icon = "ic_reporte_danos_blanco.png",
                Title = "Reporte de daños",
                PageName = "ReporteDanosMenuPage"
            });
            Menu.Add(new MenuItemViewModel
            {
                Icon = "m_AseoBlanco.png",
                Title = "Aseo",
                PageName = "AseoPage"
            });
            Menu.Add(new MenuItemViewModel
            {
                Icon = "ic_denuncia_fraude_blanco.png",
                Title = "Denuncia de fraude",
                PageName = "DenunciaFraudePage"
            });
            Menu.Add(new MenuItemViewModel
            {
                Icon = "m_TrabajeConNosotrosBlanco.png",
                Title = "Trabaja con nosotros",
                PageName = "TrabajeConNosotrosPage"
            });
            Menu.Add(new MenuItemViewModel
            {
                Icon = "ic_ahorro_agua_blanco.png",
                Title = "Somos AguaViva",
                PageName = "NoticiasNovedadesMenuPage"
            });
            Menu.Add(new MenuItemViewModel
            {
                Icon = "Ic_veri_tecnico_blanco.png",
                Title = "Verificación de Técnico",
                PageName = "VerificacionTecnicaPage"
            });

            Menu.Add(new MenuItemViewModel
            {
                Icon = "m_sol_reconexion_blanco.png",
                Title = "Solicitud de reconexión",
                PageName = "SolicitudReconexionPage"
            });

            Menu.Add(new MenuItemViewModel
            {
                Icon = "ic_salir_blanco.png",
                Title = "Cerrar",
                PageName = "CerrarPage"
            });
        }

        /// <summary>
        /// Called from the constructor and publicly; swOpen stops overlapping runs. A failed load
        /// ends quietly, and a later call tries again.
        /// </summary>
        public async void LoadTipoDocumentos()
        {
            if (swOpen == true)
            {
                swOpen = false;

                // The connectivity probe runs before any request; when it fails its Message is
                // shown as a short alert and the shared list is left untouched.
                var checkInternet = await apiService.CheckConnectionGenericAsync("www.google.com.co");

                if (checkInternet.IsSuccess)
                {
                    try
                    {
                        var TipoDocumento = await apiService.GetTipoDocumento();
                        // The list is cleared only after GetTipoDocumento has returned, so a
                        // request that throws leaves the previous entries in place.
                        App.ListTipoDeIdentificacion.Clear();
                        foreach (var item in TipoDocumento.items)
                        {
                            string TipoDocumentoLocal;
                            TipoDocumentoLocal = item.Description.Trim();
                            // Descriptions are trimmed first, so a padded NIT also matches; NIT
                            // keeps its spelling, while every other description goes through
                            // FirstCharToUpper and is written back onto the item.
                            if (TipoDocumentoLocal != "NIT")
                            {
                                TipoDocumentoLocal = TipoDocumentoLocal.FirstCharToUpper();
                                item.Description = TipoDocumentoLocal;
                            }
                            App.ListTipoDeIdentificacion.Add(item);
                        }

                    }
                    catch (Exception excep)
                    {
                        var prueba = excep.Message;
                    }
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert(checkInternet.Message);
                }

                // Reached on the success, caught-exception and offline paths, which lets the next
                // call run.
                swOpen = true;
            }

        }

        /// <summary>
        /// Has no overlap guard; each call that passes the connectivity probe builds a new
        /// collection.
        /// </summary>
        private async void LoadEstadosDocumento()
        {

            var checkInternet = await apiService.CheckConnectionGenericAsync("www.google.com.co");

            if (checkInternet.IsSuccess)
            {
                // A new collection is assigned instead of clearing the old one, so anything still
                // holding the previous App.EstadosDocumento keeps its old items.
                App.EstadosDocumento = new ObservableCollection<EstadoDocumento>();

                var items = await apiService.GetEstadosDocumentos();
                App.EstadosDocumento.Add(new EstadoDocumento { Description = "Todos", Value = 0 });
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        // The exclusion compares the raw description before trimming, so only an
                        // exact match is skipped.
                        if (item.Description != "Cuenta agrupada Eliminada")
                        {
                            string Descripcion = item.Description.Trim().FirstCharToUpper();
                            item.Description = Descripcion;
                            App.EstadosDocumento.Add(item);
                        }
                    }
                }
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(checkInternet.Message);
            }
        }

        /// <summary>
        /// Syncs news for the stored user by removing entries reported deleted or inactive and
        /// inserting or updating the rest. The sync timestamp stored at the end uses the sortable
        /// "s" pattern yyyy-MM-ddTHH:mm:ss. It is built by round-tripping DateTime.Now through its
        /// culture string, which drops fractions of a second.
        /// </summary>
        public async void LoadNoticiasCountNoLoading()
        {
            var usuario = dataBaseService.GetUsuario("");
            // A stored user whose NumeroCelular is 0 ends the sync before any request, only
            // clearing IsRunning.
            if (usuario.NumeroCelular == 0)
            {
                IsRunning = false;
                return;
            }

            // Fallback used when the local database has no sync record; it has the same format as
            // the timestamp the method stores at the end.
            string fechaSync = "1900-01-01T00:00:00";
            var fechaLocalDB = dataBaseService.GetFechaAsync();
            if (fechaLocalDB != null)
            {
                fechaSync = fechaLocalDB.FechaSyncro;
            }

            var noticias = await apiService.GetNoticiasCount(usuario.NumeroCelular.ToString(), fechaSync);
            var noticiasfinales = new List<Noticia>();

            foreach (var noticia in noticias)
            {
                // A news item flagged deleted or not active is removed from the local database and
                // is not added to the active list.
                if (noticia.ind_Eliminado == true || noticia.ind_Activo == false)
                {
                    dataBaseService.DeleteNoticia(noticia);
                    continue;
                }
                noticiasfinales.Add(noticia);
            }
            // When nothing is active the method returns early without updating the stored sync
            // date; TotalNoticiasSinLeer is counted again, since items may have been deleted.
            if (!noticiasfinales.Any())
            {
                TotalNoticiasSinLeer = dataBaseService.GetNoticiasToCount().Count().ToString();
                IsRunning = false;
                return;
            }

            var noticiaslocalDB = dataBaseService.GetNoticiasAll();
            foreach (var item in noticiasfinales)
            {
                // Matching is by id_Noticias against the snapshot read above: with local ids 3 and
                // 5 and incoming 5 and 7, item 5 is updated and 7 is inserted.
                if (noticiaslocalDB.FindAll(x => x.id_Noticias == item.id_Noticias).Count() != 0)
                {
                    dataBaseService.UpdateNoticias(item);
                }
                else
                {
                    dataBaseService.InsertNoticias(item);
                }
            }

            //Guardando fecha de sincronización
            dataBaseService.InsertFechaAsync(new FechaSync
            {
                FechaSyncro = DateTime.Parse(DateTime.Now.ToString()).ToString("s")
            });

            // The count comes from GetNoticiasToCount after the inserts and updates, so it
            // reflects local storage rather than the number just downloaded.
            TotalNoticiasSinLeer = dataBaseService.GetNoticiasToCount().Count().ToString();
            IsRunning = false;
        }
        #endregion
    }
}
