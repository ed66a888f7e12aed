/*
 * Accepts a map entry only when a subclass approves both its key enumeration and its inner
 * message. The && short-circuits, so EvaluateMessage is not called when the key fails.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.Transforms
{
    public abstract class TransformFilter
    {
        protected abstract bool EvaluateEnumeration(Enumeration e);
        protected abstract bool EvaluateMessage(ESeriesMessage e);

        public bool Accepts(ESeriesMap map)
        {
            return EvaluateEnumeration(map.Key) && EvaluateMessage(map.Message);
        }
    }
}
