/*
 * Follows each camera image through its stages: shutter request, capture disabled, capture
 * enabled, image received, pipeline started and image saved. Five BufferBlocks act as queues, one
 * per stage, and each stage method takes matching entries from the previous queue and posts them
 * to the next. The expected order of calls is ShutterReleased, a false then true change of
 * CaptureEnabled.Value, then ImageReceived, PipelineStarted and ImageSaved. Entries skipped over
 * by a later image ID raise the failure event for their stage. An ID that does not match the queue
 * head is logged as out of sync, and the queues are flushed up to that ID.
 */
using System;
using System.Threading.Tasks.Dataflow;
using brameRen.Common.Utils;
using LogoFX.Core;
using GARTARO.C1.Framework;

namespace brameRen.Common.Capturing
{
	public class CameraMonitor : IDisposable
	{
		/// <summary>
		/// Two stamps whose times differ by less than one second are ordered by image ID instead of
		/// by time. For example, 10:00:00.2 with ID 5 against 10:00:00.9 with ID 4 differs by 0.7
		/// s, so the IDs decide and the first stamp compares greater.
		/// </summary>
		private struct Timestamp : IComparable<Timestamp>, IEquatable<Timestamp>
		{
			/// <summary>
			/// Marks a stamp with no image ID; ImageInfo.ToString prints this value as "??".
			/// </summary>
			public const uint ImageIdNone = uint.MaxValue;
			private const double TimeEpsilon = 1.0;

			private readonly DateTime _time;
			private readonly uint _imageId;

			public Timestamp(DateTime time, uint imgId)
			{
				_imageId = imgId;
				_time = time;
			}

			public DateTime Time
			{
				get { return _time; }
			}

			public uint ImageId
			{
				get { return _imageId; }
			}

			private bool TimeEqualTo(DateTime otherTime)
			{
				var diff = (Time - otherTime).Duration();
				return diff.TotalSeconds < TimeEpsilon;
			}

			public int CompareTo(Timestamp other)
			{				
				return TimeEqualTo(other.Time) ?
					ImageId.CompareTo(other.ImageId) :
					Time.CompareTo(other.Time);
			}

			public bool Equals(Timestamp other)
			{
				return CompareTo(other) == 0;
			}

			public override bool Equals(object obj)
			{
				return obj is null ? false : 
					obj is Timestamp stamp && Equals(stamp);
			}

			public override int GetHashCode()
			{
				return (Time.GetHashCode() * 397) ^ (int)ImageId;
			}

			public static bool operator ==(Timestamp a, Timestamp b)
			{
				return a.Equals(b);
			}

			public static bool operator !=(Timestamp a, Timestamp b)
			{
				return !(a == b);
			}

			public static bool operator <(Timestamp a, Timestamp b)
			{
				return a.CompareTo(b) < 0;
			}

			public static bool operator >(Timestamp a, Timestamp b)
			{
				return a.CompareTo(b) > 0;
			}

			public static readonly Timestamp TimestampEmpty = new Timestamp(DateTime.MinValue, ImageIdNone);
		}

		/// <summary>
		/// Turns local clock readings into camera time by subtracting the shift measured once at
		/// construction. For example, if the local clock reads 12:00:05 while the camera reads
		/// 12:00:00, the shift is 5 s, so a local 12:00:07 becomes 12:00:02.
		/// </summary>
		private class TimestampFactory
		{
			private readonly TimeSpan _localToCameraTimeSpan;

			public TimestampFactory(TimeSpan toCameaTimeShift)
			{
				_localToCameraTimeSpan = toCameaTimeShift;
			}

			public Timestamp Create(uint imgId)
			{
				return Create(DateTime.Now, imgId);
			}

			public Timestamp Create(DateTime localDateTime, uint imgId)
			{
				return new Timestamp(localDateTime - _localToCameraTimeSpan, imgId);
			}
		}
		public abstract class ImageInfo
		{
			public abstract DateTime ShutterReleaseTime { get; }
			public abstract DateTime CaptureEnabledTime { get; }
			public abstract uint ImageId { get; }
			public abstract string ImagePath { get; }
			/// <summary>
			/// Unset fields print as "??", and a null path prints nothing.
			/// </summary>
			public override string ToString()
			{
				return string.Format(
					"Image  ID {0}, Shutter release at {1}, Camera ready at {2}, Filename {3}",
					ImageId == uint.MaxValue ? (object)"??" : ImageId,
					ShutterReleaseTime == DateTime.MinValue ? (object)"??" : ShutterReleaseTime,
					CaptureEnabledTime == DateTime.MinValue ? (object)"??" : CaptureEnabledTime,
					ImagePath == null ? "" : System.IO.Path.GetFileName(ImagePath) + ",");
			}
		}

		private class ImageInfoImpl : ImageInfo
		{
			private string _imagePath;

			public ImageInfoImpl()
			{
				ShutterReleaseTimestamp = CaptureEnabledTimestamp = Timestamp.TimestampEmpty;
			}

			public override DateTime ShutterReleaseTime
			{
				get { return ShutterReleaseTimestamp.Time; }
			}

			public override DateTime CaptureEnabledTime
			{
				get { return CaptureEnabledTimestamp.Time; }
			}

			public override uint ImageId
			{
				get
				{
					// Prefers the capture-enabled ID and falls back to the shutter-release ID
					// until the capture-enabled stamp is set. CaptureEnabled copies the same ID
					// into both stamps.
					return CaptureEnabledTimestamp.ImageId != Timestamp.ImageIdNone ?
						CaptureEnabledTimestamp.ImageId :
						ShutterReleaseTimestamp.ImageId;
				}
			}

			public Timestamp ShutterReleaseTimestamp { get; set; }
			public Timestamp CaptureEnabledTimestamp { get; set; }

			public override string ImagePath
			{
				get { return _imagePath; }
			}
			internal void SetImagePath(string path)
			{
				_imagePath = path;
			}

		}

		public class CameraFailureEventArgs : EventArgs
		{
			public ImageInfo FailedImageInfo { get; set; }
		}

		/// <summary>
		/// Raised synchronously on whichever thread called the stage method that detected the
		/// failure.
		/// </summary>
		public event EventHandler<CameraFailureEventArgs> ShutterReleaseFailed;
		public event EventHandler<CameraFailureEventArgs> ImageReceivingFailed;
		public event EventHandler<CameraFailureEventArgs> ImageSavingFailed;

		private readonly TimestampFactory _timestampFactory;
		/// <summary>
		/// Held weakly and read only by ResetCounter.
		/// </summary>
		private readonly LogoFX.Core.WeakReference<Camera> _camera;

		protected virtual void RaiseFailedEvent(ImageInfo data, EventHandler<CameraFailureEventArgs> eventHandler)
		{
			var handler = eventHandler;
			if (!(handler == null))
			{
				handler(this, new CameraFailureEventArgs() {FailedImageInfo = data});
			}
		}

		/// <summary>
		/// ResetCounter may clear IsReady, which is why IsReady is checked again right after it. A
		/// camera without an available CaptureEnabled property also leaves the monitor not ready,
		/// so every public stage method returns at once.
		/// </summary>
		internal CameraMonitor(Camera camera)
		{
			if (camera == null)
				throw new ArgumentNullException("camera");
			{
				_camera = LogoFX.Core.WeakReference<Camera>.Create(camera);

				_name = string.Format("Monitor of {0} S/N {1}", camera.CameraName, camera.CameraSerial);

				IsReady = true;

				ResetCounter(); 

				if (IsReady == false || camera.CaptureEnabled.IsAvailable == false)
				{
					IsReady = false;
					return;
				}

				// The shift stays zero when the camera reports the Unix epoch or throws, so
				// timestamps then stay in local time.
				var timeShift = TimeSpan.Zero;
				try
				{
					var cameraDateTime = camera.GetCameraTime();
					if (DateTimeExtensions.UnixEpoch != cameraDateTime)
						timeShift = DateTime.Now - cameraDateTime;
					else
						Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ProcessPipeline, "CameraMonitor: the camera does NOT provide date and time.");
				}
				catch (Exception ex)
				{
					Log.LogException(Log.TraceLevel.Error, Log.TraceTag.ProcessPipeline, ex, "Failed to retrieve camera date and time.");
				}

				_timestampFactory = new TimestampFactory(timeShift);

				// Changes are ignored until CaptureEnabled has been seen true once. For example,
				// if it starts false, the first change to true is only recorded, and the next
				// change to false runs CaptureDisabled.
				var onConnectCaptureEnabledPassed = camera.CaptureEnabled.Value;
				// The handler gets the monitor as its second argument and passes it to the static
				// stage methods.
				WeakEventHandler.PropertyChanged(camera.CaptureEnabled, this, (property, a, args) =>
				{
					if (args.PropertyName != nameof(camera.CaptureEnabled.Value))
						return;

					if (!onConnectCaptureEnabledPassed)
					{
						onConnectCaptureEnabledPassed = property.Value;
						return;
					}
					if (!a.IsReady)
						return;

					if (property.Value)
						CaptureEnabled(a);
					else
						CaptureDisabled(a);
				});
			}
			IsReady = true;
		}

		/// <summary>
		/// The ID is only predicted as Counter + 1; Counter itself advances in CaptureDisabled. The
		/// request queue holds one entry, so a second release before capture is disabled fails to
		/// post and raises ShutterReleaseFailed for the new request.
		/// </summary>
		public void ShutterReleased()
		{
			if (IsReady == false)
				return;

			var imgInfo = new ImageInfoImpl() {ShutterReleaseTimestamp = _timestampFactory.Create(Counter + 1)};
			if (_shutterReleaseRequestBlock.Post(imgInfo) == false)
				FailedToTtriggerShutter(imgInfo);
		}

		/// <summary>
		/// The falling edge of CaptureEnabled assigns the real ID from the incremented counter. A
		/// pending request keeps its release time but gets the new ID; with no request, the current
		/// time is stamped.
		/// </summary>
		private static void CaptureDisabled(CameraMonitor @this)
		{
			uint saImgId;
			ImageInfoImpl saImgInfo;
			
			saImgId = ++@this.Counter;

			if (@this._shutterReleaseRequestBlock.TryReceive(out saImgInfo) == false)
				saImgInfo = new ImageInfoImpl() {ShutterReleaseTimestamp = @this._timestampFactory.Create(saImgId)};
			else
				saImgInfo = new ImageInfoImpl() {ShutterReleaseTimestamp = new Timestamp(saImgInfo.ShutterReleaseTimestamp.Time, saImgId)};

			// The released queue holds one entry, and the returned task is not awaited.
			@this._shutterReleasedBlock.SendAsync(saImgInfo);
		}

		/// <summary>
		/// The rising edge pairs with the single pending released entry, stamps the capture-enabled
		/// time under the same ID and moves the entry to the unbounded queue.
		/// </summary>
		private static void CaptureEnabled(CameraMonitor @this)
		{
			ImageInfoImpl saImgInfo;
			if (@this._shutterReleasedBlock.TryReceive(out saImgInfo) == false)
			{
				Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ProcessPipeline, "CameraMonitor: unexpected capture enabled trigger.");
				return;
			}

			var imgId = saImgInfo.ShutterReleaseTimestamp.ImageId;
			saImgInfo.CaptureEnabledTimestamp = @this._timestampFactory.Create(imgId);

			@this._captureEnablededBlock.Post(saImgInfo);
		}

		/// <summary>
		/// Example with queued IDs 3, 4, 5 and imgId 4: 3 is lower, so it raises
		/// ImageReceivingFailed and the loop goes on; 4 matches and is forwarded; 5 stays queued.
		/// With only 5 queued, 5 is taken out, the loop stops, and it is reported out of sync.
		/// </summary>
		public void ImageReceived(uint imgId)
		{
			if (IsReady == false)
				return;

			ImageInfoImpl saImgInfo;
			var ceIdFound = false;
			while (_captureEnablededBlock.TryReceive(out saImgInfo))
			{
				ceIdFound = true;
				if (saImgInfo.ImageId == imgId)
					break;

				if (saImgInfo.ImageId < imgId)
					FailedToReceive(saImgInfo);

				ceIdFound = false;

				if (saImgInfo.ImageId > imgId)
					break;
			}

			if (ceIdFound == false)
			{
				// saImgInfo is null here when the queue ran out, and the log then shows "NULL".
				ReportOutOfSync(imgId, saImgInfo);
				return;
			}

			_piplineStarted.Post(saImgInfo);
		}

		/// <summary>
		/// Follows the same matching as ImageReceived, but skipped entries raise ImageSavingFailed.
		/// </summary>
		public void PipelineStarted(uint imgId, string path)
		{
			if (IsReady == false)
				return;

			ImageInfoImpl saImgInfo;
			var psIdFound = false;
			while (_piplineStarted.TryReceive(out saImgInfo))
			{
				psIdFound = true;
				if (saImgInfo.ImageId == imgId)
					break;

				if (saImgInfo.ImageId < imgId)
					FailedToSave(saImgInfo);

				psIdFound = false;

				if (saImgInfo.ImageId > imgId)
					break;
			}

			// An emptied queue leaves saImgInfo null; a blank info is made so the path can still
			// appear in the out-of-sync log.
			if (saImgInfo == null)
				saImgInfo = new ImageInfoImpl();

			saImgInfo.SetImagePath(path);

			if (psIdFound == false)
			{
				ReportOutOfSync(imgId, saImgInfo);
				return;
			}

			_imageSavingBlock.Post(saImgInfo);
		}

		/// <summary>
		/// The final stage: a matched entry is simply dropped, which ends tracking for that image.
		/// </summary>
		public void ImageSaved(uint imgId)
		{
			if (IsReady == false)
				return;

			ImageInfoImpl saImgInfo;
			var isIdFound = false;
			while (_imageSavingBlock.TryReceive(out saImgInfo))
			{
				isIdFound = true;
				if (saImgInfo.ImageId == imgId)
					break;

				if (saImgInfo.ImageId < imgId)
					FailedToSave(saImgInfo);

				isIdFound = false;

				if (saImgInfo.ImageId > imgId)
					break;
			}

			if (isIdFound == false)
				ReportOutOfSync(imgId, saImgInfo);
		}

		/// <summary>
		/// Holds the last real image ID assigned; it starts from the camera's count of images
		/// taken.
		/// </summary>
		private uint Counter { get; set; }

		/// <summary>
		/// The two capacity-one queues hold at most one release in flight; the later queues are
		/// unbounded.
		/// </summary>
		private readonly BufferBlock<ImageInfoImpl> _shutterReleaseRequestBlock = new BufferBlock<ImageInfoImpl>(new DataflowBlockOptions() { BoundedCapacity = 1, MaxMessagesPerTask = 1 });
		private readonly BufferBlock<ImageInfoImpl> _shutterReleasedBlock = new BufferBlock<ImageInfoImpl>(new DataflowBlockOptions() { BoundedCapacity = 1, MaxMessagesPerTask = 1 });
		private readonly BufferBlock<ImageInfoImpl> _captureEnablededBlock = new BufferBlock<ImageInfoImpl>(new DataflowBlockOptions() { MaxMessagesPerTask = 1 });
		private readonly BufferBlock<ImageInfoImpl> _piplineStarted = new BufferBlock<ImageInfoImpl>(new DataflowBlockOptions() { MaxMessagesPerTask = 1 });
		private readonly BufferBlock<ImageInfoImpl> _imageSavingBlock = new BufferBlock<ImageInfoImpl>(new DataflowBlockOptions() { MaxMessagesPerTask = 1 });

		private readonly string _name;

		public string Name
		{
			get { return _name; }
		}

		private bool _isReady;

		private bool IsReady
		{
			get { return _isReady; }
			// Logs only on an actual change, at Error level in both directions.
			set
			{
				if (value == _isReady)
					return;

				_isReady = value;
				if (_isReady)
					Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ProcessPipeline, string.Format("{0} is ready.", _name));
				else
					Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ProcessPipeline, string.Format("{0} is not ready! No monitoring will be done!", _name));
			}
		}

		/// <summary>
		/// Clears every queue up to the received ID so that matching can resume from it.
		/// </summary>
		private void ReportOutOfSync(uint recievedImgId, ImageInfo pendingImageInfo)
		{
			Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ProcessPipeline, string.Format("{0} is out of sync!", _name));
			Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ProcessPipeline,
				string.Format("Received unexpected image ID = {0}. Pending image info: {1}", recievedImgId,
					pendingImageInfo != null ? pendingImageInfo.ToString() : "NULL"));
			ClearAllBefore(recievedImgId);
		}

		private void FailedToTtriggerShutter(ImageInfo imageInfo)
		{
			RaiseFailedEvent(imageInfo, ShutterReleaseFailed);
		}

		private void FailedToReceive(ImageInfo imageInfo)
		{
			RaiseFailedEvent(imageInfo, ImageReceivingFailed);
		}

		private void FailedToSave(ImageInfo imageInfo)
		{
			RaiseFailedEvent(imageInfo, ImageSavingFailed);
		}

		/// <summary>
		/// Any exception sets Counter to ImageIdNone and turns monitoring off.
		/// </summary>
		private void ResetCounter()
		{
			try
			{
				Counter = ((IXCameraInternal)_camera.Target).GetNumberOfImagesTaken();
			}
			catch
			{
				Counter = Timestamp.ImageIdNone;
				Log.LogLine(Log.TraceLevel.Error, Log.TraceTag.ProcessPipeline, string.Format("{0} can't be initialized. No monitoring will be done!", _name));
				IsReady = false;
			}
		}

		/// <summary>
		/// The default of uint.MaxValue drains every queue. Each loop stops at the first entry
		/// above imgId, and that entry stays in the queue.
		/// </summary>
		private void ClearAllBefore(uint imgId = Timestamp.ImageIdNone)
		{
			ImageInfoImpl sa;
			while (_shutterReleaseRequestBlock.TryReceive(x => x.ShutterReleaseTimestamp.ImageId <= imgId, out sa))
				FailedToTtriggerShutter(sa);
			while (_shutterReleasedBlock.TryReceive(x => x.ShutterReleaseTimestamp.ImageId <= imgId, out sa))
				FailedToReceive(sa);
			while (_captureEnablededBlock.TryReceive(x => x.ImageId <= imgId, out sa))
				FailedToReceive(sa);
			while (_piplineStarted.TryReceive(x => x.ImageId <= imgId, out sa))
				FailedToSave(sa);
			while (_imageSavingBlock.TryReceive(x => x.ImageId <= imgId, out sa))
				FailedToSave(sa);
		}

		/// <summary>
		/// Flushes every queue, raising the failure event for each pending image.
		/// </summary>
		public void Dispose()
		{
			ClearAllBefore();
		}
	}
}
