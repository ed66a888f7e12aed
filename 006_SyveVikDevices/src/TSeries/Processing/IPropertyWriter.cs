/*
 * Writes one named string property per call.
 */
namespace SyveVik.Devices.TSeries.Processing {
    public interface IPropertyWriter {
        void WriteProperty(string name, string value);
    }
}
