using System;

namespace GalviRen.Core.Download.Serialization.Binary
{
    /// <summary>
    /// An object that is capable of reading normal vector data from a stream.
    /// </summary>
    internal class PartNormalsReader : IDisposable
    {

        /// <summary>
        /// Gets the stream from which to read data.
        /// </summary>
        private System.IO.BinaryReader mInternalReader;

        /// <summary>
        /// Initializes a new instance of the <see cref="PartNormalsReader"/>
        /// class.
        /// </summary>
        /// <param name="stream">
        /// The stream from which to read data.
        /// </param>
        public PartNormalsReader(
            System.IO.Stream stream)
        {
            // A null stream is rejected at construction time, so Read never sees one.
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // Store the reader internally.
            mInternalReader = new System.IO.BinaryReader(stream);
        }

        /// <summary>
        /// Reads normals from the stream.
        /// </summary>
        /// <returns>
        /// The normals that were read from the stream.
        /// </returns>
        /// <exception cref="System.Exception">
        /// The normals could not be read from the stream.
        /// </exception>
        public float[] Read()
        {
            // Ensure that the reader has not been disposed.
            AssertNotDisposed();

            // Errors are wrapped in a plain Exception whose message starts with "Could not read
            // normals".
            try
            {
                // Attempt to read the core data.
                return ReadCore();
            }
            catch (Exception exception)
            {
                // Rethrow the exception.
                throw new Exception(string.Format("Could not read normals: {0}", exception.Message));
            }
        }

        /// <summary>
        /// Reads normals from the stream.
        /// </summary>
        /// <returns>
        /// The normals that were read from the stream.
        /// </returns>
        public float[] ReadCore()
        {
            // Read the headers.
            ReadHeader();

            // Read the number of items that are describing the normals.
            int count = mInternalReader.ReadInt32();
            // The payload is a four-byte count followed by that many four-byte floats.
            var stream = mInternalReader.BaseStream;

            // The count is bounded by the remaining length only on seekable streams; the multiply
            // uses long so it cannot overflow.
            if (count < 0 || (stream.CanSeek && (long)count * 4 > stream.Length - stream.Position))
            {
                throw new System.IO.IOException(string.Format("A count of {0} items is not valid for the stream.", count));
            }

            // Allocate a buffer in which to store the normals.
            var normals = new float[count];

            // Read the normal data from the disk.
            for (var i = 0; i < count; i++)
            {
                // The array is flat, and the code does not group the values into vectors.
                normals[i] = mInternalReader.ReadSingle();
            }

            // Return the normals buffer.
            return normals;
        }

        /// <summary>
        /// Reads and validates the header of the stream.
        /// </summary>
        /// <exception cref="System.Exception">
        /// The normals type is unsupported.
        /// </exception>
        /// <exception cref="System.Exception">
        /// The header is unsupported.
        /// </exception>
        private void ReadHeader()
        {
            // Read the initial file signature.
            var signature = mInternalReader.ReadInt32();

            // The header order is the shared header, the normals type, then format 1 and version
            // 1.
            if (signature != SerializationConstants.Header)
            {
                throw new Exception("Unsupported header in normals file");
            }

            // Read the caption.
            signature = mInternalReader.ReadInt32();

            if (signature != SerializationConstants.NormalsType)
            {
                throw new Exception("Unsupported normals type in normal file.");
            }

            // Read the format and version.
            var format = mInternalReader.ReadInt16();
            // Both format and version must be exactly 1.
            var version = mInternalReader.ReadInt16();

            if (format != SerializationConstants.NormalsFormat || version != SerializationConstants.Version)
            {
                throw new Exception("Invalid normals file");
            }
        }

        /// <summary>
        /// Ensures that the reader has not been disposed.
        /// </summary>
        /// <exception cref="System.ObjectDisposedException">
        /// The reader has been disposed.
        /// </exception>
        private void AssertNotDisposed()
        {
            if (mInternalReader == null)
            {
                throw new ObjectDisposedException("reader");
            }
        }

        /// <summary>
        /// Disposes of the underlying binary reader.
        /// </summary>
        public void Dispose()
        {
            // Null out the internal stream.
            mInternalReader = null;
        }

    } // class     
} // namespace
