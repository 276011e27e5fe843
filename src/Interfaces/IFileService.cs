namespace DORDAVIO.Interfaces
{
    /// <summary>
    /// Saves an image in a folder of the app and returns its path.
    /// </summary>
    public interface IFileService
    {
        string SavePicture(string name, byte[] data, string folder);
    }
}
