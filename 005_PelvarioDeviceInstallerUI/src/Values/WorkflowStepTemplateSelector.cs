using Pelvario.DeviceInstaller.UI.Models.Workflows;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Values
{
    /// <summary>
    /// Selects the data template to be used in the workflow
    /// </summary>
    /// <seealso cref="DataTemplateSelector" />
    public class WorkflowStepTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the activate device template.
        /// </summary>
        public DataTemplate ActivateDeviceTemplate { get; set; }

        /// <summary>
        /// Gets or sets the select sensor template.
        /// </summary>
        public DataTemplate SelectSensorTemplate { get; set; }

        /// <summary>
        /// Gets or sets the set label template.
        /// </summary>
        public DataTemplate SetLabelTemplate { get; set; }

        /// <summary>
        /// Gets or sets the result template.
        /// </summary>
        public DataTemplate ResultTemplate { get; set; }

        /// <summary>
        /// Gets or sets the image template.
        /// </summary>
        public DataTemplate ImageTemplate { get; set; }

        /// <summary>
        /// Gets or sets the multi-image template.
        /// </summary>
        public DataTemplate MultiImageTemplate { get; set; }

        /// <summary>
        /// Gets or sets the animation template.
        /// </summary>
        public DataTemplate AnimationTemplate { get; set; }

        /// <summary>
        /// Gets or sets the result and Image template.
        /// </summary>
        public DataTemplate ResultAndImageTemplate { get; set; }

        /// <summary>
        /// Gets or sets the sensor readings template.
        /// </summary>
        public DataTemplate SensorReadingsTemplate { get; set; }

        /// <summary>
        /// Gets or sets the image template with entry.
        /// </summary>
        public DataTemplate ImageWithEntryTemplate { get; set; }

        /// <summary>
        /// When implemented in a derived class, returns a 
        /// <see cref="T:Xamarin.Forms.DataTemplate" /> based on custom logic.
        /// </summary>
        /// <param name="item">The data object for which to select the template.</param>
        /// <param name="container">The object to which the template will be bound.</param>
        /// <returns>
        /// A <see cref="T:Xamarin.Forms.DataTemplate" /> to use for the provided data object.
        /// </returns>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The discard arm catches everything not listed, including a null item, since type
            // patterns never match null. Such items get ResultTemplate, so a new step type added
            // without its own arm shows the result layout instead of failing. Arms are tried top
            // to bottom, and the first matching type wins. Any template property left unset in the
            // resource that builds this selector is returned as null for its step type. Only the
            // exact pattern types listed here, or types derived from them, reach their own
            // templates.
            return item switch
            {
                ActivateDeviceWorkflowStep _ => ActivateDeviceTemplate,
                SelectSensorWorkflowStep _ => SelectSensorTemplate,
                SetLabelWorkflowStep _ => SetLabelTemplate,
                ImageWorkflowStep _ => ImageTemplate,
                MultiImageWorkflowStep _ => MultiImageTemplate,
                AnimationWorkflowStep _ => AnimationTemplate,
                ResultAndImageWorkflowStep _ => ResultAndImageTemplate,
                SensorReadingsWorkflowStep _ => SensorReadingsTemplate,
                ImageWithEntryWorkflowStep _ => ImageWithEntryTemplate,
                _ => ResultTemplate
            };
        }
    }
}
