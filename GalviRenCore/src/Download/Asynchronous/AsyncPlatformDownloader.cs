/*
 * Factory for the asynchronous queue, processors and contexts. The constructor's count is returned
 * as MaxSimultaneousDownloads.
 */
using Android.OS;

namespace GalviRen.Core.Download.Asynchronous
{
	public class AsyncPlatformDownloader : IPlatformDownloader
	{
		#region IPlatformDownloader

		private int mMaxDownloaders;

		public AsyncPlatformDownloader(int maxDownloaders)
		{
			mMaxDownloaders = maxDownloaders;
		}

		public IDownloadQueue CreateDownloadQueue()
		{
			return new SynchronizedDownloadQueue();
		}

		public int MaxSimultaneousDownloads
		{
			get { return mMaxDownloaders; }
		}

		public IDownloadProcessor CreateDownloader(IDownloadQueue queue)
		{
			// Each processor calls back into CreateFileContext and CreateWebContext, so it gets
			// its own pair of contexts.
			return new AsyncDownloadProcessor(this, queue);
		}

		public IDownloadContext CreateWebContext()
		{
			return new AsyncWebContext();
		}

		public IDownloadContext CreateFileContext()
		{
			return new AsyncFileContext();
		}

		#endregion	
	}
}
