/*
 * Ties the sensor detail page's two parameter labels to validation. The constructor initializes
 * the XAML and Parameters, binds each label's background color to a validator's Color through a
 * converter, and hooks each label's binding-context changes to its validator's Init.
 * Parameter-change handling starts last.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pelvario.DeviceInstaller.Core.Metadata.DataTypes;
using Pelvario.DeviceInstaller.Services.Requests;
using Pelvario.DeviceInstaller.UI.Localization;
using Pelvario.DeviceInstaller.UI.Validations.Binding;
using Pelvario.DeviceInstaller.UI.Validations.Rules;
using SyveVik.Devices.ESeries;

namespace Pelvario.DeviceInstaller.UI.Pages.Sensors
{
    // https://docs.microsoft.com/en-us/xamarin/xamarin-forms/xaml/xamlc
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailPage : ContentPage
    {
        public SensorDetailPage()
        {
            InitializeComponent();

            // Parameters is initialized before the bindings and validations are set up.
            Parameters.Init();

            this.InitBindings();
            this.InitValidations();

            Parameters.HandleParametersChanges();
            // Both change handlers start only after the validation hooks are in place.
            Parameters.HandleParametersChangesAsync();
        }

        #region Init BindingValidators

        private void InitBindings()
        {
            // The Color path resolves against the label's binding context, and the converter turns
            // that status into a background color.
            this.DoorDelayLabel.SetBinding(Label.BackgroundColorProperty, nameof(ParameterValidator.Color), converter: new StatusBackgroundColorConverter());
            this.BoxSensitivityLabel.SetBinding(Label.BackgroundColorProperty, nameof(ParameterValidator.Color), converter: new StatusBackgroundColorConverter());
        }

        private void InitValidations()
        {
            // Each validator receives the label as sender whenever that label's binding context
            // changes.
            this.DoorDelayLabel.BindingContextChanged += this.DoorDelayLabel_BindingContextChanged;
            this.BoxSensitivityLabel.BindingContextChanged += this.BoxSensitivityLabel_BindingContextChanged;
        }

        private void DoorDelayLabel_BindingContextChanged(object sender, EventArgs e)
        {
            this.DoorDelayValidator.Init(sender, e);
        }

        private void BoxSensitivityLabel_BindingContextChanged(object sender, EventArgs e)
        {
            this.BoxSensitivityValidator.Init(sender, e);
        }

        #endregion
    }
}
