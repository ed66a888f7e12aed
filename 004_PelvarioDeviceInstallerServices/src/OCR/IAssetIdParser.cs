/*
 * Declares a parser that turns OCR text into asset ID results, plus a letter-to-number table.
 */
using System.Collections.Generic;
using Pelvario.DeviceInstaller.Core.OCR;

namespace Pelvario.DeviceInstaller.Services.OCR
{
    public interface IAssetIdParser
    {
        IEnumerable<AssetIdParseResult> ParseAssetId(TextResult textResult);
    }

    /// <summary>
    /// Values are not consecutive (A is 10, B is 12, L is 23), so entries must not be renumbered.
    /// </summary>
    internal enum LetterValues
    {
        A = 10,
        B = 12,
        C = 13,
        D = 14,
        E = 15,
        F = 16,
        G = 17,
        H = 18,
        I = 19,
        J = 20,
        K = 21,
        L = 23,
        M = 24,
        N = 25,
        O = 26,
        P = 27,
        Q = 28,
        R = 29,
        S = 30,
        T = 31,
        U = 32,
        V = 34,
        W = 35,
        X = 36,
        Y = 37,
        Z = 38
    }
}
