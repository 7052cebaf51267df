// Plumbing of this stand-in runtime, not a Unity API: tasks the game chains with ContinueWith come back on the host's main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace UnityEngine
{
	// ContinueWith without a scheduler queues to TaskScheduler.Current. Run makes this scheduler current while
	// its body runs (a frame, a delivered event), then runs the continuations queued meanwhile, on this thread.
	public sealed class MainThreadTasks : TaskScheduler
	{
		static MainThreadTasks scheduler = new MainThreadTasks();
		readonly ConcurrentQueue<Task> queue = new ConcurrentQueue<Task>();
		int thread = -1;

		// Host hook: run each frame's work through it.
		public static void Run(Action body)
		{
			scheduler.thread = Environment.CurrentManagedThreadId;
			Task task = new Task(body);
			task.RunSynchronously(scheduler);
			Task next;
			while (scheduler.queue.TryDequeue(out next))
				if (scheduler.TryExecuteTask(next) && next.IsFaulted)
					Runtime.Print("Error in a task continuation: " + next.Exception.InnerException);
			if (task.IsFaulted)
				ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
		}

		protected override void QueueTask(Task task) { queue.Enqueue(task); }

		protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
		{
			return Environment.CurrentManagedThreadId == thread && TryExecuteTask(task);
		}

		protected override IEnumerable<Task> GetScheduledTasks() { return queue.ToArray(); }
	}
}
