/*
 * Gives the current culture and looks up strings by key, optionally formatting them with
 * arguments.
 */
using System.Globalization;

namespace Pelvario.DeviceInstaller.Services
{
    public interface ILocalizationService
    {
        CultureInfo Culture { get; }
        string GetString(string key);
        string FormatString(string key, params object[] args);
    }
}
