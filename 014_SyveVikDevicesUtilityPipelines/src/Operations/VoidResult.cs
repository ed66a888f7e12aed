namespace SyveVik.Devices.Utility.Pipelines.Operations
{
    /// <summary>
    /// The empty result of an operation that produces no value.
    /// </summary>
    public readonly struct VoidResult
    {
    }
}
