using System;
using System.Globalization;
using Pelvario.DeviceInstaller.UI.Values.Enums;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Converters
{
    /// <summary>
    /// bool to its negation, both ways.
    /// </summary>
    public class NegateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    /// <summary>
    /// A date (read as UTC unless marked local) to local time, formatted with the parameter
    /// ("g" gives the short date and time); null stays null.
    /// </summary>
    public class LocalDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DateTime date ? date.ToLocalTime().ToString(parameter?.ToString(), culture ?? CultureInfo.CurrentCulture) : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Maps a parser confidence (0 to 1) to the gauge's levels. High starts at 0.7, the confidence
    /// SetAssetIdViewModel takes as a standard asset ID; below 0.5 is None.
    /// </summary>
    public static class ConfidenceLevelConverter
    {
        public static ConfidenceLevel GetConfidenceLevel(float? confidence)
        {
            if (confidence >= 0.7f) return ConfidenceLevel.High;
            if (confidence >= 0.6f) return ConfidenceLevel.Medium;
            if (confidence >= 0.5f) return ConfidenceLevel.Low;
            return ConfidenceLevel.None;
        }
    }

    /// <summary>
    /// A one-way converter made of a function of the value and the converter parameter.
    /// </summary>
    public class DelegateConverter : IValueConverter
    {
        private readonly Func<object, object, object> _convert;

        public DelegateConverter(Func<object, object, object> convert) => _convert = convert;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => _convert(value, parameter);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
