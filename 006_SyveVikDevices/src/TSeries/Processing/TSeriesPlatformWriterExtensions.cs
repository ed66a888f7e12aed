/*
 * Extension methods that tag what an ITSeriesPlatformWriter is emitting, by writing an event name,
 * an "ErrorCode" or "Result" property, a message date or a latitude/longitude pair through the
 * writer's EventWriter, PropertyWriter and LocationWriter. Several can be called on the same
 * writer, since AsModuleResponse and AsTimestamped write no event name of their own.
 */
using System;

namespace SyveVik.Devices.TSeries.Processing
{
    public static class TSeriesPlatformWriterExtensions
    {
        public static void AsModuleError(this ITSeriesPlatformWriter writer, string errorCode)
        {
            writer.EventWriter.WriteEventName("Module Error");
            writer.PropertyWriter.WriteProperty("ErrorCode", errorCode);
        }

        public static void AsModuleDiagnostic(this ITSeriesPlatformWriter writer)
        {
            writer.EventWriter.WriteEventName("Module Diagnostic");
        }

        public static void AsModuleResponse(this ITSeriesPlatformWriter writer, string response)
        {
            writer.PropertyWriter.WriteProperty("Result", response);
        }

        /// <summary>
        /// When no timestamp is given, default(DateTime), which is DateTime.MinValue, is passed to
        /// WriteMessageDate unchanged, and AsLocation does the same.
        /// </summary>
        public static void AsTimestamped(this ITSeriesPlatformWriter writer, DateTime timestamp = default(DateTime))
        {
            writer.EventWriter.WriteMessageDate(timestamp);
        }

        public static void AsLocation(this ITSeriesPlatformWriter writer, double latitude, double longitude, DateTime timestamp = default(DateTime))
        {
            writer.EventWriter.WriteEventName("Location");
            writer.EventWriter.WriteMessageDate(timestamp);
            writer.LocationWriter.WriteLocation(latitude, longitude);
        }
    }
}
