/*
 * Takes requests from the shared queue one at a time and passes each to its web or file context.
 * The context's completion callback calls FulfilRequest again, so the processor works through the
 * queue until GetDownload returns null. mIsAvailable stays false during that chain, so Start does
 * nothing while it runs.
 */
using System;
using Android.OS;

namespace GalviRen.Core.Download.Asynchronous
{
	class AsyncDownloadProcessor : IDownloadProcessor
	{
		private IDownloadQueue mDownloadQueue;
		private IDownloadContext mFileDownloadContext;
		private IDownloadContext mWebDownloadContext;
		private bool mIsAvailable;

		public AsyncDownloadProcessor(IPlatformDownloader factory, IDownloadQueue downloadQueue)
		{
			mDownloadQueue = downloadQueue;
			mFileDownloadContext = factory.CreateFileContext();
			mWebDownloadContext = factory.CreateWebContext();
			mIsAvailable = true;
		}

		#region IDownloadProcessor

		public void Start()
		{
			if (!IsAvailable)
				return;

			mFileDownloadContext.Start();
			mWebDownloadContext.Start();
			FulfilRequest();
		}

		#endregion

		private void FulfilRequest()
		{
			DownloadRequest request = mDownloadQueue.GetDownload();
			if (request == null)
			{
				mIsAvailable = true;
				return;
			}

			mIsAvailable = false;
			// The check is case-sensitive and also matches "https". A URL such as "scenes/a.xml"
			// goes to the file context.
			request.Context = request.Url.StartsWith("http") ? mWebDownloadContext : mFileDownloadContext;
			request.Context.Download(request, new Action(FulfilRequest));
		}


        public void Reset()
        {    
            mFileDownloadContext.Reset();
            mWebDownloadContext.Reset();
            // Marks the processor free, so the next Start begins a new chain.
            mIsAvailable = true; 
        }

        public void Dispose()
        {
            if (mFileDownloadContext != null)
                mFileDownloadContext.Dispose();

            if (mWebDownloadContext != null)
                mWebDownloadContext.Dispose();
        }

        public bool IsAvailable
        {
            get{ return mIsAvailable; }
        }
	}
}
