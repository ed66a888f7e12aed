/*
 * Pairs the receive and send states of a duplex pipe into one value type, with field-by-field
 * equality, matching == and != operators, and a hash built from both states.
 */
using System;

namespace SyveVik.Devices.Utility.Pipelines.Processing
{
    public struct DuplexPipeStatus : IEquatable<DuplexPipeStatus>
    {
        public PipeTaskStatus ReceiveStatus { get; set; }
        
        public PipeTaskStatus SendStatus { get; set; }

        public bool Equals(DuplexPipeStatus other)
        {
            return ReceiveStatus == other.ReceiveStatus &&
                   SendStatus == other.SendStatus;
        }

        public override bool Equals(object obj)
        {
            // A null or boxed value of any other type is never equal.
            if (obj is null) return false;
            
            return obj is DuplexPipeStatus other && Equals(other);
        }

        public override int GetHashCode()
        {
            // Order matters: with states 1 and 2 this gives 397 ^ 2 = 399, while swapped it gives
            // 794 ^ 1 = 795.
            return ((int) ReceiveStatus * 397) ^ (int) SendStatus;
        }

        public static bool operator ==(DuplexPipeStatus left, DuplexPipeStatus right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DuplexPipeStatus left, DuplexPipeStatus right)
        {
            return !left.Equals(right);
        }
    }
}
