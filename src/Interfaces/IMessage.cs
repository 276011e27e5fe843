namespace DORDAVIO.Interfaces
{
    /// <summary>
    /// Toast messages of the platform.
    /// </summary>
    public interface IMessage
    {
        void LongAlert(string message);

        void ShortAlert(string message);
    }
}
