/*
 * Signals impact axes of unequal length. Impact catches it itself.
 */
using System;

namespace SyveVik.Devices.ESeries.Util.CommonMessages.Known
{
    public class ImpactParsingException : Exception
    {
        public ImpactParsingException(string message) : base(message)
        { }
    }
}
