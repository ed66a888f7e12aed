/*
 * Pairs a key enumeration with a typed message, copying Type and Message from the value it is
 * built from. The key can be given as a ushort, which is wrapped through UnknownName, or as an
 * Enumeration. TryCastMapKey can later replace such a wrapper with a typed key looked up by Id.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.Utility.Enumerations;
using Newtonsoft.Json;
using System;
using System.Composition;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x0D)]
    public class ESeriesMap : ESeriesTypedMessage
    {
        [DataMember]
        public Enumeration Key { get; set; }

        [IgnoreDataMember, JsonIgnore]
        public ushort NumericKey
        {
            get => (ushort) Key.Id;
            set => Key = UnknownName.FromValue(value);
        }

        public ESeriesMap() : base(InvalidMessageType.Default, ESeriesInvalidMessage.Default) 
        {
            Key = UnknownName.FromZero;
        }

        public ESeriesMap(ushort key, ESeriesTypedMessage value)
        {
            NumericKey = key;
            // Copies the Type and Message references from value. The value object itself is not kept.
            Type = value.Type;
            Message = value.Message;
        }

        public ESeriesMap(Enumeration key, ESeriesTypedMessage value)
        {
            Key = key;
            Type = value.Type;
            Message = value.Message;
        }

        public TMessageMapKey GetKey<TMessageMapKey>() where TMessageMapKey : Enumeration, new() =>
            Key as TMessageMapKey ?? Enumeration.FromValue<TMessageMapKey>(Key.Id);

        public void SetKey<TMessageMapKey>(TMessageMapKey mapKey) where TMessageMapKey : Enumeration, new() =>
            Key = mapKey;

        /// <summary>
        /// Returns true at once if Key already is a TMessageMapKey. Otherwise it looks one up by
        /// Id, swallows any lookup exception and replaces Key when a value is found. It then
        /// returns whether Key equals that value; after a failed lookup, Key is kept and compared
        /// with null.
        /// </summary>
        public bool TryCastMapKey<TMessageMapKey>() where TMessageMapKey : Enumeration, new()
        {
            if (Key is TMessageMapKey messageMapKey)
                return true;

            TMessageMapKey messageFromSpec = default;

            try
            {
                messageFromSpec = Enumeration.FromValue<TMessageMapKey>(Key.Id);
            }
            catch (Exception)
            {
                /* This case is expected */
            }

            if (messageFromSpec != null)
            {
                Key = messageFromSpec;
            }

            return Key == messageFromSpec;
        }

        public override object Clone()
        {
            // The result of base.Clone() is cast to ESeriesTypedMessage; the new map takes its
            // Type and Message and keeps the same Key reference.
            return new ESeriesMap(Key, (ESeriesTypedMessage)base.Clone());
        }

        public override string ToString()
        {
            // A key named "unknown" prints its number instead, so Id 7 gives "(7, text of
            // Message)" through the tuple's ToString.
            var keyName = Key.Name == "unknown" ? NumericKey.ToString() : Key.Name;

            return (keyName, Message.ToString()).ToString();
        }
    }
}
