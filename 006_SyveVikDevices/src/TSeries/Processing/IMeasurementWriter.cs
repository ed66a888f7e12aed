/*
 * Records measurements with units, singly or in batches; UseModule takes a device module.
 */
using System;

namespace SyveVik.Devices.TSeries.Processing {
    public interface IMeasurementWriter {
        void UseModule(TSeriesDeviceModule module);
        /// <summary>
        /// An omitted timestamp arrives as DateTime.MinValue.
        /// </summary>
        void AddMeasurement(string phenomenon, string units, string value, DateTime timestamp = default(DateTime));
        void AddMeasurements((string phenomenon, string units, string value, DateTime timestamp)[] measurements);
        /// <summary>
        /// One phenomenon and unit apply to every reading in the batch.
        /// </summary>
        void AddMeasurements(string phenomenon, string units, (string value, DateTime timestamp)[] readings);
    }
}
