using System.Collections;
using System.Collections.Generic;

namespace SyveVik.Devices.Utility.Misc
{
    /// <summary>
    /// Yields the elements of a sequence whose bit in the mask is set: element i is kept when
    /// bit i is true. Elements past the end of the mask are dropped.
    /// </summary>
    public class MaskedEnumerable<T> : IEnumerable<T>
    {
        private readonly IEnumerable<T> _enumerable;
        private readonly BitArray _mask;

        /// <summary>
        /// Pairs <paramref name="enumerable"/> with the mask <paramref name="ba"/>.
        /// </summary>
        public MaskedEnumerable(IEnumerable<T> enumerable, BitArray ba)
        {
            _enumerable = enumerable;
            _mask = ba;
        }

        /// <inheritdoc />
        public IEnumerator<T> GetEnumerator()
        {
            int i = 0;

            foreach (var element in _enumerable)
            {
                if (i >= _mask.Length)
                    yield break;

                if (_mask[i++])
                    yield return element;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
