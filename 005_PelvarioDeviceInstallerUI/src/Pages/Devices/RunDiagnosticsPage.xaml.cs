/*
 * Drives the device diagnostics workflow, where a RunDiagnosticsViewModel built from the serial
 * number, model and last report time supplies commands and state. The constructor builds the
 * support-email command, picks a model-specific background, creates the view model and only then
 * builds the steps, which read the view model's commands directly. State changes move the carousel
 * between two steps, clear the background after the first, and drive navigation: replacing the
 * device, going back one page, or popping two pages on completion. Cancelling asks for
 * confirmation through a popup whose confirm action is BackToAdvancedOptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Converters;
using Pelvario.DeviceInstaller.UI.Models.Workflows;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.Pages.Sensors;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Essentials;
using Xamarin.Forms;
using Pelvario.DeviceInstaller.UI.Models.Operations;
using Pelvario.DeviceInstaller.UI.Models.Sensors;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
    public class RunDiagnosticsPage : SensorWorkflowPage
    {
        private readonly ILocalizationService _localizationService;
        private readonly IPreferences _preferences;
        /// <summary>
        /// Used in the body text, the support email and the replace-device factory.
        /// </summary>
        private readonly string _serialNumber;
        /// <summary>
        /// Selects the background image, the animation, the start-step note and the replace-device
        /// page.
        /// </summary>
        private readonly string _model;
        /// <summary>
        /// Only forwarded to the view model factory.
        /// </summary>
        private readonly DateTime _lastReportedIn;
        private DiagnosticsResultsViewModel.Factory _diagnosticsResultsViewModelFactory;

        /// <summary>
        /// Only these three values are runtime arguments; the remaining constructor parameters come
        /// from whatever resolves the delegate.
        /// </summary>
        public delegate RunDiagnosticsPage Factory(string serialNumber, string model, DateTime lastReportedIn);

        public IDictionary<RunDiagnosticsDeviceWorkflowStep, BaseWorkflowStep> Steps { get; }

        /// <summary>
        /// Created once in the constructor and attached to the tappable support-address span in the
        /// first step's body.
        /// </summary>
        private ICommand _emailCommand { get; set; }

        private RunDiagnosticsViewModel ViewModel { get; set; }

        public RunDiagnosticsPage(ILocalizationService localizationService,
                                  IPopupNavigation popupNavigationService,
                                  ICommandFactory commandFactory,
                                  string serialNumber,
                                  DateTime lastReportedIn,
                                  RunDiagnosticsViewModel.Factory viewModelFactory,
                                  IPreferences preferences,
                                  string model,
                                  DiagnosticsResultsViewModel.Factory diagnosticsResultsViewModelFactory)
            : base(localizationService, popupNavigationService, commandFactory)
        {
            _localizationService = localizationService;
            _preferences = preferences;
            // Must exist before CreateSteps runs, since ConstructBodyString hands this command to
            // the tap recognizer; created later, the span would capture null.
            _emailCommand = commandFactory.Create(ConstructSupportEmail);
            _serialNumber = serialNumber;
            _model = model;
            _lastReportedIn = lastReportedIn;
            _diagnosticsResultsViewModelFactory = diagnosticsResultsViewModelFactory;

            Title = localizationService.GetString("RunDiagnostics_Title");

            // Chosen through UnitInfo model checks, E4 first, then E5, with biq_diag for every
            // other model.
            if (UnitInfo.Models.IsE4(_model))
            {
                BackgroundImageSource = ImageSource.FromFile("diagnostics_E4");
            }
            else if (UnitInfo.Models.IsE5(_model))
            {
                BackgroundImageSource = ImageSource.FromFile("diagnostics_E5");
            }
            else
            {
                BackgroundImageSource = ImageSource.FromFile("biq_diag");
            }

            // Created before CreateSteps because the first step takes ContinueCommand and the
            // second takes StartDiagnostics straight from this instance.
            ViewModel = viewModelFactory(serialNumber, model, lastReportedIn);

            Steps = CreateSteps(localizationService);
            Carousel.ItemsSource = Steps.Values;
            // Every step binding except IsBusy names no Source and relies on a binding context
            // rather than on the ViewModel reference.
            BindingContext = ViewModel;
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private async void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.State))
            {
                // Only ConfirmDeviceIsOutside and StartDiagnosticCheck have steps; any other state
                // leaves the carousel where it is.
                if (Steps.TryGetValue(ViewModel.State, out var step))
                {
                    Carousel.CurrentItem = step;
                }

                // The background image appears only with the first step; any other state sets it
                // to null.
                if (ViewModel.State != RunDiagnosticsDeviceWorkflowStep.ConfirmDeviceIsOutside)
                {
                    BackgroundImageSource = null;
                }

                // ReplaceDevice returns to the navigation root and opens the replace-device page.
                // NavigateBackToAdvancedOptions pops one page. The two completion states pop two
                // pages.
                if (ViewModel.State == RunDiagnosticsDeviceWorkflowStep.ReplaceDevice)
                {
                    await Navigation.PopToRootAsync();
                    // The new page comes from the resolved ReplaceDevicePage.Factory with this
                    // page's serial number and model, and is pushed on the resolved INavigation,
                    // not this page's Navigation.
                    await DependencyService.Resolve<INavigation>().PushAsync(DependencyService.Resolve<ReplaceDevicePage.Factory>()(_serialNumber, _model));
                }

                // Each state is tested in its own if against the current State, so only the branch
                // matching that value runs.
                if (ViewModel.State == RunDiagnosticsDeviceWorkflowStep.NavigateBackToAdvancedOptions)
                {
                    await Navigation.PopAsync();
                }

                if (ViewModel.State == RunDiagnosticsDeviceWorkflowStep.DiagnosticsCheckComplete
                    || ViewModel.State == RunDiagnosticsDeviceWorkflowStep.DiagnosticsCheckCompleteWithError)
                {
                    // Both pops go through the shell's navigation on this thread, which still reaches the
                    // stack once this page is popped.
                    var navigation = DependencyService.Resolve<INavigation>();
                    await navigation.PopAsync();
                    await navigation.PopAsync();
                }
            }
        }

        /// <summary>
        /// Builds three spans so that only the middle one, the support address, is blue and
        /// tappable; the first span has the serial number formatted into it.
        /// </summary>
        private FormattedString ConstructBodyString()
        {
            FormattedString bodyString = new FormattedString();

            bodyString.Spans.Add(new Span()
            {
                Text = _localizationService.FormatString("RunDiagnostics_OutsideBody", _serialNumber),
            });

            bodyString.Spans.Add(new Span()
            {
                TextColor = Color.Blue,
                Text = _localizationService.GetString("Reset_Device_Warning_SupportEmail"),
                GestureRecognizers =
                {
                    new TapGestureRecognizer()
                    {
                        // A single tap runs _emailCommand, which opens the support email composer.
                        NumberOfTapsRequired = 1,
                        Command = _emailCommand
                    }
                }
            });

            bodyString.Spans.Add(new Span()
            {
                Text = _localizationService.GetString("RunDiagnostics_OutsideBody_End"),
            });

            return bodyString;
        }

        private async Task ConstructSupportEmail()
        {
            // The body is formatted with the serial number and the company code read from
            // preferences; the recipient is the same localized string shown in the tappable span.
            var emailBody = _localizationService.FormatString("RunDiagnostics_SupportEmail_Body", _serialNumber, _preferences.CompanyCode);
            var emailMessage = new EmailMessage
            {
                To = new List<string>() { _localizationService.GetString("Reset_Device_Warning_SupportEmail") },
                Subject = _localizationService.GetString("RunDiagnostics_SupportEmail_Title"),
                Body = emailBody
            };

            // Email.ComposeAsync from Xamarin.Essentials opens the platform email composer filled
            // with these fields.
            await Email.ComposeAsync(emailMessage);
        }

        /// <summary>
        /// Bold red warning label, a separating space span, then the outside-step message; used as
        /// the first step's BottomWarning.
        /// </summary>
        private FormattedString ConstructWarningString()
        {
            return new FormattedString()
            {
                Spans =
                 {
                    new Span()
                    {
                        TextColor = Color.Red,
                        FontAttributes = FontAttributes.Bold,
                        Text = _localizationService.GetString("Reset_Device_Warning")
                    },
                    new Span()
                    {
                        Text = " "
                    },
                    new Span()
                    {
                        Text = _localizationService.GetString("RunDiagnostics_Warning_Message")
                    }
                 }
            };
        }

        /// <summary>
        /// Same layout as ConstructWarningString but with the start-check message; used as the
        /// second step's Warning.
        /// </summary>
        private FormattedString ConstructDiagnosticWarningString()
        {
            return new FormattedString()
            {
                Spans =
                 {
                    new Span()
                    {
                        TextColor = Color.Red,
                        FontAttributes = FontAttributes.Bold,
                        Text = _localizationService.GetString("Reset_Device_Warning")
                    },
                    new Span()
                    {
                        Text = " "
                    },
                    new Span()
                    {
                        Text = _localizationService.GetString("RunDiagnostics_Start_Warning")
                    }
                 }
            };
        }

        protected override async void OnCancelConfirmed()
        {
            // Runs the view model's cancel with no busy check, then pops this page from its own
            // Navigation.
            ViewModel.Cancel.Execute(this);
            await Navigation.PopAsync();
        }

        protected override bool ShouldConfirmCancel(out ConfirmPopupPage confirmPopupPage)
        {
            // Confirming runs ViewModel.BackToAdvancedOptions; the heading, body and both button
            // labels come from the RunDiagnostics discard keys.
            confirmPopupPage = new ConfirmPopupPage(PopupNavigation)
            {
                Heading = LocalizationService.GetString("RunDiagnostics_Popup_Discard_Heading"),
                Body = LocalizationService.GetString("RunDiagnostics_Popup_Discard_Body"),
                CancelButton = LocalizationService.GetString("RunDiagnostics_Popup_Discard_Button_No"),
                ConfirmButton = LocalizationService.GetString("RunDiagnostics_Popup_Discard_Button_Yes"),
                ConfirmCommand = ViewModel.BackToAdvancedOptions
            };

            // Always true, so this page always hands back a confirmation popup.
            return true;
        }

        private string GetAnimationSource()
        {
            // Exact, case-sensitive match on the model string, unlike the UnitInfo checks used for
            // the background; anything but "E5" or "E4", null included, gets the default
            // animation.
            switch (_model)
            {
                case "E5":
                    return "e5_nfc.json";
                case "E4":
                    return "e4_nfc.json";
                default:
                    return "biq_wiq_nfc.json";
            }
        }

        private IDictionary<RunDiagnosticsDeviceWorkflowStep, BaseWorkflowStep> CreateSteps(ILocalizationService localizationService)
        {
            // The first step holds fixed values only, with no bindings, so it does not follow
            // later view model changes.
            var confirmDeviceIsOutside = new AnimationWorkflowStep()
            {
                Heading = _localizationService.GetString("RunDiagnostics_OutsideHeader"),
                Body = ConstructBodyString(),
                BottomWarning = ConstructWarningString(),
                PrimaryButtonText = _localizationService.GetString("RunDiagnostics_Continue"),
                Command = ViewModel.ContinueCommand
            };

            // The second step mixes fixed values with bindings; its note uses the BIQ text when
            // UnitInfo reports BogieIQ or WagonIQ, and the general text otherwise.
            var startDiagnosticCheck = new AnimationWorkflowStep()
            {
                Heading = _localizationService.GetString("RunDiagnostics_Start_Heading"),
                Body = _localizationService.FormatString("RunDiagnostics_Start_Body", _serialNumber),
                Warning = ConstructDiagnosticWarningString(),
                Note = (UnitInfo.Models.IsBogieIQ(_model) || UnitInfo.Models.IsWagonIQ(_model)) ? _localizationService.GetString("RunDiagnostics_Start_Note_BIQ") : _localizationService.GetString("RunDiagnostics_Start_Note"),
                ShowNote = true,
                AnimationSource = GetAnimationSource(),
                PrimaryButtonText = _localizationService.GetString("RunDiagnostics_Start_ButtonText"),
                Command = ViewModel.StartDiagnostics,
            };

            startDiagnosticCheck.SetBinding(AnimationWorkflowStep.ShowProgressProperty,
                                            new Binding(nameof(ViewModel.ShowProgress)));

            startDiagnosticCheck.SetBinding(AnimationWorkflowStep.StatusProperty,
                                            new Binding(nameof(ViewModel.CurrentStepStatus)));

            // The only binding with an explicit Source: IsBusy is read from this ViewModel through
            // NegateConverter, whatever binding context the step has.
            startDiagnosticCheck.SetBinding(AnimationWorkflowStep.PrimaryButtonEnabledProperty,
                                            new Binding(nameof(ViewModel.IsBusy)) { Converter = new NegateConverter(), Source = ViewModel });

            startDiagnosticCheck.SetBinding(AnimationWorkflowStep.ProgressProperty,
                                            new Binding(nameof(ViewModel.CurrentStepProgress)));

            // Two entries, so the carousel holds two items and only these two states can select
            // one.
            return new Dictionary<RunDiagnosticsDeviceWorkflowStep, BaseWorkflowStep>
            {
                [RunDiagnosticsDeviceWorkflowStep.ConfirmDeviceIsOutside] = confirmDeviceIsOutside,
                [RunDiagnosticsDeviceWorkflowStep.StartDiagnosticCheck] = startDiagnosticCheck
            };
        }
    }
}
