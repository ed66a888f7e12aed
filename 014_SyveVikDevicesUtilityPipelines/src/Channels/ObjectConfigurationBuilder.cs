/*
 * Collects configuration actions, each paired with a state object, and applies them in insertion
 * order to an element. Persistent actions run on every Configure call; one-time actions run after
 * them and are then cleared, so each applies to a single element. The two lists are guarded by
 * separate locks, and Clone copies only the persistent list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveVik.Devices.Utility.Pipelines.Channels
{
    public class ObjectConfigurationBuilder<T>
    {
        protected readonly List<(Action<object, T>, object)> _configurations;
        
        /// <summary>
        /// Created by the first ConfigureOnce; null means nothing has been queued yet.
        /// </summary>
        protected List<(Action<object, T>, object)>          _oneTimeConfigurations;


        public ObjectConfigurationBuilder<T> Clone()
        {
            // The copy is taken under the lock so a concurrent Configure cannot change the list
            // mid-copy; queued one-time actions are not carried over.
            lock (_configLock)
                return new ObjectConfigurationBuilder<T>(_configurations, deepCopy: true);
        }
        protected readonly object _oneTimeLock = new object();
        protected readonly object _configLock = new object();
        /// <summary>
        /// With deepCopy false the caller's list is shared, so adds and clears through either side
        /// show in both; a null list starts empty.
        /// </summary>
        public ObjectConfigurationBuilder(List<(Action<object, T>, object)> configurations = null, bool deepCopy = true)
        {
            if (configurations == null)
            {
                _configurations = new List<(Action<object, T>, object)>();
            }
            else
                _configurations = deepCopy
                                      ? configurations.ToList()
                                      : configurations;
        }

        public ObjectConfigurationBuilder<T> ConfigureOnce((Action<object, T> configuration, object state) configuration)
        {
            lock(_oneTimeLock)
            {
                _oneTimeConfigurations = _oneTimeConfigurations ?? new List<(Action<object, T>, object)>();
                _oneTimeConfigurations.Add(configuration);
            }
            
            return this;
        }
        


        public void ClearOneTimeConfigurations() 
        {
            lock(_oneTimeLock)
                _oneTimeConfigurations?.Clear();
        }


 


        public void ClearConfigurations()
        {
            lock(_configLock)
                _configurations.Clear();
        }

        /// <summary>
        /// Stores a configuration to apply to an object
        /// </summary>
        /// <param name="configuration">First element is the method performing the configuration task</param>
        /// <returns>This instance of the builder to chain more configurations to the builder</returns>
        public ObjectConfigurationBuilder<T> Configure(
            (Action<object, T> configuration, object state) configuration)
        {
            lock(_configLock)
                _configurations.Add(configuration);
            return this;
        }
        
        public void Configure(T element)
        {
            lock(_configLock)
                foreach ((var action, object state) in _configurations)
                {
                    action(state, element);
                }

            // Checked outside the lock as a quick exit; inside it the queued actions run and the
            // list is emptied, so a later call does not repeat them.
            if (_oneTimeConfigurations == null) return;
            lock (_oneTimeLock)
            {
                foreach ((var action, object state) in _oneTimeConfigurations)
                {
                    action(state, element);
                }

                _oneTimeConfigurations.Clear();
            }
        }
    }
}
