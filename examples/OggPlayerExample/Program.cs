using System;
using System.Reflection;
using System.Threading;
using log4net;
using log4net.Config;
using OggPlayer;

namespace OggPlayerExample
{
	/// <summary>
	/// Plays the Ogg files named on the command line one after another and prints the player's events.
	/// </summary>
	internal static class Program
	{
		private static void Main(String[] args)
		{
			// Logs to the console, so a sound that fails shows its error.
			BasicConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()));

			var done = new ManualResetEventSlim(false);
			OggSoundPlayer.AddHandler((WillPlayEventHandler)((s, e) => Console.WriteLine($"WillPlay {e.File}")));
			OggSoundPlayer.AddHandler((DidPlayEventHandler)((s, e) =>
			{
				Console.WriteLine($"DidPlay  {e.File} IsLastSound={e.IsLastSound}");
				if (e.IsLastSound)
				{
					done.Set();
				}
			}));

			foreach (var file in args)
			{
				OggSoundPlayer.PlaySound(file, false);
			}

			// Waits for the last sound; if the last file named is not a playable Ogg file, no such event comes.
			done.Wait();
			OggSoundPlayer.Destroy();
		}
	}
}
