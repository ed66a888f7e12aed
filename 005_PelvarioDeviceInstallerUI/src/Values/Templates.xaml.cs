/*
 * Builds this resource dictionary in code: it merges the color and converter dictionaries, adds
 * styles and workflow-step templates, and adds a selector that picks among those templates.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Values
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Templates : ResourceDictionary
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="Templates" /> class.
        /// </summary>
        public Templates() => InitializeComponent();

        /// <summary>
        /// Colors are merged first because the later this["Color_..."] lookups read from the
        /// dictionary while the styles are built.
        /// </summary>
        private void InitializeComponent()
        {
            MergedDictionaries.Add(new Colors());
            MergedDictionaries.Add(new Converters());

            Add("DataTemplate_SensorReading", new DataTemplate(LoadSensorReadingTemplate));

            var progressLayoutStyle = new Style(typeof(StackLayout));
            progressLayoutStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End });
            Add("StackLayout_Progress", progressLayoutStyle);

            var progressLabelStyle = new Style(typeof(Label));
            progressLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = this["Color_Text_Alt"] });
            progressLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            progressLabelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            Add("Label_Progress", progressLabelStyle);

            var resultLabelStyle = new Style(typeof(Label));
            resultLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            resultLabelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            resultLabelStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            resultLabelStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            resultLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "OpenSans-Bold" });
            resultLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 34d });
            resultLabelStyle.Setters.Add(new Setter { Property = Label.MaxLinesProperty, Value = -1 });
            Add("Label_Result", resultLabelStyle);

            var progressBarStyle = new Style(typeof(ProgressBar));
            progressBarStyle.Setters.Add(new Setter { Property = ProgressBar.ProgressColorProperty, Value = this["Color_Primary"] });
            Add("ProgressBar_Progress", progressBarStyle);

            var imageTemplate = new DataTemplate(LoadImageStepTemplate);
            Add("DataTemplate_WorkflowStep_Image", imageTemplate);

            var imageWithEntryTemplate = new DataTemplate(LoadImageWithEntryStepTemplate);
            Add("DataTemplate_WorkflowStep_ImageWithEntry", imageWithEntryTemplate);

            var multiImageTemplate = new DataTemplate(LoadMultiImageStepTemplate);
            Add("DataTemplate_WorkflowStep_MultiImage", multiImageTemplate);

            var animationTemplate = new DataTemplate(LoadAnimationStepTemplate);
            Add("DataTemplate_WorkflowStep_Animation", animationTemplate);

            var resultTemplate = new DataTemplate(LoadResultStepTemplate);
            Add("DataTemplate_WorkflowStep_Result", resultTemplate);

            var resultAndImageTemplate = new DataTemplate(LoadResultAndImageStepTemplate);
            Add("DataTemplate_WorkflowStep_ResultAndImage", resultAndImageTemplate);

            var activateDeviceTemplate = new DataTemplate(LoadActivateDeviceStepTemplate);
            Add("DataTemplate_WorkflowStep_ActivateDevice", activateDeviceTemplate);

            var selectSensorTemplate = new DataTemplate(LoadSelectSensorStepTemplate);
            Add("DataTemplate_WorkflowStep_SelectSensor", selectSensorTemplate);

            var setLabelTemplate = new DataTemplate(LoadSetLabelStepTemplate);
            Add("DataTemplate_WorkflowStep_SetLabel", setLabelTemplate);

            var sensorReadingsTemplate = new DataTemplate(LoadSensorReadingsStepTemplate);
            Add("DataTemplate_WorkflowStep_SensorReadings", sensorReadingsTemplate);

            var stepTemplateSelector = new WorkflowStepTemplateSelector
            {
                ActivateDeviceTemplate = activateDeviceTemplate,
                SelectSensorTemplate = selectSensorTemplate,
                SetLabelTemplate = setLabelTemplate,
                ImageTemplate = imageTemplate,
                MultiImageTemplate = multiImageTemplate,
                AnimationTemplate = animationTemplate,
                ResultTemplate = resultTemplate,
                ResultAndImageTemplate = resultAndImageTemplate,
                SensorReadingsTemplate = sensorReadingsTemplate,
                ImageWithEntryTemplate = imageWithEntryTemplate
            };
            Add("DataTemplateSelector_WorkflowStep", stepTemplateSelector);
        }
    }
}
