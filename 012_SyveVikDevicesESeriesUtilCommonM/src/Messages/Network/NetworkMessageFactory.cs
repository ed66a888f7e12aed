/*
 * Flattens a getMoteInfo response into a dictionary of strings. The dictionary is created only
 * when the message is a map with that key and its body parses as a map array. It then always gets
 * a mac entry. The ten counters are added only if every one has its expected type. The method
 * reports true whenever the dictionary was created, even if the counters were skipped.
 */
using System.Collections.Generic;
using System.Text;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Composite;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace SyveVik.Devices.ESeries.Util.CommonMessages.Messages.Network
{
    public static class NetworkMessageFactory
    {
        public static bool TryProcessMoteInfoMessage(IESeriesRoutedMessage message, out IDictionary<string, string> fields)
        {
            // Stays null unless both shape checks below pass, and the final null check turns that
            // into the return value.
            fields = default;

            // Is getMoteInfo response
            if (message.TypedMessage.Message.Is(out ESeriesMap map) && map.KeyIs(MessageMapKey.Getmoteinfo))
            {
                // Values are specified as a map that contains an array
                if (ESeriesMapArray.TryParse(map.Message, out var arr))
                {
                    string mac = default;
                    // Only a MAC given as an array of unsigned bytes is formatted. Each byte
                    // becomes two uppercase hex digits plus a colon, so bytes 0A 1B 2C end as
                    // 0A:1B:2C once the trailing colon is removed.
                    if (arr[MessageMapKey.GetmoteinfoMacaddress].Is(out ESeriesArray macArray) && macArray.ElementsAre(out ESeriesUInt8[] macByte))
                    {
                        var builder = new StringBuilder();
                        foreach (var element in macByte)
                        {
                            builder.Append(element.Value.ToString("X2"));
                            builder.Append(':');
                        }

                        // An empty byte array leaves the builder empty, so Remove(-1, 1) throws
                        // ArgumentOutOfRangeException.
                        mac = builder.Remove(builder.Length - 1, 1).ToString();
                    }

                    // The mac entry is added before the counters are validated. It is null if the
                    // MAC was absent or not bytes.
                    fields = new Dictionary<string, string>
                    {
                        { "mac",  mac }
                    };

                    // Validate and parse required values
                    if (arr[MessageMapKey.GetmoteinfoState].Is(out ESeriesUInt8 moteInfoState) &&
                        arr[MessageMapKey.GetmoteinfoNumnbrs].Is(out ESeriesUInt8 numNeighbors) &&
                        arr[MessageMapKey.GetmoteinfoNumgoodnbrs].Is(out ESeriesUInt8 numGoodNeighbors) &&
                        arr[MessageMapKey.GetmoteinfoRequestedbw].Is(out ESeriesUInt8 requestedBw) &&
                        arr[MessageMapKey.GetmoteinfoTotalneededbw].Is(out ESeriesUInt8 totalNeededBw) &&
                        arr[MessageMapKey.GetmoteinfoAssignedbw].Is(out ESeriesUInt8 assignedBw) &&
                        arr[MessageMapKey.GetmoteinfoPacketsreceived].Is(out ESeriesUInt8 packetsReceived) &&
                        arr[MessageMapKey.GetmoteinfoPacketslost].Is(out ESeriesUInt16 packetsLost) &&
                        arr[MessageMapKey.GetmoteinfoAvglatency].Is(out ESeriesUInt8 averageLatency) &&
                        arr[MessageMapKey.GetmoteinfoStatetime].Is(out ESeriesUInt16 timeInState))
                    {
                        // Add values to dictionary
                        fields.Add("moteInfoState", moteInfoState.ToString());
                        // Reaching here means all ten reads matched their types: packets lost and
                        // time in state as 16-bit unsigned, the other eight as 8-bit unsigned. One
                        // mismatch skips every addition. Each value is stored through its
                        // wrapper's ToString.
                        fields.Add("numNeighbors", numNeighbors.ToString());
                        fields.Add("numGoodNeighbors", numGoodNeighbors.ToString());
                        fields.Add("requestedBw", requestedBw.ToString());
                        fields.Add("totalNeededBw", totalNeededBw.ToString());
                        fields.Add("assignedBw", assignedBw.ToString());
                        fields.Add("packetsReceived", packetsReceived.ToString());
                        fields.Add("packetsLost", packetsLost.ToString());
                        fields.Add("averageLatency", averageLatency.ToString());
                        fields.Add("timeInState", timeInState.ToString());
                    }
                }
            }

            // Return true if we were able to process the message
            return fields != default;
        }
    }
}
