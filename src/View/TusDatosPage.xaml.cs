/*
 * A Xamarin.Forms page that binds to its own view model and passes taps on favorites to it: edit
 * one, add one, or delete the selected ones. Deletion first checks connectivity. It then refuses
 * when the list is null, has one entry, or would lose every entry. After that it asks for
 * confirmation and hands a copied list to the view model only if at least one item is selected.
 * The back button returns to the root when a menu counter exceeds one, and two taps open
 * configured social links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TusDatosPage : ContentPage
    {
        public TusDatosViewModel TusDatosvm { get; set; }
        MessagingService messagingService;
        public TusDatosPage()
        {
            InitializeComponent();
            TusDatosvm = new TusDatosViewModel();
            messagingService = new MessagingService();
            BindingContext = TusDatosvm;

            // On platforms other than iOS the navigation bar is hidden; on iOS the bar stays and
            // only the title is cleared.
            if (Device.RuntimePlatform != Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }
            else
            {
                Title = string.Empty;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }


        public void OnFavoriteEditTapped(Object sender, TappedEventArgs e)
        {
            // e.Parameter is cast directly, so the tap's command parameter must be a
            // ResponseFavorites or the cast throws.
            ResponseFavorites _favorite = (ResponseFavorites)e.Parameter;
            TusDatosvm.EditFavorite(_favorite);
        }

        public void AddFavorite_Tapped(Object sender, EventArgs e)
        {
            TusDatosvm.AddFavorite();
        }

        public async void CancelFavorite(Object sender, EventArgs e)
        {
            // Connectivity is checked against a fixed host before any list check; on failure the
            // model's message is shown as a short alert instead.
            InternetModel statusConnection =  await TusDatosvm.apiService.CheckConnectionGenericAsync("www.google.com.co");
            if (statusConnection.IsSuccess)
            {
                if (TusDatosvm.ListaNicFavoritos == null)
                {
                    await messagingService.ShowMessage("Error", "La lista no tiene pólizas.");
                }
                else if (TusDatosvm.ListaNicFavoritos.Count == 1 || TusDatosvm.ListaNicFavoritos.Count > 1 && TusDatosvm.ListaNicFavoritos.All(f => f.Seleccionado))
                {
                    // Reached when the list holds exactly one favorite, selected or not, or
                    // several with every one ticked, e.g. three favorites with all three selected.
                    await messagingService.ShowMessage("Error", "No puede eliminar todos sus favoritos, debe conservar al menos uno de ellos.");
                }
                else
                {
                    bool answer = await DisplayAlert("Confirmación", "¿Desea eliminar favoritos seleccionados?", "Si", "No");
                    if (answer)
                    {
                        // Every item, selected or not, is copied into a new object with the six
                        // fields, so the view model gets the whole list with its selection flags
                        // rather than the bound instances.
                        List<ResponseFavorites> _ListaNicFavoritos = new List<ResponseFavorites>();
                        int countList = 0;
                        foreach (var itemCopy in TusDatosvm.ListaNicFavoritos)
                        {
                            ResponseFavorites Obj_copy = new ResponseFavorites
                            {
                                Alias = itemCopy.Alias,
                                Circuito = itemCopy.Circuito,
                                CiudadBarrio = itemCopy.CiudadBarrio,
                                Direccion = itemCopy.Direccion,
                                Nic = itemCopy.Nic,
                                Seleccionado = itemCopy.Seleccionado,
                            };
                            if (itemCopy.Seleccionado)
                            {
                                countList++;
                            }
                            _ListaNicFavoritos.Add(Obj_copy);
                        }
                        // countList counts the selected items; with two favorites and none ticked
                        // it stays 0 and an error is shown instead of deleting.
                        if (countList > 0)
                        {
                            TusDatosvm.DeleteFavoritos(_ListaNicFavoritos);
                        }
                        else
                        {
                            await messagingService.ShowMessage("Error", "No ha selecionado favoritos.");
                        }
                    }
                }
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(statusConnection.Message);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Above 1, back pops to the root and returns true so default back handling is skipped;
            // the pop is not awaited.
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
        void OnTapGestureRecognizerTappedFacebook(object sender, EventArgs args)
        {
            // new Uri throws if the configured string is not a valid absolute URI.
            Device.OpenUri(new Uri(AppConfiguration.urlFacebook));
        }

        void OnTapGestureRecognizerTappedTwitter(object sender, EventArgs args)
        {
            Device.OpenUri(new Uri(AppConfiguration.urlTwitter));
        }
    }
}
