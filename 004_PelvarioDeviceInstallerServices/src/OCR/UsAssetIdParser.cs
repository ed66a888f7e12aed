using System.Collections.Generic;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Serilog;
using Pelvario.DeviceInstaller.Core.OCR;

namespace Pelvario.DeviceInstaller.Services.OCR
{
    /// <summary>
    /// An asset id parser for US-style asset ids
    /// Checks for an owner code followed by a unit number
    /// </summary>
    public class UsAssetIdParser : BaseAssetIdParser
    {
        /// <summary>
        /// Uppercase owner code of 2–4 letters, then 1–7 digits that must end at a word boundary,
        /// so runs of 8 or more digits never match.
        /// </summary>
        private const string RegexPattern = @"(?<ownerCode>[A-Z]{2,4})\s*(?<identifier>\d{1,7})\b";

        private const string WhitespaceRegexPattern = @"\s";

        private Regex WhitespaceRegex { get; }
        private Regex Regex { get; }

        /// <summary>
        /// The baseline confidence of a full image result
        /// </summary>
        protected override float ImageBaselineConfidence => 0.8f;

        /// <summary>
        /// The baseline confidence of a text block result
        /// </summary>
        protected override float BlockBaselineConfidence => 0.9f;

        /// <summary>
        /// The baseline confidence of a text line result
        /// </summary>
        protected override float LineBaselineConfidence => 0.99f;

        /// <summary>
        /// The baseline confidence of a text element result
        /// </summary>
        protected override float ElementBaselineConfidence => 1.0f;

        public UsAssetIdParser()
        {
            WhitespaceRegex = new Regex(WhitespaceRegexPattern);
            Regex = new Regex(RegexPattern);
        }

        internal override IEnumerable<AssetIdParseResult> ParseAssetId(string text, float baselineConfidence)
        {
            // Spaces are dropped first, so "TT X 12 34" becomes "TTX1234" and yields "TTX 1234".
            // Any other whitespace, such as a newline, then becomes one space, which \s* still
            // bridges.
            var formattedText = text.Replace(" ", "");
            var normalized = WhitespaceRegex.Replace(formattedText, " ");

            var match = Regex.Match(normalized);
            while (match != null && match.Success)
            {
                var ownerCode = match.Groups["ownerCode"].Value;
                var identifier = match.Groups["identifier"].Value;

                // There is no check digit here, so the confidence is only the level baseline.
                float confidence = baselineConfidence;

                yield return new AssetIdParseResult
                {
                    AssetId = ownerCode + " " + identifier,
                    Confidence = confidence,
                    InputText = text
                };

                match = match.NextMatch();
            }
        }
    }
}
