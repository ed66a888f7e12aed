/*
 * Provides a base for sensor workflows with Complete and Cancel commands that raise matching
 * events, a cancellation token that Cancel trips, and one tracked snackbar notification at a time.
 * Cancel cancels the token, dismisses the current notification and then raises Canceled, while
 * Complete only raises Completed.
 */
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Extensions;
using Pelvario.DeviceInstaller.UI.Services;
using Pelvario.DeviceInstaller.UI.Services.Implementations;
using Serilog;
using System;
using System.Text;
using System.Threading;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Sensors
{
  public abstract class SensorWorkflowViewModel : BaseViewModel
  {
    /// <summary>
    /// This source is never reset, so once Cancel runs, WorkflowCancellationToken stays canceled
    /// for this instance.
    /// </summary>
    private readonly CancellationTokenSource _cts;

    public SensorWorkflowViewModel(
      ILocalizationService localizationService,
      ISnackbar.Factory snackbarFactory,
      ICommandFactory commandFactory
    )
    {
      _cts = new CancellationTokenSource();
      this.LocalizationService = localizationService;
      this.SnackbarFactory = snackbarFactory;

      this.Complete = commandFactory.Create(OnComplete);
      this.Cancel = commandFactory.Create(OnCancel);
    }

    public event EventHandler Completed;
    public event EventHandler Canceled;

    public ICommand Complete { get; }
    public ICommand Cancel { get; }

    protected CancellationToken WorkflowCancellationToken => _cts.Token;
    protected IDismissableNotification Notification { get; private set; }

    protected ILocalizationService LocalizationService { get; }
    protected ISnackbar.Factory SnackbarFactory { get; }

    protected void OnComplete() => this.Completed?.Invoke(this, EventArgs.Empty);

    private void OnCancel()
    {
      _cts.Cancel();
      this.DismissNotification();
      this.Canceled?.Invoke(this, EventArgs.Empty);
    }

    protected IDismissableNotification ShowNotification(string message, string buttonText = null)
    {
      Log.Information($"Displayed message to user: {message}");
      // The snackbar is indefinite, and its button text defaults to the localized "Button_Okay".
      // Storing the new snackbar replaces any earlier reference without dismissing that earlier
      // one.
      return this.Notification = this.SnackbarFactory(
          message,
          ISnackbar.Duration.Indefinite,
          buttonText ?? LocalizationService.GetString("Button_Okay")
      ).Show();
    }

    protected void DismissNotification()
    {
      // Does nothing when no notification is held; clearing the field makes a repeat call a no-op.
      this.Notification?.Dismiss();
      this.Notification = null;
    }
  }
}
