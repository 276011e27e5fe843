/*
 * Pages through the reports that the API returns for App.CorreoElectronico, five per page, and can
 * narrow each page by resolved state. The constructor runs CargarMisReportes, which resets to page
 * 1 and fills MisReportes. The previous and next commands move Pagina and call FiltrarMisReportes,
 * which fetches that page again and applies Estado. Both loaders end with controlarPaginacion,
 * which sets Previous, Next and SinRegistros from Pagina, Registros and the TotalRowCount on the
 * first shown report, while IsRunning brackets each load.
 */
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace DORDAVIO.ViewModel
{
    public class MisReportesViewModel : INotifyPropertyChanged
    {
        #region Propiedades

        public ApiService apiService;

        /// <summary>
        /// Used only for the offline dialog on the first load; later loads show offline state
        /// through TxtMensaje and SinRegistros instead.
        /// </summary>
        public MessagingService messageService;

        bool isRunning;

        ObservableCollection<MiReporte> _MisReportes;

        bool _Previous;
        /// <summary>
        /// Current page, counted from 1; PreviousPage never takes it below 1.
        /// </summary>
        short _Pagina;
        bool _Next;
        bool _SinRegistros;
        /// <summary>
        /// Page size sent to the API and used as the divisor in controlarPaginacion; set to 5 on
        /// each first load.
        /// </summary>
        short _Registros;
        string _TxtMensaje;
        public bool swFiltrarMisReportes;
        string _Estado;
        /// <summary>
        /// Set only by CargarMisReportes, so a filtered page that comes back empty changes
        /// SinRegistros but not this flag.
        /// </summary>
        bool _NoExistenRegistros;

        public bool IsRunning
        {
            get { return isRunning; }
            // Raises PropertyChanged on every set, even with the same value.
            set
            {
                isRunning = value;
                if (this.PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsRunning"));
                }

            }
        }

        public bool NoExistenRegistros
        {
            get { return _NoExistenRegistros; }
            set
            {

                _NoExistenRegistros = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("NoExistenRegistros"));
                }

            }
        }

        public ObservableCollection<MiReporte> MisReportes
        {
            get
            {
                return _MisReportes;
            }
            // Assigning a new collection notifies the binding, and Clear and Add on the current
            // one notify through ObservableCollection itself.
            set
            {
                if (_MisReportes != value)
                {

                    _MisReportes = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("MisReportes"));
                }
            }
        }

        public bool Previous
        {
            get { return _Previous; }
            set
            {
                if (_Previous != value)
                {

                    _Previous = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Previous"));
                }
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
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Pagina"));
                }
            }
        }

        public bool Next
        {
            get { return _Next; }
            set
            {
                if (_Next != value)
                {

                    _Next = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Next"));
                }
            }
        }

        public bool SinRegistros
        {
            get { return _SinRegistros; }
            set
            {
                if (_SinRegistros != value)
                {

                    _SinRegistros = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("SinRegistros"));
                }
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
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Registros"));
                }
            }
        }

        public string TxtMensaje
        {
            get { return _TxtMensaje; }
            set
            {
                if (_TxtMensaje != value)
                {

                    _TxtMensaje = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("TxtMensaje"));
                }
            }
        }

        public string Estado
        {
            get { return _Estado; }
            set
            {
                if (_Estado != value)
                {

                    _Estado = value;

                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Estado"));
                }
            }
        }

        #endregion

        #region Eventos

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructor

        /// <summary>
        /// The load started here runs synchronously up to its first await, so MisReportes is
        /// already non-null when the constructor returns and later Clear calls have a collection.
        /// </summary>
        public MisReportesViewModel()
        {
            this.apiService = new ApiService();
            this.messageService = new MessagingService();
            Estado = "";
            this.CargarMisReportes();
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Resets to the first page of five and fills MisReportes without looking at Estado;
        /// filtered loads go through FiltrarMisReportes.
        /// </summary>
        public async void CargarMisReportes()
        {
            this.IsRunning = true;

            Pagina = 1;
            Registros = 5;

            // Created before the connectivity check, so an offline first load leaves an empty list
            // rather than null.
            MisReportes = new ObservableCollection<MiReporte>();

            //Verificar si hay conexión a internet
            if (!CrossConnectivity.Current.IsConnected)
            {
                await messageService.ShowMessage("Conectividad", "Verifique su conexión a internet.");

                this.IsRunning = false;
                return;
            }

            // Only the current page is requested; the total used for paging comes back on each
            // item as TotalRowCount.
            var reportes = await apiService.GetMisReportes(App.CorreoElectronico, Pagina, Registros);

            MisReportes.Clear();

            foreach (var reporte in reportes)
            {
                MisReportes.Add(reporte);
            }

            if (MisReportes.Count() == 0)
            {
                NoExistenRegistros = true;
            }
            else
            {
                NoExistenRegistros = false;
            }

            // Must run after MisReportes is filled, because the next-page check reads
            // TotalRowCount from its first item.
            controlarPaginacion();
            this.IsRunning = false;
        }

        #endregion

        #region Comandos

        private void PreviousPage()
        {
            // The guard keeps Pagina at 1 or above, since the command itself has no can-execute
            // check.
            if (Pagina == 1) return;

            // Arithmetic on short is done in int, so the result is cast back.
            Pagina = (short)(Pagina - 1);
            this.IsRunning = true;
            FiltrarMisReportes();
        }

        private void NextPage()
        {
            // Moves forward without checking Next; FiltrarMisReportes then fetches with the new
            // Pagina.
            Pagina = (short)(Pagina + 1);
            this.IsRunning = true;
            FiltrarMisReportes();
        }

        /// <summary>
        /// Previous is false only on page 1. Next is recomputed only when something is shown, as
        /// pages = ceiling(TotalRowCount / Registros): 12 rows at 5 per page give ceiling(2.4) = 3,
        /// so Next is true on pages 1 and 2 and false on 3. With an empty collection Next keeps its
        /// earlier value, which lets FiltrarMisReportes set it beforehand.
        /// </summary>
        public void controlarPaginacion()
        {
            if (Pagina == 1)
            {
                Previous = false;
            }
            else
            {
                Previous = true;
            }
            if (MisReportes.Count != 0)
            {
                // Doubles avoid integer division; TotalRowCount is the server total, not the count
                // left after filtering.
                Double CalculoPaginas = Math.Ceiling(Convert.ToDouble(MisReportes.First().TotalRowCount) / Convert.ToDouble(Registros));
                if (Pagina < CalculoPaginas)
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
                SinRegistros = true;
            }
        }

        #endregion 

        #region GenerarFiltros
        /// <summary>
        /// Fetches the current Pagina again and keeps only the reports that match Estado, so a page
        /// can show fewer than Registros items while paging still follows the server totals.
        /// </summary>
        public async void FiltrarMisReportes()
        {

            //Verificar si hay conexión a internet
            if (!CrossConnectivity.Current.IsConnected)
            {
                this.TxtMensaje = "Verifique su conexión a internet.";
                this.IsRunning = false;
                SinRegistros = true;
                // Empties the list so rows from an earlier page are not shown while offline.
                this.MisReportes.Clear();
                return;
            }

            var reportes = await apiService.GetMisReportes(App.CorreoElectronico, Pagina, Registros);

            List<MiReporte> ListaFiltrada = new List<MiReporte>();

            // No state chosen yet (the empty string set in the constructor) shows all, as the
            // first load does; any other value than these leaves ListaFiltrada empty.
            if (this.Estado == "Todos" || string.IsNullOrEmpty(this.Estado))
            {
                ListaFiltrada = reportes;
            }
            else if (Estado == "Resuelto")
            {
                ListaFiltrada = reportes.Where(x => x.ind_resuelto == true).ToList();
            }
            else if (Estado == "No resuelto")
            {
                ListaFiltrada = reportes.Where(x => x.ind_resuelto == false).ToList();
            }            

            // Cleared only after the fetch, so the old page stays on screen until new data
            // arrives.
            this.MisReportes.Clear();

            // For example, Pagina 2 and Registros 5 with a TotalRowCount of 12 give 10 < 12, so
            // Next stays on even though this page was filtered to nothing.
            if (ListaFiltrada.Count == 0)
            {
                this.TxtMensaje = "No hay registros para mostrar.";
                // A page that the filter empties still leads on to the server's later pages.
                Next = reportes.Any(x => Pagina * Registros < x.TotalRowCount);
            }
            else
            {
                foreach (var reporte in ListaFiltrada)
                {
                    this.MisReportes.Add(reporte);
                }
            }


            // MisReportes may be empty here, and then only Previous and SinRegistros change while
            // the Next set above is kept.
            controlarPaginacion();
            this.IsRunning = false;
        }

        #endregion

        #region Comandos binding

        /// <summary>
        /// A new RelayCommand is built on each read of the property.
        /// </summary>
        public ICommand PreviousPageCommand
        {
            get
            {
                return new RelayCommand(PreviousPage);
            }
        }

        public ICommand NextPageCommand
        {
            get
            {
                return new RelayCommand(NextPage);
            }
        }

        #endregion
    }
}
