using System;
using System.IO;

namespace GalviRen.Core.Download.Serialization.Binary
{
    /// <summary>
    /// An object that is capable of reading texture coordinate data the
    /// custom binary serialization format that is used to download arrays
    /// of data for texture coordinates in OpenGL.
    /// </summary>
    internal class PartTextureCoordinatesReader : IDisposable
    {

        /// <summary>
        /// Gets the underlying stream from which data is to be read.
        /// </summary>
        private BinaryReader mInternalReader;
        
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="PartTextureCoordinatesReader"/> class.
        /// </summary>
        /// <param name="stream">
        /// The stream from which to read data from.
        /// </param>
        public PartTextureCoordinatesReader(
            Stream stream)
        {
            // A null stream is rejected at construction time, so Read never sees one.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // Store the reader internally.
            mInternalReader = new BinaryReader(stream);
        }

        /// <summary>
        /// Reads from the stream and retrieves the texture coordinates that
        /// exist within in the stream.
        /// </summary>
        /// <returns>
        /// The texture coordinates that were read from the stream.
        /// </returns>
        /// <exception cref="System.Exception">
        /// The coordinates could not be read.
        /// </exception>
        public float[] Read()
        {
            // Ensure that the reader has not been disposed.
            AssertNotDisposed();

            // Errors are wrapped in a plain Exception whose message starts with "Could not read
            // tex coords".
            try
            {
                // Attempt to read the core data.
                return ReadCore();
            }
            catch (Exception exception)
            {
                // Rethrow the exception.
                throw new Exception(string.Format("Could not read tex coords: {0}", exception.Message));
            }
        }

        /// <summary>
        /// Reads from the stream and retrieves the texture coordinates that
        /// exist within the stream.
        /// </summary>
        /// <returns>
        /// The texture coordinates that were read from the stream.
        /// </returns>
        private float[] ReadCore()
        {
            // Read the header data.
            ReadHeader();

            // The payload is a four-byte count followed by that many four-byte floats.
            int count = mInternalReader.ReadInt32();
            var stream = mInternalReader.BaseStream;

            // A negative count is always rejected; the size check against the remaining bytes runs
            // only on seekable streams.
            if (count < 0 || (stream.CanSeek && (long)count * 4 > stream.Length - stream.Position))
            {
                throw new IOException(string.Format("A count of {0} items is not valid for the stream.", count));
            }

            var coordinates = new float[count];

            for (var i = 0; i < count; i++)
            {
                coordinates[i] = mInternalReader.ReadSingle();
            }

            // Return the data.
            return coordinates;
        }

        /// <summary>
        /// Reads and validates the header data for the stream.
        /// </summary>
        /// <exception cref="System.Exception">
        /// The file is invalid.
        /// </exception>
        private void ReadHeader()
        {
            // Read the file header.
            var signature = mInternalReader.ReadInt32();

            if (signature != SerializationConstants.Header)
            {
                throw new Exception("Invalid header for texture coordinates file");
            }

            // Read the file caption.
            signature = mInternalReader.ReadInt32();

            // The type value must be the texture coordinates type, so a part or normals file
            // passed here is rejected.
            if (signature != SerializationConstants.TextureCoordinatesType)
            {
                throw new Exception("Invalid texture coordinates type in texture coordinates file");
            }
            
            // Now read the format and version.
            var format = mInternalReader.ReadInt16();
            var version = mInternalReader.ReadInt16();

            if (format != SerializationConstants.TextureCoordinatesFormat || version != SerializationConstants.Version)
            {
                throw new Exception("Invalid file");
            }
        }

        /// <summary>
        /// Ensures that the reader has not been disposed.
        /// </summary>
        private void AssertNotDisposed()
        {
            // Unlike the other readers, this one reports disposal as a plain Exception rather than
            // ObjectDisposedException.
            if (mInternalReader == null)
            {
                throw new Exception("reader");
            }
        }
        
        /// <summary>
        /// Disposes of the data stored within the instance.
        /// </summary>
        public void Dispose()
        {
            // Null out the underlying stream.
            mInternalReader = null;
        }

    } // class
} // namespace
