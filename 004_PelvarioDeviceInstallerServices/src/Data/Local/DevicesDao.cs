/*
 * Stores devices in the local SQLite "Device" table keyed by serial number, with indexes on
 * account, asset name and asset id for the look-ups. Devices can be loaded by serial number, by
 * asset id or as all devices of one account. Saving upserts each device by serial number inside a
 * lock on the shared connection, mapping onto a new or the loaded entity.
 */
using System.Collections.Generic;
using System.Linq;
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Services;
using AutoMapper;
using SQLite;

namespace Pelvario.DeviceInstaller.Services.Data.Local
{
    [SQLite.Table("Device")]
    internal class DeviceEntity : Device
    {
        /// <summary>
        /// Serial number is the primary key, so GetDevice's Find by key and the upsert go by it.
        /// </summary>
        [SQLite.PrimaryKey]
        public override string SerialNumber
        {
            get => base.SerialNumber;
            set => base.SerialNumber = value;
        }

        /// <summary>
        /// Indexed for LoadDevices' filter by account.
        /// </summary>
        [SQLite.Indexed]
        public override int AccountId
        {
            get => base.AccountId;
            set => base.AccountId = value;
        }

        [SQLite.Indexed]
        public override string AssetName 
        { 
            get => base.AssetName; 
            set => base.AssetName = value; 
        }

        [SQLite.Indexed]
        public override int AssetId
        {
            get => base.AssetId;
            set => base.AssetId = value;
        }
    }

    public class DevicesDao : IDevicesDao
    {
        private readonly SQLiteConnection _db;
        private readonly IMapper _mapper;

        public DevicesDao(SQLiteConnection db, IMapper mapper)
        {
            _db = db;
            _mapper = mapper;
        }

        public Device LoadDevice(string serialNumber)
        {
            // A predicate Find returns the first matching row or null.
            var entity = _db.Find<DeviceEntity>(d => d.SerialNumber == serialNumber);
            return entity;
        }

        public Device LoadDevice(int assetID)
        {
            // The schema does not make asset ids unique; the first matching row is returned, or
            // null.
            var entity = _db.Find<DeviceEntity>(d => d.AssetId == assetID);
            return entity;
        }

        public IEnumerable<Device> LoadDevices(int accountId)
        {
            // Filtered in SQL and read into a list.
            var entity = _db.Table<DeviceEntity>().Where(x => x.AccountId == accountId).ToList();// select query
            return entity;
        }

        public Device SaveDevice(Device device)
        {
            var entity = InsertOrUpdate(device);
            return entity;
        }

        /// <summary>
        /// Each device is saved on its own, with no surrounding transaction, so an exception
        /// partway leaves the earlier ones saved.
        /// </summary>
        public IEnumerable<Device> SaveDevices(IEnumerable<Device> devices)
        {
            var entities = new List<DeviceEntity>();

            foreach (var device in devices)
            {
                entities.Add(InsertOrUpdate(device));
            }

            return entities;
        }

        internal DeviceEntity GetDevice(string serialNumber)
        {
            return _db.Find<DeviceEntity>(serialNumber);
        }

        internal DeviceEntity InsertOrUpdate(Device device)
        {
            // Page loads save on worker threads over the one connection: the look-up and the
            // insert must not interleave, or both insert the same serial number.
            lock (_db)
            {
                var entity = GetDevice(device.SerialNumber);
                if (entity == null)
                {
                    // A new entity is built from the device alone.
                    entity = _mapper.Map<DeviceEntity>(device);
                    _db.Insert(entity);
                }
                else
                {
                    // Maps onto the stored row, so columns the mapper does not copy keep their
                    // stored values.
                    entity = _mapper.Map<Device, DeviceEntity>(device, entity);
                    _db.Update(entity);
                }

                return entity;
            }
        }
    }
}
