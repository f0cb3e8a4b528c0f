using System;
using System.Net;
using Android.OS;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using System.Text;

namespace GalviRen.Core.Download.Asynchronous
{
	/// <summary>
	/// Downloads one request at a time with WebClient; Download blocks its task on mWait until
	/// OnOpenReadComplete signals.
	/// </summary>
	class AsyncWebContext : IDownloadContext
	{
		private const string HEADER_ACCEPT_ENCODING = "Accept-Encoding";
		private const string HEADER_CONTENT_ENCODING = "Content-Encoding";
		private const string ENCODING_GZIP = "gzip";
		private const string ENCODING_XML = "xml";

		private WebClient mDownloadClient = null;
		private AutoResetEvent mWait;
		private DownloadRequest mCurrentRequest;

		public AsyncWebContext()
		{
			mWait = new AutoResetEvent(false);
		}

		#region WebClient Methods

		void OnOpenReadComplete(object o, OpenReadCompletedEventArgs e)
		{
			//Immediately detach handler for extra protection
			(o as WebClient).OpenReadCompleted -= OnOpenReadComplete;

			MemoryStream stream = new MemoryStream();

			try
			{
				//Check that we're not using an outdate download
				if (mDownloadClient == null)
				{
					return;
				}

				if (e.Cancelled)
				{
					mCurrentRequest.Error = DownloadError.Error;
					mCurrentRequest.Message = "Download Cancelled from Download";
					return;
				}

				// Error is marked Succeeded early, and the later checks reset it to Error on
				// cancellation or failure.
				mCurrentRequest.Error = (e.Error != null) ? DownloadError.Error : DownloadError.Succeeded;

				if (e.Error == null)
				{
					if (e.Result != null)
					{
						e.Result.CopyTo(stream);
						e.Result.Dispose();

						// Cancellation is checked again after each long copy, since the copy may
						// take a while.
						if (e.Cancelled)
						{
							mCurrentRequest.Error = DownloadError.Error;
							mCurrentRequest.Message = "Download Cancelled from Download";
							return;
						}

						//Check if the response headers were set to gzip
						if ((mDownloadClient.ResponseHeaders != null) && (mDownloadClient.ResponseHeaders[HEADER_CONTENT_ENCODING] == ENCODING_GZIP))
						{
							//Oh boy, we're gziped
							byte[] compressedData = stream.ToArray();
							// The whole body is buffered before decompressing, and the
							// decompressed data replaces stream.
							using (GZipStream gzs = new GZipStream(new MemoryStream(compressedData), CompressionMode.Decompress))
							{
								stream = new MemoryStream();
								gzs.CopyTo(stream);
							}
						}

						//Ensure our position is back where we expect it to be
						stream.Seek(0, SeekOrigin.Begin);

						mCurrentRequest.Status = DownloadStatus.Complete;
						// Result copies stream from its current position, which is why the seek
						// before it is needed.
						mCurrentRequest.Result = new MemoryStreamDownloadData(stream);

						string fileStorageDirectory = SceneDownloader.DownloadDirectory;

						if (!string.IsNullOrEmpty(fileStorageDirectory))
						{
							if (e.Cancelled)
							{
								mCurrentRequest.Error = DownloadError.Error;
								mCurrentRequest.Message = "Download Cancelled from Download";
								return;
							}

							//Save the file automatically
							stream.Seek(0, SeekOrigin.Begin);

							//Grab the name of the file
							string urlPath = Path.GetFileName(mCurrentRequest.Url);

							//Combine it to make a system file name
							string urlFilename = Path.Combine(fileStorageDirectory, urlPath);

							//Open the file we want to write to, replacing one of the same name
							using (FileStream fs = new FileStream(urlFilename, FileMode.Create, FileAccess.Write, FileShare.Write))
							{
								//Copy stream to file
								byte[] buffer = new byte[1024];
								int bytesRead = 0;
								do
								{
									if (e.Cancelled)
									{
										mCurrentRequest.Error = DownloadError.Error;
										mCurrentRequest.Message = "Download Cancelled from Download";
										return;
									}

									bytesRead = stream.Read(buffer, 0, buffer.Length);

									if (bytesRead > 0)
									{
										fs.Write(buffer, 0, bytesRead);
									}
								}
								while (bytesRead == buffer.Length);
							} //End write to file
						} //Else don't save it, it's been directed not to

						//And get the tag as well
						string tag = String.Empty;

						if (mDownloadClient.ResponseHeaders != null)
						{
							tag = mDownloadClient.ResponseHeaders["ETag"];
						}

						if (!String.IsNullOrEmpty(tag))
						{
							mCurrentRequest.SceneTag = tag;
						}
					}
					else
					{
						mCurrentRequest.Error = DownloadError.Error;
						mCurrentRequest.Message = e.Error.Message;
					}
				}
				else
				{
					if (e.Error is WebException)
					{
						// Rethrown so the WebException handler below records the failure.
						throw e.Error;
					}
				}
			}
			catch (WebException ex)
			{
				var resp = (HttpWebResponse)ex.Response;
				var code = (resp != null) ? resp.StatusCode : default(System.Net.HttpStatusCode);

				switch (code)
				{
					case System.Net.HttpStatusCode.BadRequest:
						// 400
						break;
					case System.Net.HttpStatusCode.Unauthorized:
						// 401
						break;
					case System.Net.HttpStatusCode.PaymentRequired:
						// 402
						break;
					case System.Net.HttpStatusCode.Forbidden:
						// 403
						break;
					case System.Net.HttpStatusCode.NotFound:
						// 404
						break;
					case System.Net.HttpStatusCode.RequestTimeout:
						// 408
						break;
					case System.Net.HttpStatusCode.RequestUriTooLong:
						// 414
						break;
					case System.Net.HttpStatusCode.InternalServerError:
						// 500
						break;
					case System.Net.HttpStatusCode.NotImplemented:
						// 501
						break;
					case System.Net.HttpStatusCode.BadGateway:
						// 502
						break;
					case System.Net.HttpStatusCode.ServiceUnavailable:
						// 503
						break;
					case System.Net.HttpStatusCode.GatewayTimeout:
						// 504
						break;
					default:
						{
							break;
						}
				}

				// From web
				mCurrentRequest.Error = DownloadError.Error;
				// This reads e.Error, not ex; both are the same object because of the rethrow
				// above.
				mCurrentRequest.Message = e.Error.Message;
			}
			catch (System.Exception ex)
			{
				//From processing
				mCurrentRequest.Error = DownloadError.Error;
				mCurrentRequest.Message = ex.Message;
				// finally still runs after this return, so the waiting task is always released.
				return;
			}
			finally
			{
				//NOTE: This must trigger and be set after all potential deferred UI requests have been made as it signals the downloader of completion. 
				//The finally block captures the return anmd exceptions as well and safely ensure we mark the thread completed.
				if (mWait != null)
				{
					// mWait is null after Dispose, so the null check avoids a crash when a
					// completion arrives late.
					mWait.Set();
				}
			}
		}

		#endregion

		#region IDownloadContext

		public void Download(DownloadRequest request, Action callback)
		{
			// Shared field: the context holds one active request, since the processor starts the
			// next only after callback.
			mCurrentRequest = request;

			// Run on async thread
			Task.Factory.StartNew(() =>
			{
				//Clear any previous download which may have gone awry
				Cancel();

				//Create new WebClient
				mDownloadClient = new WebClient();
				// No proxy is used, so requests go directly to the server.
				mDownloadClient.Proxy = null;

				//Add the accept-encoding header
				mDownloadClient.Headers.Add(HEADER_ACCEPT_ENCODING, ENCODING_GZIP);
				mDownloadClient.Headers.Add(HEADER_ACCEPT_ENCODING, ENCODING_XML);


				//Get the URI & begin downloading the file
				Uri uri = new Uri(request.Url);
				mCurrentRequest.Status = DownloadStatus.Downloading;

				mDownloadClient.OpenReadCompleted += OnOpenReadComplete;
				mDownloadClient.OpenReadAsync(uri);

				//Wait until our download signal is received (completes or error)
				mWait.WaitOne();

				//Complete Download Step
				mCurrentRequest.Status = DownloadStatus.Complete;
				// The status is set to Complete and Completed is called before callback, so the
				// next request starts only after the caller has seen this one.
				mCurrentRequest.Completed(mCurrentRequest);
				callback();
			});
		}

		#endregion

		#region IDownloadContext

		public void Cancel()
		{
			//Cancel and dispose of the download in progress; its completion is detached, so a
			//dropped download neither completes its request nor starts the next
			if (mDownloadClient != null)
			{
				mDownloadClient.OpenReadCompleted -= OnOpenReadComplete;
				mDownloadClient.CancelAsync();
				mDownloadClient.Dispose();
				mDownloadClient = null;
			}
		}
		#endregion
		#region IDisposable

		public void Dispose()
		{
			//Release a task still waiting, then dispose of the wait signal
			mWait.Set();
			mWait.Dispose();
			// Cleared so a late handler sees null and skips Set instead of touching a disposed
			// event.
			mWait = null;
			
			//Cancel all downloads
			Cancel();
		}
		#endregion

		#region IDownloadContext

		public void Reset()
		{
			Cancel();
		}

		public void Start()
		{    
		}

		#endregion
	}
}
