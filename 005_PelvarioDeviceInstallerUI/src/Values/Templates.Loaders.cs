using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Values
{
    /// <summary>
    /// The loaders <see cref="Templates"/> registers its data templates with, one per workflow step
    /// type, each building the view tree of its piece (Templates.ImageStep, .ResultStep, ...). The step templates look
    /// their resources up in this dictionary first (parentValues), then in the application's.
    /// </summary>
    public partial class Templates
    {
        private sealed partial class ImageWithEntryStepTemplate { internal object[] parentValues; }

        private sealed partial class StepPageTemplate { internal object[] parentValues; }

        private sealed partial class ResultStepTemplate { internal object[] parentValues; }

        private sealed partial class SerialNumberTemplate { internal object[] parentValues; }

        private sealed partial class SensorReadingsStepTemplate { internal object[] parentValues; }

        private object LoadImageStepTemplate() => new PageTemplate().LoadDataTemplate();

        private object LoadImageWithEntryStepTemplate() => new ImageWithEntryStepTemplate { parentValues = new object[] { this } }.LoadDataTemplate();

        private object LoadMultiImageStepTemplate() => new StepPageTemplate { parentValues = new object[] { this } }.LoadDataTemplate();

        private object LoadAnimationStepTemplate() => new AnimationStepTemplate().LoadDataTemplate();

        private object LoadResultStepTemplate() => new ResultStepTemplate { parentValues = new object[] { this } }.LoadDataTemplate();

        private object LoadResultAndImageStepTemplate() => CreatePageLayout();

        private object LoadActivateDeviceStepTemplate() => CreateActivateDevicePageLayout();

        private object LoadSelectSensorStepTemplate() => new SerialNumberTemplate { parentValues = new object[] { this } }.LoadDataTemplate();

        private object LoadSetLabelStepTemplate() => new SetLabelStepTemplate().LoadDataTemplate();

        private object LoadSensorReadingsStepTemplate() => new SensorReadingsStepTemplate { parentValues = new object[] { this } }.LoadDataTemplate();

        /// <summary>
        /// One sensor reading: its value and, on the right, when it was read.
        /// </summary>
        private object LoadSensorReadingTemplate()
        {
            var value = new Label();
            value.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)this["Converter_SensorReadingValue"]));
            var date = new Label { HorizontalTextAlignment = TextAlignment.End };
            date.SetBinding(Label.TextProperty, new Binding("DateUpdated", converter: (IValueConverter)this["Converter_LocalDate"], converterParameter: "g"));
            return new Grid { Children = { value, date } };
        }
    }
}
