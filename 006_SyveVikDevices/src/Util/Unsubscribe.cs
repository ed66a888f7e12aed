using System;
using System.Collections.Generic;

namespace SyveVik.Devices.Util
{
    /// <summary>
    /// Unsubscribe class used to remove observer references from the PlatformObservable
    /// </summary>
    public class Unsubscribe<T> : IDisposable
    {
        private List<IObserver<T>> _observers;
        private IObserver<T> _observer;

        /// <summary>
        /// Unsubscribe constructor
        /// </summary>
        /// <param name="observers">The class list of observers</param>
        /// <param name="observer">The observer to be removed from observers</param>
        public Unsubscribe(List<IObserver<T>> observers, IObserver<T> observer)
        {
            if (observer == null || observers == null)
            {
                throw new ArgumentNullException("Unsubscriber passed null params");
            }

            // The fields are set only when the observer is already in the list.
            if (observers.Contains(observer))
            {
                _observers = observers;
                _observer = observer;
            }
        }

        #region IDisposable Interface

        /// <summary>
        /// Dispose of the Unsubscriber
        /// </summary>
        public void Dispose()
        {
            // A second Dispose finds the observer gone and does nothing, as does one for an
            // observer that was not in the list at construction.
            if (_observers != null && _observers.Contains(_observer))
            {
                _observers.Remove(_observer);
            }
        }
        #endregion
    }
}
