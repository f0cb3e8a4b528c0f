/*
 * Loads a request on a task, reading either a local file or an Android asset, and copies the data
 * into memory. In finally it marks the request Complete and calls Completed on success or failure.
 * The callback then runs as a continuation.
 */
using System;
using Android.OS;
using Android.OS.Storage;
using System.IO;
using GalviRen.Core.Download.Data;
using System.Threading.Tasks;

namespace GalviRen.Core.Download.Asynchronous
{
	class AsyncFileContext : IDownloadContext
	{
		public AsyncFileContext()
		{
		}

		#region IDownloadContext

		public void Download(DownloadRequest request, Action callback)
		{
			Task t = new Task( () => 
			{
				Stream stream = null;
				try
				{
					request.Status = DownloadStatus.Downloading;

					// Paths under the temp or Personal folder open as files. Any other URL is
					// taken as an asset name.
					if (request.Url.StartsWith(Path.GetTempPath()) || request.Url.StartsWith(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.Personal)))
					{
						stream = new FileStream(request.Url, FileMode.Open, FileAccess.Read, FileShare.Read);
					}
					else
					{
						stream = Android.App.Application.Context.Assets.Open(request.Url);
					}

					request.Error = DownloadError.Succeeded;
					// The bytes are copied here, so the finally block can dispose the source
					// stream.
					request.Result = new MemoryStreamDownloadData(stream);
				}
				catch( Exception )
				{
					request.Error = DownloadError.Error;
				}
				finally
				{						
					request.Status = DownloadStatus.Complete;

					if (stream != null)
					{
						stream.Dispose();
						stream = null;
					}

					request.Completed(request);
				}

			});

			// ContinueWith runs even if the task faulted, so the processor still moves on to its
			// next request.
			t.ContinueWith((Task prev ) =>
			{
				callback();
			});

			t.Start();
		}

		#endregion
		#region IDisposable

		public void Dispose()
		{
		}

		#endregion

		public void Reset()
		{
		}

		public void Start()
		{    
		}
	}
}
