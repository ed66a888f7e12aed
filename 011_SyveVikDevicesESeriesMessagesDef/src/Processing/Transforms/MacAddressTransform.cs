/*
 * Turns a map message whose inner message is an array of ESeriesUInt8 elements into
 * colon-separated, two-digit uppercase hex text. Any other shape gives null, and subclasses decide
 * through WillAccept which messages the transform applies to.
 */
using System.Text;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Processing;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.Transforms
{
    public abstract class MacAddressTransform : IESeriesMessageTransform
    {
        public abstract bool WillAccept(ESeriesMessage message);

        public virtual string ApplyTransform(ESeriesMessage message)
        {
            if (!message.Is(out ESeriesMap map) 
                || !map.MessageIs(out ESeriesArray arr) 
                || !arr.ElementsAre(out ESeriesUInt8[] elements))

                return null;

            var builder = new StringBuilder();

            foreach (var element in elements)
                builder.Append($"{element:X2}:");

            // The loop leaves a colon after every byte, so the last character is dropped: bytes
            // 0x0A and 0xFF give "0A:FF:", which becomes "0A:FF".
            builder.Remove(builder.Length - 1, 1);

            return builder.ToString();
        }
    }
}
