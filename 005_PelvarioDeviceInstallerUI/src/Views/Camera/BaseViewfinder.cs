using System;
using System.Windows.Input;
using Serilog;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Views.Camera
{
    public abstract class BaseViewfinder : View
    {
        public static readonly BindableProperty ProcessPreviewProperty = BindableProperty.Create(nameof(ProcessPreview), typeof(ICommand), typeof(BaseViewfinder), default(ICommand), BindingMode.OneWay);

        public static readonly BindableProperty ProcessCapturedImageProperty = BindableProperty.Create(nameof(ProcessCapturedImage), typeof(ICommand), typeof(BaseViewfinder), default(ICommand), BindingMode.OneWay);

        /// <summary>
        /// OneWayToSource: the view pushes its state to the bound source. Values set on the source
        /// never flow back. The initial value is Previewing.
        /// </summary>
        public static readonly BindableProperty StateProperty = BindableProperty.Create(nameof(State), typeof(ViewfinderState), typeof(BaseViewfinder), ViewfinderState.Previewing, BindingMode.OneWayToSource);

        /// <summary>
        /// This event is triggered when a user requests for an image capture.
        /// Calling <see cref="CaptureImage"/> will trigger this event.
        /// This event should be handled by the renderer class.
        /// </summary>
        public event EventHandler CaptureRequested;

        public ICommand ProcessPreview
        {
            get => (ICommand)GetValue(ProcessPreviewProperty);
            set => SetValue(ProcessPreviewProperty, value);
        }

        public ICommand ProcessCapturedImage
        {
            get => (ICommand)GetValue(ProcessCapturedImageProperty);
            set => SetValue(ProcessCapturedImageProperty, value);
        }

        public ViewfinderState State
        {
            get => (ViewfinderState)GetValue(StateProperty);
            protected set => SetValue(StateProperty, value);
        }

        /// <summary>
        /// Triggers the CaptureRequested event which should be handloed by the renderer
        /// class to capture an image from the native viewfinder.
        /// </summary>
        internal void CaptureImage()
        {
            // State becomes Processing before the event is raised. From that point,
            // CaptureAssetIdViewfinder.OnTextRecognized drops preview results, so no preview frame
            // is processed while the capture runs.
            this.State = ViewfinderState.Processing;
            this.CaptureRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resets the ViewfinderState to <see cref="ViewfinderState.Previewing"/>
        /// </summary>
        internal void Reset()
        {
            // Preview results are only handled again once the state is back to Previewing.
            this.State = ViewfinderState.Previewing;
        }

        /// <summary>
        /// Handles an error that occurred in the native viewfinder. This will reset the
        /// viewfinder to previewing mode.
        /// </summary>
        public void OnError(Exception ex)
        {
            // A native error puts the viewfinder back into Previewing, so preview processing
            // resumes without a Reset call.
            this.State = ViewfinderState.Previewing;
            Log.Error(ex, "Error occurred in viewfinder");
        }
    }
}
