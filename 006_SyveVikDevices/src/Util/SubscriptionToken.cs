using System;
using System.Collections.Generic;

namespace SyveVik.Devices.Util
{
    /// <summary>
    /// An IDisposable object that automatically unsubscribes observers when it is disposed
    /// </summary>
    public class SubscriptionToken<T> : IDisposable
    {
        private Dictionary<IObserver<T>, Unsubscribe<T>> _unsubscribeDictionary;
        private IObserver<T> _observer;

        /// <summary>
        /// SubscriptionToken class constructor. Observer specified will be disposed from the provided dictionary
        /// </summary>
        /// <param name="observer">Observer to be disposed</param>
        /// <param name="unsubscriberDict">Dictionary of observers which will have the specified observer disposed from</param>
        public SubscriptionToken(IObserver<T> observer, Dictionary<IObserver<T>, Unsubscribe<T>> unsubscriberDict)
        {
            if (observer == null || unsubscriberDict == null)
            {
                throw new ArgumentNullException("SubscriptionToken passed null params");
            }

            // The fields are set only when the observer is already a key in the dictionary.
            if (unsubscriberDict.ContainsKey(observer))
            {
                _unsubscribeDictionary = unsubscriberDict;
                _observer = observer;
            }
        }

        #region IDisposable Interface

        /// <summary>
        /// Dispose of the subscription token and unsubscribe the observer reference
        /// </summary>
        public void Dispose()
        {
            // Disposing the Unsubscribe entry before removing the key takes the observer out of
            // its observer list as well as the dictionary. A second Dispose finds no key and does
            // nothing, as does one for an observer that was not a key at construction.
            if (_unsubscribeDictionary != null && _unsubscribeDictionary.ContainsKey(_observer))
            {
                _unsubscribeDictionary[_observer].Dispose();
                _unsubscribeDictionary.Remove(_observer);
            }
        }
        #endregion
    }
}
