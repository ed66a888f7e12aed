/*
 * Turns an error reply from the token endpoint into an exception. The JSON body maps to Body, and
 * TryParse splits error_description with ErrorDescriptionPattern into code, message, correlation
 * id and timestamp. The constructor falls back to the raw error and description when that split
 * fails.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Pelvario.DeviceInstaller.Services.Auth.Models
{
    public class B2CException : Exception
    {
        /// <summary>
        /// For "E1: Bad grant Correlation ID: {guid} Timestamp: {time}" this gives errorCode E1,
        /// message "Bad grant", then the guid and time. The greedy message group runs up to the
        /// last "Correlation ID:" label.
        /// </summary>
        public const string ErrorDescriptionPattern = @"^(?<errorCode>\w+)\:\s*(?<message>.*)\s*Correlation ID\:\s*(?<correlationId>\S*)\s*Timestamp\:\s*(?<timestamp>.*)\s*$";

        public class Body
        {
            [JsonProperty("error")]
            public string Error { get; set; }

            [JsonProperty("error_description")]
            public string Description { get; set; }

            [JsonIgnore]
            public string Code => Description?.Substring(0, Description.IndexOf(':'));
        }

        public string Error { get; }

        public string ErrorCode { get; }

        public Guid CorrelationId { get; }

        public DateTime Timestamp { get; }

        public override string Message { get; }

        public static Regex ErrorDescriptionRegex = new Regex(ErrorDescriptionPattern);

        public B2CException(Body body)
        {
            // On the fallback path ErrorCode stays null, and CorrelationId and Timestamp keep
            // their default values.
            if (!TryParse(body, out string error, out string errorCode, out string message, out Guid correlationId, out DateTime timestamp))
            {
                Error = body.Error;
                Message = body.Description;
            }
            else
            {
                Error = error;
                ErrorCode = errorCode;
                Message = message;
                CorrelationId = correlationId;
                Timestamp = timestamp;
            }
        }

        public static bool TryParse(Body body,
            out string error,
            out string errorCode,
            out string message,
            out Guid correlationId,
            out DateTime timestamp)
        {
            error = null;
            errorCode = null;
            message = null;
            correlationId = default;
            timestamp = default;

            if (body is null) return false;
            error = body.Error;

            if (body.Description is null) return false;
            var match = ErrorDescriptionRegex.Match(body.Description);
            if (!match.Success) return false;

            errorCode = match.Groups["errorCode"]?.Value?.Trim();
            message = match.Groups["message"]?.Value?.Trim();

            // The guid and the invariant-culture timestamp must both parse for success, even
            // though errorCode and message are already filled in.
            if (!Guid.TryParse(match.Groups["correlationId"].Value, out correlationId)) return false;
            if (!DateTime.TryParse(match.Groups["timestamp"].Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out timestamp)) return false;

            return true;
        }
    }
}
