/*
 * Matches a struct item whose raw bytes are identical to the stored value.
 */
using System.Runtime.CompilerServices;

namespace SyveVik.Devices.Utility.Validation.Primitives
{
    public class ValueSpecification<T>
        : Specification<T>
        where T : struct
    {
        private T _value;

        public ValueSpecification(ref T value)
        {
            _value = value;
        }

        public unsafe override bool Matches(T item)
        {
            int size = Unsafe.SizeOf<T>();
            // The field is copied into a local, so that both pointers refer to stack memory, which
            // the garbage collector does not move.
            T value = _value;
            byte* source = (byte*)Unsafe.AsPointer(ref value);
            byte* target = (byte*)Unsafe.AsPointer(ref item);

            bool match = true;
            int i = 0;
            // Stops at the first differing byte; if every one of the SizeOf<T>() bytes matches,
            // the result is true.
            while (match && i < size)
            {
                match = source[i] == target[i];
                i++;
            }

            return match;
        }
    }
}
