namespace DORDAVIO.Model
{
    /// <summary>
    /// Status of a payment by its reference; PaymentStatus is text such as "APROBADA".
    /// </summary>
    public class RespuestaPago
    {
        public string PaymentStatus { get; set; }
        public TransaccionPago Transaccion { get; set; }
    }

    public class TransaccionPago
    {
        public string cd_Ticket { get; set; }
        public string ds_ConceptoGeneral { get; set; }
    }
}
