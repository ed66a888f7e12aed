/*
 * Carries an expected and an encountered map key, and composes Message from both each time it is
 * read, e.g. expected "a" and encountered "b" gives "Expected map key value of a, but encountered
 * b".
 */
using SyveVik.Devices.ESeries.Abstractions.Exceptions;

namespace SyveVik.Devices.ESeries.Exceptions
{
    public class UnexpectedMapKeyException : ESeriesException
    {
        public string ExpectedKey { get; }
        public string EncounteredKey { get; }
        public override string Message
             => $"Expected map key value of {ExpectedKey}, but encountered {EncounteredKey}";

        public UnexpectedMapKeyException(string expectedKey, string encounteredKey)
        {
            ExpectedKey = expectedKey;
            EncounteredKey = encounteredKey;
        }
    }
}
