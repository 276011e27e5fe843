/*
 * Drives a payment screen. On construction it loads the person-type and bank picker lists and,
 * when given a payment path, fetches that payment and flattens it into a PagoToXaml for binding.
 * The user's bank and person-type choices then feed PagarPSE, which checks them, sends a
 * start-payment request through ApiService, and either navigates to "BancoPage" with the response
 * or shows a failure message. IsRunning is raised both while the data loads and while the payment
 * starts, so the view can show progress.
 */
using DORDAVIO.Clases;
using DORDAVIO.Interfaces;
using DORDAVIO.Model;
using DORDAVIO.Services;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace DORDAVIO.ViewModel
{
    public class ProcesoDePagoViewModel : INotifyPropertyChanged
    {
        #region Miembros de datos
        public ApiService apiService;
        public NavigationService navigationService;
        public MessagingService messagingService;
        #endregion

        #region Inicializacion de datos
        /// <summary>
        /// The payment path goes to InicializarDatosAsync, which is started without being awaited.
        /// The constructor therefore returns before the lists and the payment arrive, and they
        /// reach the view later through PropertyChanged.
        /// </summary>
        public ProcesoDePagoViewModel(string objetoPago)
        {
            this.apiService = new ApiService();
            this.navigationService = new NavigationService();
            this.messagingService = new MessagingService();
            
            InicializarDatosAsync(objetoPago);
        }
        #endregion

        #region Property Changed
        public event PropertyChangedEventHandler PropertyChanged;

        private ObservableCollection<TipoPersona> _TipoPersonas;
        private ObservableCollection<Banco> _Bancos;
        private TipoPersona _TipoPersona;
        private Banco _Banco;

        private PagoToXaml _pago;

        public ObservableCollection<TipoPersona> TipoPersonas
        {
            get => _TipoPersonas;
            set
            {
                // The equality test only guards the store. The notification below fires on every
                // set, even when the same value is assigned again, and every setter in this class
                // follows this pattern.
                if (_TipoPersonas != value)
                {
                    _TipoPersonas = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TipoPersonas"));
            }
        }

        public ObservableCollection<Banco> Bancos
        {
            get => _Bancos;
            set
            {
                if (_Bancos != value)
                {
                    _Bancos = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Bancos"));
            }
        }

        public TipoPersona TipoPersona
        {
            get => _TipoPersona;
            set
            {
                if (_TipoPersona != value)
                {
                    _TipoPersona = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TipoPersona"));
            }
        }

        public Banco Banco
        {
            get => _Banco;
            set
            {
                if (_Banco != value)
                {
                    _Banco = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Banco"));
            }
        }

        private bool isRun;
        public bool IsRunning
        {
            get { return this.isRun; }
            set
            {
                if (this.isRun != value)
                {
                    this.isRun = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsRunning"));
            }
        }

        public PagoToXaml pago
        {
            get => _pago;
            set
            {
                if (_pago != value)
                {
                    _pago = value;
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("pago"));
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// A new RelayCommand is built each time the property is read. It has no can-execute check,
        /// so all validation happens inside PagarPSE.
        /// </summary>
        public ICommand PagarPSECommand { get { return new RelayCommand(PagarPSE); } }

        
        private async void PagarPSE()
        {
            // With booleans, & gives the same result as &&. This branch catches the case where
            // neither picker has a choice, so one alert names both missing fields before the
            // single-field checks run.
            if (Banco == null & TipoPersona == null)
            {
                DependencyService.Get<IMessage>().ShortAlert($"Es necesario seleccionar el banco y el tipo de persona.");
                return;
            }

            if (Banco == null)
            {
                DependencyService.Get<IMessage>().ShortAlert($"Es necesario seleccionar el banco.");
                return;
            }

            if (TipoPersona == null)
            {
                DependencyService.Get<IMessage>().LongAlert($"Es necesario seleccionar tipo de persona.");
                return;
            }



            // IsRunning is cleared on both branches below.
            IsRunning = true;
            // The bank code is parsed with int.Parse, so it must be numeric text: "1022" becomes
            // 1022, and any other text throws before the request is sent. The person type is sent
            // as the string form of its Value.
            PagoRequest pagoRequest = new PagoRequest()
            {
                Contrato = AppConfiguration.CONTRATO_JALVETEC,
                Gateway = "PSE",
                // Without a loaded payment (no path, or its loading failed) no reference is sent,
                // and the start is refused below.
                ReferenciaPago = this.pago?.ReferenciaPago,
                datosAdicionales = new DatosAdicionales()
                {
                    CodigoBancoSeleccionado = int.Parse(this.Banco.financialInstitutionCode),
                    NombreBancoSeleccionado = this.Banco.financialInstitutionName,
                    TipoPersonaSeleccionado = this.TipoPersona.Value.ToString()
                }
            };

            PagoResponse pagoResponse = await this.apiService.IniciarPago(pagoRequest);


            // Only BankUrl decides the outcome. A non-null URL counts as a created transaction,
            // and no other field of the response is inspected.
            if (pagoResponse.BankUrl != null)
            {
                IsRunning = false;
                // The whole response, not just the URL, is passed as the navigation parameter.
                await this.navigationService.NavigateParameter("BancoPage", pagoResponse);
            }
            else
            {
                IsRunning = false;
                await this.messagingService.ShowMessage("Información", $"No se pudo crear la transacción, por favor intente más tarde o comuníquese con la empresa al la linea 116 o al correo electrónico cliente@servicios.example.");
                return;
            }
        }


        #endregion


        #region Metodo Inicializaciones

        /// <summary>
        /// Fills both pickers, then, when a payment path is given, fetches and flattens that
        /// payment for binding. A failure leaves the lists partly filled and shows its error.
        /// </summary>
        public async void InicializarDatosAsync( string respuesta) 
        {
            try
            {
                IsRunning = true;
                // The pickers get new empty collections first, so a reload starts from empty. Each
                // later Add reaches the view through the ObservableCollection's own change events.
                TipoPersonas = new ObservableCollection<TipoPersona>();
                Bancos = new ObservableCollection<Banco>();

                List<TipoPersona> Personas = new List<TipoPersona>();
                List<Banco> bancos = new List<Banco>();

                List<object> ListaPSE = await this.apiService.GetDatosInicialesPSE();

                // An empty result leaves both pickers empty but still goes on to load the payment.
                if (ListaPSE.Count != 0)
                {
                    // The service returns a mixed list of objects, and the two typed lists are
                    // picked out by their runtime type. Find returns the first match or null, and
                    // a null list makes the foreach below throw into the catch.
                    Personas = (List<TipoPersona>)ListaPSE.Find(x => x is List<TipoPersona>);
                    bancos = (List<Banco>)ListaPSE.Find(x => x is List<Banco>);

                    foreach (TipoPersona item in Personas)
                    {
                        TipoPersonas.Add(item);
                    }

                    foreach (Banco item in bancos)
                    {
                        Bancos.Add(item);
                    }
                }




                if (!string.IsNullOrEmpty(respuesta))
                {
                    // The reference is the second-to-last path segment, so a trailing slash is
                    // expected: "pagos/ABC/" splits into "pagos", "ABC" and "" and yields "ABC". A
                    // path with no slash gives index -1 and throws into the catch.
                    string[] split = respuesta.Split('/');
                    string s = split[split.Length - 2];
                    // Stored on App before the fetch, so it stays set even if loading the payment
                    // then fails.
                    App.ReferenciaPago = s;

                    Pago pago  = await this.apiService.ObtenerInformacionPago(s);



                    // Header fields come from InformacionPago and totals from DetallePago. The
                    // detail-level IVA goes to IVADetallePago so that IVA can hold the first
                    // concept line's value. Only that first line of DetallesConceptoPago is shown,
                    // and an empty list makes First throw into the catch.
                    this.pago = new PagoToXaml()
                    {
                        NombreCompleto = pago.InformacionPago.NombreCompleto,
                        TipoIdentificacion = pago.InformacionPago.TipoIdentificacion,
                        NumeroIdentificacion = pago.InformacionPago.NumeroIdentificacion,
                        Usuario = pago.InformacionPago.Usuario,
                        Correo = pago.InformacionPago.Correo,
                        DireccionIP = pago.InformacionPago.DireccionIP,
                        EstadoPago = pago.InformacionPago.EstadoPago,
                        Finalizado = pago.InformacionPago.Finalizado,

                        ValorNeto = pago.DetallePago.ValorNeto,
                        IVADetallePago = pago.DetallePago.IVA,
                        TotalPagar = pago.DetallePago.TotalPagar,
                        ValorNetoFormato = pago.DetallePago.ValorNetoFormato,
                        IVAFormatoDetallePago = pago.DetallePago.IVAFormato,
                        TotalPagarFormato = pago.DetallePago.TotalPagarFormato,
                        ConceptoGeneral = pago.DetallePago.ConceptoGeneral,
                        ReferenciaPago = pago.DetallePago.ReferenciaPago,


                        ValorTotal = pago.DetallePago.DetallesConceptoPago.First().ValorTotal,
                        IVA = pago.DetallePago.DetallesConceptoPago.First().IVA,
                        ValorTotalFormato = pago.DetallePago.DetallesConceptoPago.First().ValorTotalFormato,
                        IVAFormato = pago.DetallePago.DetallesConceptoPago.First().IVAFormato,
                        Concepto = pago.DetallePago.DetallesConceptoPago.First().Concepto
                    };
                }

                IsRunning = false;
            }
            catch (Exception ex)
            {
                IsRunning = false;
                // The raw exception message is shown, so a failure in the service call, the list
                // lookup, the split or First each appears with its own text.
                await this.messagingService.ShowMessage("Error", ex.Message);
            }
        }

        #endregion
    }
}
