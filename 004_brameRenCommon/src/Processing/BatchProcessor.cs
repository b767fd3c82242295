/*
 * Turns a pair of RGB and NIR camera images into color-infrared products (RGBI, IRG, NDVI) through
 * the 4-band library. PerformJob first gets distortion-free RGB and NIR images. It either runs
 * CreateDistortionFreeImages, which fuses a left/right RGB pair with FuseImages and undistorts
 * single images with RemoveDistortion, or it awaits tasks that the job already supplies. It then
 * computes or loads the NIR-to-RGB calibration and runs stacking. Source tasks are taken from the
 * job's Tasks dictionary and removed once consumed. Every library call here turns a failing return
 * code into OperationCanceledException when progress was canceled, and into a plain Exception
 * otherwise.
 */
using GARTARO.C1.Framework;
using P1.FourBand;
using brameRen.Common.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using static GARTARO.C1.Framework.Log;

namespace brameRen.Common.Processing
{
	public partial class BatchProcessor : INotifyPropertyChanged
	{
		#region Methods
		/// <summary>
		/// Runs one CIR job and returns the same job object, with its products saved and its
		/// HasWarning flag set as needed. The stacking loop runs at most twice: a retry is only
		/// requested when the calibration came from file, and the retry forces a fresh calibration,
		/// so a second pass can never ask for a third.
		/// </summary>
		private async Task<IHavePipelineType> PerformJob(BatchJob<JrJobParamsAdapter<CirParams>> batchJob, CancellationTokenSource stopper)
		{
			var sourceFiles = batchJob.Sources.ToList();

			// The two sources are used positionally: index 0 is named as RGB and index 1 as NIR in
			// the warning logs below.
			if (sourceFiles.Count != 2)
			{
				throw new ArgumentException($"Wrong amount of CIR processing input files {sourceFiles.Count}");
			}

			var cirJobParams = batchJob.Params;

			// Status is checked only here, so cancellation requested after this point is seen only
			// through the progressor's IsCanceled when a library call fails.
			if (batchJob.Status == BatchJobStatus.Cancelling)
			{
				return batchJob; // Canceled before actual processing was started, and therefore no products are produced
			}

			var cirParams = cirJobParams.Params;

			// Undistortion runs when either destination filename is set or the first source is
			// multi-head. Otherwise the "rgb" and "nir" tasks are awaited as they are and used
			// directly as distortion-free images.
			var exportRequired = !string.IsNullOrEmpty(cirParams.Rgb.DestFilename) ||
			                     !string.IsNullOrEmpty(cirParams.Nir.DestFilename) ||
			                     sourceFiles.First().Type == BatchJobFileType.Source_MultiHead;

			// The export phase takes its share out of the job's total ratio first, so undistortion
			// plus stacking together still add up to c_JrTasksRatio.
			var progressRatio = c_JrTasksRatio;

			ICameraImage rgbDistortionFreeImage;
			ICameraImage nirDistortionFreeImage;

			if (exportRequired)
			{
				progressRatio -= c_ExportTasksRatio;
				// CreateDistortionFreeImages has already removed the tasks it consumed, so the
				// else branch's Tasks lookups do not apply on this path.
				var distortionFreeImages = await CreateDistortionFreeImages(batchJob, c_ExportTasksRatio);

				if (!distortionFreeImages.TryGetValue("rgb", out rgbDistortionFreeImage))
				{
					throw new Exception("CIR task: no distortion free RGB image!");
				}

				if (!distortionFreeImages.TryGetValue("nir", out nirDistortionFreeImage))
				{
					throw new Exception("CIR task: no distortion free NIR image!");
				}
			}
			else
			{
				// Indexing Tasks throws KeyNotFoundException if either key is absent.
				rgbDistortionFreeImage = await cirJobParams.Tasks["rgb"];
				cirJobParams.Tasks.Remove("rgb");

				nirDistortionFreeImage = await cirJobParams.Tasks["nir"];
				cirJobParams.Tasks.Remove("nir");
			}

			// Both saves start now but are only awaited after stacking succeeds, so the images
			// stay alive across a retry pass.
			var rgbDistortionFreeImageSaver = batchJob.SaveProductAsync(rgbDistortionFreeImage, BatchJobFileType.Cir_RgbDistotionFree);
			var nirDistortionFreeImageSaver = batchJob.SaveProductAsync(nirDistortionFreeImage, BatchJobFileType.Cir_NirDistortionFree);


			var nir2RgbPath = NirToRgbCalibrationFilePath(cirParams);
			// A missing calibration file forces Calibrate on the first pass. An existing file is
			// loaded instead, and can later be recomputed if stacking reports an affine problem.
			var isNirToRgbCalibrationRequested = !File.Exists(nir2RgbPath);


			var jobProgress = batchJob.Progressor;
			// Reserves progressRatio of the job's progress for everything in the loop.
			batchJob.SubProgressor.SetupPhase(progressRatio);

			using (var manager = PO4BandEnrty.GetLibraryManager())
			{
				using (var processor = manager.CreateProcessor())
				{
					var shouldReprocess = false;

					do
					{
						var subProgressRatio = 1.0;
						// Progress is reset at the top of every pass, so a retry reports from the
						// start again.
						jobProgress.Reset();

						using (var subProgress = new SubProgerssor(jobProgress))
						{
							// When calibrating, half of the pass's progress goes to Calibrate and
							// the other half to Stacking. Example: subProgressRatio goes from 1.0
							// to 0.5, and SetupPhase(0.5) is applied twice.
							if (isNirToRgbCalibrationRequested)
							{
								subProgress.SetupPhase(0.5);

								subProgressRatio -= 0.5;
								var ret = processor.Calibrate(rgbDistortionFreeImage, nirDistortionFreeImage, jobProgress.ProgressCallback);

								if (ret != (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_Success)
								{
									throw jobProgress.IsCanceled() ? new OperationCanceledException("CIR operation canceled (calibration).") : new Exception($"CIR task: Calibrate() error: {ret}");
								}

								var calbrationData = processor.GetCalibrationData();

								// An empty calibration result is not written, so the file stays
								// absent and the next job calibrates again.
								if (calbrationData.Length > 0)
								{
									File.WriteAllBytes(nir2RgbPath, calbrationData);
								}
							}
							else
							{
								// Throws from ReadAllBytes if the file disappeared after the
								// File.Exists check.
								processor.SetCalibrationData(File.ReadAllBytes(nir2RgbPath));
							}

							// Gives stacking the rest of the pass: 1.0 when the calibration was
							// loaded, 0.5 after calibrating.
							subProgress.SetupPhase(subProgressRatio);


							IImage rgbiImage = null;
							IImage irgImage = null;
							IImage ndviImage = null;

							var rgbFileName = "???";
							var rgbiDesired = batchJob.IsProductValid(BatchJobFileType.Cir_Rgbi);
							var irgDesired = batchJob.IsProductValid(BatchJobFileType.Cir_Irg);
							// True when neither RGBI nor IRG is a valid product. RGBI takes
							// precedence, so when both are valid only the synthetic image is
							// created, and IRG is later saved from it.
							var anySynthetic = !irgDesired && !rgbiDesired;

							if (rgbiDesired)
							{
								rgbiImage = manager.CreateImage(
									PO4BT_ImageType.PO4BT_ImageType_Synthetic,
									rgbDistortionFreeImage.GetRows(),
									rgbDistortionFreeImage.GetColumns(),
									rgbDistortionFreeImage.GetBytesPerPixel(),
									rgbDistortionFreeImage.GetOrientation());

								// rgbFileName is only used in log text. It stays "???" when no
								// RGBI/IRG product exists, and becomes null if no matching product
								// is listed.
								rgbFileName = batchJob.Products
									.FirstOrDefault(p => p.File.Type == BatchJobFileType.Cir_Rgbi)
									?.File.Path;
							}
							else if (irgDesired)
							{
								irgImage = manager.CreateImage(
									PO4BT_ImageType.PO4BT_ImageType_IRG,
									rgbDistortionFreeImage.GetRows(),
									rgbDistortionFreeImage.GetColumns(),
									rgbDistortionFreeImage.GetBytesPerPixel(),
									rgbDistortionFreeImage.GetOrientation());

								rgbFileName = batchJob.Products
									.FirstOrDefault(p => p.File.Type == BatchJobFileType.Cir_Irg)
									?.File.Path;
							}

							if (batchJob.IsProductValid(BatchJobFileType.Cir_Ndvi))
							{
								ndviImage = manager.CreateImage(
									PO4BT_ImageType.PO4BT_ImageType_NDVI,
									rgbDistortionFreeImage.GetRows(),
									rgbDistortionFreeImage.GetColumns(),
									rgbDistortionFreeImage.GetBytesPerPixel(),
									rgbDistortionFreeImage.GetOrientation());

								// With NDVI requested but no color product, a synthetic image is
								// still created and passed to Stacking. It is then disposed
								// straight after the call, not saved.
								if (anySynthetic)
								{
									rgbiImage = manager.CreateImage(
										PO4BT_ImageType.PO4BT_ImageType_Synthetic,
										rgbDistortionFreeImage.GetRows(),
										rgbDistortionFreeImage.GetColumns(),
										rgbDistortionFreeImage.GetBytesPerPixel(),
										rgbDistortionFreeImage.GetOrientation());
								}
							}

							var ret2 = processor.Stacking(
								rgbDistortionFreeImage, 
								nirDistortionFreeImage, 
								DefaultJrResamplingMethod, 
								DefaultJrIsBackgroundWhite,
								rgbiImage, 
								irgImage, 
								ndviImage, 
								jobProgress.ProgressCallback);

							// Clears the variable as well, so the save block below does not treat
							// this throwaway image as an RGBI product.
							if (anySynthetic)
							{
								rgbiImage?.Dispose();
								rgbiImage = null;
							}

							switch (ret2)
							{
								case (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_AffineTransformationWarning:
									// An affine warning after a file-loaded calibration requests a
									// retry with fresh calibration. After a fresh calibration the
									// warning is only logged and counted.
									shouldReprocess = !isNirToRgbCalibrationRequested;
									if (!shouldReprocess)
									{
										Log.LogLine(TraceLevel.Error, TraceTag.BG, $"Warning: 4-Band stacking tool could not set up projective transformation (code {ret2}). {Environment.NewLine}" +
																					$"The quality of {Path.GetFileName(rgbFileName)} image may be low. Consider reprocessing.  {Environment.NewLine}" +
																					$"Source RGB {Path.GetFileName(sourceFiles[0].Path)} {Environment.NewLine}" +
																					$"       NIR {Path.GetFileName(sourceFiles[1].Path)}");
										// WarningCount is changed inside an action posted to the
										// shared foreground block rather than directly on this
										// thread.
										ForegroundActionBlock.SharedBlock.Post(() => { WarningCount++; });
									}
									else
									{
										isNirToRgbCalibrationRequested = true;
										Log.LogLine(TraceLevel.Error, TraceTag.BG, $"Warning:4-Band stacking tool could not set up projective transformation (code {ret2}).{Environment.NewLine}" +
																					$"Attempt re-calculate RGB-to-NIR calibration for {Path.GetFileName(rgbFileName)}");
									}
									break;
								case (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_AffineTransformationError:
									shouldReprocess = !isNirToRgbCalibrationRequested;
									if (!shouldReprocess)
									{
										Log.LogLine(TraceLevel.Error, TraceTag.BG, $"Warning: 4-Band stacking tool did not reach  one pixel accuracy in projective transformation (code {ret2}).{Environment.NewLine}" +
																					$"The quality of {Path.GetFileName(rgbFileName)} image may be low. Consider reprocessing.{Environment.NewLine}" +
																					$"Source RGB {Path.GetFileName(sourceFiles[0].Path)}{Environment.NewLine}" +
																					$"       NIR {Path.GetFileName(sourceFiles[1].Path)}");
										ForegroundActionBlock.SharedBlock.Post(() => { WarningCount++; });
									}
									else
									{
										isNirToRgbCalibrationRequested = true;
										Log.LogLine(TraceLevel.Error, TraceTag.BG, $"Warning:4-Band stacking tool did not reach  one pixel accuracy in projective transformation (code {ret2}).{Environment.NewLine}" +
																					$"Attempt re-calculate RGB-to-NIR calibration for {Path.GetFileName(rgbFileName)}");
									}
									break;
								// A tie-point warning never triggers recalibration. The product is
								// kept and the warning is counted.
								case (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_TiePointsWarning:
									Log.LogLine(TraceLevel.Error, TraceTag.BG, $"Warning: 4-Band stacking tool did not reach  one pixel accuracy of tie-points (code {ret2}).{Environment.NewLine}" +
																				$"The quality of {Path.GetFileName(rgbFileName)} image may be low. Consider to check.{Environment.NewLine}" +
																				$"Source RGB {Path.GetFileName(sourceFiles[0].Path)}{Environment.NewLine}" +
																				$"       NIR {Path.GetFileName(sourceFiles[1].Path)}");
									ForegroundActionBlock.SharedBlock.Post(() => { WarningCount++; });
									shouldReprocess = false;
									break;
								// Any other non-success code fails the job. Success ends the loop.
								default:
									if (ret2 != (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_Success)
									{
										throw jobProgress.IsCanceled() ? new OperationCanceledException("CIR operation canceled (stacking).") : new Exception($"CIR task: Stacking() error: {ret2}");
									}

									shouldReprocess = false;
									break;
							}

							if (!shouldReprocess)
							{
								// A warning counted above makes the job a warning rather than a done one.
								batchJob.HasWarning |= ret2 != (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_Success;
								// The distortion-free images are disposed only after their own
								// saves complete.
								await nirDistortionFreeImageSaver;
								nirDistortionFreeImage.Dispose(); nirDistortionFreeImage = null;

								await rgbDistortionFreeImageSaver;
								rgbDistortionFreeImage.Dispose(); rgbDistortionFreeImage = null;

								if (rgbiImage != null)
								{
									// The same synthetic image is saved under both the RGBI and
									// IRG product types. It is disposed in a continuation after
									// both saves finish, and this method does not await those
									// saves.
									Task.WhenAll(
										batchJob.SaveProductAsync(rgbiImage, BatchJobFileType.Cir_Rgbi),
										batchJob.SaveProductAsync(rgbiImage, BatchJobFileType.Cir_Irg)).ContinueWith((_) => rgbiImage.Dispose());
								}
								else if (irgImage != null)
								{
									// As with NDVI below, the save runs without being awaited, and
									// disposal is chained to run once it completes.
									batchJob.SaveProductAsync(irgImage, BatchJobFileType.Cir_Irg).ContinueWith((_) => irgImage.Dispose());
								}

								if (ndviImage != null)
								{
									batchJob.SaveProductAsync(ndviImage, BatchJobFileType.Cir_Ndvi).ContinueWith((_) => ndviImage.Dispose());
								}
							}
							else
							{
								// On a retry pass the products from this pass are discarded. The
								// distortion-free inputs are kept for the next pass.
								irgImage?.Dispose();
								rgbiImage?.Dispose();
								ndviImage?.Dispose();
							}
						}
					}
					while (shouldReprocess);
				}
			}

			return batchJob;
		}


		/// <summary>
		/// Builds the distortion-free images keyed "rgb" and "nir" from the job's "left"/"right",
		/// "rgb" and "nir" tasks, removing each consumed task from the dictionary. The caller owns
		/// the returned images.
		/// </summary>
		private static async Task<IDictionary<string, ICameraImage>> CreateDistortionFreeImages<T>(
			BatchJob<JrJobParamsAdapter<T>> job, 
			double distortionPhaseRatio)
		{
			var tasks = job.Params.Tasks;
			var result = new Dictionary<string, ICameraImage>(2);

			// Each present task counts as one unit. Example: left, right and nir give 3 units, so
			// fusion gets 2/3 of the phase and nir gets 1/3.
			var numOfProgressUnits = 0;

			if (tasks.TryGetValue("left", out var leftRgbTask)) numOfProgressUnits++;
			if (tasks.TryGetValue("right", out var rightRgbTask)) numOfProgressUnits++;

			if (tasks.TryGetValue("rgb", out var rgbTask)) numOfProgressUnits++;
			if (tasks.TryGetValue("nir", out var nirTask)) numOfProgressUnits++;

			// The sub-progressor is created lazily, on the first source that finishes. That first
			// use also reserves distortionPhaseRatio of the job's progress.
			var subProressor = new Lazy<SubProgerssor>(() =>
			{
				job.SubProgressor.SetupPhase(distortionPhaseRatio);
				return new SubProgerssor(job.Progressor);
			});

			// With no tasks present, this is a double division by zero, which yields infinity
			// rather than throwing.
			var oneImageProgressRatio = 1.0 / numOfProgressUnits;

			if (leftRgbTask != null && rightRgbTask != null)
			{
				await leftRgbTask;

				// ContinueWith runs even if the right task faulted, so awaiting it does not
				// rethrow. Any fault surfaces when FuseImages awaits the task again.
				await rightRgbTask.ContinueWith((_) =>
				{
					subProressor.Value.SetupPhase(2.0 * oneImageProgressRatio);
				});

				var fusedImage = await FuseImages(job, leftRgbTask, rightRgbTask);
				result.Add("rgb", fusedImage);

				tasks.Remove("left");
				tasks.Remove("right");
			}

			// Dictionary.Add throws if fusion already supplied "rgb", so a job with both a
			// left/right pair and an "rgb" task fails here.
			if (rgbTask != null)
			{
				await rgbTask.ContinueWith((_) =>
				{
					subProressor.Value.SetupPhase(oneImageProgressRatio);
				});

				var rgbDistortionFreeImage = await RemoveDistortion(job, rgbTask);
				result.Add("rgb", rgbDistortionFreeImage);

				tasks.Remove("rgb");
			}

			if (nirTask != null)
			{
				await nirTask.ContinueWith((_) =>
				{
					subProressor.Value.SetupPhase(oneImageProgressRatio);
				});

				var nirDistortionFreeImage = await RemoveDistortion(job, nirTask);
				result.Add("nir", nirDistortionFreeImage);
				
				tasks.Remove("nir");
			}

			// Reading Value creates the sub-progressor if no branch did, so the phase reservation
			// happens even when there was nothing to process.
			subProressor.Value.Dispose();

			return result;
		}

		/// <summary>
		/// Fuses the left and right RGB images into one portrait camera image, sized from the left
		/// head's pixel size. Both inputs are disposed on return, and the caller owns the fused
		/// image.
		/// </summary>
		private static async Task<ICameraImage> FuseImages<T>(
			BatchJob<JrJobParamsAdapter<T>> job,
			Task<ICameraImage> leftRgbTask, 
			Task<ICameraImage> rightRgbTask)
		{
			var jobProgress = job.Progressor;

			using (var subProgressor = new SubProgerssor(jobProgress))
			{
				using (var leftDistortedImage = await leftRgbTask)
				{
					using (var rightDistortedImage = await rightRgbTask)
					{
						using (var manager = PO4BandEnrty.GetLibraryManager())
						{
							using (var processor = manager.CreateProcessor())
							{
								// Half of this sub-phase is spent before fusion starts and the
								// other half is given to Fusion.
								subProgressor.SetupPhase(0.5);

								var leftCalibration = leftDistortedImage.GetCalibrationModel();
								var pixelSize_um = leftCalibration.pixel_size;

								var sizeOfFusionImage_px = new
								{
									Height = DefaultJrFusionImageHeight(pixelSize_um),
									Width = DefaultJrFusionImageWidth(pixelSize_um)
								};

								// The fused image's calibration only carries the left head's focal
								// length and pixel size.
								var fusedImage = manager.CreateCameraImage(
									PO4BT_ImageType.PO4BT_ImageType_RGB,
									sizeOfFusionImage_px.Height,
									sizeOfFusionImage_px.Width,
									leftDistortedImage.GetBytesPerPixel(),
									PO4BT_ImageOrientation.PO4BT_ImageOrientation_Portrait,
									new AustralisCalibration()
									{
										focal_length = leftCalibration.focal_length,
										pixel_size = leftCalibration.pixel_size
									},
									true);

								subProgressor.SetupPhase(0.5);

								Log.LogLine(TraceLevel.Info, TraceTag.BG,
									$"MultiHeadCalibration:  {job.Params.RelativeCalibration.ForJr()}");
								Log.LogLine(TraceLevel.Info, TraceTag.BG,
									$"Left Australis:  {leftDistortedImage.GetCalibrationModel()}");
								Log.LogLine(TraceLevel.Info, TraceTag.BG,
									$"Right Australis:  {rightDistortedImage.GetCalibrationModel()}");

								var fineRegistrationFilePath =
									FineRegistrationDataPath(job.Params);

								// Fine registration from earlier jobs is reused when present, and
								// is written back after fusion.
								if (File.Exists(fineRegistrationFilePath))
								{
									processor.SetFineRegistrationData(File.ReadAllBytes(fineRegistrationFilePath));
								}

								var ret = processor.Fusion(
									leftDistortedImage,
									rightDistortedImage,
									job.Params.RelativeCalibration.ForJr(),
									leftCalibration.focal_length,
									DefaultJrNumberOfTiePoints,
									DefaultJrTieSearchWindowSize,
									DefaultJrResamplingMethod,
									DefaultJrIsBackgroundWhite,
									fusedImage,
									jobProgress.ProgressCallback);

								// The updated registration is saved before the return code is
								// checked, so it is also written after a failed fusion if the
								// library produced any data.
								var fineRegistrationData = processor.GetFineRegistrationData();

								if (fineRegistrationData.Length > 0)
								{
									File.WriteAllBytes(fineRegistrationFilePath, fineRegistrationData);
								}

								switch (ret)
								{
									case (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_TiePointsWarning:
									case (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_FineRegistrationWarning:
									// Tie-point and fine-registration warnings are always accepted
									// as success with a warning. An affine warning is accepted
									// only when IgnoreFusionErrors is set, and otherwise falls
									// through to the failure check below.
									case (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_AffineTransformationWarning when job.Params.IgnoreFusionErrors:
									{
										var fileNames = job.Sources.ToList();
										if (ret == (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_TiePointsWarning)
										{
											Log.LogLine(TraceLevel.Error, TraceTag.BG,
												$"Warning: 4-Band stacking tool did not reach one pixel accuracy of tie-points (code {ret}).{Environment.NewLine}" +
												$"The quality of fuzzed image may be low. Consider to check.{Environment.NewLine}" +
												$"Source: Left  IIQ {Path.GetFileName(fileNames[0].LeftPath)}{Environment.NewLine}" +
												$"        Right IIQ {Path.GetFileName(fileNames[0].RightPath)}");
										}
										else if (ret == (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_FineRegistrationWarning)
										{
											Log.LogLine(TraceLevel.Error, TraceTag.BG,
												$"Warning: 4-Band stacking tool could not calculated fine registration for the current image pair, and used previously calculated fine registration (code {ret}).{Environment.NewLine}" +
												$"The quality of fuzzed image may be low. Consider to check.{Environment.NewLine}" +
												$"Source: Left  IIQ {Path.GetFileName(fileNames[0].LeftPath)}{Environment.NewLine}" +
												$"        Right IIQ {Path.GetFileName(fileNames[0].RightPath)}");
										}
										else if (ret == (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_AffineTransformationWarning)
										{
											Log.LogLine(TraceLevel.Error, TraceTag.BG,
												$"Warning: 4-Band stacking tool could not find enough tie points to set up a fine projective transformation (code {ret}).{Environment.NewLine}" +
												$"Images where placed based on coarse inter-head angle calibration.{Environment.NewLine}" +
												$"Source: Left  IIQ {Path.GetFileName(fileNames[0].LeftPath)}{Environment.NewLine}" +
												$"        Right IIQ {Path.GetFileName(fileNames[0].RightPath)}");
										}

										// The method is static, so the counter is reached through
										// Instance.
										ForegroundActionBlock.SharedBlock.Post(() => { Instance.WarningCount++; });				
										job.HasWarning = true;
										ret = (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_Success;
										break;
									}
								}

								// Any code left unaccepted by the switch fails the job, and the
								// canceled state of the progressor picks the exception type.
								if (ret != (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_Success)
								{
									throw jobProgress.IsCanceled()
										? new OperationCanceledException("Fusion operation is canceled.")
										: new Exception($"Fusion task error: {ret}");
								}

								return fusedImage;
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// Maps a rotation in degrees to a library orientation. The float.Epsilon tolerance makes
		/// these exact comparisons: 90.0f gives Landscape, while 89.9f is logged and falls back to
		/// Portrait.
		/// </summary>
		private static PO4BT_ImageOrientation RotationToOrientation(float rotation)
		{
			if (Math.Abs(rotation - 0.0f) < float.Epsilon) return PO4BT_ImageOrientation.PO4BT_ImageOrientation_Portrait;
			if (Math.Abs(rotation - 90.0f) < float.Epsilon) return PO4BT_ImageOrientation.PO4BT_ImageOrientation_Landscape;
			if (Math.Abs(rotation - 180.0f) < float.Epsilon) return PO4BT_ImageOrientation.PO4BT_ImageOrientation_ReversePortrait;
			if (Math.Abs(rotation - 270.0f) < float.Epsilon) return PO4BT_ImageOrientation.PO4BT_ImageOrientation_ReverseLandscape;

			Log.LogLine(TraceLevel.Error, TraceTag.BG, $"Warning: unsupported rotation angle {rotation}. Image orientation will be ignored.");

			return PO4BT_ImageOrientation.PO4BT_ImageOrientation_Portrait;
		}

		/// <summary>
		/// Awaits the distorted image, writes its undistorted copy into a new camera image and
		/// returns that copy, which the caller owns. The source image is disposed when the using
		/// block ends.
		/// </summary>
		private static async Task<ICameraImage> RemoveDistortion<T>(BatchJob<JrJobParamsAdapter<T>> job, Task<ICameraImage> distortedImageTask)
		{
			var jobProgress = job.Progressor;

			ICameraImage distortionFreeImage;

			using (var manager = PO4BandEnrty.GetLibraryManager())
			{
				using (var processor = manager.CreateProcessor())
				{
					using (var distortedImage = await distortedImageTask)
					{
						var calibration = distortedImage.GetCalibrationModel();

						// The target mirrors the source's type, size, bytes per pixel, orientation
						// and calibration model, so only the pixel geometry changes.
						distortionFreeImage = manager.CreateCameraImage(
							distortedImage.GetType(),
							distortedImage.GetRows(),
							distortedImage.GetColumns(),
							distortedImage.GetBytesPerPixel(),
							distortedImage.GetOrientation(),
							calibration,
							true);

						var ret = processor.RemoveDistortion(
							distortedImage,
							DefaultJrIsBackgroundWhite,
							distortionFreeImage,
							jobProgress.ProgressCallback
						);

						if (ret != (short)PO4BT_ProcessorReturn.PO4BT_ProcessorReturn_Success)
						{
							throw jobProgress.IsCanceled() ? new OperationCanceledException("Distortion removal operation is canceled.") : new Exception($"Distortion removal task error: {ret}");
						}

					}
				}
			}

			return distortionFreeImage;
		}

		#endregion
	}
}
