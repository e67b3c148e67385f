// Stands in for NAudio.Wave.WaveOut, the sound card output: no machine here has a sound card, and
// NAudio's WaveOut needs winmm.dll. It has only the members OggSound calls. After Play it reads the
// provider's samples on its own thread at the stream's real-time rate, applying Volume to the float
// samples, until the stream ends or Stop is called, and then raises PlaybackStopped once.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace NAudio.Wave
{
	internal class WaveOut : IDisposable
	{
		private IWaveProvider _provider;
		private Thread _thread;
		private readonly ManualResetEventSlim _stopRequested = new ManualResetEventSlim(false);
		private volatile PlaybackState _playbackState = PlaybackState.Stopped;

		public event EventHandler<StoppedEventArgs> PlaybackStopped;

		public Single Volume { get; set; } = 1.0f;

		public PlaybackState PlaybackState => this._playbackState;

		public void Init(IWaveProvider waveProvider)
		{
			this._provider = waveProvider;
		}

		public void Play()
		{
			if (this._playbackState == PlaybackState.Playing)
			{
				return;
			}

			// Stop joins only a started thread; one called in between still ends the new one.
			var thread = new Thread(this.PlayThread) { IsBackground = true, Name = "WaveOut" };
			this._stopRequested.Reset();
			this._playbackState = PlaybackState.Playing;
			thread.Start();
			this._thread = thread;
		}

		/// <summary>
		/// Returns after the playing thread has ended, unless called from that thread.
		/// </summary>
		public void Stop()
		{
			this._stopRequested.Set();

			if (this._thread != null && this._thread != Thread.CurrentThread)
			{
				this._thread.Join();
			}
		}

		public void Dispose()
		{
			this.Stop();
		}

		private void PlayThread()
		{
			var format = this._provider.WaveFormat;
			// Blocks of 100 ms, in whole sample frames.
			var buffer = new Byte[Math.Max(format.BlockAlign, format.AverageBytesPerSecond / 10 / format.BlockAlign * format.BlockAlign)];
			var clock = Stopwatch.StartNew();
			Int64 bytesPlayed = 0;
			Exception error = null;

			try
			{
				Int32 read;
				while (!this._stopRequested.IsSet && (read = this._provider.Read(buffer, 0, buffer.Length)) > 0)
				{
					if (format.Encoding == WaveFormatEncoding.IeeeFloat)
					{
						var samples = MemoryMarshal.Cast<Byte, Single>(buffer.AsSpan(0, read));
						for (var i = 0; i < samples.Length; i++)
						{
							samples[i] *= this.Volume;
						}
					}

					// Waits until the samples read so far would have been heard; Stop ends the wait.
					bytesPlayed += read;
					var ahead = bytesPlayed * 1000 / format.AverageBytesPerSecond - clock.ElapsedMilliseconds;
					if (ahead > 0)
					{
						this._stopRequested.Wait((Int32)ahead);
					}
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}

			this._playbackState = PlaybackState.Stopped;
			this.PlaybackStopped?.Invoke(this, new StoppedEventArgs(error));
		}
	}
}
