namespace DORDAVIO.Model
{
    /// <summary>
    /// Gateway page where a registered payment is made; its second-to-last segment is the payment reference.
    /// </summary>
    public class UrlPago
    {
        public string url { get; set; }
    }
}
