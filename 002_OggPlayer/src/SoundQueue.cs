/*
 * Queue of SoundItem whose hiding members lock a shared private object, so request threads and the
 * playing thread can share it.
 */
using System;
using System.Collections.Generic;

namespace OggPlayer
{
	internal class SoundQueue : Queue<SoundItem>
	{
		private Object _lock = new Object();

		public Boolean IsEmpty
		{
			get
			{
				lock (this._lock)
				{
					return (Count == 0);
				}
			}
		}

		public new void Clear()
		{
			lock (this._lock)
			{
				base.Clear();
			}
		}

		public new SoundItem Dequeue()
		{
			lock (this._lock)
			{
				// Returns null when empty instead of throwing.
				return (this.Count > 0 ? base.Dequeue() : null);
			}
		}

		public new void Enqueue(SoundItem item)
		{
			lock (this._lock)
			{
				base.Enqueue(item);
			}
		}
	}
}
