namespace DORDAVIO.Interfaces
{
    /// <summary>
    /// Opens the platform's own page for a recorded video (trimming).
    /// </summary>
    public interface INativePages
    {
        void StartNativePage(string path);
    }
}
