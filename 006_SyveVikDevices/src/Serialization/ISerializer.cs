using System.IO;

namespace SyveVik.Devices.Serialization
{
    /// <summary>
    /// A class that writes and reads its own packed form; Packer and Unpacker hand such members
    /// the stream instead of going through their properties and fields.
    /// </summary>
    public interface ISerializer
    {
        /// <summary>
        /// Writes the object to <paramref name="stream"/> at its current position.
        /// </summary>
        void Serialize(Stream stream);

        /// <summary>
        /// Reads the object from <paramref name="stream"/> at its current position.
        /// </summary>
        void Deserialize(Stream stream);
    }
}
