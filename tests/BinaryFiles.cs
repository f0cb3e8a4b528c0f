/*
 * Builds the test byte streams in memory with BinaryWriter, so ints are four little-endian bytes,
 * floats are four-byte singles and format and version are two-byte shorts. Part and Floats both go
 * through Write, which emits the header and type before handing the writer to the payload.
 */
using System.IO;
using System.Text;

namespace FenriVex.Tests
{
    /// <summary>
    /// Writes the binary part, normals and texture-coordinate streams that the library's readers
    /// read (header, type, format 1, version 1, then the payload).
    /// </summary>
    internal static class BinaryFiles
    {
        public const int Header = 1380927572;
        public const int PartType = 1414676816;
        public const int NormalsType = 1297239886;
        public const int TextureCoordinatesType = 1415071060;

        /// <summary>
        /// Geometry appearance indexes point into the appearances array, which is written after all
        /// geometries.
        /// </summary>
        public static byte[] Part(int flags, int fallbackAppearance, float[][] geometries, int[] geometryAppearances, string[] appearances)
        {
            return Write(PartType, w =>
            {
                w.Write(flags);
                w.Write(fallbackAppearance);
                w.Write(geometries.Length);
                for (int i = 0; i < geometries.Length; i++)
                {
                    // Each geometry carries its float count, an int always written as 0, its
                    // appearance index, then the floats.
                    w.Write(geometries[i].Length);
                    w.Write(0);
                    w.Write(geometryAppearances[i]);
                    foreach (float f in geometries[i]) w.Write(f);
                }
                w.Write(appearances.Length);
                foreach (string a in appearances)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(a);
                    // The length prefix counts UTF-8 bytes, not characters.
                    w.Write(bytes.Length);
                    w.Write(bytes);
                }
            });
        }

        public static byte[] Floats(int type, float[] values)
        {
            return Write(type, w =>
            {
                w.Write(values.Length);
                foreach (float f in values) w.Write(f);
            });
        }

        /// <summary>
        /// Format defaults to 1; passing another value makes a stream the readers refuse.
        /// </summary>
        public static byte[] Write(int type, System.Action<BinaryWriter> payload, short format = 1)
        {
            var stream = new MemoryStream();
            using (var w = new BinaryWriter(stream))
            {
                w.Write(Header);
                w.Write(type);
                w.Write(format);
                w.Write((short)1);
                payload(w);
            }
            // ToArray still works once the writer has closed the stream.
            return stream.ToArray();
        }
    }
}
