using System;
using SyveVik.Devices.TSeries;

namespace SyveVik.Devices.Attributes
{
    /// <summary>
    /// Marks an enum member, such as a <see cref="TSeriesDeviceModule"/>, with the terminal models
    /// it is valid for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ValidForDeviceModelAttribute : Attribute
    {
        /// <summary>
        /// The models, OR-ed together.
        /// </summary>
        public IonxTerminalModel Models { get; }

        /// <summary>
        /// Creates the attribute for <paramref name="models"/>.
        /// </summary>
        public ValidForDeviceModelAttribute(IonxTerminalModel models)
        {
            Models = models;
        }
    }
}
