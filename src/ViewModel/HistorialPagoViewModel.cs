/*
 * Backs a payment-history screen: it loads bank and transaction-state choices for the filters,
 * then on refresh sends one or two history queries through ApiService and shows the combined
 * results. Filter, date and paging properties are bound from the view, and each setter raises
 * PropertyChanged whether or not the value changed. GetHistorial reads those properties, copies
 * them into one reused ConsultaHistorial and replaces HistorialPagos. It also sets SinRegistros
 * and IsRunning for the view. The paging commands only move Pagina, so the new page is fetched the
 * next time GetHistorial runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;

namespace DORDAVIO.ViewModel
{
    public class HistorialPagoViewModel : INotifyPropertyChanged
    {
        public ApiService apiService;
        /// <summary>
        /// Created on the first GetHistorial call and reused afterwards, so every field is
        /// overwritten on each call, including cd_Usuario, which the second query changes.
        /// </summary>
        public ConsultaHistorial ch;

        string _NombreBanco;
        bool _SinRegistros;

        bool _Next;
        bool _Previous;

        ObservableCollection<Item> _HistorialPagos;
        ObservableCollection<Model.Banco> _BancosFilter;
        ObservableCollection<EstadoTransaccion> _EstadoTransaccionesFilter;
        string _EstadoTransaccionFilter;
        string _BancoFilter;
        DateTime? _FechaInicialFilter;
        DateTime? _FechaFinalFilter;

        DateTime _FechaInicialMaxima;
        DateTime _FechaFinalMinima;
        DateTime _FechaInicial;

        short _Pagina;

        short _Registros;

        bool isRun;

        #region CONSTRUCTOR
        /// <summary>
        /// Page 1 with 10 records per page is the starting request. The date limits start at the
        /// full DateTime range, so neither limit restricts the pickers until something narrows
        /// them.
        /// </summary>
        public HistorialPagoViewModel()
        {
            apiService = new ApiService();
            Pagina = 1;
            Registros = 10;
            FechaInicialMaxima = DateTime.MaxValue;
            FechaFinalMinima = DateTime.MinValue;
            NombreBanco = "Filtrar banco";
            // Not awaited, because a constructor cannot await. The filter lists arrive after
            // construction, and bindings pick them up through PropertyChanged.
            CargarDatos();
        }

        /// <summary>
        /// The results are assigned again although each getter already set its own property, so
        /// each list raises PropertyChanged twice.
        /// </summary>
        public async void CargarDatos()
        {
            BancosFilter = await GetBancos();
            EstadoTransaccionesFilter = await GetEstadosTransacciones();
        }
        #endregion

        #region PROPIEDADES
        public event PropertyChangedEventHandler PropertyChanged;

        public string NombreBanco
        {
            set
            {
                if (_NombreBanco != value)
                {
                    _NombreBanco = value;
                }
                // Raised even when the value is unchanged, so re-assigning the same text still
                // refreshes bindings. The other setters below follow the same pattern.
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(NombreBanco)));
            }
            get { return _NombreBanco; }
        }
        public bool SinRegistros
        {
            set
            {
                if (_SinRegistros != value)
                {
                    _SinRegistros = value;
                }
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(SinRegistros)));
            }
            get { return _SinRegistros; }
        }

        public bool Next
        {
            set
            {
                if (_Next != value)
                {
                    _Next = value;
                }
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(Next)));
            }
            get { return _Next; }
        }
        public bool Previous
        {
            set
            {
                if (_Previous != value)
                {
                    _Previous = value;
                }
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(Previous)));
            }
            get { return _Previous; }
        }
        public ObservableCollection<Item> HistorialPagos
        {
            get { return _HistorialPagos; }
            set
            {
                if (_HistorialPagos != value)
                {
                    _HistorialPagos = value;
                }

                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(HistorialPagos)));
            }
        }

        public ObservableCollection<Model.Banco> BancosFilter
        {
            get { return _BancosFilter; }
            set
            {
                if (_BancosFilter != value)
                {
                    _BancosFilter = value;
                }

                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(BancosFilter)));
            }
        }
        public ObservableCollection<EstadoTransaccion> EstadoTransaccionesFilter
        {
            get { return _EstadoTransaccionesFilter; }
            set
            {
                if (_EstadoTransaccionesFilter != value)
                {
                    _EstadoTransaccionesFilter = value;
                }

                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(EstadoTransaccionesFilter)));
            }
        }

        /// <summary>
        /// Each read of the property returns a new RelayCommand wrapping the same method.
        /// </summary>
        public ICommand RefreshListCommand
        {
            get
            {
                return new RelayCommand(Refrescar);
            }
        }

        /// <summary>
        /// GetHistorial is async void, so the refresh returns at its first await and the command
        /// cannot tell when loading ends.
        /// </summary>
        async void Refrescar()
        {
            GetHistorial();
        }

        public string EstadoTransaccionFilter
        {
            set
            {
                if (_EstadoTransaccionFilter != value)
                {
                    _EstadoTransaccionFilter = value;
                }
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(EstadoTransaccionFilter)));
            }
            get { return _EstadoTransaccionFilter; }
        }

        public string BancoFilter
        {
            set
            {
                if (_BancoFilter != value)
                {
                    _BancoFilter = value;
                }
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(BancoFilter)));
            }
            get { return _BancoFilter; }
        }
        public DateTime? FechaInicialFilter
        {
            set
            {
                if (_FechaInicialFilter != value)
                {
                    _FechaInicialFilter = value;
                }
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(FechaInicialFilter)));
            }
            get { return _FechaInicialFilter; }
        }

        public DateTime? FechaFinalFilter
        {
            set
            {
                if (_FechaFinalFilter != value)
                {
                    _FechaFinalFilter = value;
                }
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(FechaFinalFilter)));
            }
            get { return _FechaFinalFilter; }
        }

        public DateTime FechaInicialMaxima
        {
            set
            {
                if (_FechaInicialMaxima != value)
                {
                    _FechaInicialMaxima = value;
                }
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(FechaInicialMaxima)));
            }
            get { return _FechaInicialMaxima; }
        }

        public DateTime FechaFinalMinima
        {
            set
            {
                if (_FechaFinalMinima != value)
                {
                    _FechaFinalMinima = value;
                }
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(FechaFinalMinima)));
            }
            get { return _FechaFinalMinima; }
        }
        public DateTime FechaInicial
        {
            set
            {
                if (_FechaInicial != value)
                {
                    _FechaInicial = value;
                }
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(FechaInicial)));
            }
            get { return _FechaInicial; }
        }
        public short Pagina
        {
            set
            {
                if (_Pagina != value)
                {
                    _Pagina = value;
                }
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(Pagina)));
            }
            get { return _Pagina; }
        }

        public short Registros
        {
            set
            {
                if (_Registros != value)
                {
                    _Registros = value;
                }
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(Registros)));
            }
            get { return _Registros; }
        }

        public bool IsRunning
        {
            set
            {
                if (isRun != value)
                {
                    isRun = value;
                }
                PropertyChanged?.Invoke(
                    this,
                    new PropertyChangedEventArgs(nameof(IsRunning)));
            }
            get { return isRun; }
        }

        #endregion

        #region COMANDOS
        /// <summary>
        /// Like the other commands, a new RelayCommand is returned on every read.
        /// </summary>
        public ICommand PreviousPageCommand
        {
            get
            {
                return new RelayCommand(PreviousPage);
            }
        }

        /// <summary>
        /// Page 1 is the floor, so the command does nothing there. Otherwise it only lowers Pagina
        /// and sets the busy flag, and the records come from the next GetHistorial call.
        /// </summary>
        void PreviousPage()
        {
            if (Pagina == 1) return;
            Pagina -= 1;
            IsRunning = true;
        }
        public ICommand NextPageCommand
        {
            get
            {
                return new RelayCommand(NextPage);
            }
        }
        void NextPage()
        {
            // No upper bound is checked here, so it can move past the last page the service has.
            Pagina += 1;
            IsRunning = true;
        }
        #endregion


        #region MÉTODOS
        /// <summary>
        /// Sets BancosFilter itself and also returns it, so callers that assign the result set the
        /// same collection a second time.
        /// </summary>
        public async Task<ObservableCollection<Model.Banco>> GetBancos()
        {
            List<Model.Banco> lstBancos = new List<Model.Banco>();
            lstBancos = await apiService.GetBancos();
            BancosFilter = new ObservableCollection<Model.Banco>(lstBancos);
            return BancosFilter;
        }

        /// <summary>
        /// The state list is fixed in code rather than fetched. There are five states, and each Key
        /// is sent as cd_EstadoTransaccion when chosen. Nothing is awaited, so the task completes
        /// synchronously.
        /// </summary>
        public async Task<ObservableCollection<Model.EstadoTransaccion>> GetEstadosTransacciones()
        {
            EstadoTransaccionesFilter = new ObservableCollection<EstadoTransaccion>();
            EstadoTransaccionesFilter.Add(new EstadoTransaccion() { Key = "10", Value = "INICIADO" });
            EstadoTransaccionesFilter.Add(new EstadoTransaccion() { Key = "20", Value = "ENVIADO" });
            EstadoTransaccionesFilter.Add(new EstadoTransaccion() { Key = "30", Value = "APROBADO" });
            EstadoTransaccionesFilter.Add(new EstadoTransaccion() { Key = "40", Value = "FALLADO" });
            EstadoTransaccionesFilter.Add(new EstadoTransaccion() { Key = "50", Value = "RECHAZADO" });

            return EstadoTransaccionesFilter;
        }

        public void controlarPaginacion()
        {
        }
        /// <summary>
        /// Runs up to two history queries for the current filters and page, then rebuilds
        /// HistorialPagos from the combined list.
        /// </summary>
        public async void GetHistorial()
        {
            IsRunning = true;

            // An unset date filter is sent as an empty string, not omitted.
            string FechaInicial = "";
            string FechaFinal = "";
            if (FechaInicialFilter.HasValue)
            {
                // The nullable value goes through ToString and Parse under the current culture,
                // then the "s" sortable pattern gives yyyy-MM-ddTHH:mm:ss. A day picked at
                // midnight becomes yyyy-MM-ddT00:00:00.
                FechaInicial = DateTime.Parse(FechaInicialFilter.ToString()).ToString("s");
            }
            if (FechaFinalFilter.HasValue)
            {
                FechaFinal = DateTime.Parse(FechaFinalFilter.ToString()).ToString("s");
            }

            if (ch == null)
            {
                ch = new ConsultaHistorial();
            }
            // Every request carries the same configured credential and contract; only user, bank,
            // transaction state, dates and page come from the screen state.
            ch.PassPOL = AppConfiguration.PASS_POL;
            ch.cd_Banco = BancoFilter;
            ch.cd_Contrato = AppConfiguration.CONTRATO_JALVETEC;
            ch.cd_EstadoTransaccion = EstadoTransaccionFilter;
            ch.cd_Usuario = App.CorreoElectronico;
            ch.dt_Final = FechaFinal;
            ch.dt_Inicial = FechaInicial;
            // The page number and page size are sent as text. With the defaults, page 1 asks for
            // 10 records.
            ch.pageIndex = Pagina.ToString();
            ch.pageSize = Registros.ToString();

            List<Item> lstHistPago = new List<Item>();
            lstHistPago = await apiService.GetHistorialPagos(ch);
            // A new collection replaces the bound one before any items are added, so the view
            // first sees an empty list.
            HistorialPagos = new ObservableCollection<Item>();

            // When a document number is known, the same filters and page are queried again under
            // that identifier. Those results are appended after the email results, so one page can
            // hold up to twice Registros items, and an item returned by both queries appears
            // twice.
            if (!string.IsNullOrEmpty(App.NumeroDocumento))
            {
                // This overwrites cd_Usuario on the shared request. The next call restores the
                // email before its first query.
                ch.cd_Usuario = App.NumeroDocumento;
                List<Item> lstHistPago2 = new List<Item>();
                lstHistPago2 = await apiService.GetHistorialPagos(ch);
                if (lstHistPago2.Any())
                {
                    lstHistPago.AddRange(lstHistPago2);
                }
            }

            if (lstHistPago.Any())
            {
                foreach (var item in lstHistPago)
                {
                    // Items are added one at a time, so the view gets one collection change per
                    // record.
                    HistorialPagos.Add(item);
                }
            }
            else
            {
                // The collection is already empty at this point, so this only swaps in another
                // empty instance and raises PropertyChanged again.
                HistorialPagos = new ObservableCollection<Item>();
            }
            // True only when both queries together returned nothing.
            SinRegistros = !lstHistPago.Any();

            IsRunning = false;
        }
        #endregion
    }
}
