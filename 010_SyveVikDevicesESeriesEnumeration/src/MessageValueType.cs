using SyveVik.Devices.Utility.Enumerations;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Enumerations.Default
{
    /// <summary>
    /// Type code of a message value, equal to the TypeCode of the matching value class
    /// ([ESeriesMessageMetadata]); Invalid (no value) is 0.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Enumeration))]
    public class MessageValueType : Enumeration
    {
        /// <summary>
        /// Invalid
        /// </summary>
        public static readonly MessageValueType Invalid = new MessageValueType("Invalid", "MESSAGE_VALUE_TYPE_INVALID", 0);

        /// <summary>
        /// Bool
        /// </summary>
        public static readonly MessageValueType Bool = new MessageValueType("Bool", "MESSAGE_VALUE_TYPE_BOOL", 1);

        /// <summary>
        /// Uint8
        /// </summary>
        public static readonly MessageValueType Uint8 = new MessageValueType("Uint8", "MESSAGE_VALUE_TYPE_UINT8", 2);

        /// <summary>
        /// Int8
        /// </summary>
        public static readonly MessageValueType Int8 = new MessageValueType("Int8", "MESSAGE_VALUE_TYPE_INT8", 3);

        /// <summary>
        /// Uint16
        /// </summary>
        public static readonly MessageValueType Uint16 = new MessageValueType("Uint16", "MESSAGE_VALUE_TYPE_UINT16", 4);

        /// <summary>
        /// Int16
        /// </summary>
        public static readonly MessageValueType Int16 = new MessageValueType("Int16", "MESSAGE_VALUE_TYPE_INT16", 5);

        /// <summary>
        /// Uint32
        /// </summary>
        public static readonly MessageValueType Uint32 = new MessageValueType("Uint32", "MESSAGE_VALUE_TYPE_UINT32", 6);

        /// <summary>
        /// Int32
        /// </summary>
        public static readonly MessageValueType Int32 = new MessageValueType("Int32", "MESSAGE_VALUE_TYPE_INT32", 7);

        /// <summary>
        /// Uint64
        /// </summary>
        public static readonly MessageValueType Uint64 = new MessageValueType("Uint64", "MESSAGE_VALUE_TYPE_UINT64", 8);

        /// <summary>
        /// Int64
        /// </summary>
        public static readonly MessageValueType Int64 = new MessageValueType("Int64", "MESSAGE_VALUE_TYPE_INT64", 9);

        /// <summary>
        /// Float
        /// </summary>
        public static readonly MessageValueType Float = new MessageValueType("Float", "MESSAGE_VALUE_TYPE_FLOAT", 10);

        /// <summary>
        /// Double
        /// </summary>
        public static readonly MessageValueType Double = new MessageValueType("Double", "MESSAGE_VALUE_TYPE_DOUBLE", 11);

        /// <summary>
        /// String
        /// </summary>
        public static readonly MessageValueType String = new MessageValueType("String", "MESSAGE_VALUE_TYPE_STRING", 12);

        /// <summary>
        /// Map
        /// </summary>
        public static readonly MessageValueType Map = new MessageValueType("Map", "MESSAGE_VALUE_TYPE_MAP", 13);

        /// <summary>
        /// Array
        /// </summary>
        public static readonly MessageValueType Array = new MessageValueType("Array", "MESSAGE_VALUE_TYPE_ARRAY", 14);

        /// <summary>
        /// TimeArray
        /// </summary>
        public static readonly MessageValueType TimeArray = new MessageValueType("TimeArray", "MESSAGE_VALUE_TYPE_TIME_ARRAY", 15);

        /// <summary>
        /// DynamicArray
        /// </summary>
        public static readonly MessageValueType DynamicArray = new MessageValueType("DynamicArray", "MESSAGE_VALUE_TYPE_DYNAMIC_ARRAY", 16);

        /// <summary>
        /// Raw
        /// </summary>
        public static readonly MessageValueType Raw = new MessageValueType("Raw", "MESSAGE_VALUE_TYPE_RAW", 17);

        /// <summary>
        /// Xml
        /// </summary>
        public static readonly MessageValueType Xml = new MessageValueType("Xml", "MESSAGE_VALUE_TYPE_XML", 18);

        /// <summary>
        /// Json
        /// </summary>
        public static readonly MessageValueType Json = new MessageValueType("Json", "MESSAGE_VALUE_TYPE_JSON", 19);

        /// <summary>
        /// Creates a new instance of <see cref="MessageValueType"/>
        /// </summary>
        public MessageValueType(string name, string originalName, int id)
            : base(name, originalName, id)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="MessageValueType"/>
        /// </summary>
        public MessageValueType()
        {
        }

        /// <summary>
        /// Caches the members of the type
        /// </summary>
        static MessageValueType()
        {
            CacheTypeMembers<MessageValueType>(null);
        }
    }
}
