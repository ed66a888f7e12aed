/*
 * Adds connect-time hooks and one middleware that stamp routed messages with connection details
 * and set the transport's device ID. Most methods register an OnConnect hook that, inside a trace
 * scope, attaches a receive callback with a state value captured at connect time.
 * LogRemoteEndpoint uses Invoke instead, so it attaches its callback each time the pipeline runs
 * and then calls the next component.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using SyveVik.Devices.Abstractions.Connections.Features;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Features;
using SyveVik.Devices.ESeries.Application;
using SyveVik.Devices.ESeries.Abstractions.Connections.Features.Middleware;
using SyveVik.Devices.ESeries.Abstractions.Connections;
using SyveVik.Devices.ESeries.Abstractions.CustomConfiguration;

namespace SyveVik.Devices.ESeries.Connections.Middleware
{
	public static class DeviceIdFeatureServiceCollectionExtensions
	{
        public static DeviceApplicationBuilder ConfigureDefaultTransportOnReceived(this DeviceApplicationBuilder builder)
        {
            return builder.OnConnect(transport =>
            {
                // The endpoint string is read once per connection; a missing feature or endpoint
                // leaves it null.
                var remoteEndpoint = transport.Features.Get<IRemoteEndpointFeature>()?.RemoteEndpoint?.ToString();
                transport.OnReceived((tup, msg) => {
                    // The state is the boxed tuple passed below, so this pattern matches even when
                    // the endpoint is null; ReceivedOn is stamped either way.
                    if (tup is ValueTuple<string, string> id)
                    {
                        msg.ServerHeader.AddOrUpdateMetadata("ConnectionId", id.Item1);
                        msg.ServerHeader.AddOrUpdateMetadata("RemoteEndpoint", id.Item2);
                    }
                    msg.ServerHeader.AddOrUpdateMetadata("ReceivedOn", Environment.MachineName);
                },
                (transport.ConnectionId, remoteEndpoint));
                return Task.CompletedTask;
            });
        }

        public static DeviceApplicationBuilder AddDeviceId(this DeviceApplicationBuilder builder)
        {
            return builder.OnConnect(transport =>
            {
                using (transport.MiddlewareTrace(nameof(AddDeviceId)))
                {
                    IDeviceIdFeature deviceId = transport.Features.Get<IDeviceIdFeature>();

                    // A missing device ID makes the hook throw, which stops the remaining connect
                    // hooks.
                    if (!deviceId.HasId)
                        throw new Exception("Attempted to start Device Application without Device ID set");
                    transport.DeviceId = deviceId.DeviceId;
                }
                return Task.CompletedTask;
            });
        }

        public static DeviceApplicationBuilder AddConnectionId(this DeviceApplicationBuilder builder)
        {
            return builder.OnConnect(transport =>
            {
                using (transport.MiddlewareTrace(nameof(AddConnectionId)))
                {
                    transport.OnReceived((id, msg) =>
                    {
                        // The cast relies on the state being the connection ID passed as the
                        // callback's second argument.
                        msg.ServerHeader.AddOrUpdateMetadata("ConnectionId", (string)id);
                    }, transport.ConnectionId);
                }
                return Task.CompletedTask;
            });
        }

        public static DeviceApplicationBuilder AddReceivedOn(this DeviceApplicationBuilder builder)
        {
            return builder.OnConnect(transport =>
            {
                using (transport.MiddlewareTrace(nameof(AddReceivedOn)))
                {
                    transport.OnReceived((_, message) =>
                    {
                        // The null state is ignored, and the machine name is read again for every
                        // message.
                        message.ServerHeader.AddOrUpdateMetadata("ReceivedOn", Environment.MachineName);
                    }, null);
                }
                return Task.CompletedTask;
            });
        }

        public static DeviceApplicationBuilder LogRemoteEndpoint(this DeviceApplicationBuilder builder)
        {
            return builder
                .Invoke((transport, middleware) =>
                {
                    using (transport.MiddlewareTrace(nameof(LogRemoteEndpoint)))
                    using (transport.Logger.BeginScope("Log Remote Endpoint Middleware"))
                    {
                        var rep = transport.Features.Get<IRemoteEndpointFeature>();
                        // Expects the remote endpoint feature and its endpoint to be present; the
                        // string is computed once per run and handed to the callback as state.
                        string remoteEndpointStr = rep.RemoteEndpoint.ToString();
                        // Applying metadata
                        transport.OnReceived((o, msg) => msg.ServerHeader.AddOrUpdateMetadata("RemoteEndpoint", (string)o), remoteEndpointStr);
                    }

                    // Both scopes are closed before the next component runs, so this step's trace
                    // entry is already popped by then.
                    return middleware(transport);
                });
        }
    }
}
