/*
 * Disposable worker that can be started and reset, and reports whether it is available.
 */
using System;

namespace GalviRen.Core.Download
{
	public interface IDownloadProcessor : IDisposable
	{
		void Start();
		void Reset();
		bool IsAvailable { get; }
	}
}
