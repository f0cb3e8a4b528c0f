using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using GalviRen._PAL;
using GalviRen.Core.Download;

namespace GalviRen.Utility.Element
{
	/// <summary>
	/// Fetches a .drive3d package (a zip of a scene package folder, Scene.Scene.js at its root)
	/// over HTTP or from a local file, extracts it into a fresh folder under the temp folder and
	/// saves it to the user's models. The events are raised on worker threads.
	/// </summary>
	public class Drive3DUtility
	{
		private CancellationTokenSource mCancellation = new CancellationTokenSource();
		private MemoryStream mPackage;

		public event EventHandler<ProgressChangedEventArgs> Drive3DDownloadProgressChanged;
		public event EventHandler<Drive3DFileDownloadCompleteEventArgs> Drive3DFileDownloaded;
		public event EventHandler<ProgressChangedEventArgs> Drive3DConversionProgressChanged;
		public event EventHandler Drive3DFileConverted;

		/// <summary>
		/// Gets the address or path of the package being loaded.
		/// </summary>
		public string ResourceLocation { get; private set; }

		/// <summary>
		/// Gets the folder the package was last extracted into.
		/// </summary>
		public string BaseDirectory { get; private set; }

		/// <summary>
		/// Fetches the package on a worker thread, reporting the download progress, and hands the
		/// whole package to Drive3DFileDownloaded.
		/// </summary>
		public void GetDrive3DStreamAsync(string url)
		{
			ResourceLocation = url;
			var cancellation = mCancellation = new CancellationTokenSource();

			Task.Run(async () =>
			{
				var args = new Drive3DFileDownloadCompleteEventArgs();
				try
				{
					if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
					{
						args.Result = await DownloadAsync(url, cancellation.Token);
					}
					else
					{
						args.Result = new MemoryStream(File.ReadAllBytes(url));
					}
				}
				catch (OperationCanceledException)
				{
					args.IsCancelled = true;
				}
				catch (Exception)
				{
					args.IsError = true;
				}

				args.IsCancelled |= cancellation.IsCancellationRequested;

				var handler = Drive3DFileDownloaded;
				if (handler != null)
				{
					handler(this, args);
				}
			});
		}

		private async Task<Stream> DownloadAsync(string url, CancellationToken token)
		{
			using (var client = new HttpClient())
			using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token))
			{
				response.EnsureSuccessStatusCode();
				long total = response.Content.Headers.ContentLength ?? 0;
				var result = new MemoryStream();

				using (var body = await response.Content.ReadAsStreamAsync(token))
				{
					var buffer = new byte[0x4000];
					int count;
					while ((count = await body.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
					{
						result.Write(buffer, 0, count);

						var handler = Drive3DDownloadProgressChanged;
						if (handler != null && total > 0)
						{
							handler(this, new ProgressChangedEventArgs((float)result.Length / total, (int)result.Length, (int)total));
						}
					}
				}

				result.Position = 0;
				return result;
			}
		}

		/// <summary>
		/// Keeps a copy of the package, extracts it into a fresh BaseDirectory reporting each file,
		/// then raises Drive3DFileConverted. A cancel stops it between files.
		/// </summary>
		public void Convert(Stream stream)
		{
			var cancellation = mCancellation;

			mPackage = new MemoryStream();
			stream.CopyTo(mPackage);

			BaseDirectory = Path.Combine(IO.GetTempPath(), Guid.NewGuid().ToString("N"));
			IO.CreateDirectory(BaseDirectory);

			using (var zip = OpenPackage())
			{
				var files = zip.Entries.Where(entry => entry.Name.Length > 0).ToList();
				for (int i = 0; i < files.Count; i++)
				{
					if (cancellation.IsCancellationRequested)
					{
						return;
					}

					string path = Path.Combine(BaseDirectory, files[i].FullName);
					IO.CreateDirectory(Path.GetDirectoryName(path));
					files[i].ExtractToFile(path);

					var handler = Drive3DConversionProgressChanged;
					if (handler != null)
					{
						handler(this, new ProgressChangedEventArgs((float)(i + 1) / files.Count, i + 1, files.Count));
					}
				}
			}

			var converted = Drive3DFileConverted;
			if (converted != null)
			{
				converted(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Opens the kept copy of the package from its start, leaving the copy open.
		/// </summary>
		private ZipArchive OpenPackage()
		{
			mPackage.Position = 0;
			return new ZipArchive(mPackage, ZipArchiveMode.Read, true);
		}

		/// <summary>
		/// Stops the download or extraction in progress.
		/// </summary>
		public void Cancel()
		{
			mCancellation.Cancel();
		}

		/// <summary>
		/// Saves the package to &lt;Personal&gt;/DWContent/&lt;package name&gt;: its files in Data/ and a
		/// thumbnail of the current frame, a quarter of the given view size, as Img.png. The GL
		/// context must be current.
		/// </summary>
		/// <returns>Whether the package was saved.</returns>
		public bool Save(int width, int height)
		{
			if (mPackage == null)
			{
				return false;
			}

			try
			{
				string folder = Path.Combine(IO.GetPersonalFolderPath(), "DWContent", Path.GetFileNameWithoutExtension(ResourceLocation));
				using (var zip = OpenPackage())
				{
					zip.ExtractToDirectory(Path.Combine(folder, "Data"));
				}

				return PAL.SaveTexture(Path.Combine(folder, "Img.png"), width, height, width / 4, height / 4);
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
