using SyveVik.Devices.Utility.Enumerations;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Enumerations.Default
{
    /// <summary>
    /// Component of a device address. Commodity is 52 (the code the sensor set-up keeps);
    /// the others are decided for this library; Default is 254, the "any" value. It declares no
    /// member named like a <see cref="Location"/> member, as callers import both statically.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Enumeration))]
    public class Component : Enumeration
    {
        /// <summary>
        /// Hatch
        /// </summary>
        public static readonly Component Hatch = new Component("Hatch", "COMPONENT_HATCH", 1);

        /// <summary>
        /// OutletGate
        /// </summary>
        public static readonly Component OutletGate = new Component("OutletGate", "COMPONENT_OUTLET_GATE", 2);

        /// <summary>
        /// Manway
        /// </summary>
        public static readonly Component Manway = new Component("Manway", "COMPONENT_MANWAY", 3);

        /// <summary>
        /// SideFrame
        /// </summary>
        public static readonly Component SideFrame = new Component("SideFrame", "COMPONENT_SIDE_FRAME", 4);

        /// <summary>
        /// Commodity
        /// </summary>
        public static readonly Component Commodity = new Component("Commodity", "COMPONENT_COMMODITY", 52);

        /// <summary>
        /// Default
        /// </summary>
        public static readonly Component Default = new Component("Default", "COMPONENT_DEFAULT", 254);

        /// <summary>
        /// Creates a new instance of <see cref="Component"/>
        /// </summary>
        public Component(string name, string originalName, int id)
            : base(name, originalName, id)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="Component"/>
        /// </summary>
        public Component()
        {
        }

        /// <summary>
        /// Caches the members of the type
        /// </summary>
        static Component()
        {
            CacheTypeMembers<Component>(null);
        }
    }
}
