using System;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Body
{
    /// <summary>
    /// Base of every message value.
    /// </summary>
    [DataContract]
    public abstract class ESeriesMessage : ICloneable
    {
        /// <summary>
        /// A deep copy of the value.
        /// </summary>
        public abstract object Clone();
    }

    /// <summary>
    /// A message value of type <typeparamref name="T"/>.
    /// </summary>
    [DataContract]
    public abstract class ESeriesMessage<T> : ESeriesMessage
    {
        /// <summary>
        /// The value.
        /// </summary>
        protected T _value;

        /// <summary>
        /// Creates a message holding the default value.
        /// </summary>
        protected ESeriesMessage()
        {
        }

        /// <summary>
        /// Creates a message holding <paramref name="value"/>.
        /// </summary>
        protected ESeriesMessage(T value)
        {
            _value = value;
        }

        /// <summary>
        /// The value.
        /// </summary>
        [DataMember]
        public virtual T Value
        {
            get => _value;
            set => _value = value;
        }

        /// <summary>
        /// The value as text.
        /// </summary>
        public override string ToString() => _value?.ToString();
    }
}
