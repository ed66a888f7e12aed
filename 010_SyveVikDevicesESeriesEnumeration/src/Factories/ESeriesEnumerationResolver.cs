using System.Linq;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Enumerations.Default.Factories
{
    /// <summary>
    /// Resolves the default enumerations (<see cref="Location"/>, <see cref="Component"/>,
    /// <see cref="Interface"/>, <see cref="Class"/>, <see cref="MessageType"/>,
    /// <see cref="MessageMapKey"/>, <see cref="MessageValueType"/>) by name and by code, giving
    /// their shared static values. A name not known gives null; a code not known gives an
    /// <see cref="UnknownName"/> of that code, except for classes, which give null.
    /// </summary>
    public class ESeriesEnumerationResolver : IESeriesEnumerationResolver, IEnumerationNameResolver, IEnumerationNumeralResolver
    {
        /// <summary>
        /// A shared instance; the resolver has no state.
        /// </summary>
        public static ESeriesEnumerationResolver Default { get; } = new ESeriesEnumerationResolver();

        /// <inheritdoc />
        public IEnumerationNameResolver NameResolver => this;

        /// <inheritdoc />
        public IEnumerationNumeralResolver NumeralResolver => this;

        #region By name

        /// <inheritdoc />
        public Enumeration GetLocationPrefix(string name) => Enumeration.FromName<Location>(name);

        /// <inheritdoc />
        public Enumeration GetComponent(string name) => Enumeration.FromName<Component>(name);

        /// <inheritdoc />
        public Enumeration GetInterface(string name) => Enumeration.FromName<Interface>(name);

        /// <inheritdoc />
        public Enumeration GetClass(Enumeration iface, string name) =>
            (iface as Interface)?.GetAssociatedClasses().FirstOrDefault(c => c.Name == name);

        /// <inheritdoc />
        public Enumeration GetMessageType(string name) => Enumeration.FromName<MessageType>(name);

        /// <inheritdoc />
        public Enumeration GetMapKey(string name) => Enumeration.FromName<MessageMapKey>(name);

        /// <inheritdoc />
        public Enumeration GetMessageValueType(string name) => Enumeration.FromName<MessageValueType>(name);

        #endregion

        #region By code

        /// <inheritdoc />
        public Enumeration GetLocationPrefix(int id) => FromValue<Location>(id);

        /// <inheritdoc />
        public Enumeration GetComponent(int id) => FromValue<Component>(id);

        /// <inheritdoc />
        public Enumeration GetInterface(int id) => FromValue<Interface>(id);

        /// <inheritdoc />
        public Enumeration GetClass(Enumeration iface, int id) =>
            iface is Interface known && known.TryGetClass(id, out var cls) ? cls : null;

        /// <inheritdoc />
        public Enumeration GetMessageType(int id) => FromValue<MessageType>(id);

        /// <inheritdoc />
        public Enumeration GetMapKey(int id) => FromValue<MessageMapKey>(id);

        /// <inheritdoc />
        public Enumeration GetMessageValueType(int id) => FromValue<MessageValueType>(id);

        private static Enumeration FromValue<T>(int id) where T : Enumeration, new()
        {
            try
            {
                return Enumeration.FromValue<T>(id);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                return UnknownName.FromValue(id);
            }
        }

        #endregion
    }
}
