/*
 * Plays one queued sound. It builds a Vorbis reader from the item's stream, or from its file when
 * there is no stream, then starts a WaveOut device on that reader with the item's volume. When
 * playback stops, the device's PlaybackStopped handler sets _stoppedEvent. Play resets that event
 * and starts the device. WaitOne then blocks the caller until the sound ends or Stop is called.
 * Disposing hands the item, the event, the device and the reader to Disposable.Dispose. Destroy
 * also sets the caller's reference to null.
 */
using System;
using System.Threading;
using NAudio.Vorbis;
using NAudio.Wave;
using SovomaLib;

namespace OggPlayer
{
	internal class OggSound : Disposable
	{
		private SoundItem _item;
		private AutoResetEvent _stoppedEvent = new AutoResetEvent(false);

		private VorbisWaveReader _vorbis;

		private WaveOut _wave;

		public SoundItem Item => _item;

		public float Volume
		{
			get
			{
				return _wave.Volume;
			}
			set
			{
				_wave.Volume = value;
			}
		}

		/// <summary>
		/// Handlers are attached straight to the device, so adding or removing one while _wave is
		/// null does nothing.
		/// </summary>
		public event EventHandler<StoppedEventArgs> PlaybackStopped
		{
			add
			{
				if (this._wave != null)
				{
					this._wave.PlaybackStopped += value;
				}
			}
			remove
			{
				if (this._wave != null)
				{
					this._wave.PlaybackStopped -= value;
				}
			}
		}

		public OggSound(SoundItem item)
		{
			this._item = item;

			if (item.SoundStream != null)
			{
				this._vorbis = new VorbisWaveReader(item.SoundStream);
			}
			else
			{
				this._vorbis = new VorbisWaveReader(item.SoundFile);
			}

			this._wave = new WaveOut();
			try
			{
				this._wave.Init(this._vorbis);
			}
			catch
			{
				// No caller holds this sound yet, so it releases the reader and the device itself.
				this.Dispose();
				throw;
			}
			this._wave.Volume = item.Volume;

			// This is the only place that signals _stoppedEvent, which is what lets WaitOne
			// return.
			this._wave.PlaybackStopped += (s, e) => { this._stoppedEvent.Set(); };
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				Disposable.Dispose(ref this._item);
				Disposable.Dispose(ref this._stoppedEvent);
				Disposable.Dispose(ref this._wave);
				Disposable.Dispose(ref this._vorbis);
			}
		}

		public void Destroy(ref OggSound r)
		{
			this.Dispose();
			r = null;
		}

		/// <summary>
		/// Counts a file as valid only if constructing a reader succeeds; any exception gives
		/// false, and the finally block releases a reader that was created.
		/// </summary>
		public static Boolean IsValid(String soundFilePath)
		{
			var returnValue = true;
			VorbisWaveReader vorbis = null;

			try
			{
				vorbis = new VorbisWaveReader(soundFilePath);
			}
			catch
			{
				returnValue = false;
			}
			finally
			{
				vorbis?.Dispose();
			}

			return returnValue;
		}

		public Boolean Play()
		{
			if (this._wave != null)
			{
				// Clears any stop signal left over from an earlier play, so WaitOne does not
				// return at once.
				this._stoppedEvent.Reset();
				this._wave.Play();

				return true;
			}

			return false;
		}

		public Boolean Stop()
		{
			// Returns false, and does nothing, unless the device is currently playing.
			if (this._wave != null && this._wave.PlaybackState == PlaybackState.Playing)
			{
				this._wave.Stop();

				return true;
			}

			return false;
		}

		public Boolean WaitOne()
		{
			// Waits with no timeout.
			return this._stoppedEvent.WaitOne();
		}
	}
}
