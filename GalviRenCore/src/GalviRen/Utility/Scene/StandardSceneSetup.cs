using GalviRen.Core.Graphics.Scene;
using GalviRen.Core.Math;
using GalviRen.Core.Download.Serialization.Json;

namespace GalviRen.Utility.Scene
{
	/// <summary>
	/// Builds a scene with a content node and a camera chain camera, rotation, scale, translation,
	/// whose view transforms combine from root to leaf.
	/// </summary>
	public class StandardSceneSetup
	{
		/// <summary>
		/// Must match the key VisitStateData reads when it combines view transforms.
		/// </summary>
		private const string NODE_NAME_VIEW_TRANSFORM = "viewTransform";

		#region Private fields

		private GalviRen.Core.Graphics.Scene.Scene mScene;
		private Node mSceneNode;
		private Node mCamera;
		private Node mRotation;
		private Node mTranslation;
		private Node mScale;
		private float mScaleValue = 1.0f;

		#endregion

		#region Constructor
		public StandardSceneSetup()
		{
			mScene = new GalviRen.Core.Graphics.Scene.Scene();
			InitializeSceneNode();
			InitializeCameraNode();
		}
		#endregion

		#region Public properties

		public GalviRen.Core.Graphics.Scene.Scene Scene
		{
			get
			{
				return mScene;
			}
		}

		/// <summary>
		/// Gets the camera node.
		/// </summary>
		/// <value>The camera node.</value>
		public Node CameraNode
		{
			get
			{
				return mCamera;
			}
		}

		/// <summary>
		/// Gets the scene node.
		/// </summary>
		/// <value>The scene node.</value>
		public Node SceneNode
		{
			get
			{
				return mSceneNode;
			}
		}

		/// <summary>
		/// Gets the rotation node.
		/// </summary>
		/// <value>The rotation node.</value>
		public Node RotationNode
		{
			get
			{
				return mRotation;
			}
		}

		/// <summary>
		/// Gets or sets the rotation transform.
		/// </summary>
		/// <value>The rotation transform.</value>
		public Transform RotationTransform
		{
			get
			{
				// The transform is stored on the node and read back on each access, so edits to
				// the returned object change the view.
				return (Transform)mRotation.Get(NODE_NAME_VIEW_TRANSFORM);
			}
			set
			{
				mRotation.Set(NODE_NAME_VIEW_TRANSFORM, value);
			}
		}

		/// <summary>
		/// Gets the translation node.
		/// </summary>
		/// <value>The translation node.</value>
		public Node TranslationNode
		{
			get
			{
				return mTranslation;
			}
		}

		/// <summary>
		/// Gets or sets the translation transform.
		/// </summary>
		/// <value>The translation transform.</value>
		public Transform TranslationTransform
		{
			get
			{
				return (Transform)mTranslation.Get(NODE_NAME_VIEW_TRANSFORM);
			}
			set
			{
				mTranslation.Set(NODE_NAME_VIEW_TRANSFORM, value);
			}
		}

		/// <summary>
		/// Gets the scale node.
		/// </summary>
		/// <value>The scale node.</value>
		public Node ScaleNode
		{
			get
			{
				return mScale;
			}
		}

		/// <summary>
		/// Gets or sets the scale value.
		/// </summary>
		/// <value>The scale.</value>
		public float Scale
		{
			get
			{
				return mScaleValue;
			}
			set
			{
				mScaleValue = value;
				// The scale node gets a new pure scale matrix; the stored float is what
				// GetViewState saves.
				mScale.Set(NODE_NAME_VIEW_TRANSFORM, Transform.Scale(null, mScaleValue));
			}
		}
		#endregion
		
		#region Node initialization methods

		/// <summary>
		/// Initializes the scene node.
		/// </summary>
		private void InitializeSceneNode()
		{
			mSceneNode = mScene.Nodes.Create();
			mScene.Nodes.Add(mSceneNode);
		}

		/// <summary>
		/// Initializes the camera node, its parent children, and its parent's parent children.
		/// </summary>
		private void InitializeCameraNode()
		{
			// The camera node has no transform of its own, so it passes on whatever it inherits.
			mCamera = mScene.Nodes.Create();

			mRotation = mScene.Nodes.Create();
			mRotation.Set(NODE_NAME_VIEW_TRANSFORM, Transform.Identity());

			mScale = mScene.Nodes.Create();
			mScale.Set(NODE_NAME_VIEW_TRANSFORM, Transform.Scale(null, 1));


			mTranslation = mScene.Nodes.Create();
			// Moves the view back 1.2 along z so the content sits in front of the camera.
			mTranslation.Set(NODE_NAME_VIEW_TRANSFORM, Transform.Translate(null, 0, 0, -1.2f));

			// Added after the scene node, and the chain order sets the multiplication order of
			// rotation, scale and translation.
			mScene.Nodes.Add(mCamera);
			mCamera.Children.Add(mRotation);
			mRotation.Children.Add(mScale);
			mScale.Children.Add(mTranslation);
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Gets the view state.
		/// </summary>
		/// <returns>The view state.</returns>
		public string GetViewState()
		{
			// Only scale, rotation and translation are saved; the translation keeps its starting
			// offset unless it is changed.
			var context = new StandardSceneSetupData()
			{
				s = this.Scale,
				r = this.RotationTransform.GetValues(),
				t = this.TranslationTransform.GetValues(),
			};
			
			return Json.ToString(context);
		}

		/// <summary>
		/// Restores the state of the view.
		/// </summary>
		/// <param name="viewState">State of the view.</param>
		public void RestoreViewState(string viewState)
		{
			var standardSceneSetupData = Json.ParseViewState(viewState);

			// Scale goes through the property so the scale node's matrix is rebuilt too.
			Scale = standardSceneSetupData.s;
			// The stored transforms are overwritten in place and then set on the nodes again.
			RotationTransform = Transform.ApplyValues(RotationTransform, standardSceneSetupData.r);
			TranslationTransform = Transform.ApplyValues(TranslationTransform, standardSceneSetupData.t);
		}

		/// <summary>
		/// Zooms to fit.
		/// </summary>
		public void ZoomToFit()
		{
			this.Scale = this.Scene.GetInitialScale();
		}
		#endregion
	}
}
