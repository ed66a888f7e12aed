/*
 * Combines several specifications by running each one on the same item and handing the lazy
 * sequence of results to an aggregator delegate. Specification.And passes All and Specification.Or
 * passes Any.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveVik.Devices.Utility.Validation.Internal
{
    public struct CompositeSpecification<T>
        : ISpecification<T>
    {
        private readonly Func<IEnumerable<bool>, bool> _logicalAggregator;
        private readonly ISpecification<T>[] _specifications;

        public CompositeSpecification(Func<IEnumerable<bool>, bool> logicalAggregator, params ISpecification<T>[] specifications)
        {
            _logicalAggregator = logicalAggregator;
            _specifications = specifications;
        }

        /// <summary>
        /// Select is lazy, so an All aggregator stops at the first false and an Any aggregator
        /// stops at the first true, and the later specifications are never evaluated.
        /// </summary>
        public bool Matches(T item) => _logicalAggregator(_specifications.Select(spec => spec.Matches(item)));
    }
}
