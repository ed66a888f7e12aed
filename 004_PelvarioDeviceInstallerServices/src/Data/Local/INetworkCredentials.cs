/*
 * Read-only network id, which may be absent, and a join key.
 */
namespace Pelvario.DeviceInstaller.Services.Data.Local
{
    public interface INetworkCredentials
    {
        int? NetworkId { get; }
        string JoinKey { get; }
    }
}
