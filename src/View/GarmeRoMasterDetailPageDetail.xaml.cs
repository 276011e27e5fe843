using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DORDAVIO.Interfaces;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using DORDAVIO.View.Control;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GarmeRoMasterDetailPageDetail : ContentPage
    {
        MainViewModel mainVM;
        NavigationService navigationService;
        MessagingService messaging;
        ApiService apiService;
        DataBaseService dataBaseService;

        /// <summary>
        /// Home page of the tiles menu. The view model comes from MainViewModel.GetInstance(), so
        /// the tile commands and the unread badge bind to that shared instance.
        /// </summary>
        public GarmeRoMasterDetailPageDetail()
        {
            mainVM = MainViewModel.GetInstance();
            navigationService = new NavigationService();
            messaging = new MessagingService();
            dataBaseService = new DataBaseService();
            InitializeComponent();
            this.BindingContext = mainVM;
            NavigationPage.SetHasNavigationBar(this, false);
            apiService = new ApiService();
            // Async void and not awaited: the constructor returns before the favorites arrive, and
            // any failure is swallowed inside the method.
            CargarNicFavoritos();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Sets the badge from the local count first, then the refresh below may update it; a
            // count of zero hides the badge through ZeroToBooleanConverter.
            mainVM.TotalNoticiasSinLeer = dataBaseService.GetNoticiasToCount()
                                         .Count()
                                         .ToString();
            mainVM.LoadNoticiasCountNoLoading();
            // Runs on every appearance, so the registration page is pushed again each time this
            // page shows until a name is stored.
            ValidateUserRegistered();
        }
        async void CargarNicFavoritos()
        {                 
            try
            {
                // Only a reachability check; the favorites request can still fail and land in the
                // catch.
                var connection = await apiService.CheckConnectionGenericAsync("www.google.com.co");
                if (connection.IsSuccess)
                {                
                    ObservableCollection<ResponseFavorites> Polizas = new ObservableCollection<ResponseFavorites>();
                    #region GET MY FAVORITES
                    List<ResponseFavorites> favorites = await apiService.GetFavoritos(App.CorreoElectronico, App.IdUsuarioDnn);                    
                    if (favorites.Any())
                    {
                        foreach (var item in favorites)
                        {
                            Polizas.Add(item);
                        }

                        App.ListaFavoritos = Polizas;
                        // Always true here because favorites had items; the first favorite becomes
                        // the default account.
                        if (Polizas.Count() != 0)
                        {
                            App.PolizaDefault = Polizas.First();
                        }
                    }
                    else
                    {
                        // An empty favorites list shows the connection alert only for these two
                        // exact messages.
                        if (App.ConnectedInternet.Message == "Network is unreachable" || App.ConnectedInternet.Message == "Connection refused")
                        {
                            DependencyService.Get<IMessage>().ShortAlert("Verificar la conexión a Internet.");
                        }
                    }
                    #endregion
                }
                else
                {
                    await Task.Delay(2000);
                    DependencyService.Get<IMessage>().ShortAlert("Verificar la conexión a Internet.");
                    await Task.Delay(2000);
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
            }
        }



        async void ValidateUserRegistered()
        {
            // Registration is asked only when neither the stored "nombreUsuario" property nor
            // App.Nombre is present.
            if (!Application.Current.Properties.ContainsKey("nombreUsuario") && string.IsNullOrEmpty(App.Nombre))
            {               
                await Navigation.PushAsync(new RegistroPage());
            }
        }

        private void OnTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlFacebook));
        }

        private void btTwitter(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlTwitter));
        }
    }
}
