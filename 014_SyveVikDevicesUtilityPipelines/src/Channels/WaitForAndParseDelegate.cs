/*
 * Tries to turn one input into a result, returning false when it cannot.
 */
namespace SyveVik.Devices.Utility.Pipelines.Channels
{
    public delegate bool WaitForAndParseDelegate<in T, K>(T input, out K result);
}
