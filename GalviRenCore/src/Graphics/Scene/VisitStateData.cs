using System;

using GalviRen.Core.Math;

namespace GalviRen.Core.Graphics.Scene
{
		/// <summary>
		/// Drawing state accumulated while visiting one scene node, combined from its own values
		/// and those inherited from the parent visit.
		/// </summary>
		class VisitStateData
		{
			public VisitStateData()
			{
				this.ModelTransform = new Transform();
				this.WorldTransform = new Transform();
				this.ViewTransform = new Transform();
			}
			public Mesh Mesh;

			/// <summary>
			/// The mesh normals.
			/// </summary>
			public ArraySegment<float>? MeshNormals;

			/// <summary>
			/// The texture coordinates.
			/// </summary>
			public ArraySegment<float>? TextureCoordinates;

			/// <summary>
			/// The image of the texture to be applied.
			/// </summary>
			public Image TextureImage;

			/// <summary>
			/// The 3d transform of the node in 3d modeling space.
			/// </summary>
			public Transform ModelTransform;

			public float? AmbientIntensity;

			public float? DiffuseIntensity;

			public float? SpecularIntensity;

			/// <summary>
			/// The reflectivity.
			/// </summary>
			public float? Reflectivity;

			/// <summary>
			/// The scale factor applied to the texture to be applied.
			/// </summary>
			public float? TextureScaleFactor;

			/// <summary>
			/// The angle of the texture.
			/// </summary>
			public float? TextureAngle;

			public ArraySegment<float>? VertexColors;

			public ArraySegment<float>? UniformColor;

			public Transform WorldTransform;

			public Transform ViewTransform;

			#region Private methods

			/// <summary>
			/// MeshNormals is not reset here; Apply assigns it on both paths, so it is always
			/// overwritten before use.
			/// </summary>
			private void Clear()
			{
				this.Mesh = null;
				this.TextureCoordinates = null;
				this.TextureImage = null;
				this.AmbientIntensity = null;
				this.DiffuseIntensity = null;
				this.SpecularIntensity = null;
				this.Reflectivity = null;
				this.TextureScaleFactor = null;
				this.TextureAngle = null;
				this.VertexColors = null;
				this.UniformColor = null;
			}

			#endregion

			/// <summary>
			/// Applies the values of this data instance with the values of the given previous data instance and node.
			/// </summary>
			/// <remarks>The resulting values of properties of the node and the combined transform to world and view space are
			/// determined by the combination of this data instance and the given previous data instance and node.</remarks>
			/// <param name="previous">The previous data instance.</param>
			/// <param name="node">The node.</param>
			public void Apply(VisitStateData previous, Node node)
			{
				// Clearing first means a reused instance never keeps values from an earlier visit
				// when neither node nor parent sets them.
				this.Clear();

				// Intialize transforms and combine nodes.
				// Each node is applied to the previously-accumulated properties.
				// The end result is a tree of all properties, where the leaf nodes of the graph contain the 
				// accumulated, inherited values
				Transform previousModel;
				Transform previousWorld;
				Transform previousView;

				// A root visit has no parent, so the node's own values are taken as they are and
				// its transforms start from nothing.
				if (previous == null)
				{
					previousView = null;
					previousWorld = null;
					previousModel = null;
					this.Mesh = node.Mesh;
					this.MeshNormals = node.MeshNormals;
					this.TextureCoordinates = node.TextureCoordinates;
					this.TextureImage = node.TextureImage;

					this.AmbientIntensity = node.AmbientIntensity;
					this.DiffuseIntensity = node.DiffuseIntensity;
					this.SpecularIntensity = node.SpecularIntensity;
					this.Reflectivity = node.Reflectivity;
					this.TextureScaleFactor = node.TextureScaleFactor;
					this.TextureAngle = node.TextureAngle;

					this.VertexColors = node.VertexColors;
					this.UniformColor = node.UniformColor;
				}
				else
				{
					previousModel = previous.ModelTransform;
					previousWorld = previous.WorldTransform;
					previousView = previous.ViewTransform;
					// A node value wins; when it is null the parent's value is inherited, so
					// leaves carry the nearest set value up the chain.
					this.Mesh = node.Mesh ?? previous.Mesh;
					this.MeshNormals = node.MeshNormals ?? previous.MeshNormals;
					this.TextureCoordinates = node.TextureCoordinates ?? previous.TextureCoordinates;
					this.TextureImage = node.TextureImage ?? previous.TextureImage;
					this.AmbientIntensity = node.AmbientIntensity ?? previous.AmbientIntensity;
					this.DiffuseIntensity = node.DiffuseIntensity ?? previous.DiffuseIntensity;
					this.SpecularIntensity = node.SpecularIntensity ?? previous.SpecularIntensity;
					this.Reflectivity = node.Reflectivity ?? previous.Reflectivity;
					this.TextureScaleFactor = node.TextureScaleFactor ?? previous.TextureScaleFactor;
					this.TextureAngle = node.TextureAngle ?? previous.TextureAngle;
					this.VertexColors = node.VertexColors ?? previous.VertexColors;
					this.UniformColor = node.UniformColor ?? previous.UniformColor;
				}

				// Combine transforms based on previous and new
				CombineTransforms(this.ModelTransform, previousModel, node.Transform);
				// World and view transforms live in the node's property bag, not on Transform, and
				// may be absent (null).
				CombineTransforms(this.WorldTransform, previousWorld, (Transform)node.Get("worldTransform"));
				CombineTransforms(this.ViewTransform, previousView, (Transform)node.Get("viewTransform"));
			}

			/// <summary>
			/// Writes into target without replacing it: identity when both are null, a copy of
			/// whichever one is present, else previous times new.
			/// </summary>
			private static void CombineTransforms(Transform target, Transform previousTransform, Transform newTransform)
			{
				if (previousTransform == null)
				{
					if (newTransform == null)
					{
						Transform.Identity(target);
						return;
					}

					Transform.Apply(target, newTransform);
					return;
				}

				if (newTransform == null)
				{
					Transform.Apply(target, previousTransform);
					return;
				}

				// Parent on the left, node on the right, so the accumulated transform multiplies
				// in order from root to leaf.
				Transform.Multiply(target, previousTransform, newTransform);
			}
		}
}
