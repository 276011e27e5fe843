namespace DORDAVIO.Interfaces
{
    /// <summary>
    /// Asks the platform to turn the GPS on; true when it is on.
    /// </summary>
    public interface IPermisoGPS
    {
        bool ActivarGPS();
    }
}
