/*
 * Backs the user's data screen, which shows name, phone and email plus a list of favourite
 * policies keyed by Nic. The constructor stores itself as the static instance, enables the
 * buttons, then starts two loaders that are not awaited: one fills the contact fields from the
 * server or from values kept on App, and one rebuilds the favourites collection. The commands open
 * popups to add or edit a favourite, delete the checked favourites or a single tapped one, and
 * edit an alias. Deletion and alias changes both end by calling InicializarLista, so the list is
 * rebuilt from the server afterwards. Alias editing is split across two calls: EditAlias2 must run
 * first to create AliasReq, and AceptarAlias completes and sends that request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.View;
using GalaSoft.MvvmLight.Command;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace DORDAVIO.ViewModel
{
    public class TusDatosViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Used for every server call and connectivity check in this view model.
        /// </summary>
        public ApiService apiService;

        /// <summary>
        /// Shows the modal error and yes/no confirmation dialogs, as opposed to the short toast
        /// alerts.
        /// </summary>
        MessagingService messagingService;

        /// <summary>
        /// Created by EditAlias2 with the favourite's Nic and the user's email, then given the
        /// alias in AceptarAlias. It is null until EditAlias2 has run.
        /// </summary>
        EditAliasRequest AliasReq;

        public event PropertyChangedEventHandler PropertyChanged;

        bool isRun;
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged. All
        /// properties of this class follow that pattern except Seleccionado.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return isRun;
            }
            set
            {
                if (isRun != value)
                {
                    isRun = value;

                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunning)));
            }
        }

        ObservableCollection<ResponseFavorites> listaNicFavoritos;
        /// <summary>
        /// InicializarLista assigns a new collection on each load, so raising the notification here
        /// is what lets bound views switch to the new instance.
        /// </summary>
        public ObservableCollection<ResponseFavorites> ListaNicFavoritos
        {
            get => listaNicFavoritos;
            set
            {
                if (listaNicFavoritos != value)
                {
                    listaNicFavoritos = value;

                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ListaNicFavoritos)));
            }
        }

        bool seleccionado;
        /// <summary>
        /// Unlike the other properties, this one notifies only when the value actually changes.
        /// </summary>
        public bool Seleccionado
        {
            get { return seleccionado; }
            set
            {
                if (seleccionado != value)
                {
                    seleccionado = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Seleccionado)));
                }
            }
        }

        string _Nombre;
        public string Nombre
        {
            set
            {
                if (_Nombre != value)
                {
                    _Nombre = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Nombre)));
            }
            get
            {
                return _Nombre;
            }
        }

        string _Celular;
        public string Celular
        {
            set
            {
                if (_Celular != value)
                {
                    _Celular = value;

                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Celular)));
            }
            get
            {
                return _Celular;
            }
        }

        string _Email;
        public string Email
        {
            set
            {
                if (_Email != value)
                {
                    _Email = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Email)));
            }
            get
            {
                return _Email;
            }
        }

        private string _alias;

        /// <summary>
        /// Holds the alias being edited in the popup. EditAlias2 fills it and AceptarAlias reads
        /// it.
        /// </summary>
        public string Alias
        {
            set
            {
                if (_alias != value)
                {
                    _alias = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Alias)));
            }
            get { return _alias; }
        }

        private bool _btnTapEditAliasIsEnabled;
        /// <summary>
        /// Cleared while the edit-alias popup is being pushed, so a second tap during the await
        /// does nothing.
        /// </summary>
        public bool BtnTapEditAliasIsEnabled
        {
            set
            {
                if (_btnTapEditAliasIsEnabled != value)
                {
                    _btnTapEditAliasIsEnabled = value;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BtnTapEditAliasIsEnabled)));
            }
            get { return _btnTapEditAliasIsEnabled; }
        }

        private bool _btnAceptarAliasIsEnabled;
        /// <summary>
        /// Turned on by EditAlias2 just before the popup opens, and turned off by AceptarAlias once
        /// a non-blank alias is about to be sent.
        /// </summary>
        public bool BtnAceptarAliasIsEnabled
        {
            set
            {
                if (_btnAceptarAliasIsEnabled != value)
                {
                    _btnAceptarAliasIsEnabled = value;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BtnAceptarAliasIsEnabled)));
            }
            get { return _btnAceptarAliasIsEnabled; }
        }

        private bool _btnAddFavoriteIsEnabled;
        /// <summary>
        /// Cleared while the add-favourite popup is being pushed, which blocks repeated taps, then
        /// restored afterwards.
        /// </summary>
        public bool BtnAddFavoriteIsEnabled
        {
            set
            {
                if (_btnAddFavoriteIsEnabled != value)
                {
                    _btnAddFavoriteIsEnabled = value;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BtnAddFavoriteIsEnabled)));
            }
            get { return _btnAddFavoriteIsEnabled; }
        }

        #region Instance
        /// <summary>
        /// Holds the most recently constructed instance, because every constructor call overwrites
        /// it.
        /// </summary>
        static TusDatosViewModel instance;
        #endregion

        #region Constructor
        /// <summary>
        /// The services are created before the two loaders start because both loaders use
        /// apiService. Neither loader is awaited, so the constructor returns before any data
        /// arrives, and the fields fill in later through PropertyChanged.
        /// </summary>
        public TusDatosViewModel()
        {
            instance = this;
            BtnAddFavoriteIsEnabled = true;
            BtnTapEditAliasIsEnabled = true;
            apiService = new ApiService();
            messagingService = new MessagingService();
            IniciarDatosLocales();
            InicializarLista();


        }
        /// <summary>
        /// get de la instancia local
        /// </summary>
        /// <returns></returns>
        public static TusDatosViewModel GetInstance()
        {
            // Builds an instance only when none exists. The constructor already stores itself, so
            // the assignment here stores that same object.
            if (instance == null)
            {
                instance = new TusDatosViewModel();
            }

            return instance;
        }

        #endregion

        /// <summary>
        /// The name always comes from App.Nombre and App.Apellidos joined by one space. Phone and
        /// email come from GetTuInformacion when the device is online and a response arrives.
        /// Otherwise they fall back to App.NumeroCelular and App.CorreoElectronico.
        /// </summary>
        async void IniciarDatosLocales()
        {
            // Every server-bound action in this class first runs this same reachability check and
            // bails out with a toast on failure.
            var conexion = await apiService.CheckConnectionGenericAsync("www.google.com.co");
            if (conexion.IsSuccess)
            {


                TuInformacion resp = await apiService.GetTuInformacion(App.CorreoElectronico);
                if (resp != null)
                {
                    Nombre = App.Nombre + " " + App.Apellidos;
                    // A missing phone becomes an empty string, while Email is copied as it is,
                    // null included.
                    Celular = resp.Telefono ?? "";
                    Email = resp.Email;
                }
                else
                {
                    Nombre = App.Nombre + " " + App.Apellidos;
                    Celular = App.NumeroCelular;
                    Email = App.CorreoElectronico;
                }


            }
            else
            {
                Nombre = App.Nombre + " " + App.Apellidos;
                Celular = App.NumeroCelular;
                Email = App.CorreoElectronico;

                // While offline, the fallback values are shown together with the check's message
                // as a toast.
                DependencyService.Get<IMessage>().ShortAlert(conexion.Message);
            }



        }

        /// <summary>
        /// Llamado para eliminar favoritos
        /// </summary>
        public async void DeleteFavoritos(List<ResponseFavorites> lstFavoritos)
        {

            // The delete call is awaited, so the reload below starts only after it completes.
            await apiService.DeleteFavoritos(lstFavoritos);
            InicializarLista();

        }

        /// <summary>
        /// metodo para inicializar la lista
        /// </summary>
        public async void InicializarLista()
        {
            // Rebuilds the favourites from the server for the current email and user id. While
            // offline, it leaves the existing collection untouched and shows a toast.
            var conexion = await apiService.CheckConnectionGenericAsync("www.google.com.co");
            if (conexion.IsSuccess)
            {
                IsRunning = true;
                // A fresh collection is assigned before the fetch, so the bound list empties while
                // loading and the previous collection is never changed.
                ListaNicFavoritos = new ObservableCollection<ResponseFavorites>();
                List<ResponseFavorites> favoritos = new List<ResponseFavorites>();

                // The empty list created just above is discarded and replaced by the server
                // result.
                favoritos = await apiService.GetFavoritos(App.CorreoElectronico, App.IdUsuarioDnn);

                // If the result is empty, the collection stays empty, and App.PolizaDefault and
                // App.ListaFavoritos keep their previous values.
                if (favoritos.Count() > 0)
                {
                    foreach (ResponseFavorites nic in favoritos)
                    {
                        if (nic != null)
                        {
                            // Blank aliases and the placeholder "SIN ALIAS" both become empty. The
                            // comparison ignores case and surrounding spaces, so " sin alias " is
                            // also emptied.
                            if (string.IsNullOrEmpty(nic.Alias))
                            {
                                nic.Alias = string.Empty;
                            }
                            else if (nic.Alias.ToLower().Trim() == "SIN ALIAS".ToLower().Trim())
                            {
                                nic.Alias = string.Empty;
                            }


                            // Null entries are skipped, so the collection can be shorter than the
                            // server list.
                            ListaNicFavoritos.Add(nic);
                        }

                    }
                    // The default policy is taken from the raw server list, not from the filtered
                    // collection.
                    App.PolizaDefault = favoritos.First();
                    // App.ListaFavoritos now refers to the same collection object as
                    // ListaNicFavoritos, not a copy.
                    App.ListaFavoritos = ListaNicFavoritos;
                }


                IsRunning = false;
            }
            else
            {
                IsRunning = false;
                DependencyService.Get<IMessage>().ShortAlert(conexion.Message);
            }


        }

        /// <summary>
        /// Pasar al formulario para agregar favorito
        /// </summary>
        public ICommand AddFavoriteCommand { get { return new RelayCommand(AddFavorite); } }

        /// <summary>
        /// Opens the add-favourite popup only when the device is online and no earlier tap is still
        /// pushing the popup.
        /// </summary>
        public async void AddFavorite()
        {
            var conexion = await apiService.CheckConnectionGenericAsync("www.google.com.co");
            if (conexion.IsSuccess)
            {
                if (BtnAddFavoriteIsEnabled)
                {
                    BtnAddFavoriteIsEnabled = false;
                    await PopupNavigation.Instance.PushAsync(new AddFavoritePage(), true);
                    BtnAddFavoriteIsEnabled = true;
                }
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(conexion.Message);
            }



        }

        /// <summary>
        /// Pasar al formulario para editar los datos del favorito
        /// </summary>
        public async void EditFavorite(ResponseFavorites favoritoEditar)
        {

            // Unlike AddFavorite, this applies no connectivity check and no re-entry flag.
            await PopupNavigation.Instance.PushAsync(new EditFavoritePage(favoritoEditar), true);

        }

        /// <summary>
        /// Retornar icommand de ejecucion de eliminar favoritos
        /// </summary>
        public ICommand DeleteFavoriteCommand
        {
            get
            {
                // A new command object is built on every get, as with the other command properties
                // here.
                return new RelayCommand(DeleteFavorite);
            }
        }

        /// <summary>
        /// Evento al precionar el botón de eliminar favoritos
        /// </summary>
        async void DeleteFavorite()
        {
            // Deletes the favourites whose Seleccionado is true, after a confirmation, as long as
            // at least one favourite would remain.
            if (ListaNicFavoritos == null)
            {
                await messagingService.ShowMessage("Error", "La lista no tiene pólizas.");
                return;
            }

            // A list of exactly one is refused, and so is selecting every item of a longer list.
            if (ListaNicFavoritos.Count == 1 || ListaNicFavoritos.Count > 1 && ListaNicFavoritos.All(f => f.Seleccionado))
            {
                await messagingService.ShowMessage("Error", "No puede eliminar todos sus favoritos, debe conservar al menos uno de ellos.");
                return;
            }

            // An empty list passes both checks above: the dialog still appears, but nothing is
            // sent because contador stays 0.
            var respuesta = await messagingService.ShowAllMessage("Mi Energíapp", "¿Desea eliminar favoritos seleccionados?", "Si", "No");
            if (respuesta)
            {
                // Every favourite is copied, checked or not, with only Alias, Circuito,
                // CiudadBarrio, Direccion, Nic and Seleccionado carried over. For example, three
                // favourites with two checked give a list of three and a contador of 2.
                List<ResponseFavorites> lstfavoritosEliminar = new List<ResponseFavorites>();
                int contador = 0;
                foreach (ResponseFavorites favorito in ListaNicFavoritos)
                {
                    ResponseFavorites favoritoEliminar = new ResponseFavorites()
                    {
                        Alias = favorito.Alias,
                        Circuito = favorito.Circuito,
                        CiudadBarrio = favorito.CiudadBarrio,
                        Direccion = favorito.Direccion,
                        Nic = favorito.Nic,
                        Seleccionado = favorito.Seleccionado,

                    };
                    if (favorito.Seleccionado == true)
                    {
                        contador++;
                    }
                    lstfavoritosEliminar.Add(favoritoEliminar);
                }

                // Nothing is sent when no favourite is checked, so confirming has no effect in
                // that case.
                if (contador > 0)
                {
                    // Not awaited; DeleteFavoritos reloads the list itself once the delete
                    // completes.
                    DeleteFavoritos(lstfavoritosEliminar);
                }


            }


        }

        /// <summary>
        /// icommand de eliminar favoritos
        /// </summary>
        public Command TapCancelFavoriteCommand
        {
            get
            {
                // Uses the Xamarin.Forms Command, whose action receives the command parameter as
                // an object.
                return new Command(TapCancelFavorite);
            }
        }

        /// <summary>
        /// The command parameter is expected to be the ResponseFavorites item itself, as the
        /// parameter name says; the cast throws otherwise. It is marked selected so the delete call
        /// treats it like a checked item. The last favourite is kept.
        /// </summary>
        async void TapCancelFavorite(object favoritoTocado)
        {
            // Only a list of exactly one is refused here, and other items' selection plays no
            // part. With two favourites, the tapped one can be removed and one remains.
            if (ListaNicFavoritos.Count == 1)
            {
                await messagingService.ShowMessage("Error", "No puede eliminar todos sus favoritos, debe conservar al menos uno de ellos.");
                return;
            }

            var respuesta = await messagingService.ShowAllMessage("Confirmación", "¿Desea eliminar favorito seleccionado?", "Si", "No");
            if (respuesta)
            {
                List<ResponseFavorites> lstfavoritosEliminar = new List<ResponseFavorites>();
                ResponseFavorites favorito = (ResponseFavorites)favoritoTocado;
                favorito.Seleccionado = true;
                lstfavoritosEliminar.Add(favorito);
                // The tapped object itself is sent rather than a copy, so its Seleccionado stays
                // true in the current collection until a reload replaces that collection.
                DeleteFavoritos(lstfavoritosEliminar);


            }


        }


        public ICommand TapEditAliasCommand
        {
            get
            {
                // The typed command passes the tapped favourite straight to EditAlias2.
                return new RelayCommand<ResponseFavorites>(EditAlias2);
            }
        }

        /// <summary>
        /// Prepares the alias popup by copying the favourite's alias into Alias and creating
        /// AliasReq with the favourite's Nic as poliza. It then passes this instance, the one
        /// holding that state, to EditFavorite2Page.
        /// </summary>
        async void EditAlias2(ResponseFavorites favorito)
        {
            var conexion = await apiService.CheckConnectionGenericAsync("www.google.com.co");
            if (conexion.IsSuccess)
            {
                if (BtnTapEditAliasIsEnabled)
                {
                    BtnTapEditAliasIsEnabled = false;
                    // For favourites normalised by InicializarLista, this can be an empty string,
                    // so the field opens blank.
                    Alias = favorito.Alias;

                    AliasReq = new EditAliasRequest()
                    {
                        poliza = favorito.Nic,
                        email = App.CorreoElectronico,


                    };



                    BtnAceptarAliasIsEnabled = true;
                    await PopupNavigation.Instance.PushAsync(new EditFavorite2Page(this), true);
                    BtnTapEditAliasIsEnabled = true;
                }
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(conexion.Message);
            }

        }

        public ICommand AceptarAliasCommand
        {
            get
            {
                return new RelayCommand(AceptarAlias);
            }
        }

        /// <summary>
        /// Requires a non-null Alias and an AliasReq created by EditAlias2. A whitespace-only alias
        /// such as "   " trims to empty and is refused.
        /// </summary>
        async void AceptarAlias()
        {
            if (string.IsNullOrEmpty(Alias.Trim()))
            {
                await messagingService.ShowMessage("Error", "El Alias no puede estar vacío");
                return;
            }
            else
            {
                BtnAceptarAliasIsEnabled = false;
                // The untrimmed text is sent, so surrounding spaces reach the server.
                AliasReq.alias = Alias;

                var respuesta = await apiService.EditFavoriteNic(AliasReq);

                // With no response, an error is shown, the popup stays open, and the list is not
                // reloaded.
                if (respuesta == null)
                {
                    await messagingService.ShowMessage("Error", "En estos momentos tenemos inconvenientes, inténtelo más tarde.");
                    return;
                }
                else
                {
                    // When the server reports Enviado as false, its Descripcion is shown, but the
                    // code still reloads the list and closes the popup.
                    if (respuesta.Enviado == false)
                    {
                        await messagingService.ShowMessage("Error", respuesta.Descripcion);
                    }
                }

                // Not awaited, so the popup closes while the reload is still running.
                InicializarLista();
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        public ICommand CancelarAliasCommand
        {
            get
            {
                return new RelayCommand(CancelarAlias);
            }
        }

        async void CancelarAlias()
        {
            // Closes the top popup without touching Alias or AliasReq.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
