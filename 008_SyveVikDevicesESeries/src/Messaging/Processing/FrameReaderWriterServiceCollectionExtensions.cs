/*
 * Registers a routed-message frame reader and writer pair, together with the typed-message parser
 * and writer they depend on. It configures both option types to use the given memory pool, or the
 * shared pool when none is given. Each concrete reader or writer is registered once, and the
 * interface and base-class registrations resolve through that registration. All of them are
 * therefore transient, and every resolution builds a new instance.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Options;
using SyveVik.Devices.ESeries.Abstractions.Processing;
using SyveVik.Devices.Utility.Pipelines.Framing;
using SyveVik.Devices.Utility.Pipelines.Parsing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System.Buffers;

namespace SyveVik.Devices.ESeries.Messaging.Processing
{
	public static class FrameReaderWriterServiceCollectionExtensions
	{
		/// <summary>
		/// Provides an implementation of a frame reader and a frame writer in the Service Collection
		/// </summary>
		/// <typeparam name="TFrameReader"></typeparam>
		/// <typeparam name="TFrameWriter"></typeparam>
		/// <typeparam name="TParser"></typeparam>
		/// <typeparam name="TWriter"></typeparam>
		/// <param name="collection"></param>
		/// <returns></returns>
		public static IServiceCollection UseMessageFraming<TFrameReader, TFrameWriter, TParser, TWriter>( this IServiceCollection collection, MemoryPool<byte> memoryPool = null )
			where TFrameReader : ESeriesRoutedMessageFrameReaderBase
			where TFrameWriter : ESeriesRoutedMessageFrameWriterBase
			where TParser : class, IParser<ESeriesTypedMessage>
			where TWriter : class, IFrameWriter<ESeriesTypedMessage>
		{
			// Because readers are transient, a reader such as ESeriesRoutedMessageReaderV2 gets
			// its own segment table per instance, so all segments of one message must pass through
			// the same resolved reader. The casts to IFrameReader and IFrameWriter throw at
			// resolution time if the concrete type does not implement them.
			return collection.AddTransient<IParser<ESeriesTypedMessage>, TParser>()
							  .AddTransient<IFrameWriter<ESeriesTypedMessage>, TWriter>()
							  .Configure<RoutedMessageFrameReaderOptions>( options => options.SegmentBufferPool = memoryPool ?? MemoryPool<byte>.Shared )
							  .Configure<RoutedMessageFrameWriterOptions>( options => options.SegmentBufferPool = memoryPool ?? MemoryPool<byte>.Shared )
							  .AddTransient<IConfigureOptions<RoutedMessageFrameReaderOptions>, RoutedMessageFrameReaderOptionsSetup>()
							  .AddTransient<IConfigureOptions<RoutedMessageFrameWriterOptions>, RoutedMessageFrameWriterOptionsSetup>()
							  .AddTransient<TFrameReader>()
							  .AddTransient<TFrameWriter>()
							  .AddTransient<IFrameReader<IESeriesRoutedMessage>>( provider => ( IFrameReader<IESeriesRoutedMessage> )provider.GetRequiredService<TFrameReader>() )
							  .AddTransient<IFrameWriter<IESeriesRoutedMessage>>( provider => ( IFrameWriter<IESeriesRoutedMessage> )provider.GetRequiredService<TFrameWriter>() )
							  .AddTransient<ESeriesRoutedMessageFrameReaderBase, TFrameReader>( provider => provider.GetRequiredService<TFrameReader>() )
							  .AddTransient<ESeriesRoutedMessageFrameWriterBase, TFrameWriter>( provider => provider.GetRequiredService<TFrameWriter>() );
		}
	}
}
