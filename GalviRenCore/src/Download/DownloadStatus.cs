namespace GalviRen.Core.Download
{
	/// <summary>
	/// Values for the current state of the download (pending, queued, downloading, processing, complete).
	/// </summary>
	enum DownloadStatus
	{
		/// <summary>
		/// Stages are listed in the order a download passes through them.
		/// </summary>
		Pending,
		Queued,
		Downloading,
		Processing,
		Complete
	}
}
