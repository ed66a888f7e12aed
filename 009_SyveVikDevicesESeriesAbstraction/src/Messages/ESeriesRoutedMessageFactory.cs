/*
 * Chooses which routed message class Create returns, based on a process-wide format number. A
 * static delegate holds the active constructor; the static constructor starts it at format 1, and
 * SetVersion switches it between format 1 and format 2 and records the number in Version. The
 * delegate and Version are static, so one choice applies to every caller in the process.
 */
using System;

using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;

namespace SyveVik.Devices.ESeries.Abstractions.Messages
{
    public static class ESeriesRoutedMessageFactory
    {
        private static Func<IESeriesRoutedMessage> _factory;

        /// <summary>
        /// Both object initializers are empty, so Create returns a default-constructed message of
        /// either format.
        /// </summary>
        private static ESeriesRoutedMessageV1 CreateV1() =>
            new ESeriesRoutedMessageV1
            {
            };
    
        private static ESeriesRoutedMessageV2 CreateV2() =>
            new ESeriesRoutedMessageV2
            {
            };

        static ESeriesRoutedMessageFactory()
        {
            _factory = CreateV1;
            Version = 1;
        }

        public static int Version { get; set; }

        public static void SetVersion(int version)
        {
            switch (version)
            {
                case 1:
                    {
                        _factory = CreateV1;
                        break;
                    }
                case 2:
                    {
                        _factory = CreateV2;
                        break;
                    }
                default:
                    {
                        // Any other value throws before Version is assigned, so the format in
                        // force stays unchanged.
                        throw new Exception("Message Format version must be 1 or 2");
                    }
            }

            Version = version;
        }

        public static IESeriesRoutedMessage Create()
        {
            return _factory();
        }
    }
}
