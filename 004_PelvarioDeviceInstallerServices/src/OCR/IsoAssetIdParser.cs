using System.Collections.Generic;
using System.Text.RegularExpressions;
using Pelvario.DeviceInstaller.Services.Other;
using System;

namespace Pelvario.DeviceInstaller.Services.OCR
{
    /// <summary>
    /// An asset id parser for ISO-style container ids
    /// Checks for:
    ///   - owner code, category identifier, serial number and check digit
    ///   - a bare serial number when no full id is found
    /// </summary>
    public class IsoAssetIdParser : BaseAssetIdParser
    {
        private const string RegexPattern = @"(?<ownerCode>[A-Z]{1,3})\s*(?<categoryIdentifier>[U|J|Z]${0})\s*(?<serialNumber>(\d\-*\s*){6})\s*(?<checkDigit>(\-*\d){1})";

        /// <summary>
        /// Fallback only: 7–8 digits, with dashes or whitespace allowed between them.
        /// </summary>
        private const string SerialRegexPattern = @"(?<serialNumber>(\d\-*\s*){7,8})";

        private const string WhiteSpaceRegexPattern = @"\s";

        internal Regex Regex { get; }

        internal Regex SerialRegex { get; }

        internal Regex WhitespaceRegex { get; }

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

        public IsoAssetIdParser()
        {
            Regex = new Regex(RegexPattern, RegexOptions.Singleline);
	        SerialRegex = new Regex(SerialRegexPattern, RegexOptions.Singleline);
            WhitespaceRegex = new Regex(WhiteSpaceRegexPattern);
        }

        internal override IEnumerable<AssetIdParseResult> ParseAssetId(string text, float baselineConfidence)
        {
            // Because this is an iterator, the full-id matches are all yielded before the serial
            // fallback below is looked at.
            var match = Regex.Match(text);
            bool returnedResult = false;
            while (match != null && match.Success)
            {
                var ownerCode = match.Groups["ownerCode"].Value.Trim();
                var categoryIdentifier = match.Groups["categoryIdentifier"].Value.Trim();
                var serialNumber = match.Groups["serialNumber"].Value.Trim();
                var checkDigit = match.Groups["checkDigit"].Value.Trim();

                float confidence;

                // if we calculated correctly from the data found
                if (checkDigit == CalculateCheckDigit(match))
                {
                    // Not scaled by the baseline, so a verified id scores 1.0 at every level.
                    confidence = 1.0f;
                }
                // Able to detect incorrect result because of cut off checksum and adjust confidence accordingly
                else if (string.IsNullOrEmpty(checkDigit))
                {
                    confidence = 0.9f * baselineConfidence;
                }
                // if it doesn't match the data then maybe a number was misread somewhere
                else
                {
                    // For example, a mismatch in full-image text scores 0.5 × 0.9 = 0.45.
                    confidence = 0.5f * baselineConfidence;
                }

                returnedResult = true;

                yield return new AssetIdParseResult
                {
                    AssetId = ownerCode + " " + categoryIdentifier + " " + serialNumber + " " + checkDigit,
                    Confidence = confidence,
                    InputText = text
                };

                match = match.NextMatch();
            }

            var serialMatch = SerialRegex.Match(text);
            // returnedResult keeps bare serials out whenever at least one full id was found in
            // this text.
            while (serialMatch != null && serialMatch.Success && !returnedResult)
            {
                var serialNumber = serialMatch.Groups["serialNumber"].Value.Trim();
                // This is the lowest tier, e.g. 0.4 × 0.9 = 0.36 for full-image text.
                var confidence = 0.4f * baselineConfidence;
                yield return new AssetIdParseResult
                {
                    AssetId = serialNumber ?? "",
                    Confidence = confidence,
                    InputText = text
                };

                serialMatch = serialMatch.NextMatch();
            }
        }

        /// <summary>
        /// Weights the character at position i by 2^i (1, 2, 4, … 512 for ten characters). Digits
        /// use their face value and letters use LetterValues, then the sum is taken mod 11.
        /// </summary>
        internal string CalculateCheckDigit(Match carString)
        {
            // Dashes are removed but internal whitespace is not. Any character that is not a digit
            // or a LetterValues name makes Enum.Parse throw, which empties this whole text result.
            var carChar = (carString.Groups["ownerCode"].Value + carString.Groups["categoryIdentifier"].Value + carString.Groups["serialNumber"].Value).Replace("-", "").Trim().ToCharArray();
            var carArray = carChar.Length;
            int[] intArray = new int[carArray];
            int sum = 0;

            for (int i = 0; i < carArray; i++)
            {
                intArray[i] = char.IsDigit(carChar[i]) ? 
                    (int)(int.Parse(carChar[i].ToString()) * Math.Pow(2, i)) :
                    (int)((int)(LetterValues)Enum.Parse(typeof(LetterValues), char.ToUpper(carChar[i]).ToString()) * Math.Pow(2, i));
            }

            foreach (var add in intArray)
            {
                sum += add;
            }
            sum %= 11;
            return sum.ToString().Trim();
        }
    }
}
