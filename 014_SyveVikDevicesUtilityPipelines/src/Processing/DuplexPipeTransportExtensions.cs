/*
 * Reports a transport as idle only while both its receive and send statuses are Idle.
 */
namespace SyveVik.Devices.Utility.Pipelines.Processing
{
    public static class DuplexPipeTransportExtensions
    {
        public static bool IsIdle(this IDuplexPipeTransport transport)
        {
            return transport.Status.ReceiveStatus == PipeTaskStatus.Idle && transport.Status.SendStatus == PipeTaskStatus.Idle;
        }
    }
}
