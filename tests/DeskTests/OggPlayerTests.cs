using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Loader;
using System.Threading;
using System.Threading.Tasks;
using OggPlayer;
using Xunit;

namespace DeskTests
{
	/// <summary>
	/// The player is one instance per process: the tests of this one class run one after another,
	/// and none calls Destroy on it, which would leave the instance disposed for the other tests.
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

		/// <summary>
		/// A UI thread's context: what is posted to it does not run while the thread waits.
		/// </summary>
		private sealed class WaitingUiContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, Object state)
			{
			}
		}

		[Fact]
		public void DestroyOnAUiThreadStopsTheSoundThatPlays()
		{
			// A player of its own from a second load of its assembly, since Destroy leaves the
			// process's instance disposed.
			var player = new AssemblyLoadContext(null).LoadFromAssemblyPath(typeof(OggSoundPlayer).Assembly.Location).GetType(typeof(OggSoundPlayer).FullName);
			var took = TimeSpan.MaxValue;
			var ui = new Thread(() =>
			{
				SynchronizationContext.SetSynchronizationContext(new WaitingUiContext());
				player.GetMethod("PlaySound", new[] { typeof(String), typeof(Boolean) })
					.Invoke(null, new Object[] { Path.Combine(AppContext.BaseDirectory, "Data", "long13s.ogg"), false });
				Thread.Sleep(500);
				var clock = Stopwatch.StartNew();
				player.GetMethod("Destroy").Invoke(null, null);
				took = clock.Elapsed;
			});
			ui.Start();
			ui.Join();

			// The wait in Destroy gives up after 11 s, before the 13 s sound would end.
			Assert.True(took < TimeSpan.FromSeconds(5), $"Destroy took {took}");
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
