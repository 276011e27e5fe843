/*
 * Declares a bool check for a URL and a wrapper that returns error text beside an async result.
 */
using System;
using System.Threading.Tasks;

namespace DORDAVIO.Common
{
    public interface IHelperService
    {
        Task<bool> CheckConnection(string url);

        Task<(string Error, T Result)> Execute<T>(Func<Task<T>> action);
    }
}
