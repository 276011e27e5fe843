/*
 * Confirms a payment by its reference as soon as the view model is created and exposes the
 * gateway's answer as RespuestaConfirmacionPago for binding.
 */
using DORDAVIO.Model;
using DORDAVIO.Services;
using System;
using System.ComponentModel;
using System.Net.Http;

namespace DORDAVIO.ViewModel
{
    public class ResumenDePagoViewModel : INotifyPropertyChanged
        {
        ApiService apiservice;
        /// <summary>
        /// Public field: writing it directly skips the PropertyChanged notification that the
        /// property setter raises.
        /// </summary>
        public RespuestaConfirmacionPago _RespuestaConfirmacionPago;
        public event PropertyChangedEventHandler PropertyChanged;
        

        public  ResumenDePagoViewModel(String referenciaPago)
        {
            apiservice = new ApiService();

            // Not awaited; the constructor returns first, and RespuestaConfirmacionPago stays null
            // until the service replies.
            ConfirmarPago(referenciaPago);
        }

        public RespuestaConfirmacionPago RespuestaConfirmacionPago
        {
            get
            {
                return _RespuestaConfirmacionPago;
            }
            set
            {
                if (_RespuestaConfirmacionPago != value)
                    _RespuestaConfirmacionPago = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RespuestaConfirmacionPago)));
            }
        }

        public async void ConfirmarPago(String referenciaPago)
        {
            // The request carries the reference as idTransaccion plus fixed gateway credentials.
            var OConfirmarPagoReq = new ConfirmarPagoRequest
            {
                idTransaccion = referenciaPago,
                User = "Gateway",
                Pass = "YOUR_GATEWAY_PASSWORD"
            };

            RespuestaConfirmacionPago = await apiservice.ConfirmarPago(OConfirmarPagoReq);

        }
    }
}
