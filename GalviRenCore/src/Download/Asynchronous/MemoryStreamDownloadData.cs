/*
 * Keeps a private in-memory copy of downloaded bytes, so the source stream can be disposed, and
 * returns it as text or bytes.
 */
using System;
using System.IO;

namespace GalviRen.Core.Download.Asynchronous
{
	class MemoryStreamDownloadData : IDownloadData
	{
		private MemoryStream mStream;

		public MemoryStreamDownloadData(Stream stream)
		{			
			mStream = new MemoryStream();
			// Copies from the source's current position onward, not from its start.
			stream.CopyTo(mStream);
		}
			
        public string AsString()
		{
		    mStream.Position = 0;
		    mStream.Seek(0, SeekOrigin.Begin);
            // The reader leaves mStream open, so the data can be read again.
            using (StreamReader sr = new StreamReader(mStream, System.Text.Encoding.UTF8, true, 1024, true))
            {
                // A byte order mark in the data overrides UTF-8.
                return sr.ReadToEnd();
            }
        }

        public byte[] AsBlob()
		{
		    mStream.Position = 0;
		    mStream.Seek(0, SeekOrigin.Begin);
            // ToArray returns the whole buffer whatever the position.
            return mStream.ToArray();
        }

        public byte[] AsArrayBuffer()
        {
            return AsBlob();
        }
	}
}
