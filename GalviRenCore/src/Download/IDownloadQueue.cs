/*
 * Disposable queue of download requests with add, take, clear and a count.
 */
using System;

namespace GalviRen.Core.Download
{
	public interface IDownloadQueue : IDisposable
	{
		void QueueDownload(DownloadRequest request);
		DownloadRequest GetDownload();
		void Clear();
		int Count { get; }
	}
}
