using System;
using System.IO;
using System.Text;

namespace GalviRen.Core.Download.Serialization.Binary
{
    /// <summary>
    /// Provides extension methods that are useful for binary serialization and deserialization.
    /// </summary>
    internal static class BinaryExtensions
    {

        /// <summary>
        /// Gets the encoding that is used to read and write the string.
        /// </summary>
        private static readonly Encoding Encoding = Encoding.UTF8;

        /// <summary>
        /// Writes the string to the stream.
        /// </summary>
        /// <param name="writer">
        /// The writer from which to write the string.
        /// </param>
        /// <param name="value">
        /// The value to write.
        /// </param>
        internal static void WriteStringEx(
            this BinaryWriter writer, 
            string value)
        {
            // The length prefix counts UTF-8 bytes, not characters, so it matches what
            // ReadStringEx reads back.
            var bytes = Encoding.GetBytes(value);
            var length = bytes.Length;

            // The count is written as a four-byte integer before the raw bytes; ReadStringEx reads
            // it with ReadInt32.
            writer.Write(length);

            for (var i = 0; i < length; i++)
            {
                writer.Write(bytes[i]);
            }
        }

        /// <summary>
        /// Reads the string from the stream.
        /// </summary>
        /// <param name="reader">
        /// The reader with which to read the string.
        /// </param>
        /// <returns>
        /// The value that was read.
        /// </returns>
        internal static string ReadStringEx(
            this BinaryReader reader)
        {
            var length = reader.ReadInt32();
            var stream = reader.BaseStream;

            // A negative length, or one longer than the bytes left in a seekable stream, is
            // rejected before the buffer is allocated, so a corrupt prefix cannot force a huge
            // allocation.
            if (length < 0 || (stream.CanSeek && length > stream.Length - stream.Position))
            {
                throw new IOException(string.Format("A string length of {0} bytes is not valid for the stream.", length));
            }

            var bytes = new Byte[length];
            var bytesRead = reader.Read(bytes, 0, length);

            // A short read means the stream ended early; decoding a partly filled buffer would
            // give a truncated string.
            if (bytesRead != length)
            {
                throw new IOException(string.Format("{0} bytes were specified to be read, but {1} bytes were actually read.", length, bytesRead));
            }

            return Encoding.GetString(bytes, 0, length);
        }

    } // class

} // namespace
