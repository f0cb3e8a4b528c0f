/*
 * Sets up a shader that draws one image over textured vertices. The constructor compiles the
 * sprite sources and looks up the texture-coordinate attribute and the sampler uniform. Activate
 * enables that attribute after the base setup. ApplyMesh adds each instance's coordinates and
 * image on top of the base per-mesh state.
 */
using System;

using OpenTK;
using OpenTK.Graphics.ES20;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2.Shaders
{
	/// <summary>
	/// Draws a textured quad whose vertices are already in clip space, such as the background.
	/// </summary>
	internal class SpriteShader : ShaderBase
	{
		int mTexCoordAttribute;
		int mTextureUniform;

		public SpriteShader()
		{
			InitializeWithSources(ShaderSources.SPRITESHADER_VS, ShaderSources.SPRITESHADER_FS);

			mTexCoordAttribute = GetAttribLocation("texCoordIn");
			mTextureUniform = GetUniformLocation("mTexture");
		}

		public override void Activate()
		{
			base.Activate();
			GL.EnableVertexAttribArray(mTexCoordAttribute);
		}

		public override void ApplyMesh(Matrix4 mvMatrix, RenderInstance meshRef)
		{
			base.ApplyMesh(mvMatrix, meshRef);

			GL.BindBuffer(All.ArrayBuffer, meshRef.RenderTex0Coord.Buffer);
			// Two floats a vertex, tightly packed (stride 0), read from the start of the bound
			// buffer.
			GL.VertexAttribPointer(
				mTexCoordAttribute, 2, All.Float, false, 0, IntPtr.Zero);

			GL.ActiveTexture(All.Texture0);
			GL.BindTexture(All.Texture2D, meshRef.RenderTex0Image.RenderData.Value);
			// The sampler takes the unit number 0, matching Texture0 above, not the GL texture
			// name.
			GL.Uniform1(mTextureUniform, 0);
		}
	}
}
