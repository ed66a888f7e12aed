using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Serilog;
using System;

namespace Pelvario.DeviceInstaller.Services.OCR
{
    /// <summary>
    /// An asset id parser for European-style vehicle numbers
    /// Checks for:
    ///   - vehicle type, country code, info and serial number followed by a check digit
    /// </summary>
    public class EuAssetIdParser : BaseAssetIdParser
    {
        /// <summary>
        /// Singleline lets each .* span line breaks, so the groups may be spread across separate
        /// OCR lines with any text between them.
        /// </summary>
        private const string RegexPattern = @"(?<vehicleType>\d{2}).*(?<countryCode>\d{2}).*(?<info>(\d\s?){4}).*(?<serialNumber>(\d\s?){3})\s*(?<check>\-?\d)";

        private const string NonNumericRegexPattern = @"\D";

        internal Regex Regex { get; }

        internal Regex NonNumericRegex { get; }

        /// <summary>
        /// The baseline confidence of a full image result
        /// </summary>
        protected override float ImageBaselineConfidence => 0.9f;

        /// <summary>
        /// The baseline confidence of a text block result
        /// </summary>
        protected override float BlockBaselineConfidence => 0.98f;

        /// <summary>
        /// The baseline confidence of a text line result
        /// </summary>
        protected override float LineBaselineConfidence => 0.99f;

        /// <summary>
        /// The baseline confidence of a text element result
        /// </summary>
        protected override float ElementBaselineConfidence => 1.0f;

        public EuAssetIdParser()
        {
            Regex = new Regex(RegexPattern, RegexOptions.Singleline);

            NonNumericRegex = new Regex(NonNumericRegexPattern);
        }

        internal override IEnumerable<AssetIdParseResult> ParseAssetId(string text, float baselineConfidence)
        {
            var match = Regex.Match(text);
            while (match != null && match.Success)
            {
                // Each group is reduced to digits only, so the optional spaces and the dash from
                // the match never reach the id or the check.
                var vehicleType = NonNumericRegex.Replace(match.Groups["vehicleType"].Value, "");
                var countryCode = NonNumericRegex.Replace(match.Groups["countryCode"].Value, "");
                var info = NonNumericRegex.Replace(match.Groups["info"].Value, "");
                var serialNumber = NonNumericRegex.Replace(match.Groups["serialNumber"].Value, "");
                var check = NonNumericRegex.Replace(match.Groups["check"].Value, "");

                float confidence;

                // if we calculated correctly from the data found
                if (check == CalculateCheckDigit(vehicleType + countryCode + info + serialNumber))
                {
                    // A dash written before the check digit counts as extra evidence: full
                    // baseline with it, 0.9× without it.
                    if (match.Groups["check"].Value.Contains("-"))
                    {
                        confidence = 1.0f * baselineConfidence;
                    }
                    else
                    {
                        confidence = 0.9f * baselineConfidence;
                    }
                }
                // if it doesn't match the data then maybe a number was misread somewhere
                else
                {
                    confidence = 0.5f * baselineConfidence;
                }

                yield return new AssetIdParseResult
                {
                    AssetId = vehicleType + " " + countryCode + " " + info + " " + serialNumber + "-" + check,
                    Confidence = confidence,
                    InputText = text
                };

                match = match.NextMatch();
            }
        }

        /// <summary>
        /// Luhn-style check over the digits. For "3180" the weights 2,1,2,1 give 6, 1, 16→1+6=7 and
        /// 0, so the sum is 14, the last digit is 4 and the check is 6.
        /// </summary>
        internal string CalculateCheckDigit(string vehicleNumber)
        {
            // Strip the input of everything thats not a digit just in case
            vehicleNumber = NonNumericRegex.Replace(vehicleNumber, "");

            int sum = 0;
            for (int i = 0; i < vehicleNumber.Length; i++)
            {
                char c = vehicleNumber[i];
                int digit;
                // Only digits remain after the strip above, so this throw is a last guard against
                // anything else.
                if (!int.TryParse(c.ToString(), out digit))
                {
                    throw new Exception(string.Format("Unexpected character found in vehicle number: {0}", c));
                }

                // multiplier is is 2,1 repeating starting with a multiplier of 2 for the
                // second to last digit (the last digit is the check itself) and alternating
                // for every other digit
                int multiplier = ((i + 1) % 2) + 1;

                // compute the digit to add to the final sum
                int add = digit * multiplier;

                // the final sum is the sum of the individual digits of the conversion
                // above (ex 06 = 0 + 6, 14 = 1 + 4)
                sum += (add / 10) + (add % 10);
            }

            int lastDigit = sum % 10;
            // A sum ending in 0 gives check 0 rather than 10, so the result is always one digit.
            int checkDigit = lastDigit == 0 ? 0 : 10 - lastDigit;

            return checkDigit.ToString();
        }
    }
}
