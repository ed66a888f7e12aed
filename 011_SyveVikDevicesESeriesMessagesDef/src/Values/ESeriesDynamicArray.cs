/*
 * Holds a list of typed ESeries messages with a ushort Length that mirrors the count. Unlike
 * ESeriesArray it carries no element type, since each item has its own Type. Length is kept by the
 * Value setter, the constructors, Add and Remove.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x10)]
    public class ESeriesDynamicArray : ESeriesMessage<IEnumerable<ESeriesTypedMessage>>
    {
        [DataMember]
        public ushort Length { get; set; }

        public ESeriesDynamicArray() : base(new List<ESeriesTypedMessage>())
        {
            Length = 0;
        }

        public ESeriesDynamicArray(IEnumerable<ESeriesTypedMessage> value) : base(value.ToList())
        {
            Length = (ushort)((List<ESeriesTypedMessage>)_value).Count;
        }

        [DataMember]
        public override IEnumerable<ESeriesTypedMessage> Value
        {
            get => _value;
            // Keeps the enumerable as given; Add and Remove later cast it to List and need one.
            set
            {
                Length = (ushort)value.Count();
                _value = value;
            }
        }

        public void Add(ESeriesTypedMessage message)
        {
            ((List<ESeriesTypedMessage>)_value).Add(message);
            Length++;
        }

        public void Remove(ESeriesTypedMessage message)
        {
            // Length falls only when an item was really removed.
            if (((List<ESeriesTypedMessage>)_value).Remove(message))
            {
                Length--;
            }
        }

        public override object Clone()
        {
            return new ESeriesDynamicArray(Value.Select(v => (ESeriesTypedMessage)v.Clone()));
        }

        public override string ToString()
        {
            var builder = new StringBuilder("[ ");

            foreach (var value in Value)
            {
                // Prints each item's Message rather than the typed wrapper; the trailing comma is
                // dropped as in ESeriesArray, giving for example "[ 1, 2 ]".
                builder.Append(value.Message + ", ");
            }

            if (builder.Length > 2)
            {
                builder.Remove(builder.Length - 2, 1);
            }

            builder.Append("]");

            return builder.ToString();
        }
    }
}
