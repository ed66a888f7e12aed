/*
 * Base for an asynchronous channel request: it keeps the request element, and subclasses decide
 * whether an incoming element answers it and whether it has expired at a given tick.
 */
using System;
using System.Threading;
using SyveVik.Devices.Utility.Pipelines.Operations;

namespace SyveVik.Devices.Utility.Pipelines.Channels;

public abstract class ChannelOperation<T> : AsyncOperation<T>
{
    internal T RequestData { get; set; }

    internal abstract bool ValidateResponse(T responseElement);

    internal abstract bool HasTimedOut(DateTimeOffset utcTick);

    protected ChannelOperation(T requestData, bool runContinuationsAsynchronously, CancellationToken cancellationToken = default, bool pooled = false) : base(runContinuationsAsynchronously, cancellationToken, pooled)
    {
        RequestData = requestData;
    }
}
