/*
 * Models text as a tree: blocks hold lines and lines hold elements, and each node has text, an
 * optional confidence and a bounding box. The ToString overrides print a node's own fields and
 * then recurse into its children, treating a null child list as empty, so printing a block prints
 * everything beneath it.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Pelvario.DeviceInstaller.Core.OCR
{
    public abstract class BaseElement
    {
        public string Text { get; set; }

        public float? Confidence { get; set; }

        public Rectangle BoundingBox { get; set; }

        public override string ToString()
        {
            return $"[{GetType().Name}]\n{Text}\nConfidence: {Confidence}\nBoundingBox: {BoundingBox}";
        }
    }

    public class TextBlock : BaseElement
    {
        public IList<TextLine> Lines { get; set; }

        public override string ToString()
        {
            return $"\n{base.ToString()}\n{string.Join("\n", Lines ?? new TextLine[0])}";
        }
    }

    public class TextLine : BaseElement
    {
        public IList<TextElement> Elements { get; set; }

        public override string ToString()
        {
            return $"\n{base.ToString()}\n{string.Join("\n", Elements ?? new TextElement[0])}";
        }
    }
    
    public class TextElement : BaseElement
    {
        public override string ToString()
        {
            return $"\n{base.ToString()}";
        }
    }
}
