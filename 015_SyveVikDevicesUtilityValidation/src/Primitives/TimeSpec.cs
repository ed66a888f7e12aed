/*
 * Exact-match specifications for DateTime, DateTimeOffset and TimeSpan. Each compares an item with
 * one stored value through that type's Equals.
 */
using System;

namespace SyveVik.Devices.Utility.Validation.Primitives
{
    public struct DateTimeSpecification
        : ISpecification<DateTime>
    {
        private readonly DateTime _value;
        public DateTimeSpecification(DateTime value) => _value = value;
        /// <summary>
        /// DateTime.Equals compares ticks only, so a Utc value and a Local value with the same
        /// ticks match even though their Kind differs.
        /// </summary>
        public bool Matches(DateTime item) => item.Equals(_value);
    }

    public struct DateTimeOffsetSpecification
        : ISpecification<DateTimeOffset>
    {
        private readonly DateTimeOffset _value;
        public DateTimeOffsetSpecification(DateTimeOffset value) => _value = value;
        /// <summary>
        /// DateTimeOffset.Equals compares the UTC instant, so 12:00 +02:00 matches 10:00 +00:00.
        /// </summary>
        public bool Matches(DateTimeOffset item) => item.Equals(_value);
    }

    public class TimeSpanSpecification
        : Specification<TimeSpan>
    {
        private readonly TimeSpan _value;
        protected TimeSpanSpecification(TimeSpan value) => _value = value;
        public override bool Matches(TimeSpan item) => item.Equals(_value);
    }
}
