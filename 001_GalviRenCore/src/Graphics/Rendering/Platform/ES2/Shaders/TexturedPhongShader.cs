using System;

using OpenTK;
using OpenTK.Graphics.ES20;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2.Shaders
{
	/// <summary>
	/// The phong shader with the colour taken from a texture image.
	/// </summary>
	internal class TexturedPhongShader : ShaderBase
	{
		int mVertexNormalAttribute;
		int mTextureCoordsAttribute;
		int mColorUniform;
		int mAmbientLightColorUniform;
		int mAmbientIntensity;
		int mDiffuseIntensity;
		int mSpecularIntensity;
		int mSpecularity;
		int mPointLightSpecularColor;
		int mPointLightColor;
		int mPointLightPosition;
		int mTextureEnabled;
		int mTextureSampler;
		int mTextureScaleFactor;

		public TexturedPhongShader()
		{
			InitializeWithSources(ShaderSources.TEXTUREDPHONG_VS, ShaderSources.TEXTUREDPHONG_FS);

			mVertexNormalAttribute = GetAttribLocation("vertexNormal");
			mTextureCoordsAttribute = GetAttribLocation("textureCoordsIn");

			mColorUniform = GetUniformLocation("color");
			mAmbientLightColorUniform = GetUniformLocation("ambientLightColor");
			mAmbientIntensity = GetUniformLocation("ambientIntensity");
			mDiffuseIntensity = GetUniformLocation("diffuseIntensity");
			mSpecularIntensity = GetUniformLocation("specularIntensity");
			mSpecularity = GetUniformLocation("specularity");
			mPointLightSpecularColor = GetUniformLocation("pointLightSpecularColor");
			mPointLightColor = GetUniformLocation("pointLightColor");
			mPointLightPosition = GetUniformLocation("pointLightPosition");
			mTextureEnabled = GetUniformLocation("textureEnabled");
			mTextureSampler = GetUniformLocation("textureSampler");
			mTextureScaleFactor = GetUniformLocation("textureScaleFactor");
		}

		public override void Activate()
		{
			base.Activate();
			GL.EnableVertexAttribArray(mVertexNormalAttribute);
			GL.EnableVertexAttribArray(mTextureCoordsAttribute);
		}

		public override void ApplyMesh(Matrix4 mvMatrix, RenderInstance meshRef)
		{
			base.ApplyMesh(mvMatrix, meshRef);

			GL.BindBuffer(All.ArrayBuffer, meshRef.RenderNormals.NormalBuffer);
			GL.VertexAttribPointer(
				mVertexNormalAttribute, 3, All.Float, false, 0, IntPtr.Zero);

			GL.BindBuffer(All.ArrayBuffer, meshRef.RenderTex0Coord.Buffer);
			GL.VertexAttribPointer(
				mTextureCoordsAttribute, 2, All.Float, false, 0, IntPtr.Zero);

			GL.ActiveTexture(All.Texture0);
			GL.BindTexture(All.Texture2D, meshRef.RenderTex0Image.RenderData.Value);
			GL.Uniform1(mTextureSampler, 0);
			GL.Uniform1(mTextureEnabled, 1f);
			GL.Uniform1(mTextureScaleFactor, meshRef.RenderAppearance.TextureScaleFactor);

			GL.Uniform3(mAmbientLightColorUniform, 0.2f, 0.2f, 0.2f);
			GL.Uniform3(mPointLightPosition, 10f, 10f, 10f);
			GL.Uniform3(mPointLightColor, 0.8f, 0.8f, 0.8f);
			GL.Uniform3(mPointLightSpecularColor, 1.5f, 1.5f, 1.5f);
			GL.Uniform1(mSpecularity, 36f);

			GL.Uniform1(mAmbientIntensity, meshRef.RenderAppearance.AmbientIntensity);
			GL.Uniform1(mDiffuseIntensity, meshRef.RenderAppearance.DiffuseIntensity);
			GL.Uniform1(mSpecularIntensity, meshRef.RenderAppearance.SpecularIntensity);

			float[] color = meshRef.RenderAppearance.UniformColor.Value.Array;
			if (color != null && color.Length == 4)
			{
				GL.Uniform4(mColorUniform, color[0], color[1], color[2], color[3]);
			}
			else
			{
				GL.Uniform4(mColorUniform, 1f, 1f, 1f, 1f);
			}
		}
	}
}
