/*
 * Local store of Device entities, listed per account id and looked up singly by serial number or
 * by asset id; both save methods return devices.
 */
using System.Collections.Generic;
using Pelvario.DeviceInstaller.Core.Entities;

namespace Pelvario.DeviceInstaller.Services.Data.Local
{
    public interface IDevicesDao
    {
        IEnumerable<Device> LoadDevices(int accountId);
        IEnumerable<Device> SaveDevices(IEnumerable<Device> devices);

        Device LoadDevice(string serialNumber);
        Device LoadDevice(int assetID);
        Device SaveDevice(Device device);
    }
}
