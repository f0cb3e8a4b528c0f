/*
 * Extends the phong shader with a texture, an extra vertex attribute and three uniforms looked up
 * once in the constructor. Activate enables the coordinate attribute on top of the phong setup.
 * ApplyMesh runs the phong per-mesh step first, then binds the instance's coordinate buffer and
 * image on unit 0.
 */
using System;

using OpenTK;
using OpenTK.Graphics.ES20;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2.Shaders
{
	/// <summary>
	/// The phong shader with the colour taken from a texture image.
	/// </summary>
	internal class TexturedPhongShader : PhongShader
	{
		int mTextureCoordsAttribute;
		int mTextureEnabled;
		int mTextureSampler;
		int mTextureScaleFactor;

		public TexturedPhongShader() : base(ShaderSources.TEXTUREDPHONG_VS, ShaderSources.TEXTUREDPHONG_FS)
		{
			mTextureCoordsAttribute = GetAttribLocation("textureCoordsIn");

			mTextureEnabled = GetUniformLocation("textureEnabled");
			mTextureSampler = GetUniformLocation("textureSampler");
			mTextureScaleFactor = GetUniformLocation("textureScaleFactor");
		}

		public override void Activate()
		{
			base.Activate();
			GL.EnableVertexAttribArray(mTextureCoordsAttribute);
		}

		public override void ApplyMesh(Matrix4 mvMatrix, RenderInstance meshRef)
		{
			base.ApplyMesh(mvMatrix, meshRef);

			GL.BindBuffer(All.ArrayBuffer, meshRef.RenderTex0Coord.Buffer);
			// Two floats a vertex from offset zero of the buffer just bound.
			GL.VertexAttribPointer(
				mTextureCoordsAttribute, 2, All.Float, false, 0, IntPtr.Zero);

			GL.ActiveTexture(All.Texture0);
			GL.BindTexture(All.Texture2D, meshRef.RenderTex0Image.RenderData.Value);
			GL.Uniform1(mTextureSampler, 0);
			// Set on every mesh this shader draws, since it is only picked for textured instances.
			GL.Uniform1(mTextureEnabled, 1f);
			// Comes from the instance's appearance, so it can differ mesh to mesh.
			GL.Uniform1(mTextureScaleFactor, meshRef.RenderAppearance.TextureScaleFactor);
		}
	}
}
