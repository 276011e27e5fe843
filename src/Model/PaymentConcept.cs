/*
 * One described line of a payment, with its amount as a double.
 */
namespace DORDAVIO.Model
{
    public class PaymentConcept
    {
        public string Description { get; set; }
        public double Value { get; set; }
    }
}
