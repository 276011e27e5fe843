using System.Threading.Tasks;

namespace DORDAVIO.Interfaces
{
    /// <summary>
    /// Opens another app by its URI; false when it could not be opened.
    /// </summary>
    public interface IOpenAppService
    {
        Task<bool> Launch(string uri, string phone);
    }
}
