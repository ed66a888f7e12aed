/*
 * Groups the event, location, property and measurement writers; ConfigureWith accepts an item of
 * any generic type.
 */
namespace SyveVik.Devices.TSeries.Processing {
    public interface ITSeriesPlatformWriter {
        IEventWriter EventWriter { get; }
        ILocationWriter LocationWriter { get; }
        IPropertyWriter PropertyWriter { get; }
        IMeasurementWriter MeasurementWriter { get; }
        void ConfigureWith<T>(T item);
    }
}
