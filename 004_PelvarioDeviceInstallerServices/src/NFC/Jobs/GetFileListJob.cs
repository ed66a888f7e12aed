/*
 * Asks the device's file server manager for its file list over NFC and turns the reply into one
 * text line per file. CreateCommand builds a middleware command whose map carries only the
 * AsciiFileList key. The two IsCorrespondingResponse overloads accept a map body keyed FileList or
 * AsciiFileList. ParseResponse reuses the private overload to get that map, then walks the nested
 * arrays of per-file status maps.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using Serilog;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    /// <summary>
    /// The result is a list of strings, and a reply that cannot be parsed yields an empty list, not
    /// null.
    /// </summary>
    public class GetFileListJob : ESeriesCommandAndResponseJob<List<string>>
    {
        /// <summary>
        /// These are compared against the lowercased text of each entry, so "True" or "TRUE" from
        /// the device also match.
        /// </summary>
        const string TrueString = "true";
        const string FalseString = "false";

        CancellationToken _cancellationToken;
        public GetFileListJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
        }

        protected override IESeriesRoutedMessage CreateCommand()
        {

            // A fresh message is built on each call and stamped with the current UTC time in Unix
            // milliseconds.
            var routedMessage = ESeriesRoutedMessageFactory.Create();

            routedMessage.DeviceTimestamp = (ulong) DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            routedMessage.MessageHeader.MessageType = MessageType.Command;
            routedMessage.MessageHeader.Class = Class.Middleware.FileServerManager;
            routedMessage.MessageHeader.Interface = Interface.Middleware;
            routedMessage.MessageHeader.Component = Component.Default;
            routedMessage.MessageHeader.LocationNumber = 0xfe;
            routedMessage.MessageHeader.LocationPrefix = Location.Default;
            routedMessage.MessageHeader.Instance = 0xfe;

            // The request names only the key, and the value under it is typed Invalid and wraps a
            // zero UInt32.
            var map = new ESeriesMap(key: MessageMapKey.AsciiFileList,
                                      value: new ESeriesTypedMessage(valueType: MessageValueType.Invalid,
                                                                      message: new ESeriesUInt32(0)));
            routedMessage.TypedMessage = new ESeriesTypedMessage(valueType: MessageValueType.Map, message: map);
            return routedMessage;
        }

        protected override bool IsCorrespondingResponse(IESeriesRoutedMessage message)
        {
            return IsCorrespondingResponse(message, out _);
        }

        bool IsCorrespondingResponse(IESeriesRoutedMessage message, out ESeriesMap eSeriesMap)
        {
            eSeriesMap = default;

            // Either key is accepted, so a reply tagged FileList passes as well as one echoing the
            // requested AsciiFileList key.
            return message.BodyIs(out eSeriesMap)
                && (eSeriesMap.KeyIs(MessageMapKey.FileList) || eSeriesMap.KeyIs(MessageMapKey.AsciiFileList));
        }

        protected override List<string> ParseResponse(IESeriesRoutedMessage message)
        {
            List<string> strings = new List<string>();

            // The outer map's value must be a non-empty array of messages; anything else,
            // including an empty array, goes straight to the error log and an empty result.
            if (IsCorrespondingResponse(message, out var eSeriesMap) && ((ESeriesTypedMessage)eSeriesMap).Message.Is(out ESeriesArray array)
                    && array.Value is ESeriesMessage[] esMessages && esMessages.Length > 0 )
            {
                foreach (var esMessage in esMessages)
                {
                    // Only elements that are FileStatus maps holding an array are read, and other
                    // elements are skipped without a log entry.
                    if (esMessage.Is(out ESeriesMap map) && map.KeyIs(MessageMapKey.FileStatus) && map.MessageIs(out ESeriesArray fileStatusArray) && fileStatusArray.Value is ESeriesMessage[] fileStatusEsMessages) {
                        string str = "";
                        // The explicit cast in this foreach requires every entry of the status
                        // array to be an ESeriesMap, otherwise an InvalidCastException is thrown.
                        foreach (ESeriesMap innerFileMap in fileStatusEsMessages)
                        {
                            var innerMessage = ((ESeriesTypedMessage)innerFileMap).Message;
                            // Entries whose text is not true or false are joined to str with a
                            // trailing ", ". A true or false entry appends Active or Inactive and
                            // adds str to the list. For example, entries "log.txt", "42", "true"
                            // build "log.txt, " then "log.txt, 42, " and finally add "log.txt, 42,
                            // Active".
                            if (innerMessage.ToString().ToLower().Equals(TrueString) || innerMessage.ToString().ToLower().Equals(FalseString))
                            {
                                switch (((ESeriesTypedMessage)innerFileMap).Message.ToString().ToLower())
                                {
                                    case TrueString:
                                        str = str + "Active";
                                        break;
                                    case FalseString:
                                        str = str + "Inactive";
                                        break;
                                    default:
                                        break;
                                }

                                strings.Add(str);
                            }
                            else
                            {
                                str = str + ((ESeriesTypedMessage)innerFileMap).Message + ", ";
                            }
                        }
                    }
                }
            }
            else
            {
                Log.Error("Unable to parse response for file list");
            }
            return strings;
        }
    }
}
