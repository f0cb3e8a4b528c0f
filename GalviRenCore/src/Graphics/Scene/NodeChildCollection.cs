using System.Collections.Generic;

namespace GalviRen.Core.Graphics.Scene
{
	/// <summary>
	/// The children of a node, in the order they were added.
	/// </summary>
	public class NodeChildCollection
	{
		private Node mOwner;

		private List<Node> mChildren = new List<Node>();

		internal NodeChildCollection(Node owner)
		{
			mOwner = owner;
		}

		public int Count
		{
			get { return mChildren.Count; }
		}

		public Node this[int index]
		{
			get { return mChildren[index]; }
		}

		/// <summary>
		/// Adds a child; it must belong to the same scene as the owner.
		/// </summary>
		public void Add(Node node)
		{
			if (node.Scene != mOwner.Scene)
			{
				throw Exceptions.NodeFromDifferentScene();
			}

			mChildren.Add(node);
			node.SetParent(mOwner);
		}
	}
}
