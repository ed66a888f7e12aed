using System.Windows.Input;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Models.Workflows
{
    /// <summary>
    /// One step of a workflow page's carousel: what its template shows and the command of its
    /// primary button. Pages bind the properties to their view model.
    /// </summary>
    public abstract class BaseWorkflowStep : BindableObject
    {
        public static readonly BindableProperty HeadingProperty = BindableProperty.Create(nameof(Heading), typeof(string), typeof(BaseWorkflowStep));
        public static readonly BindableProperty BodyProperty = BindableProperty.Create(nameof(Body), typeof(FormattedString), typeof(BaseWorkflowStep));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(BaseWorkflowStep));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(BaseWorkflowStep));
        public static readonly BindableProperty ShowProgressProperty = BindableProperty.Create(nameof(ShowProgress), typeof(bool), typeof(BaseWorkflowStep), false);
        public static readonly BindableProperty StatusProperty = BindableProperty.Create(nameof(Status), typeof(string), typeof(BaseWorkflowStep));
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(BaseWorkflowStep), 0d);
        public static readonly BindableProperty PrimaryButtonEnabledProperty = BindableProperty.Create(nameof(PrimaryButtonEnabled), typeof(bool), typeof(BaseWorkflowStep), true);
        public static readonly BindableProperty PrimaryButtonTextProperty = BindableProperty.Create(nameof(PrimaryButtonText), typeof(string), typeof(BaseWorkflowStep));

        public string Heading { get => (string)GetValue(HeadingProperty); set => SetValue(HeadingProperty, value); }

        /// <summary>
        /// The step's text; a plain string converts.
        /// </summary>
        public FormattedString Body { get => (FormattedString)GetValue(BodyProperty); set => SetValue(BodyProperty, value); }

        /// <summary>
        /// Text shown at the bottom of the step.
        /// </summary>
        public FormattedString BottomWarning { get; set; }

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public bool ShowProgress { get => (bool)GetValue(ShowProgressProperty); set => SetValue(ShowProgressProperty, value); }

        public string Status { get => (string)GetValue(StatusProperty); set => SetValue(StatusProperty, value); }

        /// <summary>
        /// Progress from 0 to 1.
        /// </summary>
        public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }

        public bool PrimaryButtonEnabled { get => (bool)GetValue(PrimaryButtonEnabledProperty); set => SetValue(PrimaryButtonEnabledProperty, value); }

        public string PrimaryButtonText { get => (string)GetValue(PrimaryButtonTextProperty); set => SetValue(PrimaryButtonTextProperty, value); }
    }

    /// <summary>
    /// A step with a picture.
    /// </summary>
    public class ImageWorkflowStep : BaseWorkflowStep
    {
        public ImageSource ImageSource { get; set; }
    }

    /// <summary>
    /// A step with two pictures.
    /// </summary>
    public class MultiImageWorkflowStep : BaseWorkflowStep
    {
        public ImageSource FirstImageSource { get; set; }

        public ImageSource SecondImageSource { get; set; }
    }

    /// <summary>
    /// A step with a picture and a search box for a serial number that can also be scanned.
    /// Not an <see cref="ImageWorkflowStep"/>: the template selector tests that type first.
    /// </summary>
    public class ImageWithEntryWorkflowStep : BaseWorkflowStep
    {
        public static readonly BindableProperty SearchQueryProperty = BindableProperty.Create(nameof(SearchQuery), typeof(string), typeof(ImageWithEntryWorkflowStep), null, BindingMode.TwoWay);

        public string SearchQuery { get => (string)GetValue(SearchQueryProperty); set => SetValue(SearchQueryProperty, value); }

        public ImageSource ImageSource { get; set; }

        public string SearchPlaceholder { get; set; }

        public ICommand ScannerIconTappedCommand { get; set; }
    }

    /// <summary>
    /// A step with an animation (the phone on the unit or sensor), a warning and a note.
    /// </summary>
    public class AnimationWorkflowStep : BaseWorkflowStep
    {
        public static readonly BindableProperty WarningProperty = BindableProperty.Create(nameof(Warning), typeof(FormattedString), typeof(AnimationWorkflowStep));
        public static readonly BindableProperty NoteProperty = BindableProperty.Create(nameof(Note), typeof(string), typeof(AnimationWorkflowStep));
        public static readonly BindableProperty ShowNoteProperty = BindableProperty.Create(nameof(ShowNote), typeof(bool), typeof(AnimationWorkflowStep), false);

        public FormattedString Warning { get => (FormattedString)GetValue(WarningProperty); set => SetValue(WarningProperty, value); }

        public string Note { get => (string)GetValue(NoteProperty); set => SetValue(NoteProperty, value); }

        public bool ShowNote { get => (bool)GetValue(ShowNoteProperty); set => SetValue(ShowNoteProperty, value); }

        /// <summary>
        /// The Lottie animation file.
        /// </summary>
        public string AnimationSource { get; set; }

        /// <summary>
        /// No animation step has a second button, so the template hides it.
        /// </summary>
        public bool SecondaryButtonEnabled => false;
    }

    /// <summary>
    /// A step showing a result text (e.g. a serial number) with a picture.
    /// Not an <see cref="ImageWorkflowStep"/>: the template selector tests that type first.
    /// </summary>
    public class ResultAndImageWorkflowStep : BaseWorkflowStep
    {
        public string Result { get; set; }

        public ImageSource ImageSource { get; set; }
    }

    /// <summary>
    /// The step where the user types or scans a sensor's serial number.
    /// </summary>
    public class SelectSensorWorkflowStep : BaseWorkflowStep
    {
        public static readonly BindableProperty SetSerialNumberCommandProperty = BindableProperty.Create(nameof(SetSerialNumberCommand), typeof(ICommand), typeof(SelectSensorWorkflowStep));
        public static readonly BindableProperty ScanBarcodeCommandProperty = BindableProperty.Create(nameof(ScanBarcodeCommand), typeof(ICommand), typeof(SelectSensorWorkflowStep));

        public ICommand SetSerialNumberCommand { get => (ICommand)GetValue(SetSerialNumberCommandProperty); set => SetValue(SetSerialNumberCommandProperty, value); }

        public ICommand ScanBarcodeCommand { get => (ICommand)GetValue(ScanBarcodeCommandProperty); set => SetValue(ScanBarcodeCommandProperty, value); }
    }

    /// <summary>
    /// The activate-device step.
    /// </summary>
    public class ActivateDeviceWorkflowStep : BaseWorkflowStep
    {
    }

    /// <summary>
    /// The step that names a sensor's location.
    /// </summary>
    public class SetLabelWorkflowStep : BaseWorkflowStep
    {
    }

    /// <summary>
    /// The step listing sensor readings.
    /// </summary>
    public class SensorReadingsWorkflowStep : BaseWorkflowStep
    {
    }
}
