using SyveVik.Devices.Utility.Validation.Internal;
using System.Linq;

namespace SyveVik.Devices.Utility.Validation
{
    /// <summary>
    /// Base class that supplies And, Or and Not to derived specifications. And and Or evaluate this
    /// specification first, then other. All stops at the first false and Any at the first true, so
    /// other is skipped once the result is known.
    /// </summary>
    public abstract class Specification<T>
        : ISpecification<T>
    {
        /// <inheritdoc cref="ISpecification{T}.Matches(T)"/>
        public abstract bool Matches(T item);

        /// <summary>
        /// Produces a specification, who evaluates to true if all components return true.
        /// </summary>
        /// <param name="other">Additional specification to run.</param>
        /// <returns>Composite specification</returns>
        public ISpecification<T> And(ISpecification<T> other) =>
            new CompositeSpecification<T>(results => results.All(r => r), this, other);

        /// <summary>
        /// Produces a specification, who evaluates to true if any one of the components return true.
        /// </summary>
        /// <param name="other">Additional specification to run.</param>
        /// <returns>Composite specification</returns>
        public ISpecification<T> Or(ISpecification<T> other) =>
            new CompositeSpecification<T>(results => results.Any(r => r), this, other);

        /// <summary>
        /// Produces a specification who acts like a <see langword="not"/>, and changes the output of this evaluation.
        /// If this component returns <see langword="true"/>, this will return <see langword="false"/>, vice versa.
        /// </summary>
        /// <returns>Transform specification.</returns>
        public ISpecification<T> Not() =>
            new TransformSpecification<T>(r => !r, this);
    }
}
