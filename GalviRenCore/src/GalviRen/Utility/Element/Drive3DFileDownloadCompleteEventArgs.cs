using System;
using System.IO;

namespace GalviRen.Utility.Element
{
	/// <summary>
	/// The outcome of a .drive3d package download: the whole package as a stream, or whether it
	/// was cancelled or failed.
	/// </summary>
	public class Drive3DFileDownloadCompleteEventArgs : EventArgs
	{
		public bool IsCancelled { get; internal set; }

		public bool IsError { get; internal set; }

		public Stream Result { get; internal set; }
	}
}
