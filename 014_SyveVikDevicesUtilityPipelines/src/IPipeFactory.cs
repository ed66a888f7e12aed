/*
 * Creates a Pipe, optionally from the given PipeOptions.
 */
using System.IO.Pipelines;

namespace SyveVik.Devices.Utility.Pipelines
{
    public interface IPipeFactory
    {
        Pipe Create(PipeOptions options = null);
    }
}
