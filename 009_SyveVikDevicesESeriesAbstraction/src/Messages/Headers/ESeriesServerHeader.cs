using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Headers
{
    /// <summary>
    /// What the receiving side adds to a routed message: the device id, the time of receipt and
    /// free metadata (connection, CRC and segmentation facts, a title).
    /// </summary>
    [DataContract]
    public class ESeriesServerHeader : ICloneable
    {
        /// <summary>
        /// Id of the device the message came from.
        /// </summary>
        [DataMember] public string DeviceId { get; set; }

        /// <summary>
        /// When the message was received.
        /// </summary>
        [DataMember] public DateTimeOffset ServerTime { get; set; }

        /// <summary>
        /// Metadata by key; enumerate or change it under <see cref="DictionaryLock"/>.
        /// </summary>
        [DataMember] public Dictionary<string, object> Metadata { get; private set; } = new Dictionary<string, object>();

        /// <summary>
        /// Lock that guards <see cref="Metadata"/>: the dictionary itself, so a deserialized
        /// header (whose initializers never ran) has one too.
        /// </summary>
        [IgnoreDataMember] public object DictionaryLock => Metadata;

        /// <summary>
        /// Sets the metadata entry <paramref name="key"/> to <paramref name="value"/>.
        /// </summary>
        public void AddOrUpdateMetadata(string key, object value)
        {
            lock (DictionaryLock)
            {
                Metadata[key] = value;
            }
        }

        /// <summary>
        /// A copy with its own metadata dictionary; the values are shared.
        /// </summary>
        public object Clone()
        {
            lock (DictionaryLock)
            {
                return new ESeriesServerHeader
                {
                    DeviceId = DeviceId,
                    ServerTime = ServerTime,
                    Metadata = new Dictionary<string, object>(Metadata),
                };
            }
        }
    }
}
