/*
 * Hosts the device reset workflow in a carousel driven by a ResetDeviceViewModel, which the view
 * model factory builds from the serial number and model. The constructor builds a step dictionary
 * keyed by workflow state and feeds its values to the carousel. It then sets the view model as
 * binding context and subscribes to its property, completion and cancel events. Whenever the view
 * model's State changes, the handler shows the step mapped to that state and, on the two finishing
 * states, pops two pages. Cancelling while the view model is busy shows a popup instead of running
 * the cancel command.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Converters;
using Pelvario.DeviceInstaller.UI.Models.Workflows;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.Pages.Sensors;
using Pelvario.DeviceInstaller.UI.Services;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
    public class ResetDevicePage : SensorWorkflowPage
    {
        /// <summary>
        /// Assigned in the constructor together with BindingContext, after CreateSteps has already
        /// run.
        /// </summary>
        private ResetDeviceViewModel ViewModel;
        /// <summary>
        /// Read only through null-conditional calls in the completion and cancel handlers, so those
        /// calls do nothing while it is null.
        /// </summary>
        private readonly TaskCompletionSource<bool> _tcs;
        private string _serialNumber;
        private string _model;
        private readonly ILocalizationService _localizationService;
        private readonly IPopupNavigation _popupNavigation;
        private readonly IToast.Factory _toastFactory;
        /// <summary>
        /// Only the serial number and model are runtime arguments; the other constructor parameters
        /// have to be supplied by whatever resolves this delegate.
        /// </summary>
        public delegate ResetDevicePage Factory(string serialNumber, string model);

        /// <summary>
        /// Maps a workflow state to the carousel item shown for it; states with no entry leave the
        /// carousel where it is.
        /// </summary>
        public IDictionary<ResetDeviceWorkflowState, BaseWorkflowStep> Steps { get; }

        public ResetDevicePage(ILocalizationService localizationService,
                               IPopupNavigation popupNavigation,
                               ICommandFactory commandFactory,
                               string serialNumber,
                               string model,
                               ResetDeviceViewModel.Factory viewModelFactory,
                               IToast.Factory toastFactory)
            : base(localizationService, popupNavigation, commandFactory)
        {
            _serialNumber = serialNumber;
            _model = model;
            _localizationService = localizationService;
            _popupNavigation = popupNavigation;
            _toastFactory = toastFactory;

            Title = localizationService.GetString("Reset_Device_Title");

            // Steps are built before the view model exists; CreateSteps uses ViewModel only inside
            // nameof, which is a compile-time string, so the still-null field is never
            // dereferenced.
            Steps = CreateSteps(localizationService);

            Carousel.ItemsSource = Steps.Values;
            // The page's binding context and the field point at the same view model; the handlers
            // below read ViewModel, so they are attached only after it is set.
            BindingContext = ViewModel = viewModelFactory(serialNumber, model);
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            ViewModel.Completed += ViewModel_Completed;
            ViewModel.Canceled += ViewModel_Canceled;
        }

        protected override async void OnCancelConfirmed()
        {
            // Cancel runs only when the view model is idle; while busy, the cancel command is not
            // executed and a discard popup is shown instead.
            if (ViewModel.IsBusy == false)
            {
                ViewModel.Cancel.Execute(this);
            }
            else
            {
                SimplePopupPage popup = new SimplePopupPage(_popupNavigation)
                {
                    Heading = LocalizationService.GetString("ResetDevice_Popup_Discard_Heading"),
                    Body = LocalizationService.GetString("ResetDevice_Popup_Discard_Body")
                };

                // Pushed through the base class's PopupNavigation property, while the popup itself
                // is constructed with the _popupNavigation field.
                await PopupNavigation.PushAsync(popup);
            }
        }

        protected override bool ShouldConfirmCancel(out ConfirmPopupPage confirmPopupPage)
        {
            // Reports that no confirmation popup is needed and leaves the out value null.
            confirmPopupPage = null;
            return false;
        }

        protected override void ViewModel_Canceled(object sender, EventArgs e)
        {
            // Settles the task as canceled before the base handling; TrySetCanceled does nothing
            // if the task is already settled, so a repeat cancel or a cancel after completion is
            // harmless.
            _tcs?.TrySetCanceled();
            base.ViewModel_Canceled(sender, e);
        }

        protected override void ViewModel_Completed(object sender, EventArgs e)
        {
            // Completes the task with ResetSuccessful before the base handler runs; as with
            // cancel, only the first outcome set on the task sticks.
            _tcs?.TrySetResult(ViewModel.ResetSuccessful);
            base.ViewModel_Completed(sender, e);
        }

        private async void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.State))
            {
                // Only PlaceOnDevice has a step, so every other state leaves the carousel on its
                // current item.
                if (Steps.TryGetValue(ViewModel.State, out BaseWorkflowStep step))
                {
                    Carousel.CurrentItem = step;
                }

                // Either finishing state pops two pages in sequence from the resolved navigation,
                // each pop awaited before the next.
                if (ViewModel.State == ResetDeviceWorkflowState.DeviceHasReset
                    || ViewModel.State == ResetDeviceWorkflowState.MagnetIsPresent)
                {
                    // Both pops go through the shell's navigation on this thread, which still reaches the
                    // stack once this page is popped.
                    var navigation = DependencyService.Resolve<INavigation>();
                    await navigation.PopAsync();
                    await navigation.PopAsync();
                }
            }
        }

        private string GetAnimationSource()
        {
            // Matched by exact, case-sensitive string: "E5" and "E4" get their own animation,
            // while any other model, null included, falls to the default file.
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

        private IDictionary<ResetDeviceWorkflowState, BaseWorkflowStep> CreateSteps(ILocalizationService localizationService)
        {
            // The one step gets a fixed animation chosen from the model; everything else on it is
            // bound.
            var placeOnDeviceStep = new AnimationWorkflowStep()
            {
                AnimationSource = GetAnimationSource()
            };

            // None of these bindings sets a Source, so they read from the step's binding context;
            // nameof only supplies the property path, e.g. the string "Heading".
            placeOnDeviceStep.SetBinding(AnimationWorkflowStep.HeadingProperty,
                                         new Binding(nameof(ViewModel.Heading)));

            placeOnDeviceStep.SetBinding(AnimationWorkflowStep.BodyProperty,
                                         new Binding(nameof(ViewModel.Body)));

            placeOnDeviceStep.SetBinding(AnimationWorkflowStep.WarningProperty,
                                         new Binding(nameof(ViewModel.Warning)));

            placeOnDeviceStep.SetBinding(AnimationWorkflowStep.ShowProgressProperty,
                                         new Binding(nameof(ViewModel.ShowProgress)));

            placeOnDeviceStep.SetBinding(AnimationWorkflowStep.NoteProperty,
                                         new Binding(nameof(ViewModel.Note)));

            placeOnDeviceStep.SetBinding(AnimationWorkflowStep.CommandProperty,
                                        new Binding(nameof(ViewModel.ResetTappedCommand)));

            placeOnDeviceStep.SetBinding(AnimationWorkflowStep.ShowNoteProperty,
                                         new Binding(nameof(ViewModel.ShowNote)));

            placeOnDeviceStep.SetBinding(AnimationWorkflowStep.PrimaryButtonTextProperty,
                                        new Binding(nameof(ViewModel.PrimaryButtonText)));

            placeOnDeviceStep.SetBinding(AnimationWorkflowStep.StatusProperty,
                                         new Binding(nameof(ViewModel.CurrentStepStatus)));

            // IsBusy passes through NegateConverter before it reaches PrimaryButtonEnabled.
            placeOnDeviceStep.SetBinding(AnimationWorkflowStep.PrimaryButtonEnabledProperty,
                                        new Binding(nameof(ViewModel.IsBusy)) { Converter = new NegateConverter() });

            placeOnDeviceStep.SetBinding(AnimationWorkflowStep.ProgressProperty,
                                        new Binding(nameof(ViewModel.CurrentStepProgress)));

            // A single entry means the carousel holds exactly one item.
            return new Dictionary<ResetDeviceWorkflowState, BaseWorkflowStep>
            {
                [ResetDeviceWorkflowState.PlaceOnDevice] = placeOnDeviceStep
            };
        }
    }
}
