/*
 * Flushes into a given writer; because of contravariance, an IWriter<Base> can stand in for an
 * IWriter<Derived>.
 */
namespace SyveVik.Devices.TSeries.Processing {
    public interface IWriter<in TWriter> {
        void Flush(TWriter writer);
    }
}
