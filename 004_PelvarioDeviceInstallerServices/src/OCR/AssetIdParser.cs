/*
 * Defines the result record that each asset id parser yields, and a composite parser that runs
 * several parsers over the same OCR text and joins their results in the order the parsers were
 * passed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using Serilog;
using Pelvario.DeviceInstaller.Core.OCR;

namespace Pelvario.DeviceInstaller.Services.OCR
{
    /// <summary>
    /// Represents the possible result of a parse
    /// </summary>
    public class AssetIdParseResult
    {
        public string AssetId { get; set; }
        public float Confidence { get; set; }
        public Rectangle BoundingBox { get; set; }
        public string InputText { get; set; }
    }

    /// <summary>
    /// An asset id parser that wraps multiple parsers
    /// </summary>
    public class AssetIdMultiParser : IAssetIdParser
    {
        private readonly IEnumerable<IAssetIdParser> _inner;

        public AssetIdMultiParser(params IAssetIdParser[] parsers)
        {
            _inner = new List<IAssetIdParser>(parsers);
        }

        public IEnumerable<AssetIdParseResult> ParseAssetId(TextResult textResult)
        {
            // SelectMany is lazy, so the inner parsers only run when the caller enumerates, and
            // they run again on each enumeration.
            return _inner.SelectMany(x => x.ParseAssetId(textResult));
        }
    }
}
