/*
 * FIFO queue of requests shared by all processors. Each operation takes the same lock, so enqueue
 * and dequeue can happen from several threads.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using System.Collections;

namespace GalviRen.Core.Download.Asynchronous
{
	class SynchronizedDownloadQueue : IDownloadQueue
	{
		private Queue<DownloadRequest> mDownloadQueue;
		private object mLocker = new object();

		#region IDownloadQueue

		public SynchronizedDownloadQueue()
		{
			mDownloadQueue = new Queue<DownloadRequest>();
		}

		public void QueueDownload(DownloadRequest request)
		{
			lock (mLocker)
			{
				mDownloadQueue.Enqueue(request);
			}
		}

		/// <summary>
		/// The count can change as soon as the lock is released.
		/// </summary>
		public int Count
		{
			get
			{
				int count = 0;
				lock (mLocker)
				{
					count = mDownloadQueue.Count;
				}
				return count;
			}
		}

		/// <summary>
		/// Returns null when empty rather than throwing. Processors treat null as the sign to
		/// become available.
		/// </summary>
		public DownloadRequest GetDownload()
		{
			DownloadRequest request = null;
			lock (mLocker)
			{
				if (mDownloadQueue.Count > 0)
					request = mDownloadQueue.Dequeue();
			}

			return request;
		}

        public void Clear()
        {
			lock (mLocker)
			{
				mDownloadQueue.Clear();
			}
		}
		#endregion

		#region IDisposable

		public void Dispose()
		{
			Clear();
		}
		#endregion
	}
}
