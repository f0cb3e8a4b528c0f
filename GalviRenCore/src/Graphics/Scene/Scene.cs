using System;
using System.Collections.Generic;
using System.Threading;

namespace GalviRen.Core.Graphics.Scene
{
	/// <summary>
	/// A scene: the nodes it creates, its root nodes and the bounding box of its content.
	/// </summary>
	public class Scene
	{
		/// <summary>
		/// The radius, in view units, that the content's bounding sphere is scaled to by
		/// GetInitialScale. The camera sits 1.2 from the centre with a quarter-pi field of view,
		/// so a sphere of this radius stays inside the narrower horizontal view of a portrait
		/// screen (aspect 0.5 and up) as well as inside a landscape one.
		/// </summary>
		private const float FIT_RADIUS = 0.25f;

		private SceneNodeCollection mNodes;

		private int mVersion;

		public Scene()
		{
			mNodes = new SceneNodeCollection(this);
		}

		/// <summary>
		/// Gets the collection that creates the scene's nodes and holds its root nodes.
		/// </summary>
		public SceneNodeCollection Nodes
		{
			get { return mNodes; }
		}

		/// <summary>
		/// Gets or sets the bounding box of the content: minX, minY, minZ, maxX, maxY, maxZ.
		/// </summary>
		public float[] BoundingBox { get; set; }

		/// <summary>
		/// Gets the scale that fits the whole bounding box, centred, into the view; 1 when there
		/// is no box yet.
		/// </summary>
		public float GetInitialScale()
		{
			var box = BoundingBox;
			if (box == null)
			{
				return 1f;
			}

			float dx = box[3] - box[0];
			float dy = box[4] - box[1];
			float dz = box[5] - box[2];
			float radius = (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz) / 2;

			return radius > 0 ? FIT_RADIUS / radius : 1f;
		}

		/// <summary>
		/// Gets the next structural version; versions only grow, across all nodes of the scene.
		/// </summary>
		internal int NextVersion()
		{
			return Interlocked.Increment(ref mVersion);
		}
	}

	/// <summary>
	/// Creates the nodes of one scene and holds its root nodes.
	/// </summary>
	public class SceneNodeCollection
	{
		private Scene mScene;

		private List<Node> mRoots = new List<Node>();

		internal SceneNodeCollection(Scene scene)
		{
			mScene = scene;
		}

		/// <summary>
		/// Creates a node that belongs to this scene; it is drawn once it is added below a root.
		/// </summary>
		public Node Create()
		{
			return new Node(mScene);
		}

		/// <summary>
		/// Adds a root node to the scene.
		/// </summary>
		public void Add(Node node)
		{
			if (node.Scene != mScene)
			{
				throw Exceptions.NodeFromDifferentScene();
			}

			mRoots.Add(node);
		}
	}
}
