/*
 * Supplies and vets AES objects for an object pool: Create builds one with the options' factory
 * delegate and counts it, and Return compares that count with the configured maximum to decide
 * whether the object is kept.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.ObjectPool;
using Microsoft.Extensions.Options;

namespace SyveVik.Devices.Cryptography.AlgProviders
{
    /// <inheritdoc />
    /// <summary>
    /// An object policy provides AES objects for pooling
    /// </summary>
    public class AesAlgorithmPooledObjectPolicy : PooledObjectPolicy<Aes>
    {
        private readonly ILogger _logger;
        private readonly bool _enableLogging;
        private readonly int _maxObjects;
        /// <summary>
        /// Live object count: raised on each Create and lowered only when Return destroys an
        /// object.
        /// </summary>
        private int _created = 0;
        private readonly Func<Aes> _algFactory;
        
        public AesAlgorithmPooledObjectPolicy(IOptions<AesAlgorithmPoolingOptions> algorithmOptions, ILoggerFactory loggerFactory = null)
        {
            var ao = algorithmOptions.Value ?? throw new ArgumentNullException(nameof(algorithmOptions));

            // Logging needs both a logger factory and the option switched on, and _logger is only
            // used behind this flag.
            _enableLogging = loggerFactory != null && ao.EnableLogging;
            _logger = loggerFactory?.CreateLogger("Aes Pool Policy");
            _algFactory = ao.AlgorithmFactory;
            _maxObjects = ao.MaxObjects;
        }
        
        /// <inheritdoc />
        public override Aes Create()
        {
            if (_enableLogging) _logger.LogTrace("Created AES object");
            Interlocked.Increment(ref _created);
            
            return _algFactory();
        }

        /// <inheritdoc />
        public override bool Return(Aes obj)
        {
            // With MaxObjects 10, an object returned after eleven creations is cleared and
            // disposed, which brings the count back to 10; returning false tells the pool not to
            // keep it.
            if (_created > _maxObjects)
            {
                if (_enableLogging) _logger.LogTrace($"Returned AES exceeded maximum of {_maxObjects}... destroying");
                
                obj.Clear();
                obj.Dispose();
                Interlocked.Decrement(ref _created);
                
                return false;
            }
            
            return true;
        }
    }
}
