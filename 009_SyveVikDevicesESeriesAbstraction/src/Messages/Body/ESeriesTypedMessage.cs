using System;
using System.Runtime.Serialization;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Body
{
    /// <summary>
    /// A message value with its value type: one type byte, then the value, on the wire.
    /// </summary>
    [DataContract]
    [KnownType(typeof(UnknownName))]
    [KnownType(typeof(InvalidMessageType))]
    public class ESeriesTypedMessage : ESeriesMessage
    {
        /// <summary>
        /// An empty body: the invalid type and no value. A new instance on every access.
        /// </summary>
        public static ESeriesTypedMessage Default => new ESeriesTypedMessage(InvalidMessageType.Default, ESeriesInvalidMessage.Default);

        /// <summary>
        /// Creates an empty body.
        /// </summary>
        public ESeriesTypedMessage() : this(InvalidMessageType.Default, ESeriesInvalidMessage.Default)
        {
        }

        /// <summary>
        /// Creates a body of the value type with code <paramref name="valueType"/>.
        /// </summary>
        public ESeriesTypedMessage(byte valueType, ESeriesMessage message)
        {
            NumericType = valueType;
            Message = message;
        }

        /// <summary>
        /// Creates a body of the value type <paramref name="valueType"/>.
        /// </summary>
        public ESeriesTypedMessage(Enumeration valueType, ESeriesMessage message)
        {
            Type = valueType;
            Message = message;
        }

        /// <summary>
        /// The value type.
        /// </summary>
        [DataMember]
        public Enumeration Type { get; set; }

        /// <summary>
        /// The value type's code; setting it stores an <see cref="UnknownName"/> of that code.
        /// </summary>
        [IgnoreDataMember]
        public byte NumericType
        {
            get => (byte)Type.Id;
            set => Type = UnknownName.FromValue(value);
        }

        /// <summary>
        /// The value.
        /// </summary>
        [DataMember]
        public ESeriesMessage Message { get; set; }

        /// <summary>
        /// The value type as <typeparamref name="T"/>, looked up by its id when it is not one yet.
        /// </summary>
        public T GetType<T>() where T : Enumeration, new() =>
            Type as T ?? Enumeration.FromValue<T>(Type.Id);

        /// <summary>
        /// Replaces the value type by the <typeparamref name="T"/> of the same id; false when there
        /// is none.
        /// </summary>
        public bool TryCastType<T>() where T : Enumeration, new()
        {
            if (Type is T)
                return true;

            try
            {
                Type = Enumeration.FromValue<T>(Type.Id);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A copy with a copy of the value; the value type is shared.
        /// </summary>
        public override object Clone() => new ESeriesTypedMessage(Type, (ESeriesMessage)Message?.Clone());
    }
}
