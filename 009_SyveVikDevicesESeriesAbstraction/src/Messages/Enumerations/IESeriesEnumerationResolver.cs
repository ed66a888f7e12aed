using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations
{
    /// <summary>
    /// Turns enumeration names (CMsg, JSON) and codes (frames) into enumeration values.
    /// </summary>
    public interface IESeriesEnumerationResolver
    {
        /// <summary>
        /// Lookups by name.
        /// </summary>
        IEnumerationNameResolver NameResolver { get; }

        /// <summary>
        /// Lookups by code.
        /// </summary>
        IEnumerationNumeralResolver NumeralResolver { get; }
    }

    /// <summary>
    /// Enumeration values by name; null when the name is not known.
    /// </summary>
    public interface IEnumerationNameResolver
    {
        /// <summary>Location prefix by name.</summary>
        Enumeration GetLocationPrefix(string name);
        /// <summary>Component by name.</summary>
        Enumeration GetComponent(string name);
        /// <summary>Interface by name.</summary>
        Enumeration GetInterface(string name);
        /// <summary>Class of <paramref name="iface"/> by name.</summary>
        Enumeration GetClass(Enumeration iface, string name);
        /// <summary>Message type by name.</summary>
        Enumeration GetMessageType(string name);
        /// <summary>Map key by name.</summary>
        Enumeration GetMapKey(string name);
        /// <summary>Message value type by name.</summary>
        Enumeration GetMessageValueType(string name);
    }

    /// <summary>
    /// Enumeration values by code.
    /// </summary>
    public interface IEnumerationNumeralResolver
    {
        /// <summary>Location prefix by code.</summary>
        Enumeration GetLocationPrefix(int id);
        /// <summary>Component by code.</summary>
        Enumeration GetComponent(int id);
        /// <summary>Interface by code.</summary>
        Enumeration GetInterface(int id);
        /// <summary>Class of <paramref name="iface"/> by code; null when the interface has none.</summary>
        Enumeration GetClass(Enumeration iface, int id);
        /// <summary>Message type by code.</summary>
        Enumeration GetMessageType(int id);
        /// <summary>Map key by code.</summary>
        Enumeration GetMapKey(int id);
        /// <summary>Message value type by code.</summary>
        Enumeration GetMessageValueType(int id);
    }
}
