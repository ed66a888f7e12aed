/*
 * Walks a tree of ESeries message values and calls one overridable hook per value kind. Visit
 * checks the runtime type and sends each value to its hook. The container kinds (typed, map,
 * array, time array, dynamic array) call Visit again on their children, so the walk is
 * depth-first. Each container brackets its children with a Pre and a Post hook. The same context
 * object is passed unchanged to every call, so subclasses can collect results in it.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.Visitors
{
    /// <summary>
    /// Every hook is an empty virtual, so a subclass overrides only the kinds it needs. The
    /// container hooks are what recurse, so an override of one must call base or walk the children
    /// itself, or nothing below it is reached.
    /// </summary>
    public class ESeriesMessageVisitorBase : IESeriesMessageVisitor
    {
        /// <summary>
        /// The first matching case wins, so ESeriesTimeArray, tested ahead of ESeriesArray, takes
        /// any value that matches both. A null message or a type that matches no case calls no
        /// hook.
        /// </summary>
        public void Visit(ESeriesMessage message, object? context = null)
        {
            switch (message)
            {
                case ESeriesInvalidMessage invalidMessage:
                    VisitInvalid(invalidMessage, context);
                    return;
                case ESeriesMap map:
                    VisitMap(map, context);
                    return;
                case ESeriesTypedMessage typedMessage:
                    VisitTyped(typedMessage, context);
                    return;
                case ESeriesTimeArray timeArray:
                    VisitTimeArray(timeArray, context);
                    return;
                case ESeriesArray array:
                    VisitArray(array, context);
                    return;
                case ESeriesBoolean boolean:
                    VisitBool(boolean, context);
                    return;
                case ESeriesDynamicArray dynamicArray:
                    VisitDynamicArray(dynamicArray, context);
                    return;
                case ESeriesFloat32 float32:
                    VisitFloat32(float32, context);
                    return;
                case ESeriesFloat64 float64:
                    VisitFloat64(float64, context);
                    return;
                case ESeriesInt16 int16:
                    VisitInt16(int16, context);
                    return;
                case ESeriesInt32 int32:
                    VisitInt32(int32, context);
                    return;
                case ESeriesInt64 int64:
                    VisitInt64(int64, context);
                    return;
                case ESeriesInt8 int8:
                    VisitInt8(int8, context);
                    return;
                // JSON and XML values reach no hook, so a subclass cannot observe them through
                // this dispatch.
                case ESeriesJson _:
                    // Do not visit
                    return;
                case ESeriesXml _:
                    // Do not visit
                    return;
                // From here on the cases end with break instead of return; nothing follows the
                // switch, so the effect is the same.
                case ESeriesRawData raw:
                    VisitRaw(raw, context);
                    break;
                case ESeriesString @string:
                    VisitString(@string, context);
                    break;
                case ESeriesUInt16 uInt16:
                    VisitUInt16(uInt16, context);
                    break;
                case ESeriesUInt32 uInt32:
                    VisitUInt32(uInt32, context);
                    break;
                case ESeriesUInt64 uInt64:
                    VisitUInt64(uInt64, context);
                    break;
                case ESeriesUInt8 uInt8:
                    VisitUInt8(uInt8, context);
                    break;
            }
        }
        
        /// <summary>
        /// Leaf hooks do nothing by default; overriding one is enough to handle that value kind.
        /// </summary>
        protected virtual void VisitInvalid(ESeriesInvalidMessage message, object? context = null) { }
        protected virtual void VisitUInt8(ESeriesUInt8 message, object? context = null) { }
        protected virtual void VisitInt8(ESeriesInt8 message, object? context = null) { }
        protected virtual void VisitUInt16(ESeriesUInt16 message, object? context = null) { }
        protected virtual void VisitInt16(ESeriesInt16 message, object? context = null) { }
        protected virtual void VisitUInt32(ESeriesUInt32 message, object? context = null) { }
        protected virtual void VisitInt32(ESeriesInt32 message, object? context = null) { }
        protected virtual void VisitUInt64(ESeriesUInt64 message, object? context = null) { }
        protected virtual void VisitInt64(ESeriesInt64 message, object? context = null) { }
        protected virtual void VisitFloat32(ESeriesFloat32 message, object? context = null) { }
        protected virtual void VisitFloat64(ESeriesFloat64 message, object? context = null) { }
        protected virtual void VisitBool(ESeriesBoolean message, object? context = null) { }
        protected virtual void VisitString(ESeriesString message, object? context = null) { }
        protected virtual void VisitRaw(ESeriesRawData message, object? context = null) { }
        protected virtual void PreVisitTyped(ESeriesTypedMessage message, object? context = null) { }
        protected virtual void PostVisitTyped(ESeriesTypedMessage message, object? context = null) { }
        /// <summary>
        /// The Pre hook runs before anything inside the wrapped message and the Post hook after all
        /// of it. For example, a typed message wrapping an array gives PreVisitTyped,
        /// PreVisitArray, the element hooks, PostVisitArray, then PostVisitTyped.
        /// </summary>
        protected virtual void VisitTyped(ESeriesTypedMessage message, object? context = null)
        {
            PreVisitTyped(message, context);
            Visit(message.Message, context);
            PostVisitTyped(message, context);
        }
        protected virtual void PreVisitArray(ESeriesArray message, object? context = null) { }
        protected virtual void PostVisitArray(ESeriesArray message, object? context = null) { }
        /// <summary>
        /// Elements are visited in the order Value enumerates them; an empty array still gets its
        /// Pre and Post calls.
        /// </summary>
        protected virtual void VisitArray(ESeriesArray message, object? context = null)
        {
            PreVisitArray(message, context);
            
            foreach (var value in message.Value)
            {
                Visit(value, context);
            }
            
            PostVisitArray(message, context);
        }
        protected virtual void PreVisitTimeArray(ESeriesTimeArray message, object? context = null) { }
        protected virtual void PostVisitTimeArray(ESeriesTimeArray message, object? context = null) { }
        /// <summary>
        /// Only the element values are walked; anything else the time array holds reaches code only
        /// through the Pre and Post hooks, which receive the whole message.
        /// </summary>
        protected virtual void VisitTimeArray(ESeriesTimeArray message, object? context = null)
        {
            PreVisitTimeArray(message, context);
            
            foreach (var value in message.Value)
            {
                Visit(value, context);
            }
            
            PostVisitTimeArray(message, context);
        }
        protected virtual void PreVisitDynamicArray(ESeriesDynamicArray message, object? context = null) { }
        protected virtual void PostVisitDynamicArray(ESeriesDynamicArray message, object? context = null) { }
        protected virtual void VisitDynamicArray(ESeriesDynamicArray message, object? context = null)
        {
            PreVisitDynamicArray(message, context);
            
            foreach (var value in message.Value)
            {
                Visit(value, context);
            }
            
            PostVisitDynamicArray(message, context);
        }
        protected virtual void PreVisitMap(ESeriesMap message, object? context = null) { }
        protected virtual void PostVisitMap(ESeriesMap message, object? context = null) { }
        /// <summary>
        /// Only the inner message is walked; the map's key is available only through PreVisitMap
        /// and PostVisitMap, which receive the whole map.
        /// </summary>
        protected virtual void VisitMap(ESeriesMap message, object? context = null)
        {
            PreVisitMap(message, context);
            Visit(message.Message, context);
            PostVisitMap(message, context);
        }
    }
}
