/*
 * Holds the full text with its blocks; ToString prints the text, then the whole subtree of each
 * block, and treats null Blocks as empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelvario.DeviceInstaller.Core.OCR
{
    public class TextResult
    {
        public string Text { get; set; }

        public IList<TextBlock> Blocks { get; set; }

        public override string ToString()
        {
            return $"[{GetType().Name}]\n{Text}\n{string.Join("\n", Blocks ?? new TextBlock[0])}";
        }
    }
}
