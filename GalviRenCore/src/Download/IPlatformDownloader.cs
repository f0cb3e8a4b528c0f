/*
 * Platform factory for a request queue, processors bound to that queue, web and file contexts, and
 * a simultaneous-download limit.
 */
namespace GalviRen.Core.Download
{
	public interface IPlatformDownloader
	{
		IDownloadQueue CreateDownloadQueue();
		int MaxSimultaneousDownloads { get; }
		IDownloadProcessor CreateDownloader(IDownloadQueue queue);
		IDownloadContext CreateWebContext();
		IDownloadContext CreateFileContext();
	}
}
