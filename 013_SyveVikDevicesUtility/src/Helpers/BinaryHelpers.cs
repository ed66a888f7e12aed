/*
 * Parses hex text into bytes and produces byte-reversed copies of arrays.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SyveVik.Devices.Utility.Helpers
{
    public static class BinaryHelpers
    {
        private const string rgxHexCharacter = @"[0-9a-fA-F]";
        private const string rgxHexCharacterPair = @"[0-9a-fA-F]{2}";

        public static byte[] HexStringToByteArray(string hexString)
        {
            // The first non-hex character is taken as the separator, such as '-' in "0A-FF"; if
            // there is none, the text is read as consecutive digit pairs.
            char splitter = hexString.FirstOrDefault(c => !Regex.IsMatch(c.ToString(), rgxHexCharacter));

            string[] splitted;

            if (splitter != default)
            {
                splitted = Regex.Split(hexString, Regex.Escape(splitter.ToString()));
            }
            else
            {
                splitted = Regex.Matches(hexString, rgxHexCharacterPair).Cast<Match>().Select(m => m.Value).ToArray();
            }

            // Parsing stops at the first token that isn't exactly two hex digits, so "0A-F-FF"
            // yields only 0x0A, and an odd trailing digit is dropped.
            var res = splitted.TakeWhile(a => Regex.IsMatch(a, @"\A" + rgxHexCharacterPair + @"\z"))
                .Select(a => Convert.ToByte(a, 16))
                .ToList();

            return res.ToArray();
        }

        /// <summary>
        /// Builds a new array in reverse order and leaves the input unchanged.
        /// </summary>
        public static byte[] FastReverse(byte[] input)
        {
            var result = new byte[input.Length];
            

            for (int i = 0; i < input.Length; i++)
            {
                result[input.Length - i- 1] = input[i];
            }

            return result;
        }
    }
}
