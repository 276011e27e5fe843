namespace DORDAVIO.Model
{
    /// <summary>
    /// Claim type; the app only keeps the list, it reads none of its fields.
    /// </summary>
    public class TipoReclamo
    {
    }
}
