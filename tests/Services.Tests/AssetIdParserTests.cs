/*
 * Feeds plain recognised text to each asset-ID parser and checks the one ID it finds and its
 * confidence. The multi-parser test checks that several parsers' results come out in parser order.
 */
using System.Linq;
using Pelvario.DeviceInstaller.Core.OCR;
using Pelvario.DeviceInstaller.Services.OCR;

namespace Services.Tests
{
    // The asset-ID parsers on recognised text (full-image level, no blocks).
    public class AssetIdParserTests
    {
        /// <summary>
        /// Wraps the text as a whole-image TextResult and materialises the results so they can be
        /// counted and indexed.
        /// </summary>
        private static AssetIdParseResult[] Parse(IAssetIdParser parser, string text) =>
            parser.ParseAssetId(new TextResult { Text = text }).ToArray();

        [Fact]
        public void UsParserReadsOwnerCodeAndNumber()
        {
            var result = Assert.Single(Parse(new UsAssetIdParser(), "ABC X 12 34 56"));

            Assert.Equal("ABCX 123456", result.AssetId);
            Assert.Equal(0.8f, result.Confidence);
        }

        [Theory]
        [InlineData("33 80 4536 123-9", "33 80 4536 123-9", 0.9f)]   // check digit right, with dash
        [InlineData("3380 4536 1239", "33 80 4536 123-9", 0.81f)]    // right, no dash
        [InlineData("33 80 4536 123-4", "33 80 4536 123-4", 0.45f)]  // check digit wrong
        public void EuParserChecksTheLuhnDigit(string text, string assetId, float confidence)
        {
            var result = Assert.Single(Parse(new EuAssetIdParser(), text));

            Assert.Equal(assetId, result.AssetId);
            // A precision of 3 compares to three decimal places, so float rounding in values like
            // 0.81 does not fail the test.
            Assert.Equal(confidence, result.Confidence, 3);
        }

        /// <summary>
        /// ISO 6346 check for CSQU 3054383: letter values 13, 30, 28, 32 and the digits, weighted
        /// by powers of two, sum to 6185, and 6185 mod 11 is 3.
        /// </summary>
        [Theory]
        [InlineData("CSQU 305438 3", "CSQ U 305438 3", 1.0f)]  // ISO 6346 check digit right
        [InlineData("CSQU 305438 4", "CSQ U 305438 4", 0.45f)] // wrong
        [InlineData("no owner 3054383", "3054383", 0.36f)]    // bare serial only
        public void IsoParserChecksTheMod11Digit(string text, string assetId, float confidence)
        {
            var result = Assert.Single(Parse(new IsoAssetIdParser(), text));

            Assert.Equal(assetId, result.AssetId);
            Assert.Equal(confidence, result.Confidence, 3);
        }

        [Fact]
        public void MultiParserGivesEveryParsersResultsInOrder()
        {
            var parser = new AssetIdMultiParser(new UsAssetIdParser(), new EuAssetIdParser(), new IsoAssetIdParser());

            var results = Parse(parser, "CSQU 305438 3");

            // The US parser gives the owner code with the joined serial, the ISO parser its spaced
            // form, and the EU parser finds nothing in this text.
            Assert.Equal(new[] { "CSQU 3054383", "CSQ U 305438 3" }, results.Select(x => x.AssetId));
        }
    }
}
