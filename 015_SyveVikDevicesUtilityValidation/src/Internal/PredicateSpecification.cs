/*
 * Wraps a Func in a Specification, so a plain delegate gains And, Or and Not, and Matches returns
 * the delegate's answer.
 */
using System;

namespace SyveVik.Devices.Utility.Validation.Internal
{
    public class PredicateSpecification<T>
        : Specification<T>
    {
        private readonly Func<T, bool> _predicate;

        public PredicateSpecification(Func<T, bool> predicate)
        {
            _predicate = predicate;
        }

        /// <inheritdoc/>
        public override bool Matches(T item) => _predicate(item);
    }
}
