/*
 * Turns a time-array message holding three numeric arrays into three-axis samples paired with the
 * array's frequency. TryCreateImpact checks the message shape and converts every axis to floats
 * using the first axis's element type. It then zips the axes index by index into Vector3 values.
 * Any shape mismatch or conversion exception becomes a false return. X, Y and Z project Samples
 * afresh on each enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace SyveVik.Devices.ESeries.Util.CommonMessages.Known
{
    public class Impact
    {
        public float Frequency { get; }
        
        public IEnumerable<Vector3> Samples { get; }
        
        public IEnumerable<float> X => Samples.Select(s => s.X);
        
        public IEnumerable<float> Y => Samples.Select(s => s.Y);
        
        public IEnumerable<float> Z => Samples.Select(s => s.Z);

        /// <summary>
        /// Samples is stored as given, without copying, so a lazy sequence would be re-evaluated by
        /// every enumeration of Samples, X, Y or Z.
        /// </summary>
        public Impact(float frequency, IEnumerable<Vector3> samples)
        {
            Frequency = frequency;
            Samples = samples;
        }

        public static bool TryCreateImpact(ESeriesMessage message, out Impact impact)
        {
            // Every false return leaves impact null.
            impact = default;

            // Message is time array
            if (!message.Is(out ESeriesTimeArray timeArray))
                return false;

            // Retrieve frequency
            var frequency = timeArray.Frequency;

            // Message contains three values
            if (!timeArray.ElementsAre(out ESeriesArray[] axis) || axis.Length != 3)
                return false;

            // Convert axis values to array of floats
            try
            {
                int length = default;
                float[][] floatAxis = default;

                // Only the first axis's element type is checked, and it is applied to all three. A
                // type not listed leaves floatAxis null, so reading its length throws and the
                // catch returns false.
                var elementType = axis[0].ElementType;
                // Each branch casts elements to float. Integers above 2^24 in magnitude round,
                // e.g. 16777217 becomes 16777216.
                if (elementType == MessageValueType.Int8)
                    floatAxis = axis.Select(axis => axis.ElementsAs<ESeriesInt8>().Select(e => (float)e.Value).ToArray()).ToArray();
                else if (elementType == MessageValueType.Uint8)
                    floatAxis = axis.Select(axis => axis.ElementsAs<ESeriesUInt8>().Select(e => (float)e.Value).ToArray()).ToArray();
                else if (elementType == MessageValueType.Int16)
                    floatAxis = axis.Select(axis => axis.ElementsAs<ESeriesInt16>().Select(e => (float)e.Value).ToArray()).ToArray();
                else if (elementType == MessageValueType.Uint16)
                    floatAxis = axis.Select(axis => axis.ElementsAs<ESeriesUInt16>().Select(e => (float)e.Value).ToArray()).ToArray();
                else if (elementType == MessageValueType.Int32)
                    floatAxis = axis.Select(axis => axis.ElementsAs<ESeriesInt32>().Select(e => (float)e.Value).ToArray()).ToArray();
                else if (elementType == MessageValueType.Uint32)
                    floatAxis = axis.Select(axis => axis.ElementsAs<ESeriesUInt32>().Select(e => (float)e.Value).ToArray()).ToArray();
                else if (elementType == MessageValueType.Int64)
                    floatAxis = axis.Select(axis => axis.ElementsAs<ESeriesInt64>().Select(e => (float)e.Value).ToArray()).ToArray();
                else if (elementType == MessageValueType.Uint64)
                    floatAxis = axis.Select(axis => axis.ElementsAs<ESeriesUInt64>().Select(e => (float)e.Value).ToArray()).ToArray();
                else if (elementType == MessageValueType.Float)
                    floatAxis = axis.Select(axis => axis.ElementsAs<ESeriesFloat32>().Select(e => (float)e.Value).ToArray()).ToArray();

                length = floatAxis[0].Length;

                // Axis lengths such as 4, 4, 3 throw here, and the catch below turns that into
                // false.
                if (floatAxis.Any(f => f.Length != length))
                    throw new ImpactParsingException("Length of each array is not even");

                var list = new List<Vector3>();
                // Sample i takes element i of each axis. For example, axes [1,2], [3,4], [5,6]
                // give (1,3,5) and (2,4,6). Empty axes give an impact with no samples and a true
                // result.
                for (var i = 0; i < length; i++)
                {
                    list.Add(new Vector3(floatAxis[0][i], floatAxis[1][i], floatAxis[2][i]));
                }
                
                impact = new Impact(frequency, list);
                return true;
            }
            catch (Exception)
            {
                // Every exception in the conversion ends here as false, including the length
                // exception thrown above.
                return false;
            }
        }
    }
}
