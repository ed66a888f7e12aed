using System;

namespace SyveVik.Devices.Utility.Validation
{
    /// <summary>
    /// T is contravariant, so an ISpecification&lt;object&gt; can be used where an
    /// ISpecification&lt;string&gt; is expected.
    /// </summary>
    public interface ISpecification<in T>
    {
        /// <summary>
        /// Requirement specification when evaluating an object.
        /// </summary>
        /// <param name="item">Object to evaluate</param>
        /// <returns><see langword="True"/> if forms against the specified requirements, otherwise <see langword="false"/>.</returns>
        bool Matches(T item);
    }
}
