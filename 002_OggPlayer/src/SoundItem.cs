/*
 * Holds one request to play a sound: either a file path or a stream, a volume and a cut-off
 * frequency. The item owns its stream and disposes it along with itself.
 */
using System;
using System.IO;
using SovomaLib;

namespace OggPlayer
{
	internal class SoundItem : Disposable
	{
		public Int32 CutOffFreq { get; private set; }
		public String SoundFile { get; private set; }
		public Stream SoundStream => _soundStream;
		public Single Volume { get; private set; }

		public SoundItem(String soundFile, Double volume, Int32 cutOffFreq)
			: this(volume, cutOffFreq)
		{
			this.SoundFile = soundFile;
		}

		public SoundItem(Stream soundStream, Double volume, Int32 cutOffFreq)
			: this(volume, cutOffFreq)
		{
			this._soundStream = soundStream;
		}

		private SoundItem(Double volume, Int32 cutOffFreq)
		{
			// Clamps the volume to 0..1 before casting, so 1.5 becomes 1 and -0.2 becomes 0.
			this.Volume = (Single)(Math.Max(0, Math.Min(1, volume)));
			this.CutOffFreq = cutOffFreq;
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				Disposable.Dispose(ref this._soundStream);
			}
		}

		#region Instance variables

		private Stream _soundStream;
		#endregion Instance variables
	}
}
