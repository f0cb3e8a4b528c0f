/*
 * Owns a fixed set of processors that all share one queue, and passes Start, Reset and Dispose on
 * to each of them.
 */
using System;
using System.Collections.Generic;

namespace GalviRen.Core.Download
{
	public class DownloadProcessorCollection : IDisposable
	{
		private List<IDownloadProcessor> mDownloadProcessors;

		public DownloadProcessorCollection(IPlatformDownloader factory, IDownloadQueue queue)
		{
			mDownloadProcessors = new List<IDownloadProcessor>();
			// A value of 3 gives three processors, each working through the queue one request at a
			// time. A value of 0 gives none, so NotifyAll starts nothing.
			for (int i = 0; i < factory.MaxSimultaneousDownloads; i++)
			{
				mDownloadProcessors.Add(factory.CreateDownloader(queue));
			}
		}

		internal void NotifyAll()
		{
			foreach (IDownloadProcessor task in mDownloadProcessors)
			{
				task.Start();
			}
		}


        internal void Reset()
        {
            foreach (IDownloadProcessor task in mDownloadProcessors)
            {
                task.Reset();
            }
        }


        #region IDisposable

        public void Dispose()
		{
			foreach (IDownloadProcessor task in mDownloadProcessors)
			{
				task.Dispose();
			}
		}
		#endregion
	}
}
