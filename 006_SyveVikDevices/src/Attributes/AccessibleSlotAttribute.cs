using System;
using SyveVik.Devices.TSeries.Files;

namespace SyveVik.Devices.Attributes
{
    /// <summary>
    /// Marks a <see cref="TSeriesFileSlot"/> with the file type it accepts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AccessibleSlotAttribute : Attribute
    {
        /// <summary>
        /// The file type the slot accepts.
        /// </summary>
        public TSeriesFileType Type { get; }

        /// <summary>
        /// Creates the attribute for <paramref name="type"/>.
        /// </summary>
        public AccessibleSlotAttribute(TSeriesFileType type)
        {
            Type = type;
        }
    }
}
