using System;
using System.Collections.Generic;
using System.IO;
using GalviRen.Core.Download.Data;

namespace GalviRen.Core.Download.Serialization.Binary
{
    /// <summary>
    /// An object that is capable of reading geometry data from a stream.
    /// </summary>
    internal class PartGeometryReader : IDisposable
    {

        /// <summary>
        /// Gets the internal reader that is to be used to read data from the
        /// stream.
        /// </summary>
        private BinaryReader mInternalReader;

        /// <summary>
        /// Initializes a new instance of the <see cref="PartGeometryReader"/>
        /// class.
        /// </summary>
        /// <param name="stream">
        /// The stream from which to read data.
        /// </param>
        public PartGeometryReader(
            Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // Store the reader internally.
            mInternalReader = new BinaryReader(stream);
        }
        
        /// <summary>
        /// Reads the geometry stored within the stream.
        /// </summary>
        /// <returns>
        /// The geometry that was read from the stream.
        /// </returns>
        /// <exception cref="System.Exception">
        /// The geometry could not be read.
        /// </exception>
        public ComponentData Read()
        {
            // Ensure that the data has not been disposed.
            AssertNotDisposed();

            // Every failure while reading, including IOException and end of stream, comes out as a
            // plain Exception that keeps only the original message.
            try
            {
                // Proceed with reading the data.
                return ReadCore();
            }
            catch (Exception exception)
            {
                // Rethrow the exception.
                throw new Exception(string.Format("Could not read geometry: {0}", exception.Message));
            }
        }

        /// <summary>
        /// Reads the geometry from the stream.
        /// </summary>
        /// <returns>
        /// The component data that was read from the stream.
        /// </returns>
        public ComponentData ReadCore()
        {
            // Ensure that the file headers have been read.
            ReadHeader();

            // Retrieve all of the geometry data within the file.
            var partData = ReadGeometryDescription();

            // Load the geometry arrays.
            ReadGeometryInformation(partData);

            // Read the appearances table.
            var appearancesTable = ReadAppearancesTable();

            // Return the constructed data.
            return ConstructComponentData(partData, appearancesTable);
        }

        /// <summary>
        /// Reads the header data from the stream.
        /// </summary>
        /// <exception cref="System.Exception">
        /// The header information is not valid.
        /// </exception>
        private void ReadHeader()
        {
            // Validate the initial file signature.
            var fileSignature = mInternalReader.ReadInt32();

            // The stream must start with the shared header, then the part type, then format 1 and
            // version 1, in that order; any other value stops the read.
            if (fileSignature != SerializationConstants.Header)
            {
                throw new Exception("Unexpected file header");
            }

            // Now validate the part signature.
            fileSignature = mInternalReader.ReadInt32();

            if (fileSignature != SerializationConstants.PartType)
            {
                throw new Exception("Unexpected file header");
            }

            // Read the format and version of the part.
            var format = mInternalReader.ReadInt16();
            // Format and version are two-byte values, so the header is 12 bytes in all.
            var version = mInternalReader.ReadInt16();

            if (format != SerializationConstants.PartFormat || version != SerializationConstants.Version)
            {
                throw new Exception("Invalid file");
            }
        }

        /// <summary>
        /// Reads the part information from the stream.
        /// </summary>
        /// <returns>
        /// The part data that was read from the stream.
        /// </returns>
        private IntermediatePartData ReadGeometryDescription()
        {
            // The flags, fallback appearance index and geometry count are read in the order the
            // stream stores them.
            var data = new IntermediatePartData();
            
            // Read the flags.
            var flags = (SerializationFlags)mInternalReader.ReadInt32();
            // Bit 0 of the flags marks normals and bit 1 marks texture coordinates; other bits are
            // ignored.
            var hasNormals = (flags & SerializationFlags.HasNormals) == SerializationFlags.HasNormals;
            var hasTextureCoordinates = (flags & SerializationFlags.HasTextureCoordinates) == SerializationFlags.HasTextureCoordinates;

            // Read the appearance information.
            int fallbackAppearanceIndex = mInternalReader.ReadInt32();

            // Read information about the geometry collection.
            int geometryCount = ReadCount(12);

            // Initialize the data.
            data.HasNormals = hasNormals;
            data.HasTextureCoordinates = hasTextureCoordinates;
            data.FallbackAppearanceIndex = fallbackAppearanceIndex;
            // Each geometry takes at least 12 bytes (three four-byte integers), so the count is
            // checked against that size; for example, 100 geometries need at least 1200 bytes
            // left.
            data.GeometryCount = geometryCount;
            data.Geometries = new IntermediatePartGeometry[geometryCount];

            // Return the data.
            return data;
        }

        /// <summary>
        /// Reads geometry information from the stream.
        /// </summary>
        /// <param name="data">
        /// The part data within which to store the information.
        /// </param>
        private void ReadGeometryInformation(
            IntermediatePartData data)
        {
            // Read the geometry data for each geometry.
            for (var i = 0; i < data.GeometryCount; i++)
            {
                // Each geometry is laid out as a triangle count, an unused integer, an appearance
                // index and then that many floats.
                var geometry = new IntermediatePartGeometry();
                var triangleCount = mInternalReader.ReadInt32();

                // A negative count is rejected here because it would throw when the array is
                // allocated.
                if (triangleCount < 0)
                {
                    throw new IOException(string.Format("A count of {0} items is not valid for the stream.", triangleCount));
                }

                // Skip the unimplemented property of triangle count.
                mInternalReader.ReadInt32();

                // Read information about the geometry.
                geometry.AppearanceIndex = mInternalReader.ReadInt32();

                // Ensure that the stream holds the announced triangles.
                var stream = mInternalReader.BaseStream;

                // Each float is four bytes; the multiply is done in long so that a huge count
                // cannot overflow before the compare.
                if (stream.CanSeek && (long)triangleCount * 4 > stream.Length - stream.Position)
                {
                    throw new IOException(string.Format("A count of {0} items is not valid for the stream.", triangleCount));
                }

                // Read the triangles.
                var triangles = new float[triangleCount];

                for (var j = 0; j < triangleCount; j++)
                {
                    triangles[j] = mInternalReader.ReadSingle();
                }

                // Store the triangles.
                geometry.Triangles = triangles;

                // Append the data to the collection.
                data.Geometries[i] = geometry;
            }
        }

        /// <summary>
        /// Reads the table of indexable appearances from the stream.
        /// </summary>
        /// <returns>
        /// The appearances table that was read.
        /// </returns>
        private Table ReadAppearancesTable()
        {
            // Read the number of appearances.
            int count = ReadCount(4);

            // Create the table.
            var table = new Table(count, StringComparer.OrdinalIgnoreCase);

            // Now read the appearances.
            for (var i = 0; i < count; i++)
            {
                // Table.Add returns the existing index for a duplicate name, so a repeated
                // appearance does not get a new slot and later indexes shift down by one.
                var appearance = mInternalReader.ReadStringEx();
                table.Add(appearance);
            }

            // Return the table.
            return table;
        }

        /// <summary>
        /// Ensures that the reader has not been disposed.
        /// </summary>
        /// <exception cref="System.ObjectDisposedException">
        /// The writer has been disposed.
        /// </exception>
        private void AssertNotDisposed()
        {
            // Dispose only nulls the reader, so this null check is the only sign that the instance
            // was disposed.
            if (mInternalReader == null)
            {
                throw new ObjectDisposedException("writer");
            }
        }

        /// <summary>
        /// Reads a count of items from the stream and ensures that it fits
        /// within the data that remains in the stream.
        /// </summary>
        /// <param name="elementSize">
        /// The minimum number of bytes that each item occupies.
        /// </param>
        /// <returns>
        /// The count that was read.
        /// </returns>
        private int ReadCount(int elementSize)
        {
            var count = mInternalReader.ReadInt32();
            var stream = mInternalReader.BaseStream;

            // The count is checked only when the stream can seek; on a stream that cannot seek, a
            // large count is still allocated and then fails when the data runs out.
            if (count < 0 || (stream.CanSeek && (long)count * elementSize > stream.Length - stream.Position))
            {
                throw new IOException(string.Format("A count of {0} items is not valid for the stream.", count));
            }

            // The count is never negative here, so callers can use it directly as an array size.
            return count;
        }

        /// <summary>
        /// Constructs component data from the information that was read from
        /// the stream.
        /// </summary>
        /// <param name="data">
        /// The data that was read from the geometry stream.
        /// </param>
        /// <param name="appearancesTable">
        /// The appearances table that was constructed from the geometry
        /// stream.
        /// </param>
        /// <returns>
        /// The constructed component data.
        /// </returns>
        private ComponentData ConstructComponentData(IntermediatePartData data, Table appearancesTable)
        {
            // Create the component.
            var component = new ComponentData();

            // Set the appearance reference; as for geometries, an index of zero or less leaves the
            // component without its own appearance, so it falls back to the instance's.
            if (data.FallbackAppearanceIndex > 0)
            {
                component.Appearance = appearancesTable.Get(data.FallbackAppearanceIndex);
            }

            // Set the geometry flags.
            component.HasNormals = data.HasNormals;
            
            // Create a list of geometries.
            var geometries = new List<ComponentGeometry>();

            // Convert each individual geometry.
            foreach (var geometry in data.Geometries)
            {
                // Geometries keep the order they had in the stream.
                var componentGeometry = new ComponentGeometry();

                // Store the triangles.
                componentGeometry.Triangles = geometry.Triangles;

                // Update the appearance as necessary.
                if (geometry.AppearanceIndex > 0)
                {
                    // Appearance indexes are one-based; an index of zero or less leaves the
                    // geometry without its own appearance, so it falls back to the component's
                    // appearance.
                    componentGeometry.Appearance = appearancesTable.Get(geometry.AppearanceIndex);
                }

                // Append the converted geometry to the list.
                geometries.Add(componentGeometry);
            }

            // Store the geometry data in the component data
            // object.
            component.Geometry = geometries;

            // Return the converted data.
            return component;
        }

        /// <summary>
        /// Disposes of the data stored within this instance.
        /// </summary>
        public void Dispose()
        {
            // Null out the internal stream.
            mInternalReader = null;
        }

    } // class     
} // namespace
