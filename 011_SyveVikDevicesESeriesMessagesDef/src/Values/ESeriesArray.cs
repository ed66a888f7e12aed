/*
 * Holds an ordered list of ESeries messages together with an element-type enumeration and a ushort
 * Length that mirrors the element count. Length stays in step only while changes go through the
 * Value setter, the constructors, Add and Remove. The element type can be given as a raw byte,
 * which is wrapped through UnknownName, or as an Enumeration. TryCastElementType can later replace
 * such a wrapper with a typed value looked up by its Id.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.Utility.Enumerations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x0E)]
    public class ESeriesArray : ESeriesMessage<IEnumerable<ESeriesMessage>>
    {
        [DataMember]
        public ushort Length { get; set; }

        [DataMember]
        public Enumeration ElementType { get; set; }

        [IgnoreDataMember, JsonIgnore]
        public byte NumericElementType
        {
            get => (byte) ElementType.Id;
            set => ElementType = UnknownName.FromValue(value);
        }

        [DataMember]
        public override IEnumerable<ESeriesMessage> Value
        {
            get => _value;
            // Stores the given enumerable as it is and counts it with Count(), which walks it
            // once; Add and Remove later cast _value to List, so they need a List here.
            set
            {
                Length = (ushort) value.Count();
                _value = value;
            }
        }

        public ESeriesArray() : base(new List<ESeriesMessage>())
        {
            Length = 0;
            ElementType = UnknownName.FromValue(0);
        }

        public ESeriesArray(byte type, IEnumerable<ESeriesMessage> values) : base(values.ToList())
        {
            // The base was handed values.ToList(), so _value holds a List and this cast is
            // expected to succeed.
            var value = (List<ESeriesMessage>)_value;

            if (value.Any())
            {
                NumericElementType = type;
            }
            else
            {
                ElementType = InvalidMessageType.Default;
            }

            Length = (ushort)value.Count;
        }

        public ESeriesArray(Enumeration elementType, IEnumerable<ESeriesMessage> values) : base(values.ToList())
        {
            var value = (List<ESeriesMessage>)_value;

            // Only a non-empty list takes the given element type. An empty one is marked with
            // InvalidMessageType.Default, as in the constructor above.
            if (value.Any())
            {
                ElementType = elementType;
            }
            else
            {
                ElementType = InvalidMessageType.Default;
            }

            Length = (ushort)value.Count;
        }

        public ESeriesArray(Enumeration elementType, params ESeriesMessage[] values) : this(elementType, (IEnumerable<ESeriesMessage>)values)
        {
        }

        /// <summary>
        /// Returns ElementType if it already is a TElementType; otherwise it looks one up by the
        /// same Id and leaves ElementType unchanged.
        /// </summary>
        public TElementType GetElementType<TElementType>() where TElementType : Enumeration, new() =>
            ElementType as TElementType ?? Enumeration.FromValue<TElementType>(ElementType.Id);
        
        public void SetElementType<TElementType>(TElementType mapElementType) where TElementType : Enumeration, new() =>
            ElementType = mapElementType;

        /// <summary>
        /// Returns true at once if ElementType already is a TMessageType. Otherwise it looks one up
        /// by Id and ignores any exception from that lookup. It stores the result when one is found
        /// and returns whether ElementType equals it; after a failed lookup, ElementType is kept
        /// and compared with null.
        /// </summary>
        public bool TryCastElementType<TMessageType>() where TMessageType : Enumeration, new()
        {
            if (ElementType is TMessageType messageType)
                return true;

            TMessageType messageFromSpec = default;

            try
            {
                messageFromSpec = Enumeration.FromValue<TMessageType>(ElementType.Id);
            }
            catch (Exception)
            {
                /* This case is expected */
            }

            if (messageFromSpec != null)
            {
                ElementType = messageFromSpec;
            }

            return ElementType == messageFromSpec;
        }

        public void Add(ESeriesTypedMessage message)
        {
            ((List<ESeriesMessage>)_value).Add(message);
            Length++;
        }

        public void Remove(ESeriesTypedMessage message)
        {
            // Length drops only when List.Remove actually removed the item, so removing an absent
            // message changes nothing.
            if (((List<ESeriesMessage>)_value).Remove(message))
            {
                Length--;
            }
        }

        public override object Clone()
        {
            // Elements are cloned one by one; because this goes through the Enumeration
            // constructor, cloning an empty array yields InvalidMessageType.Default whatever the
            // original held.
            return new ESeriesArray(ElementType, Value.Select(v => (ESeriesMessage) v.Clone()));
        }

        public override string ToString()
        {
            var builder = new StringBuilder("[ ");

            foreach (var value in Value)
            {
                builder.Append(value + ", ");
            }

            // The builder starts as "[ " (length 2), so anything longer means at least one element
            // was appended. Removing one character at Length - 2 drops the last comma, so "[ 1, 2,
            // " ends as "[ 1, 2 ]"; an empty array prints "[ ]".
            if (builder.Length > 2)
            {
                builder.Remove(builder.Length - 2, 1);
            }

            builder.Append("]");

            return builder.ToString();
        }
    }
}
