using System;

using GalviRen._PAL;
using GalviRen.Core.Math;

namespace GalviRen.Core.Graphics.Scene
{
	/// <summary>
	/// A node of a scene: its children, the drawing values that its leaves inherit, a model
	/// transform and a bag of named properties such as "viewTransform" and "worldTransform".
	/// Every change raises the structural version of the node and of all its ancestors.
	/// </summary>
	public class Node
	{
		private Scene mScene;
		private Node mParent;
		private NodeChildCollection mChildren;
		private Dictionary mProperties;
		private int mStructuralVersion;

		private Mesh mMesh;
		private ArraySegment<float>? mMeshNormals;
		private ArraySegment<float>? mTextureCoordinates;
		private Image mTextureImage;
		private float? mAmbientIntensity;
		private float? mDiffuseIntensity;
		private float? mSpecularIntensity;
		private float? mReflectivity;
		private float? mTextureScaleFactor;
		private float? mTextureAngle;
		private ArraySegment<float>? mVertexColors;
		private ArraySegment<float>? mUniformColor;
		private Transform mTransform;

		internal Node(Scene scene)
		{
			mScene = scene;
			mChildren = new NodeChildCollection(this);
			mProperties = PAL.GetSelfDictionary(this);
			Changed();
		}

		/// <summary>
		/// Gets the scene that created the node.
		/// </summary>
		public Scene Scene
		{
			get { return mScene; }
		}

		/// <summary>
		/// Gets the node's children.
		/// </summary>
		public NodeChildCollection Children
		{
			get { return mChildren; }
		}

		/// <summary>
		/// Gets the version of the node's structure; it grows whenever the node or anything
		/// below it changes.
		/// </summary>
		public int StructuralVersion
		{
			get { return mStructuralVersion; }
		}

		/// <summary>
		/// Gets a named property, or null when it has not been set.
		/// </summary>
		public object Get(string name)
		{
			return mProperties[name];
		}

		/// <summary>
		/// Sets a named property; setting the same object again still counts as a change.
		/// </summary>
		public void Set(string name, object value)
		{
			mProperties[name] = value;
			Changed();
		}

		public Mesh Mesh
		{
			get { return mMesh; }
			set { mMesh = value; Changed(); }
		}

		/// <summary>
		/// Gets or sets the normals of the mesh, 3 floats a vertex; they are applied once.
		/// </summary>
		public ArraySegment<float>? MeshNormals
		{
			get { return mMeshNormals; }
			set
			{
				if (mMeshNormals.HasValue && value.HasValue)
				{
					throw Exceptions.NormalsAlreadyApplied();
				}

				mMeshNormals = value;
				Changed();
			}
		}

		/// <summary>
		/// Gets or sets the texture coordinates of the mesh, 2 floats a vertex; they are applied
		/// once.
		/// </summary>
		public ArraySegment<float>? TextureCoordinates
		{
			get { return mTextureCoordinates; }
			set
			{
				if (mTextureCoordinates.HasValue && value.HasValue)
				{
					throw Exceptions.TextureCoordinatesAlreadyApplied();
				}

				mTextureCoordinates = value;
				Changed();
			}
		}

		public Image TextureImage
		{
			get { return mTextureImage; }
			set { mTextureImage = value; Changed(); }
		}

		public float? AmbientIntensity
		{
			get { return mAmbientIntensity; }
			set { mAmbientIntensity = value; Changed(); }
		}

		public float? DiffuseIntensity
		{
			get { return mDiffuseIntensity; }
			set { mDiffuseIntensity = value; Changed(); }
		}

		public float? SpecularIntensity
		{
			get { return mSpecularIntensity; }
			set { mSpecularIntensity = value; Changed(); }
		}

		public float? Reflectivity
		{
			get { return mReflectivity; }
			set { mReflectivity = value; Changed(); }
		}

		public float? TextureScaleFactor
		{
			get { return mTextureScaleFactor; }
			set { mTextureScaleFactor = value; Changed(); }
		}

		public float? TextureAngle
		{
			get { return mTextureAngle; }
			set { mTextureAngle = value; Changed(); }
		}

		public ArraySegment<float>? VertexColors
		{
			get { return mVertexColors; }
			set { mVertexColors = value; Changed(); }
		}

		/// <summary>
		/// Gets or sets the colour of the node, RGBA.
		/// </summary>
		public ArraySegment<float>? UniformColor
		{
			get { return mUniformColor; }
			set { mUniformColor = value; Changed(); }
		}

		/// <summary>
		/// Gets or sets the model transform of the node; null leaves the inherited one.
		/// </summary>
		public Transform Transform
		{
			get { return mTransform; }
			set { mTransform = value; Changed(); }
		}

		/// <summary>
		/// Visits each leaf below this node, this node first among them when it has no
		/// children, with the state combined from this node down to the leaf.
		/// </summary>
		internal void VisitLeaves(Action<Node, VisitStateData> visitor)
		{
			VisitLeaves(visitor, null);
		}

		private void VisitLeaves(Action<Node, VisitStateData> visitor, VisitStateData previous)
		{
			var state = new VisitStateData();
			state.Apply(previous, this);

			if (mChildren.Count == 0)
			{
				visitor(this, state);
				return;
			}

			for (var i = 0; i < mChildren.Count; i++)
			{
				mChildren[i].VisitLeaves(visitor, state);
			}
		}

		/// <summary>
		/// Records the node's parent when it is added as a child.
		/// </summary>
		internal void SetParent(Node parent)
		{
			mParent = parent;
			Changed();
		}

		/// <summary>
		/// Gives this node and its ancestors a new structural version.
		/// </summary>
		internal void Changed()
		{
			int version = mScene.NextVersion();
			for (Node node = this; node != null; node = node.mParent)
			{
				node.mStructuralVersion = version;
			}
		}
	}
}
