using System;
using System.Linq.Expressions;

namespace SyveVik.Devices.Utility.Validation.Internal
{
    /// <summary>
    /// Specification implementation for matching the value of a property located on an object.
    /// A property selector picks the value that is considered for evaluation, and a second
    /// specification evaluates that value.
    /// </summary>
    public class PropertyMemberSpecification<TType, TProperty>
        : Specification<TType>
    {
        private readonly Func<TType, TProperty> _propertySelector;
        private readonly ISpecification<TProperty> _propertySpecification;

        /// <summary>
        /// Neither argument is checked for null here.
        /// </summary>
        public PropertyMemberSpecification(Func<TType, TProperty> propertySelector, ISpecification<TProperty> propertySpecification)
        {
            _propertySelector = propertySelector;
            _propertySpecification = propertySpecification;
        }

        /// <summary>
        /// The selector runs again on every call, and its result goes straight to the inner
        /// specification. Exceptions from either reach the caller.
        /// </summary>
        public override bool Matches(TType obj) => _propertySpecification.Matches(_propertySelector(obj));
    }
}
