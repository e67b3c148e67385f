using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using OggPlayer;
using Xunit;

namespace DeskTests
{
	/// <summary>
	/// The player is one instance per process: the tests of this one class run one after another,
	/// and none calls Destroy, which would leave the instance disposed for the other tests.
	/// </summary>
	public class OggPlayerTests
	{
		private static readonly String Tone440 = Path.Combine(AppContext.BaseDirectory, "Data", "tone440.ogg");
		private static readonly String Tone660 = Path.Combine(AppContext.BaseDirectory, "Data", "tone660.ogg");
		private static readonly String NotOgg = Path.Combine(AppContext.BaseDirectory, "Data", "notogg.txt");
		private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

		static OggPlayerTests()
		{
			// Creates the player off xunit's synchronization context: its BackgroundWorker, which runs
			// for the whole process, would count there as a pending operation that xunit waits for.
			Task.Run(() => OggSoundPlayer.Cancel()).Wait();
		}

		/// <summary>
		/// Records the events as "Will name" and "Did name IsLastSound" while it is not disposed.
		/// </summary>
		private sealed class Recorder : IDisposable
		{
			private readonly List<String> _events = new List<String>();
			private readonly WillPlayEventHandler _willPlay;
			private readonly DidPlayEventHandler _didPlay;

			public Recorder()
			{
				this._willPlay = (s, e) => this.Add($"Will {Path.GetFileName(e.File)}");
				this._didPlay = (s, e) => this.Add($"Did {Path.GetFileName(e.File)} {e.IsLastSound}");
				OggSoundPlayer.AddHandler(this._willPlay);
				OggSoundPlayer.AddHandler(this._didPlay);
			}

			/// <summary>
			/// Waits until the event has been recorded, then returns all events so far.
			/// </summary>
			public String[] WaitFor(String line)
			{
				Assert.True(SpinWait.SpinUntil(() => this.Events().Contains(line), Timeout), $"no '{line}'");

				return this.Events().ToArray();
			}

			public void Dispose()
			{
				OggSoundPlayer.RemoveHandler(this._willPlay);
				OggSoundPlayer.RemoveHandler(this._didPlay);
			}

			private void Add(String line)
			{
				lock (this._events)
				{
					this._events.Add(line);
				}
			}

			private List<String> Events()
			{
				lock (this._events)
				{
					return new List<String>(this._events);
				}
			}
		}

		[Fact]
		public void QueuedFilesPlayInOrder()
		{
			using var recorder = new Recorder();
			OggSoundPlayer.PlaySound(Tone440, false);
			OggSoundPlayer.PlaySound(Tone660, false);

			Assert.Equal(
				new[] { "Will tone440.ogg", "Did tone440.ogg False", "Will tone660.ogg", "Did tone660.ogg True" },
				recorder.WaitFor("Did tone660.ogg True"));
		}

		[Fact]
		public void StopCurrentDropsQueuedSounds()
		{
			using var recorder = new Recorder();
			OggSoundPlayer.PlaySound(Tone440, false);
			OggSoundPlayer.PlaySound(Tone440, false);
			recorder.WaitFor("Will tone440.ogg");
			OggSoundPlayer.PlaySound(Tone660, true);

			// Whether the stopped sound is the last one depends on when the new one is queued.
			var events = recorder.WaitFor("Did tone660.ogg True");
			Assert.StartsWith("Did tone440.ogg ", events[1]);
			events[1] = "Did tone440.ogg";
			Assert.Equal(new[] { "Will tone440.ogg", "Did tone440.ogg", "Will tone660.ogg", "Did tone660.ogg True" }, events);
		}

		[Fact]
		public void CancelDropsQueuedSounds()
		{
			using var recorder = new Recorder();
			OggSoundPlayer.PlaySound(Tone440, false);
			OggSoundPlayer.PlaySound(Tone660, false);
			recorder.WaitFor("Will tone440.ogg");
			OggSoundPlayer.Cancel();

			Assert.Equal(new[] { "Will tone440.ogg", "Did tone440.ogg True" }, recorder.WaitFor("Did tone440.ogg True"));
		}

		[Fact]
		public void PlaysStream()
		{
			using var recorder = new Recorder();
			OggSoundPlayer.PlaySound(File.OpenRead(Tone440), false);

			Assert.Equal(new[] { "Will sound stream", "Did sound stream True" }, recorder.WaitFor("Did sound stream True"));
		}

		[Fact]
		public void SkipsFileThatIsNotOgg()
		{
			using var recorder = new Recorder();
			OggSoundPlayer.PlaySound(Tone440, false);
			OggSoundPlayer.PlaySound(NotOgg, false);
			OggSoundPlayer.PlaySound(Tone660, false);

			Assert.Equal(
				new[] { "Will tone440.ogg", "Did tone440.ogg False", "Will tone660.ogg", "Did tone660.ogg True" },
				recorder.WaitFor("Did tone660.ogg True"));
		}

		[Fact]
		public void IsValidSoundFile()
		{
			Assert.True(OggSoundPlayer.IsValidSoundFile(Tone440));
			Assert.False(OggSoundPlayer.IsValidSoundFile(Path.Combine(AppContext.BaseDirectory, "Data", "missing.ogg")));
			Assert.False(OggSoundPlayer.IsValidSoundFile(NotOgg));
		}
	}
}
