/*
 * Queues requests on the factory's shared queue and calls Start on every processor. Idle ones
 * begin pulling, and busy ones ignore it.
 */
using System;

namespace GalviRen.Core.Download
{
	public class DownloadManager : IDisposable
	{
		private IDownloadQueue mDownloadQueue;
		private DownloadProcessorCollection mDownloadProcessors;

		public DownloadManager( IPlatformDownloader factory )
		{
			mDownloadQueue = factory.CreateDownloadQueue();
			mDownloadProcessors = new DownloadProcessorCollection(factory, mDownloadQueue);
		}

		public void Download( DownloadRequest request )
		{
			mDownloadQueue.QueueDownload(request);
			mDownloadProcessors.NotifyAll();
		}
			
        public void Reset()
        {
		    // Clearing first means a chain that finishes after Reset finds nothing left to start.
		    mDownloadQueue.Clear();
		    mDownloadProcessors.Reset();
	    }
		
        public void Dispose()
	    {
		    if( mDownloadProcessors != null )
			    mDownloadProcessors.Dispose();

		    if( mDownloadQueue != null )
			    mDownloadQueue.Dispose();
	    }
    }
}
