/*
 * Matches any non-null item, so a non-nullable value type always matches.
 */
namespace SyveVik.Devices.Utility.Validation.Internal
{
    public struct NotNullSpecification<T>
        : ISpecification<T>
    {
        public bool Matches(T item) => item != null ? true : false;
    }
}
