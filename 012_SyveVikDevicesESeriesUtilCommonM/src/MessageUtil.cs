/*
 * Builds predicates for waiting on a device's reply to a request. Each delegate returns true when
 * a response is recognised as an answer, and reports through wasAcked whether that answer was an
 * acknowledgement. A false return means the response was not recognised, which includes the case
 * where inspecting it throws.
 */
using System;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.Utility.Enumerations;
using SyveVik.Devices.Utility.Pipelines.Channels;

namespace SyveVik.Devices.ESeries.Util.CommonMessages
{
    public static class MessageUtil
    {
        public static WaitForAndParseDelegate<IESeriesRoutedMessage, bool> CreateV2AckNackValidator(IESeriesRoutedMessage sentMessage)
        {
            // wasAcked is assigned first because an out parameter must be set on every path,
            // including the catch return; read it only when the delegate returns true.
            return (IESeriesRoutedMessage response, out bool wasAcked) =>
            {
                wasAcked = false;

                try
                {
                    if (response.IsV2AckFor(sentMessage, out wasAcked))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                return false;
            };
        }

        public static WaitForAndParseDelegate<IESeriesRoutedMessage, bool> CreateAckNackValidatorFor(Enumeration mapKey)
        {
            return (IESeriesRoutedMessage response, out bool wasAcked) =>
            {
                wasAcked = false;

                try
                {
                    // Ack is tested before nack, so a response matching both counts as
                    // acknowledged, and one matching neither falls through to false.
                    if (response.IsAckFor(mapKey))
                    {
                        wasAcked = true;
                        return true;
                    }
                    else if (response.IsNackFor(mapKey))
                    {
                        wasAcked = false;
                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                return false;
            };
        }
    }
}
