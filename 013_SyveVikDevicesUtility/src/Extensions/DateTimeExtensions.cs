/*
 * Truncates a DateTime down to the start of its day, hour, minute, second or millisecond by
 * removing the remainder of its tick count, keeping the Kind.
 */
using System;

namespace SyveVik.Devices.Utility.Extensions
{
    public static class DateTimeExtensions
    {
        private static DateTime ToThe(this DateTime dateTime, long ticks)
        {
            var currentTicks = dateTime.Ticks;
            // Ticks count from DateTime.MinValue, so the remainder is the part below the unit; for
            // example, 10:37:52.5 with TicksPerMinute leaves 52.5 s to cut, giving 10:37:00.
            var howMuchToCut = currentTicks % ticks;

            return dateTime.AddTicks(-howMuchToCut); //Addition of negative values == subtraction
        }

        public static DateTime ToTheDay(this DateTime dateTime)
        {
            return ToThe(dateTime, TimeSpan.TicksPerDay);
        }

        public static DateTime ToTheHour(this DateTime dateTime)
        {
            return ToThe(dateTime, TimeSpan.TicksPerHour);
        }

        public static DateTime ToTheMillisecond(this DateTime dateTime)
        {
            return ToThe(dateTime, TimeSpan.TicksPerMillisecond);
        }

        public static DateTime ToTheMinute(this DateTime dateTime)
        {
            return ToThe(dateTime, TimeSpan.TicksPerMinute);
        }

        public static DateTime ToTheSecond(this DateTime dateTime)
        {
            return ToThe(dateTime, TimeSpan.TicksPerSecond);
        }
    }
}
