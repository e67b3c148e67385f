// Stands in for NAudio.Vorbis.VorbisWaveReader: the NAudio.Vorbis package is not served here, so this
// small replacement hands the decoding to NVorbis. A WaveStream of IEEE float samples with only the
// members OggSound needs. Opening something that is not Ogg Vorbis throws, as the original does.
using System;
using System.IO;
using System.Runtime.InteropServices;
using NAudio.Wave;
using NVorbis;

namespace NAudio.Vorbis
{
	internal class VorbisWaveReader : WaveStream
	{
		private VorbisReader _reader;
		private readonly WaveFormat _waveFormat;

		public VorbisWaveReader(String fileName)
			: this(new VorbisReader(fileName))
		{
		}

		/// <summary>
		/// Leaves the stream open when disposed; its owner closes it.
		/// </summary>
		public VorbisWaveReader(Stream sourceStream)
			: this(new VorbisReader(sourceStream, false))
		{
		}

		private VorbisWaveReader(VorbisReader reader)
		{
			this._reader = reader;
			this._waveFormat = WaveFormat.CreateIeeeFloatWaveFormat(reader.SampleRate, reader.Channels);
		}

		public override WaveFormat WaveFormat => this._waveFormat;

		public override Int64 Length => this._reader.TotalSamples * this._waveFormat.BlockAlign;

		public override Int64 Position
		{
			get
			{
				return this._reader.SamplePosition * this._waveFormat.BlockAlign;
			}
			set
			{
				this._reader.SamplePosition = value / this._waveFormat.BlockAlign;
			}
		}

		public override Int32 Read(Byte[] buffer, Int32 offset, Int32 count)
		{
			// Whole sample frames only, written straight into the byte buffer as floats.
			count -= count % this._waveFormat.BlockAlign;
			var samples = MemoryMarshal.Cast<Byte, Single>(buffer.AsSpan(offset, count));

			return this._reader.ReadSamples(samples) * sizeof(Single);
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				this._reader?.Dispose();
				this._reader = null;
			}

			base.Dispose(disposing);
		}
	}
}
