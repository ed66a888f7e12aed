/*
 * Thin wrapper that forwards key-value reads, writes and removals to Xamarin.Essentials secure
 * storage.
 */
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services.Data.Local;

namespace Pelvario.DeviceInstaller.UI.Services
{
    public class SecureStorage : ISecureStorage
    {
        public Task<string> GetAsync(string key)
        {
            return Xamarin.Essentials.SecureStorage.GetAsync(key);
        }

        public void Remove(string key)
        {
            Xamarin.Essentials.SecureStorage.Remove(key);
        }

        public void RemoveAll()
        {
            Xamarin.Essentials.SecureStorage.RemoveAll();
        }

        public Task SetAsync(string key, string value)
        {
            // A null value is stored as an empty string, so it reads back as empty rather than as
            // absent.
            return Xamarin.Essentials.SecureStorage.SetAsync(key, value ?? string.Empty);
        }
    }
}
