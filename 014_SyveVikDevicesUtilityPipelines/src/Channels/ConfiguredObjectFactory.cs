using System;

namespace SyveVik.Devices.Utility.Pipelines.Channels
{
    /// <summary>
    /// Keeps one pre-created instance that BuildConfigured hands out and then replaces with a fresh
    /// one.
    /// </summary>
    public class ConfiguredObjectFactory<T> : ObjectConfigurationBuilder<T>
    {
        private T  _element;
        private readonly Func<T> _factory;

        /// <summary>
        /// A factory that incorporates common object configuration setup
        /// </summary>
        /// <param name="factory">A method to create new instances of the object to configure</param>
        public static ConfiguredObjectFactory<T> CreateNew(Func<T> factory) => new ConfiguredObjectFactory<T>(factory);

        /// <summary>
        /// A simple factory for objects that incorporates common object configuration setup
        /// </summary>
        public static ObjectConfigurationBuilder<U> CreateNew<U>() where U:new() => new ConfiguredObjectFactory<U>(() => new U());

        public void Reset()
        {
            _element = _factory();
        }
        
        /// <summary>
        /// Starts with an empty configuration list, and Reset creates the first instance so
        /// BuildConfigured has one ready.
        /// </summary>
        public ConfiguredObjectFactory(Func<T> factory):base(null, true)
        {
            _factory = factory;
            Reset();
        }

        public T BuildRaw()
        {
            // Raw builds skip both the persistent and the one-time configurations.
            return _factory();
        }

        public T BuildRawAndConfigureOnce(Action<T> config)
        {
            var retVal = _factory();
            config(retVal);
            return retVal;
        }

        public T BuildConfigured()
        {
            // Take the prepared instance before Reset replaces it. Each call then returns a
            // distinct object while the next one is already created.
            var element = _element;
            
            Reset();
            lock(_configLock)
                foreach ((var action, object state) in _configurations)
                {
                    action(state, element);
                }
            // With no one-time configurations queued, only the persistent ones apply.
            if (_oneTimeConfigurations == null) return element;
            lock (_oneTimeLock)
            {
                foreach ((var action, object state) in _oneTimeConfigurations)
                {

                    action(state, element);
                }

                // Cleared under the lock so each one-time configuration applies to exactly one
                // built object.
                _oneTimeConfigurations.Clear();
            }

            return element;
        }

        /// <summary>
        /// NOTE: Used with Microsoft DI and DataflowManager Builders. Not to be used directly!
        /// </summary>
        public ConfiguredObjectFactory(Func<T> factory, System.Collections.Generic.List<(Action<object, T>, object)> defaultConfigurations = null
                                     , bool deepCopy = false) : base(defaultConfigurations, deepCopy)
        {
            _factory = factory;
            Reset();
        }
    }
}
