/*
 * Registers the app's value converters under string keys in a resource dictionary, so pages and
 * templates find them by key. Most are DelegateConverter lambdas over the bound value and the
 * converter parameter. Localized text comes from ILocalizationService, resolved on each
 * conversion. The sensor-reading converters either take one reading or pick the newest from a
 * collection, then turn it into text through ReadingText.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Converters;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Xamarin.Forms;
using Device = Pelvario.DeviceInstaller.Core.Entities.Device;

namespace Pelvario.DeviceInstaller.UI.Values
{
    /// <summary>
    /// The value converters the pages and templates read by key (Converter_*).
    /// </summary>
    public class Converters : ResourceDictionary
    {
        public Converters()
        {
            Add("Converter_Negate", new NegateConverter());
            Add("Converter_LocalDate", new LocalDateConverter());
            // A non-string value counts as empty, because `as string` gives null; a bound int 5
            // converts to true.
            Add("Converter_IsNullOrEmpty", new DelegateConverter((v, p) => string.IsNullOrEmpty(v as string)));
            Add("Converter_StringNotEmpty", new DelegateConverter((v, p) => !string.IsNullOrEmpty(v as string)));
            Add("Converter_ToUpper", new DelegateConverter((v, p) => (v as string)?.ToUpper()));
            // An empty or non-string value is replaced by the converter parameter itself,
            // unchanged.
            Add("Converter_NullToPlaceholder", new DelegateConverter((v, p) => string.IsNullOrEmpty(v as string) ? p : v));
            // The parameter is the maximum length as text, e.g. "17".
            Add("Converter_StringEllipsis", new DelegateConverter((v, p) => v is string s && s.Length > int.Parse(p.ToString()) ? s.Substring(0, int.Parse(p.ToString())) + "…" : v));
            // A null or non-enumerable value counts as empty. Only the first element is probed,
            // through a fresh enumerator, so a string "ab" counts as not empty.
            Add("Converter_IsCollectionEmpty", new DelegateConverter((v, p) => !(v is IEnumerable items) || !items.GetEnumerator().MoveNext()));
            Add("Converter_CollectionAny", new DelegateConverter((v, p) => v is IEnumerable items && items.GetEnumerator().MoveNext()));
            Add("Converter_RailCarId", new DelegateConverter((v, p) => string.IsNullOrEmpty(v as string) ? Text("Label_NoRailCarIdSet") : v));
            // The bogie line shows for a BogieIQ placed at a bogie position (not the "wagon" install).
            Add("Converter_DeviceToVisibility", new DelegateConverter((v, p) => v is Device d && d.Model != null && UnitInfo.Models.IsBogieIQ(d.Model)
                && !string.IsNullOrEmpty(d.Location) && d.Location != BIQConfirmationViewModel.LocationConstant));
            // If the lookup of SensorType_{Model} yields null, the raw model name is shown
            // instead. A value that is not a Sensor gives null.
            Add("Converter_SensorType", new DelegateConverter((v, p) => v is Sensor s ? Text($"SensorType_{s.Model}") ?? s.Model : null));
            Add("Converter_LocalizedStringFormat_SensorModel", new DelegateConverter((v, p) => v == null ? null : Text("SensorModel_Format", v)));
            Add("Converter_SensorReadingValue", new DelegateConverter((v, p) => ReadingText(v as SensorReading)));
            Add("Converter_MostRecentSensorReadingValue", new DelegateConverter((v, p) => ReadingText(MostRecent(v))));
            // A DateTime? that has a value boxes as a plain DateTime, so LocalDateConverter's `is
            // DateTime` test matches. With no readings, the null passes through as null.
            Add("Converter_MostRecentSensorReadingDateTime", new DelegateConverter((v, p) => new LocalDateConverter().Convert(MostRecent(v)?.DateUpdated, null, "g", null)));
        }

        /// <summary>
        /// The `?.` makes the result null when Resolve gives no service; callers treat null as "no
        /// text".
        /// </summary>
        private static string Text(string key, params object[] args) => DependencyService.Resolve<ILocalizationService>()?.FormatString(key, args);

        /// <summary>
        /// Orders by DateUpdated, newest first. OrderByDescending is stable, so among readings with
        /// the same time the earlier one in the list wins. A non-enumerable value or an empty
        /// collection gives null.
        /// </summary>
        private static SensorReading MostRecent(object readings) => (readings as IEnumerable<SensorReading>)?.OrderByDescending(r => r.DateUpdated).FirstOrDefault();

        /// <summary>
        /// A reading's text comes from key SensorReading_{type}, with _True/_False for on/off
        /// readings; the value is its format argument. Without a key the value itself is shown.
        /// </summary>
        private static string ReadingText(SensorReading reading)
        {
            if (reading == null) return null;
            // Value is read by reflection on the runtime type, so any reading type with a public
            // Value property works. A type without one yields null.
            var value = reading.GetType().GetProperty("Value")?.GetValue(reading);
            // Example: a reading of a class named TempReading with Value 21.5 gives key
            // "SensorReading_TempReading" and argument 21.5. The same class with Value true gives
            // "SensorReading_TempReading_True".
            var key = $"SensorReading_{reading.GetType().Name}" + (value is bool on ? (on ? "_True" : "_False") : string.Empty);
            return Text(key, value) ?? value?.ToString();
        }
    }
}
