/*
 * A popup that lets the user choose which policies, identified by Nic, filter the parent
 * ListadoFacturasViewModel. The constructor binds a fresh SeleccionarPolizaViewModel and copies
 * the parent's display string. The search box refills Polizas from PolizasParaFiltrar, and a
 * select-all switch drives the selection. Aceptar turns the selection into a comma-joined Nic list
 * in App.Polizas and rebuilds App.ListaFavoritos2 in App.ListaFavoritos order. It then sends the
 * parent back to page 1, refreshes it and closes the popup. OnDisappearing writes the display
 * string back to the parent and to App on every close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DORDAVIO.CustomRenderers;
using DORDAVIO.Model;
using DORDAVIO.Services;
using DORDAVIO.ViewModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DORDAVIO.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeleccionarPolizaPage : PopupPage
    {
        /// <summary>
        /// The view model bound to the page. Its Polizas is the visible, selectable list, and
        /// PolizasParaFiltrar is the full source that searches draw from.
        /// </summary>
        SeleccionarPolizaViewModel SeleccionarPolizaVM;
        MessagingService messagingService;
        /// <summary>
        /// The parent list view model. Aceptar resets its Pagina to 1 and calls Refrescar, and
        /// OnDisappearing writes polizasStr back to it.
        /// </summary>
        ListadoFacturasViewModel LFVMPadre;
        /// <summary>
        /// The display form of the choice, with each entry in parentheses and comma-joined, such as
        /// "(Casa),(200)". It starts as the parent's value, so a cancel leaves it unchanged.
        /// </summary>
        string polizasStr = string.Empty;

        #region Constructor
        public SeleccionarPolizaPage(ListadoFacturasViewModel LFVM)
        {
            InitializeComponent();
            SeleccionarPolizaVM = new SeleccionarPolizaViewModel();
            messagingService = new MessagingService();
            LFVMPadre = LFVM;

            this.BindingContext = SeleccionarPolizaVM;

            polizasStr = LFVMPadre.PolizasStr;

            var x = SeleccionarPolizaVM.Polizas.Count;
            var y = SeleccionarPolizaVM.Polizas.Where(p => p.Seleccionado).Count();

            // When every item is already selected the switch starts on; an empty list also
            // matches, since 0 equals 0.
            if (x == y)
            {
                todasSwitch.IsToggled = true;
            }
        }
        #endregion

        #region Botones
        private async void Aceptar(object sender, EventArgs e)
        {
            string polizasS = string.Empty;
            // Marks policies with no real alias: any alias containing this text, in any case, is
            // shown by its Nic instead.
            string alias = "SIN ALIAS";
            int val = SeleccionarPolizaVM.Polizas.Where(f => f.Seleccionado).Count();

            // The switch is hidden when a search found nothing or the list is empty, so here it
            // stands for "nothing to choose from".
            if(!todasSwitch.IsVisible)
            {
                await messagingService.ShowMessage("", "No hay registros para mostrar.");
                return;
            }
            //Al activar Todas
            if (todasSwitch.IsToggled == true)
            {
                // In this branch ListaFavoritos2 is rebuilt from scratch in App.ListaFavoritos
                // order.
                App.ListaFavoritos2.Clear();

                bool itAdded = false;
                bool vale = true;
                int favCount = App.ListaFavoritos.Count;
                int switchCount = SeleccionarPolizaVM.Polizas.Where(x => x.Seleccionado == true).Count();
                // Equal counts mean the whole favourites list is shown and selected, so the filter
                // becomes the literal "Todas" instead of a Nic list. For example, 3 favourites
                // with a search showing 2 of them, both selected, gives 3 against 2 and takes the
                // else branch.
                if (favCount == switchCount)
                {
                    polizasS = "Todas";
                    polizasStr = "(Todas)";

                    App.ListaFavoritos2.Clear();
                    // Assigns the page's own Polizas collection rather than a copy, so later
                    // changes to one show in the other.
                    App.ListaFavoritos2 = SeleccionarPolizaVM.Polizas;
                }
                else
                {
                    // Walks the favourites in order and takes the visible item with the same Nic;
                    // each inner loop stops at the first match. Only selected matches feed
                    // polizasS and polizasStr, and vale marks the first of them so it gets no
                    // leading comma.
                    foreach (var fav in App.ListaFavoritos)
                    {
                        foreach (var pol in SeleccionarPolizaVM.Polizas)
                        {
                            if(fav.Nic == pol.Nic)
                            {
                                App.ListaFavoritos2.Add(pol);
                                itAdded = true;
                                if (pol.Seleccionado == false)
                                {
                                    break;
                                }
                                else
                                {
                                    if(vale == true)
                                    {
                                        polizasS = pol.Nic;
                                        // An empty alias is filled with the Nic on the item
                                        // itself, and the change stays on that shared object.
                                        if(string.IsNullOrEmpty(pol.Alias))
                                            pol.Alias = pol.Nic;

                                        if (pol.Alias.ToLower().Contains(alias.ToLower()))
                                            polizasStr = "(" + pol.Nic + ")";
                                        else
                                            polizasStr = "(" + pol.Alias + ")";

                                        vale = false;
                                        break;
                                    }
                                    else
                                    {
                                        polizasS += "," + pol.Nic;
                                        if(string.IsNullOrEmpty(pol.Alias))
                                            pol.Alias = pol.Nic;

                                        if (pol.Alias.ToLower().Contains(alias.ToLower()))
                                            polizasStr += ",(" + pol.Nic + ")";
                                        else 
                                            polizasStr += ",(" + pol.Alias + ")";

                                        break;
                                    }
                                }
                            }
                        }
                        // A favourite hidden by the search is kept as a new ResponseFavorites2
                        // copying its Nic, Alias and Seleccionado, so ListaFavoritos2 holds one
                        // entry per favourite.
                        if (itAdded == false)
                        {
                            App.ListaFavoritos2.Add(new ResponseFavorites2
                            {
                                Nic = fav.Nic,
                                Alias = fav.Alias,
                                Seleccionado= fav.Seleccionado
                            });
                        }
                            
                        itAdded = false;
                    }
                }
                // App.Polizas holds the comma-joined Nic list, such as "100,200", or "Todas", and
                // is set before the parent is refreshed.
                App.Polizas = polizasS;
                LFVMPadre.Pagina = 1;
                LFVMPadre.Refrescar();

                await PopupNavigation.Instance.PopAsync();
            }
            else
            {
                if (val >= 1)
                {
                    if (val >= 2)
                    {
                        // With two or more items selected, an item whose Nic is literally "Todas"
                        // may not be among them; the selected ones with that Nic are counted here.
                        val = SeleccionarPolizaVM.Polizas.Where(f => f.Seleccionado && f.Nic == "Todas").Count();
                        if (val == 1)
                        {
                            await messagingService.ShowMessage("Error", "No se puede seleccionar (Todas) en combinación con una o más pólizas");
                            return;
                        }
                    }

                    val = 0;
                    // Builds both strings in list order. For example, Nic "100" with alias "Casa"
                    // and Nic "200" with alias "Sin alias" give polizasS "100,200" and polizasStr
                    // "(Casa),(200)".
                    foreach (var poliza in SeleccionarPolizaVM.Polizas.Where(f => f.Seleccionado))
                    {
                        if(String.IsNullOrEmpty(poliza.Alias))
                            poliza.Alias = poliza.Nic;

                        if (val == 0)
                        {
                            polizasS = poliza.Nic;
                            if (poliza.Alias.ToLower().Contains(alias.ToLower()))
                                polizasStr = "(" + poliza.Nic + ")";
                            else
                                polizasStr = "(" + poliza.Alias + ")";
                            val++;
                        }
                        else
                        {
                            polizasS = polizasS + "," + poliza.Nic;
                            if (poliza.Alias.ToLower().Contains(alias.ToLower()))
                                polizasStr += ",(" + poliza.Nic + ")";
                            else
                                polizasStr += ",(" + poliza.Alias + ")";
                        }
                    }

                    App.Polizas = polizasS;
                    val = SeleccionarPolizaVM.Polizas.Count();
                    var val2 = App.ListaFavoritos.Count();

                    // A list as long as the favourites means the full list is showing, so
                    // ListaFavoritos2 becomes a new ObservableCollection holding the same item
                    // objects.
                    if (val == val2)
                    {
                        App.ListaFavoritos2 = new System.Collections.ObjectModel.ObservableCollection<ResponseFavorites2>(SeleccionarPolizaVM.Polizas);
                    }
                    else
                    {
                        // Otherwise the same favourite-ordered merge as in the switched path is
                        // done, without touching the strings.
                        App.ListaFavoritos2.Clear();
                        bool itAdded = false;
                        foreach (var fav in App.ListaFavoritos)
                        {
                            foreach (var pol in SeleccionarPolizaVM.Polizas)
                            {
                                if (fav.Nic == pol.Nic)
                                {
                                    App.ListaFavoritos2.Add(pol);
                                    itAdded = true;
                                    break;
                                }
                            }
                            if (itAdded == false)
                            {
                                App.ListaFavoritos2.Add(new ResponseFavorites2
                                {
                                    Nic = fav.Nic,
                                    Alias = fav.Alias,
                                    Seleccionado = fav.Seleccionado
                                });
                            }

                            itAdded = false;


                        }
                    }

                    LFVMPadre.Pagina = 1;
                    LFVMPadre.Refrescar();

                    await PopupNavigation.Instance.PopAsync();
                }
                else
                {
                    // With nothing selected the popup stays open after the message.
                    await messagingService.ShowMessage("", "Seleccione al menos algunas de las opciones por las que desee filtrar.");
                }
            }
        }

        /// <summary>
        /// Runs on a switch change. When the switch reads on while any item is still unselected, it
        /// turns the switch back off, removes and re-adds the same items in order, and sets the
        /// list's ItemsSource again.
        /// </summary>
        private async void SwSeleccionarPoliza(object sender, ToggledEventArgs e)
        {
            if (todasSwitch.IsToggled == true)
            {
                var x = SeleccionarPolizaVM.Polizas.Where(y => y.Seleccionado == false).Count();
                if (x >= 1)
                {
                    List<ResponseFavorites2> copy = new List<ResponseFavorites2>();

                    // The items are copied out first because Polizas is cleared before it is
                    // refilled.
                    copy.AddRange(SeleccionarPolizaVM.Polizas);
                    SeleccionarPolizaVM.Polizas.Clear();

                    todasSwitch.IsToggled = false;

                    foreach(var pol in copy)
                    {
                        SeleccionarPolizaVM.Polizas.Add(pol);
                    }

                    ListaPolizasBusqueda.ItemsSource = (SeleccionarPolizaVM.Polizas);
                }
            }
        }

        /// <summary>
        /// Errors while closing are swallowed. OnDisappearing still writes polizasStr, which holds
        /// the constructor's value unless Aceptar got past its checks.
        /// </summary>
        private async void Cancelar(object sender, EventArgs e)
        {
            try
            {
                await PopupNavigation.Instance.PopAsync();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Eventos
        async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty search restores the full list from PolizasParaFiltrar and clears every
            // selection and the select-all switch.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                SeleccionarPolizaVM.Polizas.Clear();
                foreach (var poliza in SeleccionarPolizaVM.PolizasParaFiltrar)
                {
                    SeleccionarPolizaVM.Polizas.Add(poliza);
                }

                if (SeleccionarPolizaVM.Polizas.Count == 0)
                {
                    todasSwitch.IsVisible = false;
                    lbTodas.IsVisible = false;
                }
                else
                {
                    todasSwitch.IsVisible = true;
                    lbTodas.IsVisible = true;
                }

                todasSwitch.IsToggled = false;
                SeleccionarPolizaVM.SeleccionarTodoOnOff(false);
                ListaPolizasBusqueda.ItemsSource = (SeleccionarPolizaVM.Polizas);
            }
            else
            {
                // The match is case-insensitive through OrdinalIgnoreCase and tests whether the
                // trimmed text occurs anywhere in each item's NicAlias.
                string filter = e.NewTextValue.ToLower().Trim();

                var query = SeleccionarPolizaVM.PolizasParaFiltrar.Where(l => l.NicAlias.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0);

                // With no match the list shows the empty result while Polizas keeps its previous
                // contents. Hiding the switch makes Aceptar answer with the no-records message.
                if (query.Count() == 0)
                {
                    todasSwitch.IsToggled = false;
                    SeleccionarPolizaVM.SeleccionarTodoOnOff(false);
                    ListaPolizasBusqueda.ItemsSource = (query);
                    todasSwitch.IsVisible = false;
                    lbTodas.IsVisible = false;
                }
                else
                {
                    // The deferred query is materialized into a list before Polizas is cleared, so
                    // the matches are fixed before Polizas changes.
                    List<ResponseFavorites2> copy = new List<ResponseFavorites2>();

                    copy.AddRange(query);
                    SeleccionarPolizaVM.Polizas.Clear();

                    foreach (var pol in copy)
                    {
                        SeleccionarPolizaVM.Polizas.Add(pol);
                    }

                    // Each non-empty search turns the switch off and calls SeleccionarTodoOnOff
                    // with false on the narrowed list, in this order.
                    todasSwitch.IsToggled = false;
                    SeleccionarPolizaVM.SeleccionarTodoOnOff(false);
                    todasSwitch.IsVisible = true;
                    lbTodas.IsVisible = true;

                    ListaPolizasBusqueda.ItemsSource = (SeleccionarPolizaVM.Polizas);
                }
            }
        }

        void TodasSwitch(object sender, ToggledEventArgs e)
        {
            // Touches no page state itself; the on or off value goes straight to the view model.
            SeleccionarPolizaVM.SeleccionarTodoOnOff(e.Value);
        }
        #endregion

        #region Otros
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Runs on every close, accept or cancel, pushing the display string to both the parent
            // and App.
            LFVMPadre.PolizasStr = polizasStr;

            App.PolizasStr = polizasStr;
        }
        #endregion
    }
}
