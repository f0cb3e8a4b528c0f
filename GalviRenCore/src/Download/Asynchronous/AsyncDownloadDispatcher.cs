/*
 * Runs queued actions one at a time on a dedicated thread started by the constructor, and passes
 * UI work to the invoker the caller supplies. QueueDispatch enqueues under the lock and signals
 * the event. The loop wakes, empties the queue, then waits again. Reset drops pending actions but
 * not one already running.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

namespace GalviRen.Core.Download.Asynchronous
{
	public class AsyncDownloadDispatcher : IDownloadDispatcher
	{
		private Action<Action> mInvoker;

		private Queue<Action> mDispatchQueue;
		private AutoResetEvent mDispatchWaiter;
		private object mLocker = new object();


		public AsyncDownloadDispatcher(Action<Action> invoker)
		{
			mInvoker = invoker;

			mDispatchQueue = new Queue<Action>();
			mDispatchWaiter = new AutoResetEvent(false);

			Thread t = new Thread(() => DispatchLoop());
			t.Start();
		}

		public void Reset()
		{
			lock (mLocker)
			{
				mDispatchQueue.Clear();
			}
		}

		private void DispatchLoop()
		{
			for (; ; )
			{
				mDispatchWaiter.WaitOne();

				for (; ; )
				{
					Action action = null;
					lock (mLocker)
					{
						if (mDispatchQueue.Count == 0)
							break;

						action = mDispatchQueue.Dequeue();
					}

					// The action runs outside the lock, so it can queue further actions without
					// blocking.
					if (action != null)
						action();
				}
			}
		}

		public void QueueDispatch(Action action)
		{
			lock (mLocker)
			{
				mDispatchQueue.Enqueue(action);
				mDispatchWaiter.Set();
			}
		}

		public void RunOnUI(Action action)
        {
            if( action == null)
			    return;

			mInvoker(() => { action(); });
		}

	}
}
