namespace GalviRen.Core.Download.Serialization.Binary
{
    /// <summary>
    /// Represents the constants that are used to evalute the contents of the
    /// custom serialization stream that is read from the disk.
    /// </summary>
    internal sealed class SerializationConstants
    {

        // Used to determine if a stream represents a file that can be
        // deserialized by this reader.

        /// <summary>
        /// The header in the stream (first 4 bytes).
        /// </summary>
        internal const int Header = 1380927572;

        /// <summary>
        /// The version supported by the reader.
        /// </summary>
        internal const short Version = 1;
        
        // Used to determine if a serialized entity is supported.

        /// <summary>
        /// The format supported by this reader for storing part descriptions.
        /// </summary>
        internal const short PartFormat = 1;

        /// <summary>
        /// The format supported by this reader for storing normal data.
        /// </summary>
        internal const short NormalsFormat = 1;

        /// <summary>
        /// The format supported by this reader for storing texture coordinate
        /// data.
        /// </summary>
        internal const short TextureCoordinatesFormat = 1;

        // Used to tag the downloaded data as being the correct format to
        // be reading.

        /// <summary>
        /// The identifier to check for to determine if the downloaded data
        /// represents part geometry.
        /// </summary>
        internal const int PartType = 1414676816;

        /// <summary>
        /// The identifier that is stored in the serialized normals data.
        /// </summary>
        internal const int NormalsType = 1297239886;

        /// <summary>
        /// The identifier in the data that indicates that the data being read
        /// represents texture coordinate data.
        /// </summary>
        internal const int TextureCoordinatesType = 1415071060;

        // Used to identify the format of the triangles as they are
        // being read from the data stream.

        /// <summary>
        /// Triangles are being read.
        /// </summary>
        internal const int VertexFormat = 1229738580;

    } // class     
} // namespace
