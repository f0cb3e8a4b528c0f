using System;
using GalviRen.Core.Download.Data;
using GalviRen._PAL;

namespace GalviRen.Core.Download.Synchronous
{
    /// <summary>
    /// An object that fulfils download requests.
    /// </summary>
    internal class DownloadProcessor : IDownloadProcessor, IDisposable
    {

        /// <summary>
        /// The queue that manages the downloads.
        /// </summary>
        private IDownloadQueue mDownloadQueue;

        /// <summary>
        /// The web context that handles the downloading.
        /// </summary>
        private IDownloadContext mWebContext;

        /// <summary>
        /// A boolean that determines if the processor is available for use.
        /// </summary>
        private bool mIsAvailable;

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadProcessor"/>
        /// class.
        /// </summary>
        public DownloadProcessor(IPlatformDownloader factory, IDownloadQueue queue)
        {
            mDownloadQueue = queue;
            mWebContext = factory.CreateWebContext();
            mIsAvailable = true;
        }

        /// <summary>
        /// Starts processing the queued items.
        /// </summary>
        public void Start()
        {
            // When a download is already in progress, Start does nothing; the completion callback
            // chain drains the queue instead.
            if (!IsAvailable)
            {
                return;
            }

            FulfilRequest();
        }

        /// <summary>
        /// Fulfils download requests.
        /// </summary>
        private void FulfilRequest()
        {
            // FulfilRequest is passed to Download as its completion callback, so each finished
            // download pulls the next one until the queue is empty.
            var request = mDownloadQueue.GetDownload();

            if (request == null)
            {
                // The processor becomes available again only when the queue is empty.
                mIsAvailable = true;
                return;
            }

            mIsAvailable = false;

            // All requests share one web context, which works only because requests are handled
            // one at a time.
            request.Context = mWebContext;
            request.Context.Download(request, FulfilRequest);
        }

        /// <summary>
        /// Resets the internal context state so that it is not busy.
        /// </summary>
        public void Reset()
        {
            mWebContext.Reset();
        }

        /// <summary>
        /// Gets a value that determines if the processor is available for use.
        /// If the value is set to false, the query operation should not be
        /// asked of the object.
        /// </summary>
        public bool IsAvailable
        {
            get { return mIsAvailable; }
        }

        /// <summary>
        /// Disposes of the resources that are stored within the instance.
        /// </summary>
        public void Dispose()
        {
            mWebContext.Dispose();
        }

    } // class
} // namespace
