using System.Collections.Generic;
using OpenTK.Graphics.ES20;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
    /// <summary>
    /// Provides methods that work with OpenGL data in a marshalable aspect.
    /// OpenGL types are represented by int which cannot be marshaled across
    /// AppDomains but can be passed across native boundaries.
    /// </summary>
    public static class GLData
    {

        /// <summary>
        /// Gets a value that represents the internal list of texture
        /// identifiers.
        /// </summary>
        private static List<int> mTextureList = new List<int>();

        /// <summary>
        /// Gets a value that represents the list of buffer identifiers.
        /// </summary>
        private static List<int> mBufferList = new List<int>();

        /// <summary>
        /// Represents the list of shader identifiers that have been allocated
        /// and that should be freed when opengl resources are cleaning up.
        /// </summary>
        private static List<int> mShaderList = new List<int>();

        /// <summary>
        /// Allocates a new texture identifier.
        /// </summary>
        /// <returns>
        /// The allocated texture identifier.
        /// </returns>
        public static int AllocateTexture()
        {
            // Every identifier is recorded so that Clear can free it later; Clear must run on the
            // thread that owns the GL context.
            var texture = GL.GenTexture();
            mTextureList.Add(texture);
            return texture;
        }

        /// <summary>
        /// Allocates a new buffer identifier.
        /// </summary>
        /// <returns>
        /// The allocated buffer identifier.
        /// </returns>
        public static int AllocateBuffer()
        {
            int buffer;
            GL.GenBuffers(1, out buffer);
            mBufferList.Add(buffer);
            return buffer;
        }

        /// <summary>
        /// Allocates the shader.
        /// </summary>
        /// <returns>
        /// The shader.
        /// </returns>
        public static int AllocateShader()
        {
            // This creates a program object, not a single shader, and Clear frees it with
            // DeleteProgram.
            var shader = GL.CreateProgram();
            mShaderList.Add(shader);
            return shader;
        }

        /// <summary>
        /// Clears textures and buffers that were allocated.
        /// </summary>
        public static void Clear()
        {
            // Free the texture data.
            foreach (var texture in mTextureList)
            {
                GL.DeleteTexture(texture);
            }

            mTextureList.Clear();

            // Free the buffer data.
            int buffer;
            foreach (var id in mBufferList)
            {
                // The loop variable cannot be passed by ref, so it is copied into a local first.
                buffer = id;
                GL.DeleteBuffers(1, ref buffer);
            }

            mBufferList.Clear();

            // Free the shader data.
            foreach (var shader in mShaderList)
            {
                GL.DeleteProgram(shader);
            }

            // The lists are static, so Clear frees the objects from every engine in the process at
            // once.
            mShaderList.Clear();
        }

    } // class
} // namespace
