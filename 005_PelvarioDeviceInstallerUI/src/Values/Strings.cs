/*
 * Exposes one shared ResourceManager over the Strings resources embedded in this assembly. It also
 * exposes static properties, each returning the text stored under a key equal to the property's
 * own name. GetString looks up the current UI culture and falls back to the neutral resources. A
 * key absent from the resources gives null, not an exception.
 */
using System.Resources;

namespace Pelvario.DeviceInstaller.UI.Values
{
    /// <summary>
    /// The app's texts (Strings.resx). Code looks them up by key through
    /// <c>Strings.Default.ResourceManager</c>; the keys code names with <c>nameof</c> also stand here
    /// as properties.
    /// </summary>
    public class Strings
    {
        /// <summary>
        /// Created once, when the type is initialized; every static property reaches the resources
        /// through this instance.
        /// </summary>
        public static Strings Default { get; } = new Strings();

        /// <summary>
        /// The base name is the class's full name, "Pelvario.DeviceInstaller.UI.Values.Strings",
        /// and it must match the embedded resource name. If the class moves to another namespace,
        /// every lookup fails with MissingManifestResourceException.
        /// </summary>
        public ResourceManager ResourceManager { get; } = new ResourceManager(typeof(Strings).FullName, typeof(Strings).Assembly);

        /// <summary>
        /// nameof ties the key to the property name, so renaming a property also renames the key it
        /// looks up. Each read does a fresh lookup, so a culture change shows on the next read.
        /// </summary>
        public static string ReadSensorData_Body_QueryDevice => Default.ResourceManager.GetString(nameof(ReadSensorData_Body_QueryDevice));
        public static string ReadSensorData_Button_QueryDevice => Default.ResourceManager.GetString(nameof(ReadSensorData_Button_QueryDevice));
        public static string ReadSensorData_Heading_QueryDevice => Default.ResourceManager.GetString(nameof(ReadSensorData_Heading_QueryDevice));
        /// <summary>
        /// The discard popup's four texts (heading, body, yes, no) are read together when the popup
        /// is built; a missing one shows as null.
        /// </summary>
        public static string ReadSensorData_Popup_Discard_Body => Default.ResourceManager.GetString(nameof(ReadSensorData_Popup_Discard_Body));
        public static string ReadSensorData_Popup_Discard_Button_No => Default.ResourceManager.GetString(nameof(ReadSensorData_Popup_Discard_Button_No));
        public static string ReadSensorData_Popup_Discard_Button_Yes => Default.ResourceManager.GetString(nameof(ReadSensorData_Popup_Discard_Button_Yes));
        public static string ReadSensorData_Popup_Discard_Heading => Default.ResourceManager.GetString(nameof(ReadSensorData_Popup_Discard_Heading));
        public static string ReadSensorData_Title => Default.ResourceManager.GetString(nameof(ReadSensorData_Title));
        /// <summary>
        /// The RemoveSensor keys mirror the ReadSensorData set: heading, body, buttons, discard
        /// popup and title.
        /// </summary>
        public static string RemoveSensor_Body_DeactivateSensor => Default.ResourceManager.GetString(nameof(RemoveSensor_Body_DeactivateSensor));
        public static string RemoveSensor_Button_ConfigureDevice => Default.ResourceManager.GetString(nameof(RemoveSensor_Button_ConfigureDevice));
        public static string RemoveSensor_Button_DeactivateSensor => Default.ResourceManager.GetString(nameof(RemoveSensor_Button_DeactivateSensor));
        public static string RemoveSensor_Button_FindSensor => Default.ResourceManager.GetString(nameof(RemoveSensor_Button_FindSensor));
        public static string RemoveSensor_Heading_DeactivateSensor => Default.ResourceManager.GetString(nameof(RemoveSensor_Heading_DeactivateSensor));
        public static string RemoveSensor_Popup_Discard_Body => Default.ResourceManager.GetString(nameof(RemoveSensor_Popup_Discard_Body));
        public static string RemoveSensor_Popup_Discard_Button_No => Default.ResourceManager.GetString(nameof(RemoveSensor_Popup_Discard_Button_No));
        public static string RemoveSensor_Popup_Discard_Button_Yes => Default.ResourceManager.GetString(nameof(RemoveSensor_Popup_Discard_Button_Yes));
        public static string RemoveSensor_Popup_Discard_Heading => Default.ResourceManager.GetString(nameof(RemoveSensor_Popup_Discard_Heading));
        public static string RemoveSensor_Title => Default.ResourceManager.GetString(nameof(RemoveSensor_Title));
    }
}
