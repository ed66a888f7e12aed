namespace Pelvario.DeviceInstaller.UI.Values.Enums
{
    /// <summary>
    /// How sure the asset ID reading is, lowest first: the gauge enumerates these values and the
    /// view model compares them with &gt;.
    /// </summary>
    public enum ConfidenceLevel
    {
        None,
        Low,
        Medium,
        High
    }
}
