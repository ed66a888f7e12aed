/*
 * Wraps one specification and passes its boolean result through a delegate. Specification.Not
 * builds one with r => !r, so an inner true becomes false.
 */
using System;

namespace SyveVik.Devices.Utility.Validation.Internal
{
    public struct TransformSpecification<T>
        : ISpecification<T>
    {
        private readonly Func<bool, bool> _transform;

        private readonly ISpecification<T> _specification;

        public TransformSpecification(Func<bool, bool> transform, ISpecification<T> specification)
        {
            _transform = transform;
            _specification = specification;
        }

        public bool Matches(T item) => _transform(_specification.Matches(item));
    }
}
