using System;
using System.Collections.Generic;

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
using GalviRen.Core.Graphics.Rendering.Platform.ES2.Shaders;

namespace GalviRen.Core.Graphics.Rendering.Platform.ES2
{
	internal class RenderState : IComparable<RenderState>
	{
		readonly public List<RenderInstance> Nodes = new List<RenderInstance>();

		bool mIsTransparent;

		RenderStateActivator mActivator;

		ShaderBase mShader;

		const int GREATER = 1, LESSER = -1, EQUAL = 0;

		public RenderState(
			RenderStateActivator activator, ShaderBase shader, bool isTransparent)
		{
			mActivator = activator;
			mShader = shader;

			mIsTransparent = isTransparent;
		}

		public bool IsTransparent
		{
			get { return mIsTransparent; }
		}

		public bool GetIsOptimized()
		{
			return false;
		}

		private void ApplyStates()
		{
			mActivator.EnableDepthTesting();

			if (IsTransparent)
			{
				mActivator.SetTransparencyMode(true);
			} else
			{
				mActivator.SetTransparencyMode(false);
			}

			mActivator.ActivateShader(mShader);
		}

		public void Render()
		{
			ApplyStates();

			foreach (RenderInstance node in Nodes)
			{
				// Set up the transformation matrices, etc.
				mShader.ApplyMesh(node.ModelViewTransform, node);

				// Call the OpenGL render call.
				node.Render();
			}
		}

		public void Clean()
		{
			foreach (RenderInstance node in Nodes)
			{
				node.Clean();
			}
		}

		public List<RenderInstance> GetNodes()
		{
			return Nodes;
		}

		private int GetMeshHashCode()
		{
			if (Nodes.Count == 0)
			{
				return 0;
			}

			int hash = Nodes[0].RenderMesh.GetHashCode();
			for (int i = 1; i < Nodes.Count; ++ i)
			{
				hash ^= Nodes[i].RenderMesh.GetHashCode();
			}

			return hash;
		}

		private int CompareTo_Transparency(RenderState other)
		{
			if (IsTransparent)
			{
				if (other.IsTransparent)
				{
					return EQUAL;
				}
				else
				{
					return GREATER;
				}
			}
			else
			{
				if (other.IsTransparent)
				{
					return LESSER;
				}
				else
				{
					return EQUAL;
				}
			}
		}

		public int CompareForSort(RenderState other)
		{
			// Put transparent states at the end of the list.
			if (mIsTransparent && !other.mIsTransparent)
			{
				return GREATER;
			}
			else if (!mIsTransparent && other.mIsTransparent)
			{
				return LESSER;
			}
			else
			{
				return mShader.CompareForSort(other.mShader);
			}
		}

		// For shader/plane optimizing.
		public int CompareTo(RenderState other)
		{
			int transparencyComparison = CompareTo_Transparency(other);
			if (transparencyComparison != EQUAL)
			{
				return transparencyComparison;
			}

			return GetMeshHashCode().CompareTo(other.GetMeshHashCode());
		}
	}
}
