/*
 * Builds plain Exception objects with fixed messages but does not throw them, so callers write
 * throw Exceptions.Name(). Every method returns System.Exception itself, so a catch block can only
 * tell them apart by message text.
 */
using System;

namespace GalviRen
{
	internal static class Exceptions
	{
		public static Exception NormalsAlreadyApplied()
		{
			return new Exception("Normals cannot be applied to the mesh because it already has normals.");
		}

		public static Exception TextureCoordinatesAlreadyApplied()
		{
			return new Exception("Texture coordinates cannot be applied to the mesh because it already has texture coordinates.");
		}

		public static Exception ShaderCompileFailed(string shaderLog)
		{
			// The shader log follows two CRLF line breaks, which places it on its own paragraph
			// beneath the message.
			return new Exception("Compilation of the shader failed:\r\n\r\n" + shaderLog);
		}

		public static Exception ShaderLinkFailed()
		{
			return new Exception("Linking of the shader failed.");
		}

		public static Exception DuplicateMeshKey()
		{
			return new Exception("A mesh with the specified name already exists.");
		}

		public static Exception NodeFromDifferentScene()
		{
			return new Exception("The specified node belongs to a different scene and cannot be used.");
		}

		public static Exception RenderNodeNotSet()
		{
			return new Exception("The render node has not been set.");
		}
	}
}
