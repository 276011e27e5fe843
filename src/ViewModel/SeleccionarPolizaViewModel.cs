/*
 * Builds the list of NICs a user can tick for payment from the favourites held in App. The
 * constructor calls CargarNicFavoritos, which walks App.ListaFavoritos and takes each entry's
 * selection flag from App.ListaFavoritos2 when a matching Nic exists there, adding a separate copy
 * to Polizas and to PolizasParaFiltrar. CargarNicFavoritos2 builds the same pair of lists from
 * App.ListaFavoritos2 or App.ListaFavoritos, fetching favourites from the API when
 * App.ListaFavoritos2 is empty. SeleccionarTodoOnOff rebuilds Polizas with every selection forced
 * on or off.
 */
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace DORDAVIO.ViewModel
{
    /// <summary>
    /// Lists favourite accounts for payment selection; PolizasParaFiltrar keeps a parallel copy with
    /// the same entries.
    /// </summary>
    public class SeleccionarPolizaViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<ResponseFavorites2> PolizasParaFiltrar;
        private ApiService apiService;

        private ObservableCollection<ResponseFavorites2> _polizas;
        public ObservableCollection<ResponseFavorites2> Polizas
        {
            get
            {
                return _polizas;
            }
            set
            {
                // PropertyChanged is raised on every set, even for the same instance.
                if (_polizas != value)
                    _polizas = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Polizas)));
            }
        }

        public int swTodas = 1;

        public SeleccionarPolizaViewModel()
        {
            apiService = new ApiService();
            Polizas = new ObservableCollection<ResponseFavorites2>();
            PolizasParaFiltrar = new ObservableCollection<ResponseFavorites2>();
           
            CargarNicFavoritos();
        }

        /// <summary>
        /// Neither list is cleared first, so each call appends to what Polizas and
        /// PolizasParaFiltrar already hold. Copies carry Nic, Seleccionado and Alias only;
        /// amt_ValorDeuda is not copied here.
        /// </summary>
        public async void CargarNicFavoritos2()
        {
            // Three cases: if ListaFavoritos2 has a selected entry, its entries are copied; if it
            // is empty, favourites are fetched into App.ListaFavoritos and that list is copied; if
            // it has entries but none selected, App.ListaFavoritos is copied without a fetch.
            if (App.ListaFavoritos2.Where(f => f.Seleccionado == true).Count() == 0)
            {
                // Si no hay NIC's seleccionados entonces trae todos los NIC

                if (App.ListaFavoritos2.Count == 0)
                {
                   
                    var lstNIC = new List<ResponseFavorites>();

                    // Buscar en el servicio todos los favoritos
                    lstNIC = await apiService.GetFavoritos(App.CorreoElectronico, App.IdUsuarioDnn);

                    foreach (var item in lstNIC)
                    {
                        // Null entries from the service are skipped, so this fetch adds no nulls
                        // to App.ListaFavoritos.
                        if (item != null)
                        {
                            App.ListaFavoritos.Add(item);
                        }
                    }
                }

                foreach (var item in App.ListaFavoritos)
                {
                    Polizas.Add(new ResponseFavorites2
                    {
                        Nic = item.Nic.ToString(),
                        Seleccionado = item.Seleccionado,
                        Alias = item.Alias
                    });

                    PolizasParaFiltrar.Add(
                        new ResponseFavorites2
                        {
                            Nic = item.Nic.ToString(),
                            Seleccionado = item.Seleccionado,
                            Alias = item.Alias
                        });
                }
            }
            else
            {
                foreach (var item in App.ListaFavoritos2)
                {
                    Polizas.Add(new ResponseFavorites2
                    {
                        Nic = item.Nic.ToString(),
                        Seleccionado = item.Seleccionado,
                        Alias = item.Alias
                                                                      
                    });

                    //Lista Filtro
                    PolizasParaFiltrar.Add(new ResponseFavorites2
                    {
                        Nic = item.Nic.ToString(),
                        Seleccionado = item.Seleccionado,
                        Alias = item.Alias
                    });
                }
            }
        }


        /// <summary>
        /// Appends without clearing; one entry per App.ListaFavoritos item, in that order, each
        /// with amt_ValorDeuda.
        /// </summary>
        public void CargarNicFavoritos()
        {

            foreach (var item in App.ListaFavoritos)
            {
                // FirstOrDefault takes the first match if a Nic appears more than once in
                // ListaFavoritos2; null means no saved selection for this NIC.
                var itemNICSeleccionado = App.ListaFavoritos2.Where(x=>x.Nic == item.Nic).FirstOrDefault();

                // Example: favourite NIC A with Seleccionado false, plus A in ListaFavoritos2 with
                // true, gives an A row marked true; a NIC absent from ListaFavoritos2 keeps its
                // own flag.
                if (itemNICSeleccionado == null)
                {
                    Polizas.Add(new ResponseFavorites2
                    {
                        Nic = item.Nic.ToString(),
                        Seleccionado = item.Seleccionado,
                        Alias = item.Alias,
                        amt_ValorDeuda = item.amt_ValorDeuda
                    });

                    // A new object, not the one added to Polizas, so changing a row's selection in
                    // Polizas leaves PolizasParaFiltrar as loaded.
                    PolizasParaFiltrar.Add(
                        new ResponseFavorites2
                        {
                            Nic = item.Nic.ToString(),
                            Seleccionado = item.Seleccionado,
                            Alias = item.Alias,
                            amt_ValorDeuda = item.amt_ValorDeuda
                        });
                }
                else
                {
                    Polizas.Add(new ResponseFavorites2
                    {
                        Nic = item.Nic.ToString(),
                        Seleccionado = itemNICSeleccionado.Seleccionado,
                        Alias = item.Alias,
                        amt_ValorDeuda = item.amt_ValorDeuda
                    });

                    PolizasParaFiltrar.Add(
                        new ResponseFavorites2
                        {
                            Nic = item.Nic.ToString(),
                            Seleccionado = itemNICSeleccionado.Seleccionado,
                            Alias = item.Alias,
                            amt_ValorDeuda = item.amt_ValorDeuda
                        });
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void SeleccionarFactura()
        {
        }
        /// <summary>
        /// Snapshot first: Polizas is copied to a list before Clear, since clearing would otherwise
        /// leave nothing to rebuild from.
        /// </summary>
        public void SeleccionarTodoOnOff(bool onOff)
        {
            List<ResponseFavorites2> _ListaFavorites2 = new List<ResponseFavorites2>();

            if (onOff)//On
            {
                _ListaFavorites2.AddRange(Polizas);

                //Borrar datos en la lista
                Polizas.Clear();

                foreach (var item in _ListaFavorites2)
                {
                    // New objects keep Nic, Alias and amt_ValorDeuda and get Seleccionado true;
                    // other fields of the old rows are dropped. PolizasParaFiltrar is not touched.
                    Polizas.Add(new ResponseFavorites2
                    {
                        Nic = item.Nic,
                        Alias = item.Alias,
                        amt_ValorDeuda = item.amt_ValorDeuda,
                        Seleccionado = true
                    });
                }
            }
            else
            {
                _ListaFavorites2.AddRange(Polizas);

                //Borrar datos en la lista
                Polizas.Clear();

                foreach (var item in _ListaFavorites2)
                {
                    // Same rebuild with Seleccionado false; the collection raises Reset on Clear
                    // and then one Add per row.
                    Polizas.Add(new ResponseFavorites2
                    {
                        Nic = item.Nic,
                        Alias = item.Alias,
                        amt_ValorDeuda = item.amt_ValorDeuda,
                        Seleccionado = false
                    });
                }
            }
        }
    }
}
