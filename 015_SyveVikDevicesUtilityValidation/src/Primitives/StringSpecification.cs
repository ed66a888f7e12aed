/*
 * Gives string checks as shared singletons behind static properties. "" fails both checks. "  "
 * passes NotNullOrEmpty but fails NotNullOrWhiteSpace. null fails both.
 */
namespace SyveVik.Devices.Utility.Validation.Primitives
{
    public abstract class StringSpecification
        : Specification<string>
    {
        /// <summary>
        /// Each access returns the same cached instance, so repeated use allocates nothing.
        /// </summary>
        public static ISpecification<string> NotNullOrEmpty =>
            NotNullOrEmptySpec.Instance;

        public static ISpecification<string> NotNullOrWhiteSpace =>
            NotNullOrWhiteSpaceSpec.Instance;

        internal class NotNullOrEmptySpec
            : StringSpecification
        {
            internal static readonly NotNullOrEmptySpec Instance = new NotNullOrEmptySpec();
            public override bool Matches(string item) => !string.IsNullOrEmpty(item);
        }

        internal class NotNullOrWhiteSpaceSpec
            : StringSpecification
        {
            internal static readonly NotNullOrWhiteSpaceSpec Instance = new NotNullOrWhiteSpaceSpec();
            public override bool Matches(string item) => !string.IsNullOrWhiteSpace(item);
        }
    }
}
