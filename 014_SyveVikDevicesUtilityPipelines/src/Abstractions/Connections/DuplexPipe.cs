using System.IO.Pipelines;

namespace SyveVik.Devices.Abstractions.Connections
{
    /// <summary>
    /// A reader and a writer taken together as one <see cref="IDuplexPipe"/>.
    /// </summary>
    public sealed class DuplexPipe : IDuplexPipe
    {
        /// <summary>
        /// Creates the pipe from its two ends.
        /// </summary>
        public DuplexPipe(PipeReader reader, PipeWriter writer)
        {
            Input = reader;
            Output = writer;
        }

        /// <inheritdoc />
        public PipeReader Input { get; }

        /// <inheritdoc />
        public PipeWriter Output { get; }

        /// <summary>
        /// Creates two pipes crossed over: what the application writes the transport reads, and
        /// the other way round.
        /// </summary>
        public static DuplexPipePair CreateConnectionPair(PipeOptions inputOptions, PipeOptions outputOptions)
        {
            var input = new Pipe(inputOptions);
            var output = new Pipe(outputOptions);

            var transportToApplication = new DuplexPipe(output.Reader, input.Writer);
            var applicationToTransport = new DuplexPipe(input.Reader, output.Writer);

            return new DuplexPipePair(applicationToTransport, transportToApplication);
        }

        /// <summary>
        /// The two crossed ends made by <see cref="CreateConnectionPair"/>.
        /// </summary>
        public readonly struct DuplexPipePair
        {
            /// <summary>
            /// The end the consumers of the connection use.
            /// </summary>
            public IDuplexPipe Transport { get; }

            /// <summary>
            /// The end the transport pumps.
            /// </summary>
            public IDuplexPipe Application { get; }

            /// <summary>
            /// Creates the pair.
            /// </summary>
            public DuplexPipePair(IDuplexPipe transport, IDuplexPipe application)
            {
                Transport = transport;
                Application = application;
            }
        }
    }
}
