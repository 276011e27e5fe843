/*
 * A Xamarin.Forms menu page that binds to its view model and opens news subpages when a list item
 * is tapped. When there is no connectivity, a tap only shows a message. Otherwise the tapped
 * item's text picks the page to push, and that page instance is stored on MainPageSingleton. The
 * view model is reinitialized each time the page appears. The hardware back button returns to the
 * root when App.ContadorMenuHamburguesa exceeds 1.
 */
using DORDAVIO.Clases;
using DORDAVIO.Services;
using DORDAVIO.ViewModel;
using Plugin.Connectivity;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoticiasNovedadesMenuPage : ContentPage
    {
        NoticiasNovedadesMenuViewModel NoticiasNovedadesMenuVM;
        MessagingService messageService;
        BoletinesPrensaPage BoletinesPrensa;
        OtrasNoticiasPage OtrasNoticias;
        BoletinesPrensaPage _BoletinesPrensaPage = null;

        public NoticiasNovedadesMenuPage()
        {
            InitializeComponent();

            NoticiasNovedadesMenuVM = new NoticiasNovedadesMenuViewModel();
            messageService = new MessagingService();
            this.BindingContext = NoticiasNovedadesMenuVM;

            // On platforms other than iOS the navigation bar is hidden; on iOS it stays visible
            // with an empty title.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                this.Title = string.Empty;
            }
        }

        async void MenuItemTapped(object sender, ItemTappedEventArgs e)
        {

            // Checked before any navigation, so an offline tap never pushes a page.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await messageService.ShowMessage("Conectividad", "Verifique su conexión a internet.");
            }
            else
            {
                try
                {
                    // A tapped item that is not a GenericMenuItem throws here, and the catch block
                    // rethrows it.
                    var tapped = (GenericMenuItem)e.Item;
                    if (tapped.texto == "Noticias")
                    {
                        // The page is pushed only while the singleton slot is null, so later taps
                        // on the same item do nothing until something else clears it.
                        if (MainPageSingleton.GetInstance()._BoletinesPrensaPage == null)
                        {
                            MainPageSingleton.GetInstance()._BoletinesPrensaPage = new BoletinesPrensaPage();
                            await this.Navigation.PushAsync(MainPageSingleton.GetInstance()._BoletinesPrensaPage);
                        }
                    }
                    else if (tapped.texto == "Tips DaldeRel")
                    {
                        if (MainPageSingleton.GetInstance()._OtrasNoticiasPage == null)
                        {
                            MainPageSingleton.GetInstance()._OtrasNoticiasPage = new OtrasNoticiasPage();
                            await this.Navigation.PushAsync(MainPageSingleton.GetInstance()._OtrasNoticiasPage);
                        }
                    }
                }
                catch (Exception ex)
                {
                    string mensaje = ex.Message;
                    throw;
                }


            }

        }

        protected override void OnAppearing()
        {
            //initialize Vm again after return from other pages
            NoticiasNovedadesMenuVM.inicializar();
            base.OnAppearing();


        }

        protected override bool OnBackButtonPressed()
        {

            // Returning true marks the press as handled and skips default back behavior; a counter
            // of 2 pops to root, while 1 or less falls through.
            if (App.ContadorMenuHamburguesa > 1)
            {
                Navigation.PopToRootAsync();
                return true;
            }
            else
            {

                return base.OnBackButtonPressed();
            }

        }
    }
}
