/*
 * Immutable value type holding three float components, used for one sample across the three impact
 * axes.
 */
namespace SyveVik.Devices.ESeries.Util.CommonMessages.Known
{
    public readonly struct Vector3
    {
        public float X { get; }
        public float Y { get; }
        public float Z { get; }

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}
