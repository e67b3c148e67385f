using System;
using System.Threading;
using log4net;
using System.ComponentModel;
using SovomaLib;
using System.IO;
using System.Reflection;

namespace OggPlayer
{
	#region DidPlayEventHandler

	/// <summary>
	///  Represents the method that handles a DidPlay event raised
	///  when playing a sound from a file or stream has been completed.
	///  This is a multicast delegate.
	/// </summary>
	/// <param name="sender">
	/// The source of the event.
	/// </param>
	/// <param name="e">
	/// The event data.
	/// </param>
	public delegate void DidPlayEventHandler(Object sender, DidPlayEventArgs e);

	/// <summary>
	/// Describes the arguments for the DidPlayEventHandler delegate.
	/// </summary>
	public class DidPlayEventArgs : EventArgs
	{
		#region Properties

		/// <summary>
		/// The full path to the sound file just played.
		/// </summary>
		public String File { get; private set; }

		/// <summary>
		/// Indicates whether this is the last sound to be played.
		/// </summary>
		public Boolean IsLastSound { get; private set; }
		#endregion Properties

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the DidPlayEventArgs class.
		/// </summary>
		/// <param name="file">
		/// The full path to the sound file we just played.
		/// </param>
		///  <param name="isLastSound">
		/// Indicates whether this is the last sound to be played.
		/// </param>
		public DidPlayEventArgs(String file, Boolean isLastSound)
		{
			this.File = file;
			this.IsLastSound = isLastSound;
		}

		#endregion Constructors
	}
	#endregion DidPlayEventHandler

	#region WillPlayEventHandler

	/// <summary>
	/// Represents the method that handles the WillPlay event raised
	/// before playing a sound from a file or stream. This is a 
	/// multicast delegate.
	/// </summary>
	/// <param name="sender">
	/// The source of the event.
	/// </param>
	/// <param name="e">
	/// The event data.
	/// </param> 
	public delegate void WillPlayEventHandler(Object sender, WillPlayEventArgs e);

	/// <summary>
	/// Describes the arguments for the WillPlayEventHandler delegate.
	/// </summary>
	public class WillPlayEventArgs : EventArgs
	{
		#region Properties

		/// <summary>
		/// The full path to the sound file we're about to play.
		/// </summary>
		public String File { get; private set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Initializes a new instance of the WillPlayEventArgs class.
		/// </summary>
		/// <param name="file">
		/// The full path to the sound file we're about to play.
		/// </param>
		public WillPlayEventArgs(String file)
		{
			this.File = file;
		}

		#endregion Methods
	}

	#endregion WillPlayEventHandler

	/// <summary>
	/// Plays Ogg files sequentially on a background thread.
	/// </summary>
	public class OggSoundPlayer : Singleton<OggSoundPlayer>
	{
		#region Events

		/// <summary>
		/// Raised when a sound has been played.
		/// </summary>
		public event DidPlayEventHandler DidPlay;

		/// <summary>
		/// Raised just before a sound is to be played.
		/// </summary>
		public event WillPlayEventHandler WillPlay;

		#endregion Events

		#region Fields

		/// <summary>
		/// Volumes are clamped to 0..1 in SoundItem, so this is the loudest setting.
		/// </summary>
		public const Double MAX_VOLUME = 1.0;
		/// <summary>
		/// Default for the overloads that take no cutoff; it is only stored on the SoundItem.
		/// </summary>
		public const Int32 CUTOFF_FREQ_OFF = -1;

		#endregion Fields

		#region Instance variables

		/// <summary>
		/// Callers enqueue and clear from their own threads while the worker dequeues, so every
		/// access goes through SoundQueue's lock.
		/// </summary>
		private SoundQueue _sounds = new SoundQueue();

		private AutoResetEvent _completedEvent = new AutoResetEvent(false);
		/// <summary>
		/// Set by each PlaySound and by Destroy. Several Sets before the worker waits collapse into
		/// one wake-up. That is enough because the loop drains the queue before it waits again.
		/// </summary>
		private AutoResetEvent _haveJobsEvent = new AutoResetEvent(false);

		/// <summary>
		/// Written by the worker and read by Cancel_impl on the caller's thread.
		/// </summary>
		private OggSound _ogg;
		private BackgroundWorker _player;

		#endregion Instance variables

		#region Methods

		/// <summary>
		/// Initializes a new instance of the OggSoundPlayer class
		/// and starts the background playing thread.
		/// </summary>
		public OggSoundPlayer()
		{
			// The worker starts as soon as the instance exists, so any first use of Instance
			// starts it, including IsValidSoundFile.
			this._player = new BackgroundWorker { WorkerSupportsCancellation = true };
			this._player.DoWork += PlayLoop;
			this._player.RunWorkerAsync();
		}

		public void Dispose()
		{
			// ReSharper disable once GCSuppressFinalizeForTypeWithoutDestructor
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Cleans up managed resources.
		/// </summary>
		/// <param name="disposing">
		/// true = dispose of managed resources, else disposing by GC.
		/// </param>
		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				Disposable.Dispose(ref this._ogg);
				Disposable.Dispose(ref this._player);
				Disposable.Dispose(ref this._completedEvent);
				Disposable.Dispose(ref this._haveJobsEvent);
			}
		}

		#region Method Wrappers

		/// <summary>
		///  Adds a DidPlay event handler in a thread-safe fashion
		/// </summary>
		/// <param name="handler">
		/// The method that will handle DidPlay events.
		/// </param>
		public static void AddHandler(DidPlayEventHandler handler)
		{
			OggSoundPlayer.Instance.DidPlay += handler;
		}
		/// <summary>
		/// Adds a WillPlay event handler in a thread-safe fashion
		/// </summary>
		/// <param name="handler">
		/// The method that will handle WillPlay events.
		/// </param>
		public static void AddHandler(WillPlayEventHandler handler)
		{
			OggSoundPlayer.Instance.WillPlay += handler;
		}

		/// <summary>
		/// Cancel all commands other than the one that's playing.
		/// </summary>
		public static void Cancel()
		{
			OggSoundPlayer.Instance.Cancel_impl();
		}

		/// <summary>
		///  Destroys the singleton instance of the OggSoundPlayer class.
		/// </summary>
		public static void Destroy()
		{
			if (OggSoundPlayer.CheckInstance())
			{
				// Stops the worker, or gives up after 11 s, before Dispose releases the events the
				// worker waits on.
				OggSoundPlayer.Instance.Destroy_impl();
				OggSoundPlayer.Instance.Dispose();
			}
		}

		/// <summary>
		/// Indicates whether or not the given Ogg file is a valid Ogg file.
		/// </summary>
		/// <param name="soundFilePath">
		/// Full path to a sound file to check for validity.
		/// </param>
		public static Boolean IsValidSoundFile(String soundFilePath)
		{
			return OggSoundPlayer.Instance.IsValidSoundFile_impl(soundFilePath);
		}

		/// <summary>
		/// Queues the given Ogg file to be played once at full volume.
		/// </summary>
		/// <param name="soundFilePath">
		/// Full path to a sound file to play. 
		/// </param>
		/// <param name="stopCurrent">
		/// true = stop the current sound and drop queued sounds first. 
		/// </param>
		public static void PlaySound(String soundFilePath, Boolean stopCurrent)
		{
			OggSoundPlayer.Instance.PlaySound_impl(soundFilePath, OggSoundPlayer.MAX_VOLUME, OggSoundPlayer.CUTOFF_FREQ_OFF, stopCurrent);
		}

		public static void PlaySound(Stream stream, Boolean stopCurrent)
		{
			OggSoundPlayer.Instance.PlaySound_impl(stream, OggSoundPlayer.MAX_VOLUME, OggSoundPlayer.CUTOFF_FREQ_OFF, stopCurrent);
		}

		public static void PlaySound(String soundFile, Double volume, Int32 cutOffFreq, Boolean stopCurrent)
		{
			OggSoundPlayer.Instance.PlaySound_impl(soundFile, volume, cutOffFreq, stopCurrent);
		}

		public static void PlaySound(Stream stream, Double volume, Int32 cutOffFreq, Boolean stopCurrent)
		{
			OggSoundPlayer.Instance.PlaySound_impl(stream, volume, cutOffFreq, stopCurrent);
		}

		/// <summary>
		/// Removes a DidPlay event handler in a thread-safe fashion
		/// </summary>
		/// <param name="handler">
		/// The method that will handle DidPlay events.
		/// </param>
		public static void RemoveHandler(DidPlayEventHandler handler)
		{
			OggSoundPlayer.Instance.DidPlay -= handler;
		}

		/// <summary>
		/// Removes a WillPlay event handler in a thread-safe fashion
		/// </summary>
		/// <param name="handler">
		/// The method that will handle WillPlay events.
		/// </param>
		public static void RemoveHandler(WillPlayEventHandler handler)
		{
			OggSoundPlayer.Instance.WillPlay -= handler;
		}

		#endregion Method Wrappers

		public void Initialize()
		{

		}

		private void OnDidPlay(SoundItem item, Boolean isLastSound)
		{
			if (DidPlay != null)
			{
				// Runs handlers synchronously on the raising thread. On the worker, a slow handler
				// delays the next sound, and an exception thrown here is logged as a playback
				// failure.
				DidPlay(
					this,
					new DidPlayEventArgs(
						String.IsNullOrEmpty(item.SoundFile) ? "sound stream" : item.SoundFile,
						isLastSound));
			}
		}

		private void OnWillPlay(SoundItem item)
		{
			if (WillPlay != null)
			{
				WillPlay(this, new WillPlayEventArgs(
					String.IsNullOrEmpty(item.SoundFile) ? "sound stream" : item.SoundFile));
			}
		}

		private void PlayLoop(Object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = sender as BackgroundWorker;

			// Nothing ever sets this, so WaitOne(80) is an 80 ms pause between sounds.
			AutoResetEvent stopEvent = new AutoResetEvent(false);

			// Cancellation is checked only between sounds. A sound already playing runs until it
			// ends or Stop() is called.
			while (!worker.CancellationPending)
			{
				SoundItem item;
				// Dequeue returns null on an empty queue instead of throwing.
				if ((item = this._sounds.Dequeue()) != null)
				{
					try
					{
						this._ogg = new OggSound(item);

						this.OnWillPlay(item);

						if (this._ogg.Play())
						{
							this._ogg.WaitOne();
						}

						// IsLastSound reflects the queue at this moment. A sound enqueued a moment
						// later still plays after it.
						this.OnDidPlay(item, this._sounds.IsEmpty);

						// Also disposes the item and any caller-supplied stream, and sets _ogg to
						// null, so the finally block below does nothing on success.
						this._ogg.Destroy(ref _ogg);

						// Brief pause between sounds,
						// but do not block thread for this.
						stopEvent.Reset();
						stopEvent.WaitOne(80);

						continue;
					}
					catch (Exception ex)
					{
						// A failed sound is logged and skipped, and DidPlay is not raised for it.
						if (item.SoundStream != null)
						{
							Log.ErrorFormat("playing stream failed: {0}", ex.ToString());
						}
						else
						{
							// Log the error that got us here.
							Log.ErrorFormat("{0}: {1}", item.SoundFile, ex.ToString());
						}

						// Closes a caller's stream also when no OggSound took the item over.
						item.Dispose();
					}
					finally
					{
						if (this._ogg != null)
						{
							this._ogg.Destroy(ref _ogg);
						}
					}
				}
				else
				{
					// Nowhere else to go, so block thread until
					// there is a job to do.
					this._haveJobsEvent.WaitOne();
				}
			}

			// Reached only after cancellation, when a sound could still be held.
			if (this._ogg != null)
			{
				this._ogg.Stop();

				this._ogg.Destroy(ref _ogg);
			}

			// Set here and not in RunWorkerCompleted, which is posted to the creating thread's
			// context, so a UI thread waiting in Destroy would never receive it.
			this._completedEvent.Set();
		}

		#region WrappedMethods

		// These are non-static methods that the static method
		// wrappers methods above call when executing.
		// Each one of these correspond to that public method.

		private void Cancel_impl()
		{
			// The queue is cleared before stopping, so the worker finds nothing to dequeue once
			// the current sound's WaitOne returns.
			this._sounds.Clear();

			// Stop acts only while playing. The worker then raises DidPlay for the stopped sound
			// once its WaitOne returns.
			this._ogg?.Stop();
		}

		private Boolean IsValidSoundFile_impl(String soundFilePath)
		{
			return OggSound.IsValid(soundFilePath);
		}

		private void PlaySound_impl(String soundFile, Double volume, Int32 cutOffFreq, Boolean stopCurrent)
		{
			// A null or empty path is ignored and does not cancel anything, even with stopCurrent.
			if (String.IsNullOrEmpty(soundFile))
			{
				return;
			}

			// The cancel runs before the enqueue so the new sound is not cleared with the old
			// ones.
			if (stopCurrent)
			{
				this.Cancel_impl();
			}

			this._sounds.Enqueue(new SoundItem(soundFile, volume, cutOffFreq));

			// Signal thread that there is something to do
			this._haveJobsEvent.Set();
		}

		private void PlaySound_impl(Stream stream, Double volume, Int32 cutOffFreq, Boolean stopCurrent)
		{
			if (stream == null)
			{
				return;
			}

			if (stopCurrent)
			{
				this.Cancel_impl();
			}

			this._sounds.Enqueue(new SoundItem(stream, volume, cutOffFreq));

			// Signal thread that there is something to do
			this._haveJobsEvent.Set();
		}

		private void Destroy_impl()
		{
			// CancelAsync only sets a flag. The Stop ends a playing sound and the Set wakes an idle
			// worker so it can see that flag, then the wait allows up to 11 s (11 * 1000 ms) for the
			// loop to finish.
			this._player.CancelAsync();
			this._ogg?.Stop();
			this._haveJobsEvent.Set();
			this._completedEvent.WaitOne(11 * 1000);
		}

		#endregion WrappedMethods

		#endregion Methods

		#region Log

		// ReSharper disable StaticFieldInGenericType
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		// ReSharper restore StaticFieldInGenericType
		#endregion Log
	}
}
