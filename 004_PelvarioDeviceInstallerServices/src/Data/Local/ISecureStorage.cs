/*
 * Async string store keyed by name, where AuthService keeps each account's tokens.
 */
using System.Threading.Tasks;

namespace Pelvario.DeviceInstaller.Services.Data.Local
{
    public interface ISecureStorage
    {
        Task<string> GetAsync(string key);
        void Remove(string key);
        void RemoveAll();
        Task SetAsync(string key, string value);
    }
}
