/*
 * Tracks middleware names through Push and Pop and logs that trace at a given level.
 */
using Microsoft.Extensions.Logging;

namespace SyveVik.Devices.ESeries.Connections
{
    public interface IMiddlewareCallTrace
    {
        void Push(string name);
        void Pop();
        void LogMiddlewareTrace(LogLevel level);
    }
}
