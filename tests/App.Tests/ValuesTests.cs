/*
 * Checks two UI converters. Confidence values map to gauge levels at the given boundaries, and a
 * UTC time is shown as local date text.
 */
using System;
using Pelvario.DeviceInstaller.UI.Converters;
using Pelvario.DeviceInstaller.UI.Values.Enums;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// The rules of the UI values: the confidence gauge's levels (capture asset ID) and the date
    /// text diagnostics log.
    /// </summary>
    public class ValuesTests
    {
        /// <summary>
        /// Null and anything below 0.5 give None. Between 0.5 and 0.7 the cases give Low at 0.5 and
        /// Medium at 0.65, and 0.7 gives High.
        /// </summary>
        [Theory]
        [InlineData(null, ConfidenceLevel.None)]
        [InlineData(0.49f, ConfidenceLevel.None)]
        [InlineData(0.5f, ConfidenceLevel.Low)]
        [InlineData(0.65f, ConfidenceLevel.Medium)]
        [InlineData(0.7f, ConfidenceLevel.High)]
        public void Confidence_maps_to_the_gauge_levels_with_high_from_the_standard_asset_id_threshold(float? confidence, ConfidenceLevel level)
            => Assert.Equal(level, ConfidenceLevelConverter.GetConfidenceLevel(confidence));

        [Fact]
        public void Local_date_takes_the_format_as_a_char_and_leaves_null_empty()
        {
            // A fixed UTC time. The expected text is built with `ToLocalTime`, so the test holds
            // in any time zone.
            var utc = new DateTime(2024, 5, 6, 7, 8, 0, DateTimeKind.Utc);
            // The format is passed as the char 'g' rather than a string.
            Assert.Equal(utc.ToLocalTime().ToString("g"), new LocalDateConverter().Convert(utc, typeof(DateTime), 'g', null));
            // A null value gives null even when a string format is passed.
            Assert.Null(new LocalDateConverter().Convert(null, typeof(string), "g", null));
        }
    }
}
