/*
 * Suggests an asset id from camera OCR and records what the user finally did with it. Preview text
 * is parsed continually to fill in the asset name and a confidence level. A captured image is
 * parsed the same way, raised through ImageCaptured, and uploaded in the background; the resulting
 * image URL comes back through a TaskCompletionSource. When the base save or discard finishes,
 * SaveOcrResult waits for that upload and posts the parser's suggestion, the final name and the
 * mapped OCR text. The asset name only validates once confidence is High, and a semaphore lets
 * only one save run at a time.
 */
using Pelvario.DeviceInstaller.Core.OCR;

using Serilog;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.Services.OCR;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Converters;
using Pelvario.DeviceInstaller.UI.Models;
using Pelvario.DeviceInstaller.UI.Values.Enums;

using AutoMapper;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    public class CaptureAssetIdViewModel : SetAssetIdViewModel
    {
        private ConfidenceLevel _confidenceLevel;
        private readonly IAssetIdParser _assetIdParser;
        private readonly IOcrApiClient _ocrApiClient;
        private readonly IMapper _mapper;
        /// <summary>
        /// Replaced by every upload and never cleared here, so SaveOcrResult always awaits the most
        /// recent upload's outcome.
        /// </summary>
        internal TaskCompletionSource<string> _imageUrlTcs;
        private readonly SemaphoreSlim _saveOcrResultSemaphore;
        private CaptureAssetIdResult _captureAssetIdResult;

        public CaptureAssetIdViewModel(
            string serialNumber,
            string model,
            IDevicesRepository devicesRepo,
            IPreferences preferences,
            Pelvario.DeviceInstaller.Services.ILocalizationService localizationService,
            IOcrApiClient ocrApiClient,
            IMapper mapper,
            IAssetIdParser assetIdParser,
            ICommandFactory commandFactory,
            IAssetsApiClient assetsApiClient)
            : base(serialNumber, model, devicesRepo, preferences, localizationService, assetIdParser, commandFactory, assetsApiClient)
        {
            _saveOcrResultSemaphore = new SemaphoreSlim(1, 1);

            _assetIdParser = assetIdParser;
            _ocrApiClient = ocrApiClient;
            _mapper = mapper;

            AssetName.DesiredValue = null; // Ignore what was passed in

            ProcessPreview = commandFactory.Create<TextResult>(OnProcessPreview);
            ProcessCapturedImage = commandFactory.Create<ImageCaptureResult>(OnProcessCapturedImage);
            ConfirmAssetName = commandFactory.Create(OnConfirmAssetName);
            UploadPhoto = commandFactory.Create<CaptureAssetIdResult>(OnUploadPhoto);
        }

        public event EventHandler<CaptureAssetIdResult> ImageCaptured;

        public ConfidenceLevel ConfidenceLevel
        {
            get => _confidenceLevel;
            private set
            {
                // SetProperty reports a change only when the level really differs, so the asset
                // name is revalidated only then; the validator added in GetValidators depends on
                // this level.
                if (SetProperty(ref _confidenceLevel, value))
                {
                    AssetName.Validate(); // Revalidate asset name
                }
            }
        }

        public Commands.ICommand ProcessPreview { get; }
        public Commands.ICommand ProcessCapturedImage { get; }
        public Commands.ICommand ConfirmAssetName { get; }
        public IAsyncCommand<CaptureAssetIdResult> UploadPhoto { get; }

        private void OnProcessPreview(TextResult result)
        {
            try
            {
                // Sorted by descending confidence so the first entry is the best candidate;
                // OrderByDescending is stable, so ties keep the parser's order.
                var results = _assetIdParser
                    .ParseAssetId(result)
                    .OrderByDescending(x => x.Confidence)
                    .ToList();

                var confirmedResult = results.FirstOrDefault();

                if (confirmedResult != null)
                {
                    AssetName.DesiredValue = confirmedResult.AssetId;
                    ConfidenceLevel = ConfidenceLevelConverter.GetConfidenceLevel(confirmedResult.Confidence);
                }
                else
                {
                    AssetName.DesiredValue = null;
                    ConfidenceLevel = ConfidenceLevel.None;
                }

                Log.Debug("** Preview found {Count} potential asset identifiers **", results.Count);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to process preview");

                AssetName.DesiredValue = null;
                ConfidenceLevel = ConfidenceLevel.None;
            }
        }

        private void OnProcessCapturedImage(ImageCaptureResult imageCaptureResult)
        {
            AssetIdParseResult confirmedResult = null;

            try
            {
                ErrorMessage = null;

                var results = _assetIdParser
                    .ParseAssetId(imageCaptureResult.TextResult)
                    .OrderByDescending(x => x.Confidence)
                    .ToList();

                Log.Debug("** Capture found {Count} potential asset identifiers **", results.Count);

                confirmedResult = results.FirstOrDefault();

                // With no candidates, confirmedResult is null and the converter receives null; the
                // name below is filled only when the resulting level is above None.
                ConfidenceLevel = ConfidenceLevelConverter.GetConfidenceLevel(confirmedResult?.Confidence);

                AssetName.DesiredValue = ConfidenceLevel > ConfidenceLevel.None ? confirmedResult?.AssetId : null;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to process captured image");

                AssetName.DesiredValue = null;
                ConfidenceLevel = ConfidenceLevel.None;
            }

            // Built even when parsing threw, in which case confirmedResult is null and the saved
            // record carries no suggestion.
            var captureAssetIdResult = new CaptureAssetIdResult(imageCaptureResult, confirmedResult);

            ImageCaptured?.Invoke(this, captureAssetIdResult);

            // Cancels any upload still running from an earlier capture, so its completion source
            // ends as canceled before the new upload replaces _imageUrlTcs.
            UploadPhoto.Cancel();
            UploadPhoto.Execute(captureAssetIdResult);
        }

        private void OnConfirmAssetName()
        {
            // Forcing High satisfies the extra validator whatever the name currently holds.
            ConfidenceLevel = ConfidenceLevel.High;
        }

        private async Task OnUploadPhoto(CaptureAssetIdResult result, CancellationToken cancellationToken)
        {
            // Kept in a local so the cancellation callback and the catch complete this upload's
            // own source, even after a newer upload has replaced the field.
            TaskCompletionSource<string> imageUrlTcs = null;

            try
            {
                _captureAssetIdResult = result;
                _imageUrlTcs = imageUrlTcs = new TaskCompletionSource<string>();

                // Ensures SaveOcrResult, which awaits this source, is released if the upload is
                // canceled; the TrySet calls tolerate whichever outcome arrives first.
                cancellationToken.Register(() =>
                {
                    imageUrlTcs.TrySetCanceled();
                });

                var token = await _ocrApiClient.TokenAsync(cancellationToken);

                if (string.IsNullOrEmpty(token))
                {
                    // An empty token is treated as a failure: the catch faults the source and the
                    // OCR result is later saved without an image URL.
                    throw new Exception();
                }

                var imageUrl = await _ocrApiClient.UploadPhoto(token, result.Image.Path, cancellationToken);

                imageUrlTcs.TrySetResult(imageUrl);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to upload image");

                imageUrlTcs.TrySetException(ex);
            }
        }

        protected override void OnSaved()
        {
            base.OnSaved();

            // Not awaited, so the save flow carries on while the result is posted; SaveOcrResult
            // logs its own failures.
            SaveOcrResult().ConfigureAwait(false);
        }

        protected override void OnDiscarded()
        {
            base.OnDiscarded();

            // Passing true makes the posted record send an empty RailCarMark and set IsCancelled.
            SaveOcrResult(true).ConfigureAwait(false);
        }

        protected override IEnumerable<IValidator<string>> GetValidators()
        {
            // The added validator ignores the value and passes only at High confidence, so a
            // correct-looking name is still invalid until it is read with High confidence or
            // confirmed.
            return base.GetValidators().Union(new[]
            {
                new Validator<string>(x => ConfidenceLevel == ConfidenceLevel.High) // Ignore DesiredValue
            });
        }

        public async Task SaveOcrResult(bool isCancelled = false, CancellationToken cancellationToken = default)
        {
            // Acquired outside the try so that Release in the finally runs only after a successful
            // wait; a cancellation while waiting throws without releasing.
            await _saveOcrResultSemaphore.WaitAsync(cancellationToken);

            try
            {
                // Nothing is posted unless a capture was stored and an upload was started for it.
                if (_captureAssetIdResult != null && _imageUrlTcs != null)
                {
                    string imageUrl = null;

                    try
                    {
                        // A faulted or canceled upload is swallowed here, so the OCR result is
                        // still saved with a null ImageUrl.
                        imageUrl = await _imageUrlTcs.Task;
                    }
                    catch (Exception)
                    {
                        // unable to upload image
                    }

                    // The suggested fields carry the parser's top pick, while RailCarMark carries
                    // the name as it stands at save time, possibly edited or confirmed by the
                    // user.
                    var originalResult = _captureAssetIdResult.AssetIdResult;

                    await _ocrApiClient
                        .CreateOcrResultAsync(new NewOcrResultDto
                        {
                            DeviceSerialNumber = SerialNumber,
                            AccountId = AccountId,
                            RailCarMark = isCancelled ? "" : AssetName.DesiredValue,
                            SuggestedRailCarMark = originalResult?.AssetId,
                            SuggestedRailCarMarkConfidence = originalResult?.Confidence,
                            ImageUrl = imageUrl,
                            IsCancelled = isCancelled,
                            OcrResult = Map(_captureAssetIdResult.TextResult)
                        }, cancellationToken);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to save OCR result");
            }
            finally
            {
                // Cleared even when posting failed, so a later save with no new capture posts
                // nothing and a failed post is not retried.
                _captureAssetIdResult = null;

                _saveOcrResultSemaphore.Release();
            }
        }

        /// <summary>
        /// Converts the raw OCR text result using the injected mapper's configuration.
        /// </summary>
        private ActualOcrResultDto Map(TextResult textResult) => _mapper.Map<ActualOcrResultDto>(textResult);

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are removed from builds
        /// without the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        private void LogResults(IEnumerable<AssetIdParseResult> results)
        {
            foreach (var result in results)
            {
                Log.Debug("{AssetId} {Confidence:P2} @ {BoundingBox}", result.AssetId, result.Confidence, result.BoundingBox);
            }
        }

        /// <summary>
        /// Lets callers create the view model by supplying only the serial number and model; the
        /// remaining constructor arguments come from whatever implements the delegate.
        /// </summary>
        public delegate CaptureAssetIdViewModel Factory(string serialNumber, string model);
    }
}
