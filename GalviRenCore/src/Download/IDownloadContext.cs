using System;

namespace GalviRen.Core.Download
{
	/// <summary>
	/// Interface for the context used for downloading.
	/// </summary>
	public interface IDownloadContext : IDisposable
	{
		/// <summary>
		/// Starts fetching the request and calls callback when done.
		/// </summary>
		void Download(DownloadRequest request, Action callback);

		void Reset();
		void Start();
	}
}
