/*
 * Walks an OCR TextResult tree and feeds the text at each level to a subclass's string parser,
 * scaling confidence by a per-level baseline. Blocks, their lines and those lines' elements are
 * parsed depth-first before the full text. Each result takes its node's bounding box, and
 * full-text results take the union of the block boxes. When that union is set, all collected
 * results are re-ranked and their confidences scaled down by rank. Any exception is logged and
 * yields an empty result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System;
using System.Diagnostics.CodeAnalysis;
using Serilog;
using Pelvario.DeviceInstaller.Core.OCR;

namespace Pelvario.DeviceInstaller.Services.OCR
{
    /// <summary>
    /// An AssetIdParser that allows parsing text results
    /// </summary>
    public abstract class BaseAssetIdParser : IAssetIdParser
    {
        /// <summary>
        /// The baseline confidence of a full image result
        /// </summary>
        protected abstract float ImageBaselineConfidence { get; }

        /// <summary>
        /// The baseline confidence of a text block result
        /// </summary>
        protected abstract float BlockBaselineConfidence { get; }

        /// <summary>
        /// The baseline confidence of a text line result
        /// </summary>
        protected abstract float LineBaselineConfidence { get; }

        /// <summary>
        /// The baseline confidence of a text element result
        /// </summary>
        protected abstract float ElementBaselineConfidence { get; }

        /// <summary>
        /// Returns a single parsed result and confidence from some text
        /// </summary>
        /// <param name="text"></param>
        /// <param name="baselineConfidence"></param>
        /// <returns></returns>
        internal abstract IEnumerable<AssetIdParseResult> ParseAssetId(string text, float baselineConfidence);

        public IEnumerable<AssetIdParseResult> ParseAssetId(TextResult textResult)
        {
            try
            {
                return RecursivelyParseAssetId(textResult);
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to parse asset id");
            }

            return new AssetIdParseResult[] { };
        }

        internal IEnumerable<AssetIdParseResult> RecursivelyParseAssetId(TextResult textResult)
        {
            var results = new List<AssetIdParseResult>();

            if (textResult == null)
            {
                return results;
            }

            if (textResult.Blocks != null)
            {
                results.AddRange(textResult.Blocks.SelectMany(block => RecursivelyParseAssetId(block)));
            }

            // Stays default unless the full text produced results and there are blocks, so the
            // ranking step below runs only in that case.
            var boundingBox = default(Rectangle);

            // The ?. guards against a subclass returning null, and ToList forces the lazy iterator
            // so that Any and the loop see one list.
            var fullTextResults = ParseAssetId(textResult.Text, ImageBaselineConfidence)?.ToList();
            if (fullTextResults != null && fullTextResults.Any())
            {
                if (textResult.Blocks != null && textResult.Blocks.Any())
                {
                    // Aggregate without a seed needs at least one block, which the Any check
                    // ensures; e.g. boxes (0,0,10,10) and (20,5,10,10) unite to (0,0,30,15).
                    boundingBox = textResult
                    .Blocks
                    .Select(x => x.BoundingBox).Aggregate((left, right) => Rectangle.Union(left, right));
                }

                foreach (var fullTextResult in fullTextResults)
                {
                    fullTextResult.BoundingBox = boundingBox;
                }

                results.AddRange(fullTextResults);
            }

            if (results.Any())
            {
                if (boundingBox != default)
                {
                    var boundingBoxArea = boundingBox.Width * boundingBox.Height;
                    var index = 0;
                    // Every result is keyed on the same union area, integer-divided by its own
                    // input length, so shorter inputs rank first and empty input gets 0; e.g. area
                    // 450 gives 50 for 9 characters and 10 for 45. Ties keep list order.
                    foreach (var x in results.OrderByDescending(x => (x.InputText == null || x.InputText.Length == 0) ? 0 : boundingBoxArea / x.InputText.Length))
                    {
                        // Rank 0 keeps its confidence, rank 1 loses 2%, ranks 2 to 4 lose 8% and
                        // later ranks lose 20%, changing the result objects in place.
                        if (index == 0)
                        {
                            x.Confidence *= 1.0f;
                        }
                        else if (index < 2)
                        {
                            x.Confidence *= 0.98f;
                        }
                        else if (index < 5)
                        {
                            x.Confidence *= 0.92f;
                        }
                        else
                        {
                            x.Confidence *= 0.8f;
                        }

                        index++;
                    }
                }
            }

            return results;
        }

        internal IEnumerable<AssetIdParseResult> RecursivelyParseAssetId(TextBlock block)
        {
            // Block text is parsed before its lines, so block results come ahead of line and
            // element results.
            var results = new List<AssetIdParseResult>(ParseAssetId(block, BlockBaselineConfidence));
            if (block.Lines != null)
            {
                results.AddRange(block.Lines.SelectMany(line => RecursivelyParseAssetId(line)));
            }

            return results;
        }

        internal IEnumerable<AssetIdParseResult> RecursivelyParseAssetId(TextLine line)
        {
            var results = new List<AssetIdParseResult>(ParseAssetId(line, LineBaselineConfidence));

            if (line.Elements != null)
            {
                results.AddRange(line.Elements.SelectMany(element => ParseAssetId(element, ElementBaselineConfidence)));
            }

            return results;
        }

        internal IEnumerable<AssetIdParseResult> ParseAssetId(BaseElement element, float baselineConfidence)
        {
            // A missing OCR confidence counts as 1; e.g. a block at 0.8 with a 0.98 block baseline
            // passes 0.784 to the string parser.
            var combinedConfidence = element.Confidence.GetValueOrDefault(1.0f) * baselineConfidence;

            var results = ParseAssetId(element.Text, combinedConfidence);
            if (results != null)
            {
                foreach (var result in results)
                {
                    // Replaces any box the string parser set with this node's own box.
                    result.BoundingBox = element.BoundingBox;
                    yield return result;
                }
            }
        }
    }
}
