// Stand-in for the Loom main-thread dispatcher (namespace SceneLoom): actions queued from any thread run
// on the main thread once a frame, pumped from Engine.OnFrame. The Java bridge stand-ins deliver their
// UnitySendMessage answers through the same queue.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SceneLoom
{
	public static class Loom
	{
		static readonly List<(Action action, int frame)> queue = new List<(Action, int)>();

		public static void QueueOnMainThread(Action action) { Enqueue(action, 0); }

		/// <summary>Runs the action in a later frame than the current one.</summary>
		internal static void QueueNextFrame(Action action) { Enqueue(action, Engine.FrameCount + 1); }

		static void Enqueue(Action action, int frame)
		{
			lock (queue)
			{
				queue.Add((action, frame));
				// Engine.Reset() forgets OnFrame: register again (removing first keeps one registration).
				Engine.OnFrame -= Pump;
				Engine.OnFrame += Pump;
			}
		}

		static void Pump()
		{
			List<Action> due;
			lock (queue)
			{
				due = queue.FindAll(e => e.frame <= Engine.FrameCount).ConvertAll(e => e.action);
				queue.RemoveAll(e => e.frame <= Engine.FrameCount);
			}
			foreach (Action a in due)
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}
}
