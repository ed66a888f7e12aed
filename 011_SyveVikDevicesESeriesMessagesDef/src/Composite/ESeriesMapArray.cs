using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Messages.Default.Composite
{
    /// <summary>
    /// The maps of an array (or dynamic array) whose elements are all maps, looked up by key.
    /// </summary>
    public class ESeriesMapArray : IEnumerable<ESeriesMap>
    {
        private readonly List<ESeriesMap> _maps;

        private ESeriesMapArray(List<ESeriesMap> maps)
        {
            _maps = maps;
        }

        /// <summary>
        /// The value of the first map whose key has the id of <paramref name="key"/>; null when
        /// there is none.
        /// </summary>
        public ESeriesMessage this[Enumeration key] => _maps.FirstOrDefault(m => m.Key.IdEquals(key))?.Message;

        /// <summary>
        /// Reads an array or dynamic array of maps (or a single map), also inside a typed message.
        /// </summary>
        public static bool TryParse(ESeriesMessage message, out ESeriesMapArray mapArray)
        {
            mapArray = null;
            switch (message)
            {
                case ESeriesMap map:
                    mapArray = new ESeriesMapArray(new List<ESeriesMap> { map });
                    return true;
                case ESeriesTypedMessage typed:
                    return TryParse(typed.Message, out mapArray);
                case ESeriesArray array:
                    return TryParseArray(array, out mapArray);
                case ESeriesDynamicArray dynamicArray:
                    return TryParseDynamicArray(dynamicArray, out mapArray);
                default:
                    return false;
            }
        }

        /// <summary>
        /// True when every element of <paramref name="array"/> is a map, and it has elements or
        /// its element type is the map type.
        /// </summary>
        public static bool TryParseArray(ESeriesArray array, out ESeriesMapArray mapArray)
        {
            mapArray = null;
            var elements = array.Value.ToList();
            if (elements.Count == 0 && !array.IsMapArray() || !elements.All(e => e is ESeriesMap))
                return false;

            mapArray = new ESeriesMapArray(elements.Cast<ESeriesMap>().ToList());
            return true;
        }

        /// <summary>
        /// True when <paramref name="array"/> has elements and each is a map or holds one.
        /// </summary>
        public static bool TryParseDynamicArray(ESeriesDynamicArray array, out ESeriesMapArray mapArray)
        {
            mapArray = null;
            var maps = array.Value.Select(e => e as ESeriesMap ?? e.Message as ESeriesMap).ToList();
            if (maps.Count == 0 || maps.Any(m => m == null))
                return false;

            mapArray = new ESeriesMapArray(maps);
            return true;
        }

        /// <inheritdoc />
        public IEnumerator<ESeriesMap> GetEnumerator() => _maps.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
