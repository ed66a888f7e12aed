/*
 * Pulls the device id from the first packet header arriving on a connection and checks it. It then
 * attaches the id, a device encryptor and the header factory to the connection's features before
 * the rest of the pipeline runs. The read loop only peeks at the transport input and consumes no
 * bytes, so the same header is still there for later middleware. Every failure, including the peer
 * closing early, ends as a ConnectionAbortedException passed to AbortAndSetError, and in that case
 * next is never called.
 */
using System;
using System.Buffers;
using System.IO.Pipelines;
using SyveVik.Devices.Abstractions.Connections;
using SyveVik.Devices.Abstractions.Connections.Builders;
using SyveVik.Devices.Abstractions.Connections.Exceptions;
using SyveVik.Devices.Cryptography.Device.Encryption;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Features;
using SyveVik.Devices.Utility.Pipelines.Extensions;
using SyveVik.Devices.Utility.Pipelines.Logging.Traffic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SyveVik.Devices.ESeries.Connections.Middleware
{
	public static class AcquireDeviceIdAndEncryptorMiddleware
	{
		public static IConnectionMiddlewareBuilder AcquireDeviceIdAndEncryptionKey(
			this IConnectionMiddlewareBuilder builder)
		{
			return builder.Use(next =>
			{
				return async context =>
				{
					ConnectionAbortedException? ex = null;
					try
					{
						using (context.Logger.BeginScope("Authenticating Device"))
						{
							var ctxServices = context.Features.Get<IServiceProvider>();
							var encryptorFactory = ctxServices.GetRequiredService<IDeviceEncryptorFactory>();
							var esFactory = ctxServices.GetRequiredService<IESeriesPacketHeaderFactory>();
							var loggerScope = context.Features.Get<IChannelLoggerScope>();

							var input = context.Transport.Input;
							string? deviceId = null;

							// Examined position for the next AdvanceTo; after a short read it
							// becomes that buffer's end.
							var advanceToPosition = new SequencePosition();

							while (deviceId == null)
							{
								// TryRead returns data that is already buffered without awaiting;
								// ReadAsync is used only when nothing is ready.
								if (!input.TryRead(out var readResult))
								{
									readResult = await input.ReadAsync();
								}

								if (readResult.IsCanceled)
								{
									throw new PreAuthenticationClosureException(context);
								}

								var buffer = readResult.Buffer;

								// An empty read on a completed pipe means the peer closed before
								// sending anything.
								if (buffer.IsEmpty)
								{
									input.AdvanceTo(buffer.End);
									if (readResult.IsCompleted)
									{
										throw new PreAuthenticationClosureException(context);
									}

									continue;
								}

								if (buffer.Length >= esFactory.HeaderLength)
								{
									IMemoryOwner<byte> lease = null;
									// A false return means lease was filled, and it must be
									// disposed once the id has been decoded.
									var leased = !buffer.TryGetSingleSegment(out var bufferSegment, ref lease);
									// The id starts at byte offset 2 of the header, so with a
									// HeaderIdLength of 8, bytes 2 through 9 are read as ASCII.
									var deviceIdSpan = bufferSegment.Slice(2, esFactory.HeaderIdLength);
									deviceId = System.Text.Encoding.ASCII.GetString(deviceIdSpan.Span);

									if (leased)
									{
										lease.Dispose();
									}

									// Consumed is buffer.Start, so none of the header is removed
									// from the pipe and downstream readers still see the whole
									// first packet.
									input.AdvanceTo(buffer.Start, advanceToPosition);
								}
								else // Not enough data yet - advance position until exhausted
								{
									// Marking the whole buffer examined but nothing consumed makes
									// the next read wait for more bytes instead of returning the
									// same partial header.
									input.AdvanceTo(buffer.Start, buffer.End);
									advanceToPosition = buffer.End;

									if (readResult.IsCompleted)
									{
										throw new PreAuthenticationClosureException(context);
									}

									continue;
								}
							}

							if (!esFactory.IsIdValid(deviceId))
							{
								// Sender did not provide valid id in header of first message 
								throw new IllegalDeviceIdAuthenticationException(deviceId, context);
							}

							var idFeature =
								new DeviceIdFeature(esFactory.HeaderIdLength);
							idFeature.TrySetDeviceId(deviceId);
							context.Features.Set<IDeviceIdFeature>(idFeature);
							context.Items.Add("DeviceId", idFeature.DeviceId);
							context.Logger.LogTrace($"Context device id set to {deviceId}");
							loggerScope?.TrySetScopeMetadata("deviceId", deviceId);

							// A null encryptor, or one whose DeviceId differs from the reported id
							// ignoring case, fails authentication; the InvalidOperationException
							// is wrapped by the general catch below.
							var encryptor = await encryptorFactory.CreateDeviceEncryptorAsync(deviceId);
							if (encryptor == null)
							{
								context.Logger.LogError($"Unable to retrieve device encryptor for {deviceId}");
								throw new InvalidOperationException("Failed to authenticate device");
							}

							if (!encryptor.DeviceId.Equals(deviceId, StringComparison.InvariantCultureIgnoreCase))
							{
								context.Logger.LogError(
									$"Device encryptor id does not match reported id: Reported = {deviceId}, Encryptor = {encryptor.DeviceId}");
								throw new InvalidOperationException("Failed to authenticate device");
							}

							context.Features.Set<IDeviceEncryptorFeature>(new DeviceEncryptorFeature
							{
								Encryptor = encryptor
							});
							context.Logger.LogTrace($"Encryptor retrieved for {deviceId}");

							// Publishes the header factory on the connection's features for later
							// middleware.
							context.Features.Set(esFactory);
						}
					}
					catch (PreAuthenticationClosureException pace)
					{
						// A closure is passed on as is; any other exception, including
						// IllegalDeviceIdAuthenticationException, is wrapped with the original as
						// its inner exception.
						ex = pace;
					}
					catch (Exception e)
					{
						ex = new AuthenticationErrorException(
							context,
							"Error occurred during client authentication",
							e);
					}

					if (ex != null)
					{
						context.AbortAndSetError(ex);
					}
					else
					{
						await next(context);
					}
				};
			});
		}

		/// <summary>
		/// Raised when IsIdValid rejects the id decoded from the first header; Message includes
		/// that id.
		/// </summary>
		public class IllegalDeviceIdAuthenticationException :
			ConnectionAbortedException
		{
			public string DeviceId { get; }

			public override string Message =>
				$"A packet bearing an illegal identifier was detected : id = {DeviceId}";

			public IllegalDeviceIdAuthenticationException(
				string deviceId,
				ConnectionContext context)
				: base(context)
			{
				DeviceId = deviceId;
			}
		}

		public class AuthenticationErrorException : ConnectionAbortedException
		{
			public AuthenticationErrorException(
				ConnectionContext context,
				string message,
				Exception e)
				: base(context, message, e)
			{
			}
		}

		public class PreAuthenticationClosureException : ConnectionAbortedException
		{
			public PreAuthenticationClosureException(ConnectionContext context)
				: base(context, "Connection was closed before client could be authenticated")
			{
			}
		}
	}
}
