/*
 * Replaces composition with a caller-supplied delegate: CreateSystemIdentifier returns whatever
 * the delegate returns. Its class, device and location parts don't come from this factory's other
 * methods, which keep the base defaults.
 */
using System;
using System.Buffers;
using SyveVik.Devices.ESeries.Abstractions.Identifiers;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.ESeries.Abstractions.Messages.Encryption;

namespace SyveVik.Devices.ESeries.Messaging.External.Factories
{
    public class DelegateSystemIdentifierFactory : SystemIdentifierFactory
    {
        private readonly Func<ESeriesSystemIdentifier> _sysIdFactory;
        
        public DelegateSystemIdentifierFactory(Func<ESeriesSystemIdentifier> sysIdFactory)
        {
            _sysIdFactory = sysIdFactory;
        }

        public override ESeriesSystemIdentifier CreateSystemIdentifier()
        {
            return _sysIdFactory();
        }
    }
}
