/*
 * Exposes a device file's whole contents as a raw byte array.
 */
namespace SyveVik.Devices.TSeries.Files {
    public interface ITSeriesFile {
        byte [] RawData { get; }
    }
}
