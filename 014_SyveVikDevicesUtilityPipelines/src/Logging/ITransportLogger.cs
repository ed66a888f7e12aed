/*
 * Disposable logger with an Id that rents named channels, holds metadata for itself and per
 * channel name, and accepts a record handler.
 */
using System;

namespace SyveVik.Devices.Utility.Pipelines.Logging
{
    public interface ITransportLogger : IDisposable
    {
        string Id { get; } 

        ITransportChannel RentChannel(string name);

        void SetMetadata(string key, string value);

        string GetMetadata(string key);

        void SetChannelMetadata(string channelName, string key, string value);
        string GetChannelMetadata(string channelName, string key);
        void SetRecordHandler(ITransportRecordHandler handler);
    }
}
