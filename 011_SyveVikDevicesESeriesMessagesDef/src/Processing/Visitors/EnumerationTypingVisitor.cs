/*
 * Walks a tree of ESeries messages and re-types the values inside it as the given Enumeration
 * types, with map keys re-typed as a second Enumeration type. Visit asks each container node to
 * try the casts on itself, then recurses into nested containers. The context argument is passed
 * down unchanged and never read. The visitor keeps no state, so the single shared Default instance
 * serves every call.
 */
using System.Linq;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.Visitors
{
    public class EnumerationTypingVisitor<TMessageValueType, TMessageMapKey> : IESeriesMessageVisitor
        where TMessageValueType : Enumeration, new()
        where TMessageMapKey : Enumeration, new()
    {
        public static EnumerationTypingVisitor<TMessageValueType, TMessageMapKey> Default { get; } =
            new EnumerationTypingVisitor<TMessageValueType, TMessageMapKey>();

        private EnumerationTypingVisitor() { }

        public void Visit(ESeriesMessage message, object context = null)
        {
            switch (message)
            {
                case ESeriesMap map:

                    map.TryCastMapKey<TMessageMapKey>();
                    map.TryCastType<TMessageValueType>();

                    // The recursion happens only when the inner message is itself a container.
                    if (NeedsCasting(map.Message))
                    {
                        Visit(map.Message, context);
                    }

                    return;
                case ESeriesTypedMessage typedMessage:

                    typedMessage.TryCastType<TMessageValueType>();

                    if (NeedsCasting(typedMessage.Message))
                    {
                        Visit(typedMessage.Message, context);
                    }

                    return;
                case ESeriesArray array:

                    array.TryCastElementType<TMessageValueType>();

                    // The first element decides for the whole array: if it is a container, every
                    // element is visited. An empty array is skipped.
                    if (array.Value.Any() && NeedsCasting(array.Value.First()))
                    {
                        foreach (var element in array.Value)
                        {
                            Visit(element, context);
                        }
                    }

                    return;
                case ESeriesDynamicArray array:

                    // The dynamic array gets no cast of its own. Any element that matches none of
                    // the four cases is left as it is.
                    foreach (var element in array.Value)
                    {
                        Visit(element, context);
                    }

                    return;
            }
        }

        /// <summary>
        /// Returns true for exactly the four container kinds that Visit handles.
        /// </summary>
        private static bool NeedsCasting(ESeriesMessage message)
        {
            switch (message)
            {
                case ESeriesMap _:
                case ESeriesTypedMessage _:
                case ESeriesArray _:
                case ESeriesDynamicArray _:
                    return true;
                default:
                    return false;
            }
        }
    }
}
