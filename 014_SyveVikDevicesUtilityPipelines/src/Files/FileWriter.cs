/*
 * Generic disposable type whose Dispose releases nothing.
 */
using System;

namespace SyveVik.Devices.Utility.Pipelines.Files
{
    public class FileWriter<T> : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
