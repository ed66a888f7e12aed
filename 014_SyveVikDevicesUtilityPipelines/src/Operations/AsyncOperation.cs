/*
 * Declares shared pieces for asynchronous operations: two distinct do-nothing delegates kept as
 * static sentinels, and helpers that throw InvalidOperationException with fixed messages for
 * incomplete operations, second continuations and wrong tokens.
 */
using System;

namespace SyveVik.Devices.Utility.Pipelines.Operations
{
    public abstract class AsyncOperation
    {
        /// <summary>
        /// Each sentinel is its own delegate instance with an empty body, so a stored continuation
        /// can be told apart from either one by reference comparison.
        /// </summary>
        protected static readonly Action<object> s_availableSentinel = AvailableSentinel;
        protected static readonly Action<object> s_completedSentinel = CompletedSentinel;

        private static void AvailableSentinel(object s) { }
        private static void CompletedSentinel(object s) { }

        protected static void ThrowIncompleteOperationException() => throw new InvalidOperationException("Incomplete Async Operation");
        protected static void ThrowMultipleContinuations() => throw new InvalidOperationException("Multiple Continuations");
        protected static void ThrowIncorrectCurrentIdException() => throw new InvalidOperationException("Incorrect token");
        
    }
}
