using System.Threading.Tasks;

namespace DORDAVIO.Interfaces
{
    /// <summary>
    /// Saves a downloaded file on the phone.
    /// </summary>
    public interface ILocalFileProvider
    {
        Task SaveFileToDisk(byte[] data, string fileName);
    }
}
