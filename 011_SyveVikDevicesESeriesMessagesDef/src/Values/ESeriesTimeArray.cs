/*
 * Extends the array message with a Frequency value printed in Hz; element handling, counting and
 * the empty-list rule come from ESeriesArray.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.Utility.Enumerations;
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x0F)]
    public class ESeriesTimeArray : ESeriesArray
    {
        [DataMember]
        public float Frequency { get; set; }

        public ESeriesTimeArray() { }
        
        public ESeriesTimeArray(float frequency, byte type, IEnumerable<ESeriesMessage> value) : base(type, value)
        {
            Frequency = frequency;
        }

        public ESeriesTimeArray(float frequency, Enumeration elementType, IEnumerable<ESeriesMessage> value) : base(elementType, value)
        {
            Frequency = frequency;
        }

        public override object Clone()
        {
            // Goes through the Enumeration constructor, so an empty time array clones with
            // InvalidMessageType.Default as its element type.
            return new ESeriesTimeArray(Frequency, ElementType, Value.Select(v => (ESeriesMessage)v.Clone()));
        }

        public override string ToString()
        {
            // Frequency 50 with elements 1 and 2 prints "(50 Hz)[ 1, 2 ]"; the number is formatted
            // with the current culture.
            return string.Format("({0} Hz){1}", Frequency, base.ToString());
        }
    }
}
