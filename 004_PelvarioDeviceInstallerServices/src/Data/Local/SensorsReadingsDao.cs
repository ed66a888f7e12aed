/*
 * Stores sensor readings in one local SQLite table, each row tagged with the serial number of its
 * sensor. Saving maps each reading to an entity, sets the serial number and inserts it; loading
 * filters by serial number and maps rows back to SensorReading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Core.Models;
using AutoMapper;
using Serilog;
using SQLite;

namespace Pelvario.DeviceInstaller.Services.Data.Local
{
    [Table("SensorReading")]
    internal class SensorReadingEntity : SensorReading.Unknown
    {
        [SQLite.Indexed]
        public string SensorSerialNumber { get; set; }
    }

    internal class SensorsReadingsDao : ISensorsReadingsDao
    {
        private readonly SQLiteConnection _db;
        private readonly IMapper _mapper;

        public SensorsReadingsDao(SQLiteConnection db, IMapper mapper)
        {
            _db = db;
            _mapper = mapper;
        }

        /// <summary>
        /// An iterator: the query runs only when the result is enumerated, and again on each
        /// enumeration.
        /// </summary>
        public IEnumerable<SensorReading> LoadSensorReadings(string sensorSerialNumber)
        {
            var entities = _db.Table<SensorReadingEntity>().Where(x => x.SensorSerialNumber == sensorSerialNumber).ToList();
            foreach (var entity in entities)
            {
                yield return _mapper.Map<SensorReading>(entity);
            }
        }

        /// <summary>
        /// Rows are inserted one at a time; on an exception the rows already inserted stay, but an
        /// empty list is returned.
        /// </summary>
        public IEnumerable<SensorReading> SaveSensorReading(string sensorSerialNumber, IEnumerable<SensorReading> sensorReadings)
        {
            try
            {
                var entities = new List<SensorReading>();
                foreach (var reading in sensorReadings)
                {
                    var sensorReadingEntity = _mapper.Map<SensorReadingEntity>(reading);
                    // The argument's serial number is set after mapping, so it wins over any
                    // mapped value.
                    sensorReadingEntity.SensorSerialNumber = sensorSerialNumber;
                    _db.Insert(sensorReadingEntity);
                    // The returned items are the inserted entity instances.
                    entities.Add(sensorReadingEntity);
                }

                return entities;
            }
            catch(Exception e)
            {
                Log.Error(e, "Error saving sensor reading");
                return new List<SensorReading>();
            }
        }
    }
}
