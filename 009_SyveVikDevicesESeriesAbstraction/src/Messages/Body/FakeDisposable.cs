using System;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Body
{
    /// <summary>
    /// An owner that has nothing to release.
    /// </summary>
    public sealed class FakeDisposable : IDisposable
    {
        /// <summary>
        /// The shared instance.
        /// </summary>
        public static FakeDisposable Default { get; } = new FakeDisposable();

        /// <inheritdoc />
        public void Dispose()
        {
        }
    }
}
