using System;

#if __IOS__
using System.Drawing;
using UIKit;
using OpenTK.Graphics.ES20;
#elif __ANDROID__
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Opengl;
using Android.Graphics;
using OpenTK.Graphics.ES20;
#endif

using OpenTK;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2.Shaders
{
	internal class PhongShader : ShaderBase
	{
		int mVertexNormalAttribute;
		int mColorUniform;
		int mAmbientLightColorUniform;
		int mAmbientIntensity;
		int mDiffuseIntensity;
		int mSpecularIntensity;
		int mSpecularity;
		int mPointLightSpecularColor;
		int mPointLightColor;
		int mPointLightPosition;

		public PhongShader()
		{
			const string kVertexSource =
				"attribute vec3 vertexPosition;" +
				"attribute vec3 vertexNormal;" +

				"uniform mat4 modelViewMatrix;" +
				"uniform mat4 projectionMatrix;" +

				"varying vec4 modelViewPosition;" +
				"varying vec3 transformedNormal;" +

				"uniform mat3 normalMatrixTranspose;" +

				"void main(void) {" +
				"modelViewPosition = modelViewMatrix * vec4(vertexPosition, 1.0);" +
				"gl_Position = projectionMatrix * modelViewPosition;" +

				"transformedNormal = " +
				"vec3(modelViewMatrix * vec4(vertexNormal, 0.0));" +

				"}";

			const string kFragmentSource =
				"#ifdef GL_ES\n" +
				"precision highp float;\n" +
				"#endif\n" +

				"varying vec4 modelViewPosition;" +
				"varying vec3 transformedNormal;" +

				"uniform vec4 color;" +

				"uniform vec3 ambientLightColor;" +
				"uniform float ambientIntensity;" +
				"uniform float diffuseIntensity;" +
				"uniform float specularIntensity;" +

				"uniform float specularity;" +

				"uniform vec3 pointLightSpecularColor;" +
				"uniform vec3 pointLightColor;" +
				"uniform vec3 pointLightPosition;" +

				"vec3 getPointLightWeighting(in vec3 location) " +
				"{" +
				"vec3 lightDirection = normalize(location - modelViewPosition.xyz);" +
				"vec3 normalizedNormal = normalize(transformedNormal);" +
				"vec3 eyeDirection = normalize(-modelViewPosition.xyz);" +
				"vec3 reflectionDirection = reflect(-lightDirection, normalizedNormal);" +

				"float specularWeighting = pow(max(dot(" +
				"reflectionDirection, eyeDirection), 0.0), specularity);" +
				"float diffuseWeighting = max(" +
				"dot(normalizedNormal, lightDirection), 0.0);" +

				"return (ambientLightColor * ambientIntensity) +" +
				"(pointLightColor * diffuseWeighting * diffuseIntensity) +" +
				"(pointLightSpecularColor * specularWeighting * specularIntensity);" +
				"}" +

				"void main(void) {" +
				"vec3 lightWeighting = getPointLightWeighting(pointLightPosition);" +

				"vec4 pixelColor = color;" +
				"float alpha = color.a;" +
				"gl_FragColor = vec4(pixelColor.rgb * lightWeighting, alpha);" +
				"}";

			InitializeWithSources(kVertexSource, kFragmentSource);
			InitializeLocations();
		}

		/// <summary>
		/// Builds the shader from other sources that take the same normal and lighting inputs.
		/// </summary>
		protected PhongShader(string vertexSource, string fragmentSource)
		{
			InitializeWithSources(vertexSource, fragmentSource);
			InitializeLocations();
		}

		void InitializeLocations()
		{
			mVertexNormalAttribute = GetAttribLocation("vertexNormal");
			GL.EnableVertexAttribArray(mVertexNormalAttribute);

			mColorUniform = GetUniformLocation("color");
			mAmbientLightColorUniform = GetUniformLocation("ambientLightColor");
			mAmbientIntensity = GetUniformLocation("ambientIntensity");
			mDiffuseIntensity = GetUniformLocation("diffuseIntensity");
			mSpecularIntensity = GetUniformLocation("specularIntensity");
			mSpecularity = GetUniformLocation("specularity");
			mPointLightSpecularColor = GetUniformLocation("pointLightSpecularColor");
			mPointLightColor = GetUniformLocation("pointLightColor");
			mPointLightPosition = GetUniformLocation("pointLightPosition");
		}

		public override void ApplyMesh(Matrix4 mvMatrix, RenderInstance meshRef)
		{
			base.ApplyMesh(mvMatrix, meshRef);

			RenderNormals normals = meshRef.RenderNormals;
			GL.BindBuffer(All.ArrayBuffer, normals.NormalBuffer);
			GL.VertexAttribPointer(
				mVertexNormalAttribute, 3, All.Float, false, 0, IntPtr.Zero);

			GL.Uniform3(mAmbientLightColorUniform, 0.2f, 0.2f, 0.2f);
			GL.Uniform3(mPointLightPosition, 10f, 10f, 10f);
			GL.Uniform3(mPointLightColor, 0.8f, 0.8f, 0.8f);
			GL.Uniform3(mPointLightSpecularColor, 1.5f, 1.5f, 1.5f);
			GL.Uniform1(mSpecularity, 36f);
			
			GL.Uniform1(mAmbientIntensity, meshRef.RenderAppearance.AmbientIntensity);
			GL.Uniform1(mDiffuseIntensity, meshRef.RenderAppearance.DiffuseIntensity);
			GL.Uniform1(mSpecularIntensity, meshRef.RenderAppearance.SpecularIntensity);

			float[] color = meshRef.RenderAppearance.UniformColor.HasValue ? meshRef.RenderAppearance.UniformColor.Value.ToArray() : null;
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
