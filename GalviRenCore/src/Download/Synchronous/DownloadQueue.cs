using System;
using System.Collections.Generic;
using GalviRen.Core.Download.Data;

namespace GalviRen.Core.Download.Synchronous
{
    /// <summary>
    /// An object that queues download requests.
    /// </summary>
    internal class DownloadQueue : IDownloadQueue, IDisposable
    {

        /// <summary>
        /// The backing queue for the download queue.
        /// </summary>
        private Queue<DownloadRequest> mDownloadQueue;

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadQueue"/> class.
        /// </summary>
        public DownloadQueue()
        {
            mDownloadQueue = new Queue<DownloadRequest>();
        }

        /// <summary>
        /// Queues the specified download request in the queue.
        /// </summary>
        /// <param name="request">
        /// The request to queue.
        /// </param>
        public void QueueDownload(DownloadRequest request)
        {
            mDownloadQueue.Enqueue(request);
        }

        /// <summary>
        /// Clears the contents of the queue.
        /// </summary>
        public void Clear()
        {
            mDownloadQueue.Clear();
        }

        /// <summary>
        /// Displose of the queue.
        /// </summary>
        public void Dispose()
        {
            mDownloadQueue.Clear();
        }

        /// <summary>Gets the number of items in the queue.</summary>
        /// <value>The number of items in the queue.</value>
        public int Count
        {
            get { return mDownloadQueue.Count; }
        }

        /// <summary>
        /// Gets a download from the queue.
        /// </summary>
        /// <returns>
        /// The download that was retrieved.
        /// </returns>
        public DownloadRequest GetDownload()
        {
            // Returns null when the queue is empty, instead of throwing like Queue.Dequeue.
            DownloadRequest download = null;

            if (mDownloadQueue.Count > 0)
            {
                download = mDownloadQueue.Dequeue();
            }

            return download;
        }

    } // class
} // namespace
