using SyveVik.Devices.Utility.Enumerations;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Enumerations.Default
{
    /// <summary>
    /// Location prefix of a device address. Codes decided for this library: Na 0, Top 1, Bottom 2,
    /// Al 3, Left 4; Default is 254, the "any" value the routing code accepts.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Enumeration))]
    public class Location : Enumeration
    {
        /// <summary>
        /// Na
        /// </summary>
        public static readonly Location Na = new Location("Na", "LOCATION_NA", 0);

        /// <summary>
        /// Top
        /// </summary>
        public static readonly Location Top = new Location("Top", "LOCATION_TOP", 1);

        /// <summary>
        /// Bottom
        /// </summary>
        public static readonly Location Bottom = new Location("Bottom", "LOCATION_BOTTOM", 2);

        /// <summary>
        /// Al
        /// </summary>
        public static readonly Location Al = new Location("Al", "LOCATION_AL", 3);

        /// <summary>
        /// Left
        /// </summary>
        public static readonly Location Left = new Location("Left", "LOCATION_LEFT", 4);

        /// <summary>
        /// Default
        /// </summary>
        public static readonly Location Default = new Location("Default", "LOCATION_DEFAULT", 254);

        /// <summary>
        /// Creates a new instance of <see cref="Location"/>
        /// </summary>
        public Location(string name, string originalName, int id)
            : base(name, originalName, id)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="Location"/>
        /// </summary>
        public Location()
        {
        }

        /// <summary>
        /// Caches the members of the type
        /// </summary>
        static Location()
        {
            CacheTypeMembers<Location>(null);
        }
    }
}
