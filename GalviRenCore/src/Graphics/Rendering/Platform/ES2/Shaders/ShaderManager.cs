using System.Collections.Generic;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2.Shaders
{
	/// <summary>
	/// Creates each shader the first time it is asked for by name and hands out that one after.
	/// Shaders are created on the thread that holds the GL context.
	/// </summary>
	internal class ShaderManager
	{
		Dictionary<string, ShaderBase> mShaders = new Dictionary<string, ShaderBase>();

		public ShaderBase GetShader(string name)
		{
			ShaderBase shader;
			if (mShaders.TryGetValue(name, out shader))
			{
				return shader;
			}

			switch (name)
			{
				case "global-color":
					shader = new SingleColorShader();
					break;
				case "phong":
					shader = new PhongShader();
					break;
				case "textured-phong":
					shader = new TexturedPhongShader();
					break;
				case "vertex-color":
					shader = new PerVertexColorShader();
					break;
			}

			mShaders[name] = shader;
			return shader;
		}
	}
}
